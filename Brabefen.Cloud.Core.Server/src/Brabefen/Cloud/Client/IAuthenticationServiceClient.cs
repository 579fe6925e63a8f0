using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Brabefen.Cloud.Core.Interfaces;
using Brabefen.Cloud.Core.Server.Interfaces.Client;

namespace Brabefen.Cloud.Client
{
    /// <summary>
    /// Handler for IClientSessionManager.OnSessionUpdated; the args carry the changed session data.
    /// </summary>
    public delegate void ClientSessionUpdateHandler(object source, ClientSessionUpdateArgs args);

    /// <summary>
    /// Extends ITokenProvider with sign-in, token refresh and service discovery for one client
    /// session.
    /// </summary>
    public interface IAuthenticationServiceClient : ITokenProvider
    {
        /// <summary>
        /// When a thumbprint is given it can be used in place of the user name and password; null
        /// means no certificate.
        /// </summary>
        Task<IAccessToken> AuthenticateAsync(string userName, string password, string thumbPrint = null);

        Task<IAccessToken> RefreshAsync(string refreshToken);

        /// <summary>
        /// Overload for a refresh token that was issued to a given client id.
        /// </summary>
        Task<IAccessToken> RefreshAsync(string refreshToken, string clientId);
        
        IClientSessionManager SessionManager { get;  }

        Guid SessionId { get; }

        /// <summary>
        /// Returns the discovered service locations keyed by name.
        /// </summary>
        Task<IDictionary<string, IServiceLocation>> DiscoverServicesAsync();
    }

    /// <summary>
    /// Keeps client tokens keyed by SessionId. Access token and refresh token values act as
    /// secondary indexes into the same sessions.
    /// </summary>
    public interface IClientSessionManager
    {
        /// <summary>
        /// A delegate used to publish updates to the session data via events
        /// </summary>
        event ClientSessionUpdateHandler OnSessionUpdated;

        /// <summary>
        /// The AuthenticationServiceClient being used to authenticate the sessions.
        /// </summary>
        IAuthenticationServiceClient AuthenticationService { get; set; }

        /// <summary>
        /// Get the access token by session id
        /// </summary>
        /// <param name="sessionId">The SessionId property from an IAccessToken</param>
        IAccessToken Get(Guid sessionId);

        /// <summary>
        /// Create a new client session using an access token
        /// </summary>
        /// <param name="token">An IAccessToken to be use to create a session</param>
        /// <returns>The sessionId from the AccessToken</returns>
        Guid Add(IAccessToken token);

        /// <summary>
        /// Update an existing client session's token...
        /// In the base implementation (RefreshAccessTokenContollerBase, we frequently need to provide a new token 
        /// with minimal changes, this is to allow for that.
        /// </summary>
        /// <param name="sessionId">The SessionId property from an IAccessToken</param>
        /// <param name="token">The new access token to be associated with the SessionId</param>
        void Update(Guid sessionId, IAccessToken token);

        /// <summary>
        /// Remove a Token from the SessionManager
        /// </summary>
        /// <param name="sessionId">A valid session id</param>
        void Remove(Guid sessionId);

        /// <summary>
        /// Remove a Token from the SessionManager
        /// </summary>
        /// <param name="token">A valid IAccessToken</param>
        void Remove(IAccessToken token);

        /// <summary>
        /// A robust key search implementation, SessionId is the default key all others are ... basically indexes
        /// </summary>
        /// <param name="accessToken">An AccessToken value to be searched for</param>
        /// <returns>The session Id of the AccessToken in question good for making lookups by value!</returns>
        Guid FindByAccessTokenValue(string accessToken);

        /// <summary>
        /// A robust key search implementation, SessionId is the default key all others are ... basically indexes
        /// </summary>
        /// <param name="refreshToken">A RefreshToken value to be searched for</param>
        /// <returns>The session Id of the AccessToken in question good for making lookups by value!</returns>
        Guid FindByRefreshTokenValue(string refreshToken);

        /// <summary>
        /// This method ensures that a token associated with a sessionId is valid. What valid means depends on the
        /// Client implementation. Since choice of behavior is up to the implementor, this method is high level rather
        /// than explicity limiting defination.
        /// </summary>
        /// <param name="sessionId">The SessionId that corsponds to the IAccessToken</param>
        Task<IAccessToken> EnsureAsync(Guid sessionId);

        /// <summary>
        /// This method ensures that a token associated with a sessionId is valid. What valid means depends on the
        /// Client implementation. Since choice of behavior is up to the implementor, this method is high level rather
        /// than explicity limiting defination.
        /// </summary>
        /// <param name="sessionId">The SessionId that corsponds to the IAccessToken</param>
        /// <param name="timeRemaining">The minimum remaining time the returned IAccessToken should be valid</param>
        Task<IAccessToken> EnsureAsync(Guid sessionId, TimeSpan timeRemaining);
    }

    /// <summary>
    /// Name, address and version of one discovered service.
    /// </summary>
    public interface IServiceLocation
    {
        string Name { get; set; }

        Uri Url { get; set; }

        string Version { get; set; }
    }
}
