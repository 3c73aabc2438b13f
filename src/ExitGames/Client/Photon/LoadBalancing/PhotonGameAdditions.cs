using System;
using ExitGames.Client.Photon.LoadBalancing;

/// <summary>
/// Members the game adds to the realtime client's types: which rooms are matchmaking rooms and the
/// game's view of a player's properties. Global, so every caller sees them without a using line.
/// </summary>
public static class PhotonGameAdditions
{
    /// <summary>Prefix of the per-arena, per-day matchmaking rooms that BattleBreakGameClient joins.</summary>
    public const string MatchmakingRoomPrefix = "Matchmaking_";

    extension(Room room)
    {
        /// <summary>
        /// Matchmaking rooms gather searching players; the rooms they move to in pairs (named by
        /// a Guid or a challenge) are game rooms.
        /// </summary>
        public bool IsMatchmakingRoom
        {
            get { return room.Name != null && room.Name.StartsWith(MatchmakingRoomPrefix, StringComparison.Ordinal); }
        }
    }

    extension(Player player)
    {
        /// <summary>Read fresh from the custom properties on every access.</summary>
        public PlayerProps Props
        {
            get { return PlayerProps.FromHashtable(player.CustomProperties); }
        }
    }
}
