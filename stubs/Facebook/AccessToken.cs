// Stand-in for the Facebook Unity SDK's AccessToken (sign-in service client): the token of the signed-in test user.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = permissions;
        }

        /// <summary>The token of the current login; null when logged out.</summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
    }
}
