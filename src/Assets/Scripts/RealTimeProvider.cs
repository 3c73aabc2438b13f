/*
 * Reports the whole milliseconds elapsed since construction as seconds, so each new provider
 * starts near zero.
 */
using System.Diagnostics;

namespace Assets.Scripts
{
    public class RealTimeProvider: ITimeProvider
    {
        private readonly Stopwatch stopwatch;
        public RealTimeProvider()
        {
            stopwatch = Stopwatch.StartNew();
        }

        public float CurrentTime => 0.001f * stopwatch.ElapsedMilliseconds;
    }
}
