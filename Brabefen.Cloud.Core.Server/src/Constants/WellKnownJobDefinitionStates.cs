/*
 * Job definition states as string constants, each equal to its own field name.
 */
namespace Brabefen.Cloud.Core.Server.Constants
{
    public static class WellKnownJobDefinitionStates
    {
        public const string New = "New";
        public const string Scheduled = "Scheduled";
        public const string Historical = "Historical";
    }
}
