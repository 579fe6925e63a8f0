using System;
using System.Collections.Generic;

namespace Brabefen.Cloud.Monitor.EntitySync.Interface
{
    /// <summary>
    /// Path from a tree's root to a node: (entity type, natural key) per level; its string form
    /// keys the node within its tree.
    /// </summary>
    public interface IEntityPath
    {
        IList<Tuple<int, string>> Path { get; set; }

        IEntityPath AddAncestor(int entityType, string entityTreeNodeID);

        IEntityPath AddDescendant(int entityType, string entityTreeNodeID);

        void FromString(string pathString);
    }
}
