/*
 * Wraps another token provider and adds a repeating timer that requests a token by itself after an
 * interval with no requests, one day by default. Each successful RetrieveTokenAsync restarts the
 * timer, so a forced request happens only after a full idle interval. Event subscriptions pass
 * through to the inner provider, and disposing releases the timer.
 */
using Brabefen.Cloud.Core.Interfaces;
using Brabefen.Cloud.Core.Server.Interfaces;
using Brabefen.Cloud.Core.Server.Interfaces.Client;
using Brabefen.Cloud.Core.Server.Interfaces.Utilities;
using System;
using System.Threading.Tasks;
using System.Timers;

namespace Brabefen.Cloud.Client
{
    public class TokenProviderWithKeepAlive : ITokenProvider, IDisposable
    {
        private readonly ITokenProvider _tokenProvider;
        private readonly ITraceEventProvider _logger;
        private System.Timers.Timer _forcedRefreshTimer;
        private const int _forcedRefreshTokenIntervalInMilliseconds = 24 * 60 * 60 * 1000; // Once a day or 86,400,000 milliseconds
        private bool disposedValue;

        public TokenProviderWithKeepAlive(ITokenProvider tokenProvider, ITraceEventProvider logger, int forcedRefreshTokenRenewalIntervalInMilliseconds = _forcedRefreshTokenIntervalInMilliseconds)
        {
            Guard.ArgumentNotNull(tokenProvider, "tokenProvider");
            Guard.ArgumentNotNull(logger, "logger");
            _tokenProvider = tokenProvider;
            _logger = logger;
            InitializeForcedRefreshTimer(forcedRefreshTokenRenewalIntervalInMilliseconds);
        }

        internal void InitializeForcedRefreshTimer(int forcedRefreshTokenRenewalIntervalInMiliSeconds)
        {
            // AutoReset makes the timer fire again every interval until it is disposed.
            // System.Timers.Timer rejects an interval of zero or less.
            _forcedRefreshTimer = new System.Timers.Timer(forcedRefreshTokenRenewalIntervalInMiliSeconds)
            {
                AutoReset = true
            };
            _forcedRefreshTimer.Start();
            _forcedRefreshTimer.Elapsed += Timer_Elapsed;
        }

        /// <summary>
        /// Runs on a thread-pool thread and blocks on RetrieveTokenAsync, which also restarts the
        /// countdown. A failure is logged, then rethrown wrapped in ForcedRefreshException.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _logger.TraceWarning("Started forced refresh token renewal");
            try
            {
                RetrieveTokenAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                _logger.TraceError(new ApplicationException("An error occurred while renewing token", ex));
                throw new ForcedRefreshException("An error occurred while forced refresh token renewal", ex);
            }

            _logger.TraceWarning("Completed forced refresh token renewal");
        }

        #region ITokenProvider implementation

        public event EventHandler<TokenRefreshedEventArgs> TokenRefreshed
        {
            add => _tokenProvider.TokenRefreshed += value;
            remove => _tokenProvider.TokenRefreshed -= value;
        }

        public async Task<IAccessToken> RetrieveTokenAsync()
        {
            var token = await _tokenProvider.RetrieveTokenAsync().ConfigureAwait(false);
            // Stop followed by Start resets the countdown to the full interval. When the inner
            // call throws, this line is never reached and the running countdown is left as it was.
            _forcedRefreshTimer.Stop();
            _forcedRefreshTimer.Start();

            return token;
        }

        #endregion ITokenProvider implementation

        #region IDisposable

        /// <summary>
        /// disposedValue turns repeat calls into no-ops. The timer is released only on the Dispose
        /// path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _forcedRefreshTimer?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable
    }
}
