using System;
using System.Threading.Tasks;

namespace Brabefen.Cloud.Core.Server.Interfaces.Client
{
    /// <summary>
    /// Services that need backplane access tokens should use this interface.
    /// </summary>
    public interface ITokenProvider
    {
        /// <summary>
        /// Gets a backplane access token.
        /// </summary>
        /// <returns>New token info.</returns>
        Task<Brabefen.Cloud.Core.Interfaces.IAccessToken> RetrieveTokenAsync();

        /// <summary>
        /// Event fired any time a backplane token is obtained for this service.
        /// </summary>
        event EventHandler<TokenRefreshedEventArgs> TokenRefreshed;
    }
}
