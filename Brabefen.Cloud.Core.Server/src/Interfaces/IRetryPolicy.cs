using System;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
	/// <summary>
	/// Contract for running delegates under retry, with events that let callers classify failures
	/// and adjust delays.
	/// </summary>
	public interface IRetryPolicy
	{
		/// <summary>
		///     Initiate the retry policy for an action that returns a task
		/// </summary>
		/// <param name="taskFunc"></param>
		/// <returns></returns>
		Task<TResult> ExecuteAsync<TResult>(Func<Task<TResult>> taskFunc);

		/// <summary>
		///     Initiate the retry policy for an action that returns a task, with cancellation
		/// </summary>
		/// <param name="taskFunc"></param>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		Task<TResult> ExecuteAsync<TResult>(Func<Task<TResult>> taskFunc, CancellationToken cancellationToken);

		/// <summary>
		///     The current retry number
		/// </summary>
		int CurrentRetryNumber { get; }

		/// <summary>
		///     The OpId of the current retry operation
		/// </summary>
		Guid CurrentOperationId { get; }

		/// <summary>
		///     Initiate the retry policy, with an action
		/// </summary>
		/// <param name="action"></param>
		/// <returns></returns>
		[DebuggerStepThrough]
		void Execute(Action action);

		/// <summary>
		///     Initiate the retry policy, with a async function
		/// </summary>
		/// <param name="action"></param>
		/// <returns></returns>
		[DebuggerStepThrough]
		Task ExecuteAsync(Func<Task> action);

		/// <summary>
		///     Initiate the retry policy, with a function
		/// </summary>
		/// <param name="action"></param>
		/// <typeparam name="TResult"></typeparam>
		/// <returns></returns>
		[DebuggerStepThrough]
		TResult Execute<TResult>(Func<TResult> action);

		/// <summary>
		/// Returns a Task, so a handler can await work before the next attempt starts.
		/// </summary>
		event OnBeforeRetryHandler OnBeforeRetry;
		/// <summary>
		/// Lets subscribers decide whether a failure counts as transient and may be retried.
		/// </summary>
		event EventHandler<OnIsTransientEventArgs> OnIsTransient;
		/// <summary>
		/// Lets subscribers mark a failure as throttling, which selects the throttle backoff range.
		/// </summary>
		event EventHandler<OnIsThrottledEventArgs> OnIsThrottled;
		/// <summary>
		/// Lets subscribers replace the computed delay before the next attempt.
		/// </summary>
		event EventHandler<OnOverrideDelayEventArgs> OnOverrideDelay;
	}
}
