/*
 * Plain data holder for one Facebook friend: ids, names, install flag and picture.
 */
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class FacebookFriendInfo
    {
        public string FacebookId;
        public string PlayFabId;
        public string Name;
        public string FirstName;
        public bool Installed;

        public string PictureUrl;
        public Texture2D Picture;
    }
}
