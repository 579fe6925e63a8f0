/*
 * Fixed names of seven services and apps, used as string keys. Some constant names do not match
 * their values, such as FILE_SUBMIT_SERVICE and JOB_SERVICE.
 */
namespace Brabefen.Cloud.Core.Server.Constants
{
    public class WellKnownServiceNames
    {
        public const string TENANT_SERVICE = "TenantService";
        public const string FILE_SUBMIT_SERVICE = "ContentAnalysisFileSubmitService";
        public const string METRIC_CATALOG_SERVICE = "MetricCatalogService";
        public const string IDENTITY_SERVICE = "IdentityService";
        public const string TENANT_ADMIN_APP = "TenantAdminApp";
        public const string SALESFORCE_SYNC = "SalesforceSync";
        public const string JOB_SERVICE = "JobsService";
    }
}
