using System;
using System.Collections.Generic;

namespace Brabefen.Cloud.Monitor.OData.Interfaces
{
    /// <summary>
    /// A signed-in connection to the OData service that runs operations, alone or in batches,
    /// and signs in again when an operation fails on an expired token.
    /// </summary>
    public interface IConnection
    {
        int OperationsPerBatch { get; }

        bool IsAuthenticated();

        void RenewToken(string clientId = null, string user = null, string password = null);

        void Execute(Action<IClient> operation);

        void ExecuteBatch(Queue<Action<IBatch>> operations);

        IEnumerable<IOperation> GetSuccessfullyPosted(IEnumerable<IOperation> operations);
    }
}
