using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace Assets.Scripts.User
{
    /// <summary>
    /// The player's statistics. The backend's game scripts update them; local writes only mirror
    /// those changes so they show at once.
    /// </summary>
    public class UserProfileStats : PlayFabObservableContainer<PlayerStatType, int>
    {
        static UserProfileStats()
        {
            RegisterConverter(PlayerStatType.Last_Login, value => value.FromUnixTimeMinutes());
        }

        public UserProfileStats(List<StatisticValue> statistics) : base(ToValues(statistics))
        {
        }

        public int Total_Games
        {
            get { return this[PlayerStatType.Total_Games]; }
            set { this[PlayerStatType.Total_Games] = value; }
        }

        public int Total_Wins
        {
            get { return this[PlayerStatType.Total_Wins]; }
            set { this[PlayerStatType.Total_Wins] = value; }
        }

        public int Total_Coins_Won
        {
            get { return this[PlayerStatType.Total_Coins_Won]; }
            set { this[PlayerStatType.Total_Coins_Won] = value; }
        }

        /// <summary>
        /// UTC time of the player's last login as the backend recorded it.
        /// </summary>
        public DateTime Last_Login
        {
            get { return this[PlayerStatType.Last_Login].FromUnixTimeMinutes(); }
        }

        protected override void UpdateFieldOnServer(string statType, int value)
        {
            // Clients may not post statistics; StartGame and EndGame change them on the server.
        }

        private static Dictionary<string, int> ToValues(List<StatisticValue> statistics)
        {
            var values = new Dictionary<string, int>();
            if (statistics == null)
            {
                return values;
            }

            foreach (StatisticValue statistic in statistics)
            {
                values[statistic.StatisticName] = statistic.Value;
            }
            return values;
        }
    }
}
