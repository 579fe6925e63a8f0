namespace Brabefen.Cloud.Monitor.EntitySync.Interface
{
    /// <summary>
    /// What synchronizing a node will do, or did, at the service.
    /// </summary>
    public enum EntityTreeNodeStatus
    {
        /// <summary>Nothing: the service holds the node as it is.</summary>
        None = 0,
        /// <summary>Created at the service, as part of a new subtree.</summary>
        Created,
        /// <summary>Created at the service under a parent the service already holds.</summary>
        UpdateCreation,
        /// <summary>Its content differs from what the service holds: updated.</summary>
        Updated,
        /// <summary>Held by the service but no longer present: deleted.</summary>
        Deleted
    }
}
