using System.Collections.Generic;
using Brabefen.Cloud.Monitor.Interfaces;

namespace Brabefen.Cloud.Monitor.EntitySync.Interface
{
    /// <summary>
    /// A tree of entities under one root, every node keyed by its path string.
    /// </summary>
    public interface IEntityTree
    {
        IDictionary<string, IEntityTreeNode> Nodes { get; }

        EntityTreeStatus Status { get; set; }

        IEntityTreeNode Root { get; }

        IEntityTypeTree EntityTypeTree { get; }

        void SubmitEntity(IEntityPath entityPath, IMonitorEntity monitorEntity, bool isRoot = false);
    }
}
