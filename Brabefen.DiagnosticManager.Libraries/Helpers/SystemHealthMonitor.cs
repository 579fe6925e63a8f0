using Brabefen.DiagnosticManager.Libraries.Entity;

namespace Brabefen.DiagnosticManager.Libraries.Helpers
{
    /// <summary>Holds the retry and delay options the service's health checks run with.</summary>
    public static class SystemHealthMonitor
    {
        public static RetryAndDelayOptions Options { get; private set; }

        public static void Initialize(RetryAndDelayOptions options)
        {
            Options = options;
        }
    }
}
