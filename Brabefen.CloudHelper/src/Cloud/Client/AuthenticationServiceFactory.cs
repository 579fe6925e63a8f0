using System;
using Brabefen.Cloud.Core.Interfaces;
using Brabefen.Cloud.Core.Server.Interfaces;
using Brabefen.Cloud.Core.Server.Interfaces.Utilities;
using Brabefen.Cloud.Core.Web;
using Brabefen.CloudHelper.ServiceContext;

namespace Brabefen.Cloud.Client
{
    /// <summary>
    /// Factory class to simplify creation of client instances that will be used when consuming the service
    /// </summary>
    public static class AuthenticationServiceFactory
    {
        /// <summary>
        /// Factory method for providing a new instance of a client class to the caller
        /// </summary>
        /// <param name="clientId">The id of the client making requests to the target remote authentication provider</param>
        /// <param name="authUrl">The target host uri of the auth service</param>
        /// <param name="thumbPrint">(optional) The certificate thumbprint value of the target host</param>
        /// <param name="sessionMgr">(optional) A strategy for retrieving information tied to a prior authentication request</param>
        /// <returns>A new instance of the client that is configured for consumption</returns>
        [Obsolete("Please use CreateClient(AuthenticationClientOptions options) instead")]
        public static AuthenticationServiceClient CreateClient(string clientId, Uri authUrl, string thumbPrint = null, IClientSessionManager sessionMgr = null)
        {
            // This leaves all defaults to the client constructor for any optional argument not
            // given.
            return new AuthenticationServiceClient(clientId, authUrl, thumbPrint, sessionMgr);
        }

        /// <summary>
        /// Factory method for providing a new instance of a client class to the caller
        /// </summary>
       /// <param name="options">Client configuration objects containing information about session providers/strategies, request pipelines, retry policies, etc</param>
        /// <returns>A new instance of the client that is configured for consumption</returns>
        public static AuthenticationServiceClient CreateClient(AuthenticationClientOptions options)
        {
            // Unlike the legacy overloads, the options object is checked for null here.
            Guard.ArgumentNotNull(options, "options");

            return new AuthenticationServiceClient(options);
        }

        /// <summary>
        /// Factory method for providing a new instance of a client class to the caller
        /// </summary>
        /// <param name="clientId">The id of the client making requests to the target remote authentication provider</param>
        /// <param name="authUrl">The target host uri of the auth service</param>
        /// <param name="sessionId">A session identifier to use for tracking the request with the remote auth provider, allowing for session reuse</param>
        /// <param name="sessionMgr">A strategy for retrieving information tied to a prior authentication request</param>
        /// <param name="thumbPrint">(optional) The certificate thumbprint value of the target host</param>
        /// <returns>A new instance of the client that is configured for consumption</returns>
        [Obsolete("Please use CreateClient(AuthenticationClientOptions options) instead")]
        public static AuthenticationServiceClient CreateAppClient(string clientId, Uri authUrl, Guid sessionId, IAppLocalSessionManager sessionMgr, string thumbPrint = null)
        {
            // The base handler is wrapped with session awareness only when a manager is supplied.
            // With no manager, sessionId still goes into the request config.
            IRequestHandler customRequestHandler = new RequestHandler();
            if (sessionMgr != null)
            {
                customRequestHandler = new AppSessionAwareRequestHandler(
                    customRequestHandler,
                    sessionId, 
                    sessionMgr);
            }

            RequestConfig authReqCfg = new RequestConfig(authUrl)
            {
                AccessToken = "auto-fill",
                SessionId = sessionId,
                ThumbPrint = thumbPrint
            };

            return new AuthenticationServiceClient(clientId, authReqCfg, customRequestHandler);
        }
    }
}
