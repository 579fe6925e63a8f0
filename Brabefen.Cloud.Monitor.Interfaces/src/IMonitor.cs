/*
 * Declares the monitor contracts: IMonitor carries audit fields, IMonitorEntity adds entity
 * fields, and ITenancyManager exposes per-tenant connection data, settings lookups, an existence
 * check and schema creation, passing single settings as IMonitor.
 */
using System;

namespace Brabefen.Cloud.Monitor.Interfaces
{
    public interface IMonitor
    {
        DateTime? Created { get; set; }
        DateTime?  LastModified { get; set; }
        string Tenant { get; set; }

        Guid CreatedBy { get; set; }
        Guid ModifiedBy { get; set; }
    }

    /// <summary>
    /// Its members match IMonitorEntityData one for one, so entity and data objects expose the same
    /// shape.
    /// </summary>
    public interface IMonitorEntity : IMonitor
    {
        bool IsActive { get; set; }
        string Name { get; set; }
        Guid ConnectionId { get; set; }
        Guid Owner { get; set; }
        int EntityType { get; set; }
    }

    public interface ITenancyManager
    {
        String SqlConnectionString { get; }
        String Tenant { get; }
        ITenantSettingCollection GetTenantSettings(string tenant);
        String AccessToken { get; }
        IMonitor GetTenantSetting(string tenant, String settingKey);
        bool ExistTenant(string tenant);
        bool CreateTenantDBSchema(string tenant, IMonitor tenantSetting);
    }
}
