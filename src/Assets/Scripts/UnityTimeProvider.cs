/*
 * Reports Unity's Time.time, the scaled seconds since the game started.
 */
using UnityEngine;

namespace Assets.Scripts
{
    public class UnityTimeProvider: ITimeProvider
    {
        public float CurrentTime => Time.time;
    }
}
