/*
 * Runs the given work once, with no delay, retry or error handling. Each Execute call stamps a
 * fresh operation id before invoking, so CurrentOperationId names the latest run and
 * CurrentRetryNumber stays 0.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Brabefen.Cloud.Core.Server.Interfaces.Utilities
{
    /// <summary>
    /// Retry policy that runs each operation exactly once; a failure reaches the caller unchanged.
    /// </summary>
    public class NoRetryPolicy : IRetryPolicy
    {
        /// <summary>
        /// Guid.Empty until the first Execute call.
        /// </summary>
        private Guid _operationId = Guid.Empty;

        public int CurrentRetryNumber => 0;

        public Guid CurrentOperationId => _operationId;

        // Never raised: nothing is retried.
        public event OnBeforeRetryHandler OnBeforeRetry { add { } remove { } }
        /// <summary>
        /// The add and remove accessors discard the handler, so subscribing keeps no reference to
        /// the subscriber.
        /// </summary>
        public event EventHandler<OnIsTransientEventArgs> OnIsTransient { add { } remove { } }
        public event EventHandler<OnIsThrottledEventArgs> OnIsThrottled { add { } remove { } }
        public event EventHandler<OnOverrideDelayEventArgs> OnOverrideDelay { add { } remove { } }

        public Task<TResult> ExecuteAsync<TResult>(Func<Task<TResult>> taskFunc)
        {
            return ExecuteAsync(taskFunc, CancellationToken.None);
        }

        public Task<TResult> ExecuteAsync<TResult>(Func<Task<TResult>> taskFunc, CancellationToken cancellationToken)
        {
            _operationId = Guid.NewGuid();
            // The token is checked only here, before the work starts. It is not passed to
            // taskFunc, so cancelling later does not stop a running task.
            cancellationToken.ThrowIfCancellationRequested();
            return taskFunc();
        }

        public void Execute(Action action)
        {
            _operationId = Guid.NewGuid();
            action();
        }

        public Task ExecuteAsync(Func<Task> action)
        {
            _operationId = Guid.NewGuid();
            return action();
        }

        public TResult Execute<TResult>(Func<TResult> action)
        {
            _operationId = Guid.NewGuid();
            return action();
        }
    }
}
