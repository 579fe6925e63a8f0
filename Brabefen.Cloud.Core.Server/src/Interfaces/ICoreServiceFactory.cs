using System;
using Brabefen.Cloud.Core.Server.Interfaces.Remoting;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    /// <summary>
    /// Obsolete service locator. Prefer resolving the individual services directly.
    /// </summary>
    [Obsolete("This interface should no longer be used.")]
    public interface ICoreServiceFactory
    {
        IConfigurationManager GetConfigurationManager();

        IEmailManager GetEmailManager();

        ITraceManager GetTraceManager();

        ITraceEventProvider GetTraceEventProvider(string wellKnownEventSourceName);

        /// <summary>
        /// Gets the specific type of IEntityStorageProvider that has been configured for the project.
        /// </summary>
        /// <typeparam name="T">Type of the entity that will be stored.</typeparam>
        /// <param name="storageScope">From a technical stand point this value is required, but it is more for namespacing storage containers/tables. Conceptual scope-> Login? Tenant? Project?</param>
        /// <param name="configSettingKey">
        /// For projects without clear cut separation between production, testing, and development environements. It makes it easier to 
        /// configure use storage scope with environment to switch between implementations.
        /// </param>
        /// <returns>An IEntityStorageProvider for the configured storage type.</returns>
        IEntityStorageProvider<T> GetStorage<T>(string storageScope, string configSettingKey) where T : ITenantDataEntity;

        /// <summary>
        /// Gets the specific type of IEntityStorageProvider that has been configured for the project.
        /// </summary>
        /// <typeparam name="T">Type of the entity that will be stored.</typeparam>
        /// <param name="storageScope">From a technical stand point this value is required, but it is more for namespacing storage containers/tables. Conceptual scope-> Login? Tenant? Project?</param>
        /// <returns>An IEntityStorageProvider for the configured storage type.</returns>
        IEntityStorageProvider<T> GetStorage<T>(string storageScope) where T : ITenantDataEntity;

        /// <summary>
        /// Gets the a concrete IEntityRepository implementation.
        /// </summary>
        /// <typeparam name="T">The type of entity the repository is for.</typeparam>
        /// <param name="storageScope">From a technical stand point this value is required, but it is more for namespacing storage containers/tables. Conceptual scope-> Login? Tenant? Project?. If left null, the implementation must specify it's own scope.</param>
        /// <returns>An IEntityRepository for the configured storage type.</returns>
        IEntityRepository<T> GetRepository<T>(string storageScope = null) where T : ITenantDataEntity;

        /// <summary>
        /// configSettingKey chooses which configured storage implementation backs the repository,
        /// as with GetStorage.
        /// </summary>
        IEntityRepository<T> GetRepository<T>(string storageScope, string configSettingKey) where T : ITenantDataEntity;

        IFileStorageProvider GetFileStorageProvider(string storageScope);

        IQueueProvider GetQueueProvider(string storageScope);

        IStorageValet GetStorageValet();

        ICloudConnectionManager GetConnectionManager();

        ITenantProvider GetTenantProvider();

        IUserContextProvider GetUserContextProvider();

        IJsonSerializer GetJsonSerializer();

        IServiceCatalogProvider GetServiceCatalogProvider();

        /// <summary>
        /// Returns the configuration key used for cloud SQL storage.
        /// </summary>
        string GetCloudSqlConfigKey();

        IAppLocalSessionManager GetSimpleSessionManager();

        /// <summary>
        /// Resolves any registered service by type.
        /// </summary>
        T Resolve<T>();

        IRetryFactory GetRetryFactory();

        IRetryPolicy GetRetryPolicy(string circuitName);

        /// <summary>
        /// Retry policy with explicit settings: retryCount attempts, a delay that starts at
        /// initialInterval and grows by increment, and a throttle backoff held between min and max
        /// that changes by deltaThrottleBackoff. For example, 3 retries at 1s plus 2s give waits of
        /// 1s, 3s and 5s.
        /// </summary>
        IRetryPolicy GetRetryPolicy(string circuitName, int retryCount, TimeSpan initialInterval, TimeSpan increment, TimeSpan minThrottleBackoff, TimeSpan maxThrottleBackoff, TimeSpan deltaThrottleBackoff);
    }
}
