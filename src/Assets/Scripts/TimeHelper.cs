using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Real time, unaffected by the time scale and still counting while the application is paused,
    /// so the length of a pause can be measured.
    /// </summary>
    public static class TimeHelper
    {
        public static float realtimeSinceStartup
        {
            get { return Time.realtimeSinceStartup; }
        }
    }
}
