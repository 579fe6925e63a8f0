using System;
using System.Threading.Tasks;

namespace Brabefen.Cloud.Monitor.OData.Interfaces
{
    /// <summary>
    /// Operations collected to be sent to the service in one request.
    /// </summary>
    public interface IBatch
    {
        void AddOperation(Func<IClient, IOperation> operation);

        Task ExecuteAsync();
    }
}
