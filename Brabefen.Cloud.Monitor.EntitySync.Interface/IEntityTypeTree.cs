using System.Collections.Generic;

namespace Brabefen.Cloud.Monitor.EntitySync.Interface
{
    /// <summary>
    /// Which entity types may sit under which: a path is valid when each level names a child
    /// type of the level above.
    /// </summary>
    public interface IEntityTypeTree
    {
        string TypeName { get; }

        IList<IEntityTypeTree> Children { get; }

        bool IsValid(IEntityPath entityPath);
    }
}
