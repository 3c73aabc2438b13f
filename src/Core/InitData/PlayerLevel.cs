/*
 * One row of the level table, holding the experience and rewards for a level; MainMenuState
 * indexes the table by level minus one.
 */
using System;

namespace Core.InitData
{
    [System.Serializable]
    public class PlayerLevel
    {
        public string Key;
        public int Level;
        public int Experience;
        public int SCReward;
        public int HCReward;
        public int DailyGiftSCReward;
        public int FreeGiftSCReward;
    }
}
