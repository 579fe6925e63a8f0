/*
 * Fixed string used as the default resume bookmark name.
 */
namespace Brabefen.Cloud.Core.Server.Constants
{
    public class WellKnownOrchestrationValues
    {
        public const string DefaultResumeBookmarkName = "DEFAULT_RESUME_BOOKMARK";
    }
}
