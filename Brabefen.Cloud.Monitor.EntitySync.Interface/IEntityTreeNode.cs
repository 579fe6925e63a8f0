using System.Collections.Generic;
using Brabefen.Cloud.Monitor.Interfaces;

namespace Brabefen.Cloud.Monitor.EntitySync.Interface
{
    /// <summary>
    /// One entity in a tree, with the checksum of its content.
    /// </summary>
    public interface IEntityTreeNode
    {
        EntityTreeNodeStatus Status { get; set; }

        IEntityPath Path { get; set; }

        IEntityTreeNode Parent { get; set; }

        IMonitorEntity Entity { get; set; }

        string Checksum { get; set; }

        IList<IEntityTreeNode> Children { get; }

        bool IsRoot { get; }
    }
}
