/*
 * Exercises the authentication client from AuthenticationServiceFactory.CreateClient against the
 * server from Cloud.Start, counting calls to its /token path through the recorded requests.
 * AuthenticateAsync starts a session. RetrieveTokenAsync then hands back the session token or,
 * when that token is near expiry, swaps it through a refresh_token grant, updates the session
 * manager and raises TokenRefreshed. SystemTokenProvider and the synchronous CloudAuthenticate
 * helper are checked on top of the same client and server.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Brabefen.Cloud.Client;
using Brabefen.Cloud.Core.Interfaces;
using Brabefen.Cloud.Core.Server.Interfaces;
using Brabefen.CloudHelper;
using Xunit;

namespace Cloud.Tests
{
    public class SignInTests
    {
        [Fact]
        public async Task PasswordGrant_ThenRefreshBeforeExpiry_UpdatesSessionAndRaisesTokenRefreshed()
        {
            using (var cloud = Cloud.Start())
            {
                cloud.TokenLifetimeSeconds = 30; // inside the session manager's one-minute margin
                var client = AuthenticationServiceFactory.CreateClient(new AuthenticationClientOptions(cloud.BaseUri, Cloud.ClientId));
                var first = await client.AuthenticateAsync(Cloud.UserName, Cloud.Password);
                IAccessToken announced = null;
                // The handler is subscribed only after sign-in, so only the refresh below can set
                // announced.
                client.TokenRefreshed += (sender, args) => announced = args.AccessToken;

                // With a 30-second lifetime this call must refresh the token instead of returning
                // the first one.
                var current = await client.RetrieveTokenAsync();

                Assert.NotEqual(first.Token, current.Token);
                Assert.Equal(current.Token, announced.Token);
                // The session stored under SessionId holds the refreshed token, not the one from
                // the password grant.
                Assert.Equal(current.Token, client.SessionManager.Get(client.SessionId).Token);
                Assert.Contains(cloud.Requests, r => r.Path == "/token" && r.BodyText.Contains("grant_type=refresh_token"));
                // Service discovery still works on the refreshed session and maps the
                // odata-service key to the server's OData address.
                var services = await client.DiscoverServicesAsync();
                Assert.Equal(cloud.ODataUri, services["odata-service"].Url);
            }
        }

        [Fact]
        public async Task WrongPassword_ThrowsResponseExceptionWithTheServiceReply()
        {
            using (var cloud = Cloud.Start())
            {
                var client = AuthenticationServiceFactory.CreateClient(new AuthenticationClientOptions(cloud.BaseUri, Cloud.ClientId));

                var error = await Assert.ThrowsAsync<ResponseException<string>>(() => client.AuthenticateAsync(Cloud.UserName, "wrong"));

                Assert.Contains("invalid_grant", error.Message);
                // A failed sign-in leaves SessionId at Guid.Empty, which shows that no session was
                // created.
                Assert.Equal(Guid.Empty, client.SessionId);
            }
        }

        [Fact]
        public async Task RetrieveToken_WithTimeLeft_ReturnsTheSessionTokenWithoutCallingTheService()
        {
            using (var cloud = Cloud.Start())
            {
                var client = AuthenticationServiceFactory.CreateClient(new AuthenticationClientOptions(cloud.BaseUri, Cloud.ClientId));
                var first = await client.AuthenticateAsync(Cloud.UserName, Cloud.Password);

                // The server's default lifetime leaves more than the margin, so the stored token
                // comes back, and the single /token request checked below is the one from sign-in.
                var current = await client.RetrieveTokenAsync();

                Assert.Equal(first.Token, current.Token);
                Assert.Single(cloud.Requests, r => r.Path == "/token");
            }
        }

        [Fact]
        public async Task RetrieveToken_BeforeSignIn_Throws()
        {
            using (var cloud = Cloud.Start())
            {
                var client = AuthenticationServiceFactory.CreateClient(new AuthenticationClientOptions(cloud.BaseUri, Cloud.ClientId));

                // Without a session there is nothing to return or refresh, so the call fails
                // instead of signing in.
                await Assert.ThrowsAsync<InvalidOperationException>(() => client.RetrieveTokenAsync());
            }
        }

        [Fact]
        public async Task SystemTokenProvider_SignsInOnce_ThenHandsOutTheSessionToken()
        {
            using (var cloud = Cloud.Start())
            {
                var provider = new SystemTokenProvider(AuthenticationServiceFactory.CreateClient(new AuthenticationClientOptions(cloud.BaseUri, Cloud.ClientId)), Cloud.UserName, Cloud.Password);

                // The first call signs in with the stored user name and password; the second finds
                // the session and reuses its token.
                var first = await provider.RetrieveTokenAsync();
                var second = await provider.RetrieveTokenAsync();

                Assert.Equal(first.Token, second.Token);
                Assert.Single(cloud.Requests, r => r.Path == "/token");
            }
        }

        [Fact]
        public void CloudAuthenticate_GetsAndRenewsTokensSynchronously()
        {
            using (var cloud = Cloud.Start())
            {
                var client = AuthenticationServiceFactory.CreateClient(new AuthenticationClientOptions(cloud.BaseUri, Cloud.ClientId));
                // The refresh token comes from a separate sign-in through the async client, which
                // blocks on Result because this test is synchronous.
                var refresh = client.AuthenticateAsync(Cloud.UserName, Cloud.Password).Result.RefreshToken;
                var helper = new CloudAuthenticate();

                var token = helper.GetToken(Cloud.ClientId, Cloud.UserName, Cloud.Password, cloud.BaseUri.AbsoluteUri);
                // RenewToken takes the client id, a refresh token and the service address as a
                // string, and it must return a token different from the one GetToken produced.
                var renewed = helper.RenewToken(Cloud.ClientId, refresh, cloud.BaseUri.AbsoluteUri);

                Assert.False(string.IsNullOrEmpty(token));
                Assert.NotEqual(token, renewed);
            }
        }
    }
}
