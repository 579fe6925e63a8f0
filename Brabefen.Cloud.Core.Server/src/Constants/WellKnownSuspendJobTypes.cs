/*
 * Type strings naming why a job is suspended: a daily limit or a service failure.
 */
namespace Brabefen.Cloud.Core.Server.Constants
{
    public class WellKnownSuspendJobTypes
    {
        public const string DailyLimitExceeded = "DailyLimitExceeded";
        public const string SERVICE_FAILED = "ServiceFailed";
    }
}
