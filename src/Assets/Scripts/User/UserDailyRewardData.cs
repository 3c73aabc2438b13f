/*
 * Holds a daily reward's next time string, day count and double flag.
 */
using System;
using Assets.Scripts.Social;
using ZenleRix;
using UnityEngine;
namespace Assets.Scripts.User
{
    public class UserDailyRewardData
    {
        public string NextTime;
        public int Day;
        public bool Double;
    }
}
