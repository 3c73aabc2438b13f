using System;

namespace Assets.Scripts.User
{
    /// <summary>
    /// A challenge a friend sent while this player was away, one entry of the read-only user data
    /// "Challenges" (a JSON array).
    /// </summary>
    [Serializable]
    public class ChallengeRecord
    {
        /// <summary>
        /// PlayFabId of the friend who sent the challenge.
        /// </summary>
        public string PlayerId;
        public string ArenaId;
        /// <summary>
        /// UTC time the challenge was sent.
        /// </summary>
        public DateTime CreatedAt;
    }
}
