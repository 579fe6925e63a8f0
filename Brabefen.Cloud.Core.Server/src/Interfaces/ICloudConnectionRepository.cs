using System;
using System.Collections.Generic;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    /// <summary>
    /// Stores cloud connections; by default the listing methods leave out inactive and incomplete
    /// connections.
    /// </summary>
    public interface ICloudConnectionRepository
    {
        ICloudConnection AddConnection(ICloudConnection cn);

        void DeleteConnection(ICloudConnection cn);

        /// <summary>
        /// This will return connections from all users, therefore connection names should be globally unique.
        /// This should be used by scheduled jobs that need to resume execution with different user contexts.
        /// </summary>
        ICloudConnection FindConnectionByName(string connectionName);

        ICloudConnection FindConnectionById(Guid connectionId);

        List<ICloudConnection> GetAllConnections(bool includeInactive = false, bool includeIncomplete = false);

        List<ICloudConnection> GetUserConnections(string userName, bool includeInactive = false, bool includeIncomplete = false);

        /// <summary>
        /// Also returns connections shared with any of userRoles within the tenant.
        /// </summary>
        List<ICloudConnection> GetUserConnectionsIncludeShared(string userName, string tenant, List<Guid> userRoles, bool includeInactive = false, bool includeIncomplete = false);

        List<ICloudConnection> GetUserConnections(string userName, IQueryOptions filter = null);

        List<ICloudConnection> GetUserConnectionsIncludeShared(string userName, string tenant, List<Guid> userRoles, IQueryOptions filter = null);

        void UpdateConnection(ICloudConnection cn);
    }
}
