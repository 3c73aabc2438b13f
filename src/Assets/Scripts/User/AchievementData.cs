/*
 * Holds an achievement's identifier as a single public string field.
 */
using ZenleRix;
using UnityEngine;
namespace Assets.Scripts.User
{
    public class AchievementData
    {
        public string Id;
    }
}
