/*
 * Serializable holder for token fields; the two-argument constructor sets only access and refresh
 * tokens, leaving expires_in at 0 and scope null.
 */
using System;

namespace RentaBex.Common.Plugin.Network
{
    [Serializable]
    public class AuthenticationTokens
    {
        public string access_token;
        public string refresh_token;
        public int expires_in;
        public string scope;

        public AuthenticationTokens() { }

        public AuthenticationTokens(string accessToken, string refreshToken)
        {
            access_token = accessToken;
            refresh_token = refreshToken;
        }
    }
}
