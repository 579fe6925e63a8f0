/*
 * Holds configuration key names as string constants, grouped into section files, storage, worker
 * timing, job resume, discovery and queue storage. Because they are const, their values are
 * compiled into each caller, so changing one needs those callers rebuilt.
 */
namespace Brabefen.Cloud.Core.Server.Constants
{
    /// <summary>
    /// The struct holds only constants, so an instance carries no data.
    /// </summary>
    public struct WellKnownSettingNames
    {
        //ConfigSections
        public const string DiagnosticSection = "systemDiagnostics.config";
        public const string MailSettingsSmtpSection = "mailSettingsSmtp.config";
        public const string UnitySection = "unity.config";
        public const string Environment = "environment";

        public const string SqlStorage = "SqlStorage";
        public const string InstanceStorage = "InstanceStorage";
        public const string GuestList = "GuestList";

        //WorkerRole
        public const string StalledWorkerThresholdInSeconds = "StalledWorkerThresholdInSeconds";
        /// <summary>
        /// These key names carry their units: minutes for the stalled-job threshold and seconds for
        /// polling.
        /// </summary>
        public const string StalledJobThresholdInMinutes = "StalledJobThresholdInMinutes";
        public const string JobPollingIntervalInSeconds = "JobPollingIntervalInSeconds";
        public const string BrabefenTokenUri = "BrabefenTokenUri";
        /// <summary>
        /// The key string drops the Brabefen prefix that the field name carries.
        /// </summary>
        public const string BrabefenAuthThumbprint = "AuthThumbprint";
        public const string EngineServiceName = "EngineServiceName";

        //Job/Bulk Resume/Rety
        public const string AutoResumeJobInHours = "AutoResumeJobInHours";
        /// <summary>
        /// This resume delay is in minutes, while AutoResumeJobInHours above is in hours.
        /// </summary>
        public const string ServiceFailAutoResumeTimeInMinutes = "ServiceFailAutoResumeTimeInMinutes";

        //DiscoveryService Url
        public const string DISCOVERY_SERVICE_URL = "DiscoveryServiceUrl";

        //CloudPortalStorageAccountDynamic
        public const string QueueStorage = "QueueStorage";
    }
}
