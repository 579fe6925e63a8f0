namespace Brabefen.CloudHelper
{
    using System;
    using Brabefen.Cloud.Client;
    /// <summary>
    /// A thin synchronous wrapper that blocks on the async auth client for each call.
    /// </summary>
    [Obsolete("Please use Brabefen.Cloud.Client.AuthenticationServiceClient instead.", false)]
    public class CloudAuthenticate
    {
        /// <summary>
        /// Calls auth service to obtain a new token
        /// </summary>
        /// <param name="clientID">client ID</param>
        /// <param name="userName">username</param>
        /// <param name="password">password</param>
        /// <param name="endpoint">authurl endpoint</param>
        /// <returns></returns>
        public string GetToken(String clientID, String userName, String password, String endpoint)
        {
            // The third argument goes to the client as its thumbprint; a new client is built on
            // every call.
            var client = new AuthenticationServiceClient(clientID, new Uri(endpoint), "59154182760F3B3794D2C2DAB899502DE3DC0C21");
            // Blocking with GetResult raises the original exception instead of an
            // AggregateException.
            var token = client.AuthenticateAsync(userName, password).GetAwaiter().GetResult();
            return token.Token;
        }

        /// <summary>
        /// Calls auth service to renew a token
        /// </summary>
        /// <param name="clientID">clientID</param>
        /// <param name="refreshToken">refresh token</param>
        /// <param name="endpoint">authurl endpoint</param>
        /// <returns></returns>
        public string RenewToken(String clientID, String refreshToken, String endpoint)
        {
            var client = new AuthenticationServiceClient(clientID, new Uri(endpoint), "59154182760F3B3794D2C2DAB899502DE3DC0C21");
            var token = client.RefreshAsync(refreshToken).GetAwaiter().GetResult();
            return token.Token;
        }
    }
}
