using System;
using System.Collections.Generic;
using Brabefen.Cloud.Core.Interfaces;

namespace Brabefen.CloudHelper
{
    /// <summary>
    /// Represents a response from an OAUth backend service
    /// </summary>
    public class OAuthResponse : IAccessToken
    {
        /// <summary>
        /// This stays null when the response text is blank, so the indexer and the setters then
        /// throw NullReferenceException.
        /// </summary>
        private Dictionary<string, string> _paramsValues;
        /// <summary>
        /// If expires_in is missing or cannot be parsed, the expiry defaults to the construction
        /// time, so IsExpired is true at once.
        /// </summary>
        private DateTime _expiry = DateTime.UtcNow;
        private string _clientId = string.Empty;

        /// <summary>
        /// Gets parameters based on the given param name
        /// </summary>
        /// <param name="ix"></param>
        /// <returns></returns>
        public string this[string ix]
        {
            get
            {
               
                return _paramsValues.ContainsKey(ix) ? _paramsValues[ix] : string.Empty;
            }
        }

        /// <summary>
        /// Gets the access token
        /// </summary>
        public string Token
        {
            get { return this["access_token"]; }
            set { _paramsValues["access_token"] = value; }
        }

        /// <summary>
        /// Gets the fresh token
        /// </summary>
        public string RefreshToken
        {
            get { return this["refresh_token"]; }
            set { _paramsValues["refresh_token"] = value; }
        }

        /// <summary>
        /// Gets the client id
        /// </summary>
        public string ClientId { get { return _clientId; } set { _clientId = value; } }
        /// <summary>
        /// Gets the expiry
        /// </summary>
        public DateTime Expiry { get { return _expiry; } set { _expiry = value; } }
        
        /// <summary>
        /// Initializes a new instance of OAuthResponse class with the given response
        /// </summary>
        /// <param name="alltext"></param>
        public OAuthResponse(string alltext)
        {
            if (String.IsNullOrWhiteSpace(alltext))
            {
                return;
            }

            // This is a flat parse, not a full JSON parser. Nested objects, or values containing
            // ',' or ':', are dropped or split apart.
            alltext = alltext.TrimStart(new[] { '{' });
            alltext = alltext.TrimEnd(new[] { '}' });

            _paramsValues = new Dictionary<string, string>();

            foreach (var pair in alltext.Split(new[]{','}))
            {
                var scopeparts = pair.Split(new[]{':'});
                // Pairs that do not split into exactly two parts are skipped, so a value
                // containing a colon, such as a URL, is lost.
                if (scopeparts.Length == 2)
                {
                    // A repeated key makes Dictionary.Add throw ArgumentException.
                    _paramsValues.Add(scopeparts[0].Trim().Trim(new[]{'\"'}), scopeparts[1].Trim().Trim(new[] { '\"' }));
                }
            }

            if (!String.IsNullOrEmpty(this["expires_in"]))
            {
                double expiresIn = 0;
                if (double.TryParse(this["expires_in"], out expiresIn))
                {
                    // For example, an expires_in of 3600 gives an expiry one hour after parsing,
                    // in UTC.
                    Expiry = DateTime.UtcNow.AddSeconds(expiresIn);
                }
            }

            // Both an access token and a refresh token are required; a response carrying only one
            // of them is rejected.
            if (String.IsNullOrEmpty(this.Token) || String.IsNullOrEmpty(this.RefreshToken))
            {
                throw new ArgumentException("Failed to create OAuthResponse object from provided response content: " + alltext, "alltext");
            }
        }

        /// <summary>
        /// Determines if the token has expired
        /// </summary>
        /// <returns></returns>
        public bool IsExpired()
        {
            return Expiry.ToUniversalTime() <= DateTime.UtcNow;
        }
    }
}
