/*
 * Wraps another request handler and puts a session access token on each request before passing it
 * on. Every ExecuteAsync overload ends in one of the two overloads that take a token, and each of
 * those resolves the session through the session manager using the fixed session id, copies its
 * AccessToken into request.Authorization, and then calls the matching overload on the inner
 * handler. Authorize events raised by the inner handler are re-raised through this wrapper's own
 * event, so subscribers attach here.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Brabefen.Cloud.Core.Server.Interfaces.Utilities;
namespace Brabefen.Cloud.Core.Server.Interfaces
{
    /// <summary>
    /// This was the functionality that used to automatically authorize client requests in earlier versions.
    /// As of version 5.0, the functionality is now replaced with TokenAwareRequestHandler from which the client code should migrate to as soon as possible.
    /// </summary>
    /// [Deprecated]
    [Obsolete("AppSessionAwareRequestHandler is obsolute. Use TokenAwareRequestHandler instead.")]
    public class AppSessionAwareRequestHandler: IRequestHandler
    {
        #region Private fields

        /// <summary>
        /// Every execution is delegated to this handler once authorization is done.
        /// </summary>
        private IRequestHandler _innerHandler;
        private IAppLocalSessionManager _sessionMgr;
        /// <summary>
        /// Identifies the session whose token is attached; the constructor checks it against the
        /// default value.
        /// </summary>
        private Guid _sessionId;
        
        #endregion

        #region Constructor

        public AppSessionAwareRequestHandler(IRequestHandler handler, Guid sessionId, IAppLocalSessionManager sessionMgr)
        {
            Guard.ArgumentNotNull(handler, "handler");
            _innerHandler = handler;
            // With this subscription, authorize events from the inner handler reach this class's
            // subscribers.
            _innerHandler.OnAuthorize += InnerHandler_OnAuthorize;

            Guard.ArgumentNotNull(sessionMgr, "sessionMgr");
            _sessionMgr = sessionMgr;

            Guard.ArgumentNotDefaultValue(sessionId, "sessionId");
            _sessionId = sessionId;
        }

        private void InnerHandler_OnAuthorize(object sender, OnAuthorizeEventArgs args)
        {
            // The sender is passed on unchanged rather than replaced with this wrapper.
            this.OnAuthorize?.Invoke(sender, args);
        }

        #endregion

        #region Events

        public event OnAuthorizeHandler OnAuthorize;

        #endregion
        #region Methods

        #pragma warning disable CS1998 // The async method lacks 'await' operators and will run synchronously.

        public async Task<IResponse<T>> ExecuteAsync<T>(IRequest request) where T : class
        {
            return await this.ExecuteAsync<T>(request, CancellationToken.None).ConfigureAwait(false);
        }

        public async Task<IResponse<T>> ExecuteAsync<T>(IRequest request, CancellationToken cancellationToken) where T : class
        {
            // Authorization must finish first, so the inner handler receives the request with the
            // session token already set.
            await AuthorizeRequestAsync(request).ConfigureAwait(false);
            return await _innerHandler.ExecuteAsync<T>(request, cancellationToken).ConfigureAwait(false);
        }

        public async Task<IResponse<T>> ExecuteAsync<T>(IRequest request, IRetryPolicy retryPolicy) where T : class
        {
            return await this.ExecuteAsync<T>(request, retryPolicy, CancellationToken.None).ConfigureAwait(false);
        }

        public async Task<IResponse<T>> ExecuteAsync<T>(IRequest request, IRetryPolicy retryPolicy, CancellationToken cancellationToken) where T : class
        {
            await AuthorizeRequestAsync(request).ConfigureAwait(false);
            return await _innerHandler.ExecuteAsync<T>(request, retryPolicy, cancellationToken).ConfigureAwait(false);
        }
        #pragma warning restore CS1998 // The async method lacks 'await' operators and will run synchronously.

        /// <summary>
        /// Asks the manager for the session on every call, so each request gets the token the
        /// manager returns at that moment, not one cached here.
        /// </summary>
        private async Task AuthorizeRequestAsync(IRequest request)
        {
            // If either is absent, the request is passed on unchanged.
            if (_sessionMgr != null && _sessionId != Guid.Empty)
            {
                var session = await _sessionMgr.EnsureSessionAsync(_sessionId).ConfigureAwait(false);
                request.Authorization = session.AccessToken;
            }           
        }
        #endregion
    }
}
