using System;

using Brabefen.Cloud.Core.Interfaces;
using Brabefen.Cloud.Core.Server.Interfaces;
using Brabefen.Cloud.Core.Server.Interfaces.Utilities;

namespace Brabefen.Cloud.Client
{
    /// <summary>
    /// Client configuration object containing information about session providers/strategies, request pipelines, retry policies, etc
    /// </summary>
    public class AuthenticationClientOptions
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="serviceBaseUrl">The base URL of the service that's being connected to.</param>
        /// <param name="clientId">The client id that is used for authentication.</param>
        public AuthenticationClientOptions(Uri serviceBaseUrl, string clientId)
        {
            Guard.ArgumentNotNull(clientId, "clientId");
            Guard.ArgumentNotNull(serviceBaseUrl, "serviceBaseUrl");

            ClientId = clientId;
            ServiceBaseUrl = serviceBaseUrl;
        }

        /// <summary>
        /// Gets the client id that will be used for connectivity
        /// </summary>
        public string ClientId { get; private set; }

        /// <summary>
        /// Gets the remote auth host url
        /// </summary>
        public Uri ServiceBaseUrl { get; private set; }

        /// <summary>
        /// Gets or sets the remote auth host certificate thumbprint value, if any
        /// </summary>
        public string ThumbPrint { get; set; }

        /// <summary>
        /// Gets or sets the client session manager to use for the connection
        /// </summary>
        public IClientSessionManager SessionMgr { get; set; }
        
        /// <summary>
        /// Gets or sets the retry policy for the connection to use
        /// </summary>
        public IRetryPolicy RetryPolicy { get; set; }

        /// <summary>
        /// Gets or sets the request handler container to use for the connection
        /// </summary>
        public IRequestHandler RequestHandler { get; set; }

        /// <summary>
        /// Gets or sets the user context provider to use for the connection
        /// </summary>
        public IUserContextProvider UserContext { get; set; }
    }
}
