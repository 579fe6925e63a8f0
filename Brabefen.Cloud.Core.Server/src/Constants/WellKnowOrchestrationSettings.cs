/*
 * Setting names used as keys for orchestration limits: idle linger time, CPU thresholds, reply
 * counts, parallelism caps for replies, commands, leader work and jobs, and the host lock renewal
 * period.
 */
namespace Brabefen.Cloud.Core.Server.Constants
{
    public class WellKnowOrchestrationSettings
    {
        public const string IdleLingerSeconds = "IdleLingerSeconds";
        /// <summary>
        /// The constant name and the key differ; the key stored and looked up is MaxHealthyCpu.
        /// </summary>
        public const string MaxHealthyAcceptNewWorkCpu = "MaxHealthyCpu";
        public const string MaxHealthyReplyCpu = "MaxHealthyReplyCpu";
        public const string MaxHealthyReplyCount = "MaxHealthyReplyCount";
        public const string MaxReplyParallelism = "MaxReplyParallelism";
        public const string MaxCommandParallelism = "MaxCommandParallelism";
        public const string MaxLeaderReplyParallelism = "MaxLeaderReplyParallelism";
        public const string MaxLeaderCommandParallelism = "MaxLeaderCommandParallelism";
        public const string MaxJobsParallelism = "MaxJobsParallelism";
        public const string HostLockRenewalPeriodInMinutes = "HostLockRenewalPeriodInMinutes";
    }
}
