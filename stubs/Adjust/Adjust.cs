// Stand-in for the Adjust attribution SDK's Adjust class with the game's level and revenue events (attribution service client): prints each event.
using System;
using System.Globalization;

namespace com.adjust.sdk
{
    public static class Adjust
    {
        public static void SendRevenue(double revenue, string currency, string transactionId)
        {
            Console.WriteLine("[Adjust] event revenue " + revenue.ToString(CultureInfo.InvariantCulture) + " " + currency + " (transaction " + transactionId + ")");
        }

        public static void Send5LevelReached()
        {
            Console.WriteLine("[Adjust] event level_5_reached");
        }

        public static void Send10LevelReached()
        {
            Console.WriteLine("[Adjust] event level_10_reached");
        }
    }
}
