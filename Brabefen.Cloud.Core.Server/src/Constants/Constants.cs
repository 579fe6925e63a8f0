namespace Brabefen.Cloud.Core.Server.Constants
{
    using System;

    public class AzureStorage
    {
        public const string ConnectionKeyName = "Storage";

        /// <summary>
        /// Entity property whose value is used as the Azure table partition key; it matches the
        /// "Tenant" rename in ColumnAttribute.GetColumnName.
        /// </summary>
        public const string AzureTablePartitionProperty = "Tenant";
    }

    public class QueueStorage
    {
        /// <summary> Queue invisibility timeout after a job heartbeat </summary>
        public static readonly TimeSpan SafeQueueVisibilityTimeout = TimeSpan.FromMinutes(115);

        /// <summary> Maximum queue invisibility timeout that we can set. </summary>
        public static readonly TimeSpan MaxQueueVisibilityTimeout = TimeSpan.FromHours(2);

        /// <summary> The maximum number of attempts to read from the jobs queue. If a job fails this number of attempts, its status will be set to 'Failure' </summary>
        public static readonly int MaxQueueReadAttempts = 3;
    }

    public class TenantStatus
    {
        public const string Deleted = "Deleted";

        public const string Trial = "Trial";
    }

    public class Scheduling
    {
        /// <summary>
        /// Limits the amount of job history shown for each scheduled job
        /// </summary>
        public const int DefaultHistoryLimit = 99;
    }

    /// <remarks> https://openid.net/specs/oauth-v2-multiple-response-types-1_0-03.html#OAuth.Responses </remarks>
    /// <seealso href="https://openid.net/specs/oauth-v2-multiple-response-types-1_0-03.html#OAuth.Responses" />
    public class OAuthResponseTypes
    {
        /// <summary> Authorization Code </summary>
        public const string Code = "code";

        /// <summary> Access Token </summary>
        public const string Token = "token";
    }

    public class Authentication
    {
        /// <summary> Tenancy Id </summary>
        public const string TenancyClaim = "tenancy";

        /// <summary> Session Id </summary>
        public const string SessionClaim = "session";

        /// <summary> Refresh Token </summary>
        public const string RefreshTokenClaim = "refresh";

        /// <summary> Token value </summary>
        public const string AccessTokenClaim = "accessToken";

        /// <summary> Token expiry DateTime Unix Timestamp </summary>
        public const string AccessTokenExpiryClaim = "accessTokenExpiry";

        /// <summary> Client Id </summary>
        public const string ClientIdClaim = "client";
    }

    public class WellKnownClaimNames
    {
        public const string Language = "language";
    }

    /// <summary>
    /// This class contains tags for the built-in languages that are supported.
    /// </summary>
    public class WellKnownLanguages
    {
        public const string EN = "en";
    }

    public class WellKnownTraceSourceNames
    {
        public const string ConfigurationComponent = "ConfigurationComponent";
        public const string QueueStorageComponent = "QueueStorageComponent";
        public const string FileStorageComponent = "FileStorageComponent";
        public const string EntityStorageComponent = "EntityStorageComponent";
        public const string StorageValetComponent = "StorageValetComponent";
        public const string IdentityComponent = "IdentityComponent";
        public const string WebAppComponent = "WebAppComponent";
        public const string WorkerRoleComponent = "WorkerRoleComponent";
        public const string WorkflowComponent = "WorkflowComponent";
        public const string PlatformComponent = "PlatformComponent";
        public const string ResiliencyComponent = "ResiliencyComponent";

        #region Middleware Trace Sources
        public const string MiddlewareStartup = "MiddlewareStartup";
        public const string DependencyInjectionMiddleware = "DependencyInjectionMiddleware";
        public const string CorrelationBehaviorMiddleware = "CorrelationBehaviorMiddleware";
        public const string AuthMiddleware = "AuthMiddleware";
        public const string CacheMiddleware = "CacheMiddleware";
        public const string DiscoveryMiddleware = "DiscoveryMiddleware";
        public const string VersionMiddleware = "VersionMiddleware";
        public const string AppPermissionMiddleware = "AppPermissionMiddleware";
        #endregion Middleware Trace Sources
    }

    public class WellKnownJobStates
    {
        public const string Suspended = "Suspended";
        public const string Suspending = "Suspending";
        public const string Aborted = "Aborted";
        public const string Aborting = "Aborting";
        public const string Queued = "Queued";
        public const string Queuing = "Queuing";
        public const string Completed = "Completed";
        public const string Completing = "Completing";
        public const string Running = "Running";
        public const string Error = "Error";
        public const string Scheduled = "Scheduled";
        public const string Stalled = "Stalled";
        public const string WaitingForOwner = "WaitingForOwner";

        /// <summary>
        /// States at rest (Completed, Queued, Aborted, Suspended, Error) need no heartbeat. Every
        /// other value needs one, including transitional states, unknown strings and null.
        /// </summary>
        public static bool ShouldHaveHeartbeat(string jobState)
        {
            // The comparison is ordinal and case-sensitive, so "completed" is not treated as
            // Completed.
            if (jobState == WellKnownJobStates.Completed ||
                jobState == WellKnownJobStates.Queued ||
                jobState == WellKnownJobStates.Aborted ||
                jobState == WellKnownJobStates.Suspended ||
                jobState == WellKnownJobStates.Error)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only Completed, Aborted and Error are terminal. Suspended and Stalled can still change,
        /// and null or unknown values return false.
        /// </summary>
        public static bool IsFinal(string jobState)
        {
            if (jobState == WellKnownJobStates.Completed ||
                jobState == WellKnownJobStates.Aborted ||
                jobState == WellKnownJobStates.Error)
            {
                return true;
            }

            return false;
        }
    }

    public class WellKnownJobVerbs
    {
        public const string Abort = "abort";
        public const string Suspend = "suspend";
        public const string Resume = "resume";
    }

    public class WellKnownWorkerNames
    {
        public const string SampleWorker = "SampleWorker";
        public const string OrchestrationWorker = "OrchestrationWorker";
    }

    public class WellKnownServiceResponseMessageKeys
    {
        public const string DeliveryAttempts = "Delivery.Attempts";
        public const string DeliveryLastError = "Delivery.LastError";
        /// <summary>
        /// Same key string as WellKnownSuspendCommandMessageKeys.IsAutoSuspend; keep the two in
        /// step.
        /// </summary>
        public const string IsAutoSuspend = "IsAutoSuspend";
        /// <summary>
        /// Same key string as WellKnownSuspendCommandMessageKeys.SuspendType; keep the two in step.
        /// </summary>
        public const string SuspendType = "SuspendType";
        public const string ResumeAfter = "ResumeAfter";
    }

    public class WellKnownSuspendCommandMessageKeys
    {
        public const string IsAutoSuspend = "IsAutoSuspend";
        public const string SuspendType = "SuspendType";
        public const string AutoResume = "AutoResume";
    }

    /// <summary> Names we have reserved for table/bucket/container/folder names we intend to use internally for our own platform and storage. </summary>  
    public class WellKnownStorageScopes
    {
        /// <summary> Reserved name for data our platform should store across the cloud. </summary>
        public const string Core = "core";

        /// <summary> Weird pattern so that this can never be set as a tenant name. </summary>
        public const string All = "$$%%alltenants$$%%";
    }

    /// <summary> Queue names used in queue routing. </summary>
    public class WellKnownQueueNames
    {
        public const string Jobs = "jobs";
        /// <summary>
        /// Reply and command queues share the "jobs" prefix with the main jobs queue.
        /// </summary>
        public const string JobsReply = "jobs-reply";
        public const string JobsCommand = "jobs-cmd";
    }

    public class WellKnownIssuerNames
    {
        public const string Box = "Box.NET";
        public const string OneDrive = "OneDrive";
        public const string SharePoint = "SharePoint";
        public const string Yammer = "Yammer";
        public const string Dropbox = "Dropbox";
        public const string ExchangeOnline = "ExchangeOnline";
        public const string Google = "Google";
        public const string Salesforce = "Salesforce";
        public const string AzureStorage = "AzureStorage";
        public const string BrabefenStorage = "BrabefenStorage";
        public const string AmazonS3 = "AmazonS3";
        public const string FakePlatform = "FakePlatform";
    }

    /// <summary> The list of default connection properties we might need for harvesting. </summary>
    public class WellKnownConnectionProperties
    {
        public const string OneDriveForBusinessYammerLink = "yammerLink";
        public const string AdminUser = "AdminUser";
        public const string GoogleEnterprisePrivateKey = "GoogleEnterprisePrivateKey";
        public const string TenantId = "TenantId";
        public const string Account = "Account";
        public const string AccountId = "AccountId";
        public const string AzureAccountName = "AzureAccountName";
        public const string AddAsSiteCollectionAdmin = "AddAsSiteCollectionAdmin";
        public const string StorageAccountLocation = "StorageAccountLocation";
        public const string StorageAccountEncryptionEnabled = "StorageAccountEncryptionEnabled";
    }

    /// <summary>
    /// Fixed role ids. Changing a value breaks the link to role records already stored under that
    /// id.
    /// </summary>
    public class SystemRoles
    {
        public static readonly Guid TenantAdmins = new Guid("1E52EDB5-4F0E-49C7-AE65-6D7BAF87628C");
        public static readonly Guid TenantUsers = new Guid("F5C1EF50-5763-439C-B92A-D543C1D6F4AB");
        public static readonly Guid Operators = new Guid("1BCBFB38-0DD4-4A13-A4EF-A2C10885BC58");
        public static readonly Guid Developers = new Guid("230BE28E-2E41-48F5-933F-C397F25F7922");
        public static readonly Guid LicenseAdmins = new Guid("46198C13-8F1C-44D5-AC3A-B9DCD71AF72B");
        public static readonly Guid SystemComponents = new Guid("D9ED51F2-29C7-4ADC-B634-F373DFEB727F");
    }
}
