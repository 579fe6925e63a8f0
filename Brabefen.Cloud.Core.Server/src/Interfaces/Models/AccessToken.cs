/*
 * Token model built either empty or from a dictionary of authorization results. It turns a
 * relative lifetime in seconds into an absolute UTC expiry, which IsExpired compares with the
 * current time.
 */
using System;
using System.Collections.Generic;
using Brabefen.Cloud.Core.Server.Interfaces.Utilities;
using Brabefen.Cloud.Core.Interfaces;

namespace Brabefen.Cloud.Core.Server.Interfaces.Models
{
    public class AccessToken : IAccessToken
    {
        private string _token;
        private string _refreshToken;
        private string _clientId;
        private DateTime _expiry;//UTC

        public AccessToken(Dictionary<string, object> authResults)
        {
            Guard.ArgumentNotNull(authResults, "authResults");
            
            Token = (string)authResults["access_token"];
            RefreshToken = (string)authResults["refresh_token"];
            // The cast unboxes an int, so a boxed long or a string here throws
            // InvalidCastException.
            var expiryInSeconds = (int)authResults["expires_in"];
            // For example, expires_in 3600 sets Expiry one hour after construction, in UTC.
            Expiry = DateTime.UtcNow.AddSeconds(expiryInSeconds);
        }

        /// <summary>
        /// Expiry stays DateTime.MinValue, so IsExpired returns true until Expiry is set.
        /// </summary>
        public AccessToken() { }

        public string Token
        {
            get { return _token; }
            set { _token = value; }
        }
        public string RefreshToken
        {
            get { return _refreshToken; }
            set { _refreshToken = value; }
        }
        public string ClientId
        {
            get { return _clientId; }
            set { _clientId = value; }
        }
        public DateTime Expiry
        {
            get { return _expiry; } //UTC
            set { _expiry = value; }
        }

        public bool IsExpired()
        {
            return Expiry < DateTime.UtcNow;
        }
    }
}
