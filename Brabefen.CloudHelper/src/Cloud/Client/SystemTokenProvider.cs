/*
 * Gives an authentication client a fixed account login: the first RetrieveTokenAsync logs in with
 * the stored user name and password, and every call then returns the client's session token.
 * Subscriptions to TokenRefreshed are passed straight through to the client's event.
 */
using Brabefen.Cloud.Core.Interfaces;
using Brabefen.Cloud.Core.Server.Interfaces.Client;
using Brabefen.Cloud.Core.Server.Interfaces.Utilities;
using System;
using System.Threading.Tasks;

namespace Brabefen.Cloud.Client
{
    public class SystemTokenProvider : ITokenProvider
    {
        private readonly IAuthenticationServiceClient _authenticationServiceClient;
        private readonly string _userName;
        private readonly string _password;
        /// <summary>
        /// Set only after AuthenticateAsync completes without throwing, so a failed login is tried
        /// again on the next RetrieveTokenAsync.
        /// </summary>
        private bool _isAuthorized;
        public SystemTokenProvider(IAuthenticationServiceClient authenticationServiceClient, string userName, string password)
        {
            Guard.ArgumentNotNull(authenticationServiceClient, nameof(authenticationServiceClient));
            Guard.ArgumentNotNullOrEmptyString(userName, nameof(userName));
            Guard.ArgumentNotNullOrEmptyString(password, nameof(password));
            _authenticationServiceClient = authenticationServiceClient;
            _userName = userName;
            _password = password;
        }

        public event EventHandler<TokenRefreshedEventArgs> TokenRefreshed
        {
            add => _authenticationServiceClient.TokenRefreshed += value;
            remove => _authenticationServiceClient.TokenRefreshed -= value;
        }

        public async Task<IAccessToken> RetrieveTokenAsync()
        {
            await EnsureAuthorizedAsync().ConfigureAwait(false);
            // After the first login this goes straight to the client, which ensures its current
            // session token through its session manager.
            return await _authenticationServiceClient.RetrieveTokenAsync().ConfigureAwait(false);
        }

        private async Task EnsureAuthorizedAsync()
        {
            if (!_isAuthorized)
            {
                await _authenticationServiceClient.AuthenticateAsync(_userName, _password).ConfigureAwait(false);
                _isAuthorized = true;
            }
        }
    }
}
