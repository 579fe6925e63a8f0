/*
 * Retry context and computed delay offered to a handler, with Result for a replacement delay.
 */
using System;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
	public class OnOverrideDelayEventArgs : EventArgs
	{
		public Exception Exception;

		public bool IsThrottled;

		public int RetryNumber;

		public int RetryCount;

		public TimeSpan ComputedDelay;

		/// <summary>
		/// The constructor does not set this, so it stays TimeSpan.Zero unless a handler assigns
		/// it.
		/// </summary>
		public TimeSpan Result;

		public OnOverrideDelayEventArgs(Exception exception, bool isThrottled, int retryNumber, int retryCount, TimeSpan computedDelay) 
		{ 
			Exception = exception;
			IsThrottled = isThrottled;
			RetryNumber = retryNumber;
			RetryCount = retryCount;
			ComputedDelay = computedDelay;
		}

	}
}
