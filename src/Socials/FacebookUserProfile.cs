/*
 * Plain mutable IUserProfile holding a Facebook user's id, name, picture, friend flag and state,
 * with no logic.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Socials {
    public class FacebookUserProfile : IUserProfile {
        public string id { get; set; }

        public Texture2D image { get; set; }

        public bool isFriend { get; set; }

        public UserState state { get; set; }

        public string userName { get; set; }

    }
}
