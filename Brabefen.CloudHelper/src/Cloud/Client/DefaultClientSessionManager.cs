using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Brabefen.Cloud.Core.Interfaces;
using Brabefen.Cloud.Core.Server.Interfaces.Utilities;

namespace Brabefen.Cloud.Client
{
    /// <summary>
    /// Provides a service for tracking a remote session informational token
    /// </summary>
    public class DefaultClientSessionManager : IClientSessionManager
    {
        /// <summary>
        /// The event to bind against
        /// </summary>
        public event ClientSessionUpdateHandler OnSessionUpdated;
        
        /// <summary>
        /// Represents an internal tracked session item
        /// </summary>
        private class ClientSession : IAccessToken
        {
            private IAccessToken _inner;

            public ClientSession(
                IAccessToken t)
            {
                this._inner = t;
                // Each wrap gets a new ID; Update overwrites it to keep the existing key.
                this.SessionId = Guid.NewGuid();
            }

            public Guid SessionId { get; set; }
            public string ClientId
            {
                get
                {
                    return this._inner.ClientId;
                }
                set
                {
                   this._inner.ClientId = value;
                }
            }
            public DateTime Expiry
            {
                get
                {
                    return this._inner.Expiry;
                }
                set
                {
                    this._inner.Expiry = value;
                }
            }
            public string RefreshToken
            {
                get
                {
                    return this._inner.RefreshToken;
                }
                set
                {
                    this._inner.RefreshToken = value;
                }
            }
            public string Token
            {
                get
                {
                    return this._inner.Token;
                }
                set
                {
                   this._inner.Token = value;
                }
            }

            public bool IsExpired()
            {
                return this._inner.IsExpired();
            }
        }

        private ConcurrentDictionary<Guid, IAccessToken> _repo = new ConcurrentDictionary<Guid, IAccessToken>();
        private IAuthenticationServiceClient _authClient;

        /// <summary>
        /// Gets or sets the authentication service client
        /// </summary>
        public IAuthenticationServiceClient AuthenticationService
        {
            get
            {
                return _authClient;
            }

            set
            {
                _authClient = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="auth">The authentication service client instance to invoke with when refreshing authentication tokens</param>
        public DefaultClientSessionManager(IAuthenticationServiceClient auth)
        {
            Guard.ArgumentNotNull(auth, "AuthenticationService");
            this._authClient = auth;
        }

        /// <summary>
        /// Gets the access token details relating to the sessionId
        /// </summary>
        /// <param name="sessionId">The session Id</param>
        /// <returns>The access token session reference</returns>
        public IAccessToken Get(Guid sessionId)
        {
            // TryGetValue reads the entry in one atomic step; a missing key gives null.
            IAccessToken token;
            if (!this._repo.TryGetValue(sessionId, out token))
            {
                return null;
            }

            return token;
        }

        /// <summary>
        /// Allows for adding a new access session reference for a given token
        /// </summary>
        /// <param name="token">The token to add to the session repo</param>
        /// <returns>The sessionId generated for the token</returns>
        public Guid Add(IAccessToken token)
        {
            Guard.ArgumentNotNull(token, "token");

            var clientSession = new ClientSession(token);
            // A token that is already a ClientSession keeps its own SessionId, so Update can
            // re-add it under the same key.
            if (token is ClientSession)
            {
                clientSession = (ClientSession)token;
            }
            
            // If the ID is already present, TryAdd leaves the existing entry and still returns
            // that ID.
            this._repo.TryAdd(clientSession.SessionId, clientSession);

            return clientSession.SessionId;
        }

        /// <summary>
        /// Removes the provided sessionId from the store, if available, along with the token for future requests to use
        /// </summary>
        /// <param name="sessionId">The sessionId to remove</param>
        public void Remove(Guid sessionId)
        {
            IAccessToken token = null;

            // Guid.Empty is rejected, since it is the "not found" value returned by the Find
            // methods.
            Guard.ArgumentNotDefaultValue(sessionId, "sessionId");

            if (this._repo.ContainsKey(sessionId))
            {
                this._repo.TryRemove(sessionId, out token);
            }
        }

        /// <summary>
        /// Updates the session information related to the given sessionId to use the newly provided access token
        /// </summary>
        /// <param name="sessionId">The sessionId to update the mapped access token of</param>
        /// <param name="token">The token to be associated with the session id</param>
        public void Update(Guid sessionId, IAccessToken token)
        {
            // The old token is read before removal so the update event can report it. Callers see
            // a short gap while the session is absent.
            var old = this.Get(sessionId);

            this.Remove(sessionId);

            var clientSession = new ClientSession(token);
            if (token is ClientSession)
            {
                clientSession = (ClientSession)token;
            }

            clientSession.SessionId = sessionId;

            // Going through Add keeps the ClientSession as it is, so the fixed SessionId is the
            // key that is used.
            this.Add(clientSession);

            if (this.OnSessionUpdated != null)
            {
                this.OnSessionUpdated(this, new ClientSessionUpdateArgs()
                    {
                        SessionId = sessionId,
                        PreviousSession = old,
                        NewSession = clientSession
                    });
            }
        }

        /// <summary>
        /// Removes an access token from the store
        /// </summary>
        /// <param name="token">The token to remove from the store</param>
        public void Remove(IAccessToken token)
        {
            Guard.ArgumentNotNull(token, "token");

            IAccessToken tmp = null;
            // An unknown token gives Guid.Empty, and passing that to Get returns null, so nothing
            // is removed.
            var target = (ClientSession) this.Get(this.FindByAccessTokenValue(token.Token));
            if (target != null)
            {
                this._repo.TryRemove(target.SessionId, out tmp);
            }
        }
        
        /// <summary>
        /// Attempts to find the reference value of an entry within the store based on a provided access token value 
        /// </summary>
        /// <param name="accessToken">The value of the token to look for within the dictionary</param>
        /// <returns>The session Id of the mapped token, otherwise an empty guid</returns>
        public Guid FindByAccessTokenValue(string accessToken)
        {
            Guard.ArgumentNotNull(accessToken, "accessToken");

            // This is a linear scan; if several sessions share a token value, the first one in
            // enumeration order wins.
            var val = _repo
                .Values
                .FirstOrDefault(cand => cand.Token == accessToken);

            if (val != null)
            {
                // Every stored value is a ClientSession because Add always wraps, so this cast
                // holds.
                return (val as ClientSession).SessionId;
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Attempts to find the reference value of an entry within the store based on a provided refresh token value 
        /// </summary>
        /// <param name="refreshToken">The value of the token to look for within the dictionary</param>
        /// <returns>The session Id of the mapped token, otherwise an empty guid</returns>
        public Guid FindByRefreshTokenValue(string refreshToken)
        {
            Guard.ArgumentNotNull(refreshToken, "refreshToken");

            var val = _repo
                .Values
                .FirstOrDefault(cand => cand.RefreshToken == refreshToken);

            if (val != null)
            {
                return (val as ClientSession).SessionId;
            }

            return Guid.Empty;
        }
        
        /// <summary>
        /// Ensures that the access token held by the provided sessionId is considered active and valid (attempts to refresh as needed), otherwise an exception is thrown
        /// </summary>
        /// <param name="sessionId">The session id to ensure against</param>
        /// <returns>The session access token that is currently valid for use in remote requests that require it</returns>
        public Task<IAccessToken> EnsureAsync(Guid sessionId)
        {
            // The default is a one-minute margin, so a token expiring within the next minute is
            // refreshed early.
            return this.EnsureAsync(sessionId, TimeSpan.FromMinutes(1));
        }

        /// <summary>
        /// Ensures that the access token held by the provided sessionId is considered active and valid (attempts to refresh as needed), otherwise an exception is thrown
        /// </summary>
        /// <param name="sessionId">The session id to ensure against</param>
        /// <param name="timeRemaining">The minimum time remaining thrshold to validate against</param>
        /// <returns>The session access token that is currently valid for use in remote requests that require it</returns>
        public async Task<IAccessToken> EnsureAsync(Guid sessionId, TimeSpan timeRemaining)
        {
            Guard.ArgumentNotDefaultValue(sessionId, "sessionId");
            Guard.ArgumentNotNull(this._authClient, "AuthenticationService");

            var token = (ClientSession)this.Get(sessionId);
            Guard.ArgumentNotNull(token, "token");

            // refresh the token if it's going to expire within the next N time (may cause issues outside of the same zone)
            if (token.Expiry <= DateTime.UtcNow.Add(timeRemaining))
            {
               var tokenRefresh = await this._authClient.RefreshAsync(token.RefreshToken).ConfigureAwait(false);
               
                // The refresh is stored only if the session still holds the old token. If another
                // caller has already replaced or removed it, the new token is returned without
                // being saved.
                if (this.FindByAccessTokenValue(token.Token) != System.Guid.Empty)
                    this.Update(sessionId, tokenRefresh);

               return tokenRefresh;
            }

            // An unexpired token is returned without any call to the auth service.
            return token;
        }
    }
}
