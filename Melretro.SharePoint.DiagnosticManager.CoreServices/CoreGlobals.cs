/*
 * Holds the collection service's settings as static properties shared by the whole process, with
 * no validation or locking. Until they are assigned they hold the type defaults: null, 0 or false.
 * Repository reads the host, the database and the command timeout each time it builds a connection
 * string, so a later change affects the next connection.
 */
using Brabefen.DiagnosticManager.Libraries.Entity;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices
{
    /// <summary>
    /// The collection service's settings, set once at start from the .config file and read by the engine.
    /// </summary>
    public static class CoreGlobals
    {
        /// <summary>
        /// Also the name Repository creates on the server when no database of that name exists.
        /// </summary>
        public static string RepositoryDatabase { get; set; }
        public static string RepositoryHost { get; set; }
        public static int CollectionService_DefaultTcpPort { get; set; }
        public static int CollectionService_DefaultTcpPortSecure { get; set; }
        public static int CollectionService_MaxJobThreads { get; set; }
        public static int CollectionService_MaxServerPerfThreads { get; set; }
        public static int CollectionService_JobTimeout { get; set; }
        public static int CollectionService_DBFragmentationTimeout { get; set; }
        public static int CollectionService_SharePointObjectJobTimeout { get; set; }
        public static int CollectionService_AddFarmTimeout { get; set; }
        /// <summary>
        /// Used as the repository command timeout; a value of zero or less gives 30 instead.
        /// </summary>
        public static int CollectionService_SqlCommandTimeout { get; set; }
        public static int WebServiceTimeout { get; set; }
        /// <summary>In milliseconds.</summary>
        public static int PageRequestTimeout { get; set; }
        public static int CSOMTimeout { get; set; }
        public static int CollectionService_ListItemsRowLimit { get; set; }
        public static bool InstAndServerNameMatch { get; set; }
        public static bool CollectionService_EnforceRecoveryModel { get; set; }
        public static bool CollectionService_DisableContentSummaryAAMapping { get; set; }
        public static RetryAndDelayOptions RetryOptions { get; set; }
        public static int HealthAnalysisRunInterval { get; set; }
        public static string LogDirectory { get; set; }
        public static TracerX.TraceLevel LogLevel { get; set; }
    }
}
