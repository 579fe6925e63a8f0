/*
 * Declares data-side contracts that carry the same audit fields as IMonitor (timestamps, tenant,
 * creator and modifier ids) alongside an attached IMonitor object, plus an entity variant adding
 * active flag, name, connection, owner and type.
 */
using System;

namespace Brabefen.Cloud.Monitor.Interfaces.Data
{
    public interface IMonitorData
    {
        DateTime? Created { get; set; }
        DateTime?  LastModified { get; set; }
        string Tenant { get; set; }
        Guid CreatedBy { get; set; }
        Guid ModifiedBy { get; set; }

        IMonitor DTOObject { get; set; }

        /// <summary>
        /// Takes an IMonitor, the same type DTOObject holds, and returns IMonitorData.
        /// </summary>
        IMonitorData Init(IMonitor dtoObj);
    }

    public interface IMonitorEntityData : IMonitorData
    {
        bool IsActive { get; set; }
        string Name { get; set; }
        Guid ConnectionId { get; set; }
        Guid Owner { get; set; }
        int EntityType { get; set; }
    }
}
