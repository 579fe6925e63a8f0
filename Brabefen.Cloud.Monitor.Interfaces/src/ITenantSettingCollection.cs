using System.Collections.Generic;

namespace Brabefen.Cloud.Monitor.Interfaces
{
    /// <summary>
    /// The settings of one tenant, as ITenancyManager.GetTenantSettings hands them out.
    /// </summary>
    public interface ITenantSettingCollection : IEnumerable<IMonitor>
    {
    }
}
