/*
 * Carries the access token given to the constructor as read-only data for a token-refreshed event.
 */
using System;
using Brabefen.Cloud.Core.Interfaces;

namespace Brabefen.Cloud.Core.Server.Interfaces.Client
{
    public class TokenRefreshedEventArgs : EventArgs
    {
        public IAccessToken AccessToken { get; }

        public TokenRefreshedEventArgs(IAccessToken token)
        {
            AccessToken = token;
        }
    }
}
