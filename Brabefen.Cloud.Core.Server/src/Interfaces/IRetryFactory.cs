/*
 * Hands out IRetryPolicy instances, either by name alone or by name with an explicit retry count,
 * intervals and throttle backoff bounds.
 */
using System;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
	public interface IRetryFactory
	{
		IRetryPolicy GetRetryPolicy(string name);

		IRetryPolicy GetRetryPolicy(string name, int retryCount, TimeSpan initialInterval, TimeSpan increment,
			TimeSpan minThrottleBackoff, TimeSpan maxThrottleBackoff, TimeSpan deltaThrottleBackoff);
	}
}
