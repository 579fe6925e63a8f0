/*
 * Error text for a call to the metrics endpoint that could not complete.
 */
namespace Brabefen.Cloud.Core.Server.Constants
{
    public class WellKnownPlatformErrorMessage
    {
        public const string METRIC_SERVICE_FAILED_ERROR_MESSAGE = "Error: Could not complete call to Metrics end point.";
    }
}
