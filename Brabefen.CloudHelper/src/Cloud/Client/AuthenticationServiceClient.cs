/*
 * Wraps the authentication service's HTTP endpoints: password and refresh-token grants, service
 * discovery, API-key lookup and user queries. A RequestConfig built at construction holds the base
 * URL, the named endpoint paths, the thumbprint and the current access token, refresh token and
 * session id, and every request reads its values from it. The token methods write the new tokens
 * into that config and add or update a session in the session manager. Most data methods first run
 * EnsureAuthenticated, which asks the session manager for the current token and copies it in when
 * it changed. API-key and user lookups are kept in two static memory caches that all instances in
 * the process share.
 */
using Brabefen.Cloud.Client;
using Brabefen.Cloud.Core.Interfaces;
using Brabefen.Cloud.Core.Server.Interfaces;
using Brabefen.Cloud.Core.Server.Interfaces.Client;
using Brabefen.Cloud.Core.Server.Interfaces.Models;
using Brabefen.Cloud.Core.Server.Interfaces.Utilities;
using Brabefen.Cloud.Core.Web;
using Brabefen.CloudHelper;
using Brabefen.CloudHelper.AuthenticationService.Models;
using Brabefen.CloudHelper.ServiceContext;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Runtime.Caching;
using System.Threading.Tasks;

namespace Brabefen.Cloud.Client
{
    /// <summary>
    /// Serves both as the service client and as a token provider. RetrieveTokenAsync only works
    /// once a session id has been set, either from a user context at construction or by
    /// AuthenticateAsync.
    /// </summary>
    public class AuthenticationServiceClient : IAuthenticationServiceClient, ITokenProvider
    {
        public event EventHandler<TokenRefreshedEventArgs> TokenRefreshed;
        private readonly IRetryPolicy _retryPolicy;
        /// <summary>
        /// Mutable per-instance request state. The token methods and OnSessionUpdated overwrite its
        /// tokens, and every later request built by this instance reads them, so it must be updated
        /// before the next call goes out.
        /// </summary>
        private RequestConfig _callContext;
        private IRequestHandler _handler;
        private string _clientId;

        private const string CURRENT_USER_CACHE_KEY = "CURRENT_USER";
        private const string CURRENT_USER_CONTEXT_CACHE_KEY = "CURRENT_USER_CONTEXT";

        /// <summary>
        /// Both caches are static, so entries written by one instance are seen by every other.
        /// AuthenticateAsync empties _usersCache, but _apiCache entries leave only when they
        /// expire.
        /// </summary>
        private static MemoryCache _apiCache = new MemoryCache("apiKeyCache");
        private static MemoryCache _usersCache = new MemoryCache("usersCache");

        public string ClientId => _clientId;

        public IClientSessionManager SessionManager { get; internal set; }

        public Guid SessionId => _callContext.SessionId;

        /// <summary>
        /// Used by the overloads that take no cacheDuration, so entries expire two hours after they
        /// are written.
        /// </summary>
        readonly TimeSpan _defaultCacheDuration = TimeSpan.FromHours(2);

        /// <summary>
        /// Keys are resolved through GetUri. The entries containing {0} are string.Format
        /// templates, filled with a role id or a security stamp. The field is per instance and is
        /// registered into this instance's RequestConfig.
        /// </summary>
        private Dictionary<string, string> API_URIS = new Dictionary<string, string>()
        {
            {"Token", $"/token"},
            {"Discovery", "api/service-discovery"},
            {"ApiKey", "api/v1.0/apikeys"},
            {"Users", "api/v1.0/users" },
            {"GetRoleUsers", "api/v1.0/roles/{0}/users" },
            {"GetCurrentUserInfo" , "api/v1.0/users/current"},
            {"GetUserContext", "api/v1.0/users/current/context"},
            {"VerifyStamp", "api/v1.0/users/verifystamp/{0}"}
        };

        /// <summary>
        /// A missing retry policy falls back to NoRetryPolicy and a missing handler to
        /// RequestHandler, so both are always non-null after construction.
        /// </summary>
        public AuthenticationServiceClient(AuthenticationClientOptions options)
        {
            Guard.ArgumentNotNull(options, nameof(options));

            _clientId = options.ClientId;
            _retryPolicy = options.RetryPolicy ?? new NoRetryPolicy();
            _callContext = new RequestConfig(options.ServiceBaseUrl);
            _callContext.AddApiUris(API_URIS);
            _callContext.ThumbPrint = options.ThumbPrint;
            _callContext.AccessToken = options.UserContext?.AccessToken;
            _handler = options.RequestHandler ?? new RequestHandler();

            //create default session manager, if no session manager provided
            SessionManager = options.SessionMgr;
            // Only the default manager created here is subscribed to OnSessionUpdated. A manager
            // passed in through options is used as is, and its update events do not reach this
            // client's tokens.
            if (SessionManager == null)
            {
                SessionManager = new DefaultClientSessionManager(this);
                SessionManager.OnSessionUpdated += OnSessionUpdated;
            }

            //if usercontext is provided; save it as a session
            if (options.UserContext != null)
            {
                // Registers the supplied user context as a session right away and makes it
                // current, so RetrieveTokenAsync and EnsureAuthenticated work without calling
                // AuthenticateAsync first.
                _callContext.SessionId = SessionManager.Add(new AccessToken()
                {
                    Token = options.UserContext.AccessToken,
                    ClientId = options.UserContext.ClientId,
                    RefreshToken = options.UserContext.RefreshToken,
                    Expiry = options.UserContext.AccessTokenExpiryUtc
                });
            }
        }

        [Obsolete("Please use AuthenticationServiceClient(AuthenticationClientOptions options) instead")]
        public AuthenticationServiceClient(string clientId, Uri serviceBaseUrl, string thumbPrint = null, IClientSessionManager sessionMgr = null) : this(new AuthenticationClientOptions(serviceBaseUrl, clientId) { ThumbPrint = thumbPrint, SessionMgr = sessionMgr })
        { }

        [Obsolete("Please use AuthenticationServiceClient(AuthenticationClientOptions options) instead")]
        public AuthenticationServiceClient(string clientId, Uri serviceBaseUrl, IUserContextProvider userContext, string thumbPrint = null, IClientSessionManager sessionMgr = null) :
            this(new AuthenticationClientOptions(serviceBaseUrl, clientId) { UserContext = userContext, ThumbPrint = thumbPrint, SessionMgr = sessionMgr })
        {
        }

        /// <summary>
        /// Leaves SessionManager null. EnsureAuthenticated then passes only when the handler is an
        /// AppSessionAwareRequestHandler, and AuthenticateAsync stores tokens without creating a
        /// session.
        /// </summary>
        [Obsolete("Please use AuthenticationServiceClient(AuthenticationClientOptions options) instead")]
        internal AuthenticationServiceClient(string clientId, RequestConfig serviceContext, IRequestHandler handler)
        {
            Guard.ArgumentNotNull(serviceContext, "serviceContext");
            Guard.ArgumentNotNullOrEmptyString(clientId, "clientId");
            _clientId = clientId;
            _callContext = serviceContext;
            _callContext.AddApiUris(API_URIS);
            _retryPolicy = new NoRetryPolicy();
            _handler = handler;

            if (_handler == null)
            {
                _handler = new RequestHandler();
            }
        }

        /// <summary>
        /// A default (all-zero) session id means no session was ever created, and the call throws.
        /// Otherwise the session manager's EnsureAsync supplies the token for the current session.
        /// </summary>
        public async Task<IAccessToken> RetrieveTokenAsync()
        {
            if (SessionId == default(Guid))
            {
                throw new InvalidOperationException("You must authenticate successfully (using AuthenticateAsync) before retrieving a token or instantiate client with userContext constructor overload");
            }
            return await SessionManager.EnsureAsync(SessionId).ConfigureAwait(false);
        }

        /// <summary>
        /// Posts an OAuth password grant as URL-encoded form fields to the Token endpoint, sending
        /// the thumbprint stored in the request config.
        /// </summary>
        public async Task<IAccessToken> AuthenticateAsync(string userName, string password, string thumbPrint = null)
        {
            Guard.ArgumentNotNullOrEmptyString(userName, "userName");
            Guard.ArgumentNotNullOrEmptyString(password, "password");
            var nameValueCollection = new Dictionary<string, string>();
            nameValueCollection[OAuthConstant.CLIENT_ID] = _clientId;
            nameValueCollection["username"] = userName;
            nameValueCollection["password"] = password;
            nameValueCollection[OAuthConstant.GRANT_TYPE] = OAuthConstant.GRANT_TYPE_PASSWORD;
            var url = new Uri(_callContext.GetUri("Token").ToString());
            var formContent = new FormUrlEncodedContent(nameValueCollection);
            var httpRequest = new Cloud.Core.Web.Request(url) { Method = HttpMethod.Post, ThumbPrint = _callContext.ThumbPrint, Content = formContent };
            var httpResponse = await _handler.ExecuteAsync<string>(httpRequest, _retryPolicy).ConfigureAwait(false);
            // ThrowOnError raises on a failed response before parsing. When the login fails, the
            // stored tokens, the session and the caches stay unchanged.
            httpResponse.ThrowOnError();
            IAccessToken response = new OAuthResponse(httpResponse.ContentString);
            response.ClientId = _clientId;

            // Stores the new tokens so that every later request from this instance carries the new
            // login.
            _callContext.AccessToken = response.Token;
            _callContext.RefreshToken = response.RefreshToken;

            if (SessionManager != null)
            {
                // Each successful login adds a new session and makes it current. Any earlier
                // sessions stay in the manager.
                _callContext.SessionId = SessionManager.Add(response);
            }

            //AuthenticationServiceClient instance is tied to each consumer of the ServiceBus; Therefore, clearing the cache will create new HTTP GET calls
            _usersCache.ToList().ForEach(a => _usersCache.Remove(a.Key));

            return response;
        }

        /// <summary>
        /// Uses this client's own client id for the refresh grant.
        /// </summary>
        public Task<IAccessToken> RefreshAsync(string refreshToken)
        {
            return RefreshAsync(refreshToken, _clientId);
        }

        /// <summary>
        /// An empty clientId falls back to _clientId. The second guard then throws only when both
        /// are empty.
        /// </summary>
        public async Task<IAccessToken> RefreshAsync(string refreshToken, string clientId)
        {
            Guard.ArgumentNotNullOrEmptyString(refreshToken, "refreshToken");
            var nameValueCollection = new Dictionary<string, string>();

            if (string.IsNullOrEmpty(clientId))
                clientId = _clientId;

            Guard.ArgumentNotNullOrEmptyString(clientId, "clientId");
            nameValueCollection[OAuthConstant.CLIENT_ID] = clientId;
            nameValueCollection[OAuthConstant.REFRESH_TOKEN] = refreshToken;
            nameValueCollection[OAuthConstant.GRANT_TYPE] = OAuthConstant.GRANT_TYPE_REFRESH;
            var url = new Uri(_callContext.GetUri("Token").ToString());
            var formContent = new FormUrlEncodedContent(nameValueCollection);
            var httpRequest = new Core.Web.Request(url) { Method = HttpMethod.Post, ThumbPrint = _callContext.ThumbPrint, Content = formContent };
            var httpResponse = await _handler.ExecuteAsync<string>(httpRequest, _retryPolicy).ConfigureAwait(false);
            httpResponse.ThrowOnError();
            // The returned token is tagged with the client id that was actually sent, which may
            // differ from _clientId.
            IAccessToken response = new OAuthResponse(httpResponse.ContentString);
            response.ClientId = clientId;

            _callContext.AccessToken = response.Token;
            _callContext.RefreshToken = response.RefreshToken;

            if (SessionManager != null)
            {
                // The session that owns the old refresh token is updated in place. A new session
                // is added and made current only when none matches. The in-place update leaves
                // _callContext.SessionId unchanged.
                var existingSessionId = SessionManager.FindByRefreshTokenValue(refreshToken);
                if (existingSessionId == Guid.Empty)
                {
                    _callContext.SessionId = SessionManager.Add(response);
                }
                else
                {
                    SessionManager.Update(existingSessionId, response);
                }
            }

            return response;
        }

        /// <summary>
        /// Fetches the service catalog and returns it keyed by service name.
        /// </summary>
        public async Task<IDictionary<string, IServiceLocation>> DiscoverServicesAsync()
        {
            EnsureAuthenticated();
            var request = new Cloud.Core.Web.Request(new Uri(_callContext.GetUri("Discovery").ToString()))
            {
                Authorization = _callContext.AccessToken,
                SessionId = _callContext.SessionId,
                Method = HttpMethod.Get,
                ThumbPrint = _callContext.ThumbPrint
            };
            // This await has no ConfigureAwait(false), unlike the other requests, so it resumes on
            // the caller's context.
            var httpResponse = await _handler.ExecuteAsync<string>(request, _retryPolicy);
            httpResponse.ThrowOnError();
            return ParseDiscoveryJson(httpResponse.ContentString);
        }

        #region API Key

        public async Task<ApplicationDTO> GetAppFromApiKeyAsync(string apiKey)
        {
            return await GetAppFromApiKeyAsync(apiKey, _defaultCacheDuration).ConfigureAwait(false);
        }

        /// <summary>
        /// An empty key returns null without making a request. Found and not-found answers are both
        /// cached: an unknown key is stored as ApplicationDTO.Empty and recognised by its Name, so
        /// repeat lookups skip the request until the entry expires.
        /// </summary>
        public async Task<ApplicationDTO> GetAppFromApiKeyAsync(string apiKey, TimeSpan cacheDuration)
        {
            if (string.IsNullOrEmpty(apiKey))
                return null;

            EnsureAuthenticated();

            if (_apiCache.Contains(apiKey))
            {
                var application = (ApplicationDTO)_apiCache.Get(apiKey);
                // A cache hit returning ApplicationDTO.Empty's name is reported as null, the same
                // as a fresh not-found answer.
                if (application.Name == ApplicationDTO.Empty.Name)
                {
                    //API call was made and the API Key was not found
                    return null;
                }

                return application;
            }

            // The body is "=" followed by the key, sent as a plain string with a form content
            // type, so the key is not URL-encoded here.
            var apiContent = new StringContent($"={apiKey}");
            var apiRequest = new Cloud.Core.Web.Request(new Uri(_callContext.GetUri("ApiKey").ToString()))
            {
                Authorization = _callContext.AccessToken,
                SessionId = _callContext.SessionId,
                Method = HttpMethod.Post,
                ThumbPrint = _callContext.ThumbPrint,
                ContentType = "application/x-www-form-urlencoded",
                Content = apiContent
            };
            var httpResponse = await _handler.ExecuteAsync<string>(apiRequest, _retryPolicy).ConfigureAwait(false);
            httpResponse.ThrowOnError();
            var app = JsonConvert.DeserializeObject<ApplicationDTO>(httpResponse.ContentString);

            // A successful response with a null body is treated the same as an unknown key.
            if (app == null) //added to mock API for cases where HTTP OK status return a null content
                app = ApplicationDTO.Empty;

            // MemoryCache.Add leaves an existing entry in place, for example when a parallel call
            // cached the same key first. The expiry is absolute: with the default duration the
            // entry expires two hours after this line runs.
            _apiCache.Add(new CacheItem(apiKey, app), new CacheItemPolicy { AbsoluteExpiration = DateTimeOffset.Now.Add(cacheDuration) });

            if (app.Name == ApplicationDTO.Empty.Name) //API call was made and the API Key was not found
                return null;

            return app;
        }

        #endregion API Key

        #region User

        public async Task<UserDTO> GetUserAsync(Guid userId)
        {
            return await GetUserAsync(userId, _defaultCacheDuration).ConfigureAwait(false);
        }

        /// <summary>
        /// Users are cached under the id's string form. Current-user entries carry a prefix, so the
        /// two kinds of key do not collide.
        /// </summary>
        public async Task<UserDTO> GetUserAsync(Guid userId, TimeSpan cacheDuration)
        {
            var strUserId = userId.ToString();

            EnsureAuthenticated();

            if (_usersCache.Contains(strUserId))
            {
                return (UserDTO)_usersCache.Get(strUserId);
            }

            // The id is appended as a path segment, giving a URL such as
            // .../api/v1.0/users/<guid>.
            var fullUrl = string.Format("{0}/{1}", _callContext.GetUri("Users"), userId);
            var request = new Cloud.Core.Web.Request(new Uri(fullUrl))
            {
                Authorization = _callContext.AccessToken,
                SessionId = _callContext.SessionId,
                Method = HttpMethod.Get,
                ThumbPrint = _callContext.ThumbPrint
            };
            var httpResponse = await _handler.ExecuteAsync<string>(request, _retryPolicy).ConfigureAwait(false);
            httpResponse.ThrowOnError();

            var user = JsonConvert.DeserializeObject<UserDTO>(httpResponse.ContentString);
            // Add keeps any entry already cached under this id rather than replacing it.
            _usersCache.Add(new CacheItem(strUserId, user), new CacheItemPolicy { AbsoluteExpiration = DateTimeOffset.Now.Add(cacheDuration) });

            return user;
        }

        public async Task<UserDTO> GetCurrentUserAsync()
        {
            return await GetCurrentUserAsync(_defaultCacheDuration).ConfigureAwait(false);
        }

        /// <summary>
        /// The cache key includes the session id, for example CURRENT_USER_&lt;session guid&gt;, so
        /// each session caches its own user. Set overwrites any existing entry.
        /// </summary>
        public async Task<UserDTO> GetCurrentUserAsync(TimeSpan cacheDuration)
        {
            EnsureAuthenticated();

            var currentUserKey = $"{CURRENT_USER_CACHE_KEY}_{SessionId}";
            if (_usersCache.Contains(currentUserKey))
            {
                return (UserDTO)_usersCache.Get(currentUserKey);
            }

            var userUri = _callContext.GetUri("GetCurrentUserInfo");
            var request = new Cloud.Core.Web.Request(userUri)
            {
                Authorization = _callContext.AccessToken,
                SessionId = _callContext.SessionId,
                Method = HttpMethod.Get,
                ThumbPrint = _callContext.ThumbPrint
            };
            var httpResponse = await _handler.ExecuteAsync<string>(request, _retryPolicy).ConfigureAwait(false);
            httpResponse.ThrowOnError();

            var user = JsonConvert.DeserializeObject<UserDTO>(httpResponse.ContentString);

            _usersCache.Set(new CacheItem(currentUserKey, user), new CacheItemPolicy { AbsoluteExpiration = DateTimeOffset.Now.Add(cacheDuration) });
            return user;
        }

        public async Task<UserContextDTO> GetUserContextAsync()
        {
            return await GetUserContextAsync(_defaultCacheDuration).ConfigureAwait(false);
        }

        /// <summary>
        /// Each call sends a request, and the context is neither read from nor written to a cache.
        /// </summary>
        public async Task<UserContextDTO> GetUserContextAsync(TimeSpan cacheDuration)
        {
            EnsureAuthenticated();

            var userContextUri = _callContext.GetUri("GetUserContext");
            var request = new Cloud.Core.Web.Request(userContextUri)
            {
                Authorization = _callContext.AccessToken,
                SessionId = _callContext.SessionId,
                Method = HttpMethod.Get,
                ThumbPrint = _callContext.ThumbPrint
            };
            var httpResponse = await _handler.ExecuteAsync<string>(request, _retryPolicy).ConfigureAwait(false);
            httpResponse.ThrowOnError();

            return JsonConvert.DeserializeObject<UserContextDTO>(httpResponse.ContentString);
        }

        public async Task<List<UserDTO>> GetUsersInRole(Guid roleId)
        {
            EnsureAuthenticated();

            // The role id fills the {0} placeholder of the resolved URI string, giving a URL such
            // as .../roles/<guid>/users.
            var fullUrl = string.Format(_callContext.GetUri("GetRoleUsers").ToString(), roleId);
            var request = new Cloud.Core.Web.Request(new Uri(fullUrl))
            {
                Authorization = _callContext.AccessToken,
                SessionId = _callContext.SessionId,
                Method = HttpMethod.Get,
                ThumbPrint = _callContext.ThumbPrint
            };
            var httpResponse = await _handler.ExecuteAsync<string>(request, _retryPolicy).ConfigureAwait(false);
            httpResponse.ThrowOnError();

            return JsonConvert.DeserializeObject<List<UserDTO>>(httpResponse.ContentString);
        }

        public async Task<bool> IsValidSecurityStamp(string securityStamp)
        {
            EnsureAuthenticated();

            // The security stamp fills the {0} path placeholder. The response body is read as a
            // JSON boolean.
            var fullUrl = string.Format(_callContext.GetUri("VerifyStamp").ToString(), securityStamp);
            var request = new Cloud.Core.Web.Request(new Uri(fullUrl))
            {
                Authorization = _callContext.AccessToken,
                SessionId = _callContext.SessionId,
                Method = HttpMethod.Get,
                ThumbPrint = _callContext.ThumbPrint
            };
            var httpResponse = await _handler.ExecuteAsync<string>(request, _retryPolicy).ConfigureAwait(false);
            httpResponse.ThrowOnError();

            return JsonConvert.DeserializeObject<bool>(httpResponse.ContentString);
        }

        #endregion

        /// <summary>
        /// Virtual so that subclasses can react to token changes. It is raised only from
        /// OnSessionUpdated and EnsureAuthenticated.
        /// </summary>
        protected virtual void OnTokenRefreshed(IAccessToken accessToken)
        {
            TokenRefreshed?.Invoke(this, new TokenRefreshedEventArgs(accessToken));
        }

        /// <summary>
        /// If we updated Session then check if its
        ///  current session id (if any). Update it and Notify
        /// </summary>
        /// <param name="source"></param>
        /// <param name="args"></param>
        private void OnSessionUpdated(object source, ClientSessionUpdateArgs args)
        {
            // Only updates to this client's current session replace the stored tokens and raise
            // TokenRefreshed. Updates to any other session are ignored.
            if (this.SessionId == args.SessionId)
            {
                _callContext.AccessToken = args.NewSession.Token;
                _callContext.RefreshToken = args.NewSession.RefreshToken;
                OnTokenRefreshed(args.NewSession);
            }
        }

        /// <summary>
        /// Parse the discovery json
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        private IDictionary<string, IServiceLocation> ParseDiscoveryJson(string json)
        {
            //example: {"serviceCatalog" : [ {"name" : "auth-service","version": "3.0","url":"https://www.example.com"},{"name" : "drive-service","version": "2.0","url":"https://www.example.com"}]}
            var locations = JObject.Parse(json)["serviceCatalog"].Children().ToList();
            // Each element of the serviceCatalog array becomes a ServiceLocation keyed by its
            // name. Dictionary.Add throws if two entries share a name.
            var results = new Dictionary<string, IServiceLocation>();

            foreach (var location in locations)
            {
                var result = JsonConvert.DeserializeObject<ServiceLocation>(location.ToString());
                results.Add(result.Name, result);
            }

            return results;
        }

        /// <summary>
        /// Passes when a current session exists, after bringing the stored tokens up to date. With
        /// no manager or no session, it throws unless the handler is an
        /// AppSessionAwareRequestHandler.
        /// </summary>
        private void EnsureAuthenticated()
        {
            if (SessionManager != null)
            {
                var sessionId = SessionId;
                if (sessionId != Guid.Empty)
                {
                    // Blocks on the async session check so this method can stay synchronous; the
                    // returned token replaces the stored tokens when it differs from them.
                    var accessToken = SessionManager.EnsureAsync(sessionId).ConfigureAwait(false).GetAwaiter().GetResult();
                    // A null token, or one equal to the stored token, leaves the tokens alone and
                    // raises no event. The method still returns without throwing.
                    if (accessToken != null && accessToken.Token != _callContext.AccessToken)
                    {
                        _callContext.AccessToken = accessToken.Token;
                        _callContext.RefreshToken = accessToken.RefreshToken;
                        OnTokenRefreshed(accessToken);
                    }
                    return;
                }
            }

            if (!(_handler is AppSessionAwareRequestHandler))
            {
                throw new InvalidOperationException("You must first construct the AuthenticationServiceClient with valid access token information " +
                                                    "or authenticate successfully using AuthenticateAsync.");
            }
        }
    }

    /// <summary>
    /// Form field names and grant-type values sent to the Token endpoint. GRANT_TYPE_REFRESH and
    /// REFRESH_TOKEN hold the same string but are used as a value and as a field name respectively.
    /// </summary>
    internal class OAuthConstant
    {
        public const string THUMB_PRINT = "59154182760F3B3794D2C2DAB899502DE3DC0C21";
        public const string ACCESS_TOKEN = "access_token";
        public const string GRANT_TYPE_PASSWORD = "password";
        public const string GRANT_TYPE_REFRESH = "refresh_token";
        public const string REFRESH_TOKEN = "refresh_token";
        public const string EXPIRES_IN = "expires_in";
        public const string CLIENT_ID = "client_id";
        public const string USERNAME = "username";
        public const string PASSWORD = "password";
        public const string GRANT_TYPE = "grant_type";
    }

    /// <summary>
    /// Filled by ParseDiscoveryJson from each catalog entry, with the name, version and url
    /// properties matched to these properties by Json.NET.
    /// </summary>
    public class ServiceLocation : IServiceLocation
    {
        public string Version { get; set; }
        public Uri Url { get; set; }
        public string Name { get; set; }
    }
}
