/*
 * Outcome of a health check: a disposition plus an optional retry delay. The three factory methods
 * each set a disposition, while the public constructor alone leaves Disposition at its enum
 * default.
 */
using System;

namespace Brabefen.Cloud.Core.Server.Utilities
{

    public sealed class HealthCheckResult
    {
        public HealthCheckResult(TimeSpan? retryAfter = null)
        {
            RetryAfter = retryAfter;
        }
        /// <summary>
        /// Null means no retry delay was given.
        /// </summary>
        public TimeSpan? RetryAfter { get; set; }
        public HealthDisposition Disposition { get; set; }
        public static HealthCheckResult Healthy(TimeSpan? retryAfter = null)
        {
            return new HealthCheckResult(retryAfter) { Disposition = HealthDisposition.Healthy };
        }
        public static HealthCheckResult Unhealthy(TimeSpan? retryAfter = null)
        {
            return new HealthCheckResult(retryAfter) { Disposition = HealthDisposition.UnHealthy };
        }
        public static HealthCheckResult Failed(TimeSpan? retryAfter = null)
        {
            return new HealthCheckResult(retryAfter) { Disposition = HealthDisposition.CheckFailed };
        }
    }
}
