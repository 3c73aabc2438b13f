/*
 * Serializable record of a ball's size, spin, bounce and initial counts, their bonus and cost
 * lists, and its ability name.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Core.InitData
{
    [Serializable]
    public class BallInfo
    {
        public string Key;
        public string Id;
        public float Size;
        public float Spinning;
        public int BounceCount;
        public int InitialCount;
        public List<int> BounceCountBonus;
        public List<int> InitialCountBonus;
        public List<int> BonusCost;
        public string Ability;
    }
}
