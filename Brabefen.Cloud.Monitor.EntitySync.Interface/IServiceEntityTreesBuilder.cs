using System.Collections.Generic;

namespace Brabefen.Cloud.Monitor.EntitySync.Interface
{
    /// <summary>
    /// Builds the trees of the entities the service holds.
    /// </summary>
    public interface IServiceEntityTreesBuilder
    {
        IList<IEntityTree> GetEntityTrees();
    }
}
