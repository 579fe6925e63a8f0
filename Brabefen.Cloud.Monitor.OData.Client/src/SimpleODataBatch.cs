using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Simple.OData.Client;
using Brabefen.Cloud.Monitor.OData.Interfaces;

namespace Brabefen.Cloud.Monitor.OData.Client
{
    public class SimpleODataBatch : IBatch
    {
        private ODataBatch oDataBatch;
        private IClient client;

        public SimpleODataBatch(IClient client)
        {
            this.client = client;
            this.oDataBatch = new ODataBatch((this.client as SimpleODataClient).Client);
        }

        /// <summary>
        /// 	Executes all operations and their statements in the batch.
        /// </summary>
        /// <returns>Task, if awaited to the calling batch is completed.</returns>
        public Task ExecuteAsync()
        {
            return this.oDataBatch.ExecuteAsync();
        }

        /// <summary>
        /// 	Transform OData operation to be added to the OData batch and performed accordingly once the batch is executed.
        /// </summary>
        /// <param name="operation">OData operation to be added.</param>
        public void AddOperation(Func<IClient, IOperation> operation)
        {
            var sodop = operation(this.client) as SimpleODataOperation<IDictionary<string, object>>;

            // Each operation type registers a delegate that stores its task in the matching OnHold
            // result property, so callers can read results after the batch runs. If the operation
            // is not a dictionary operation, sodop is null and this line throws.
            if (sodop.OperationType == OperationType.POST)
            {
                // If no OperationType is set, nothing is added to the batch and the operation is
                // silently dropped.
                this.oDataBatch += c =>
                {
                    sodop.PostOnHoldResult = sodop.InsertEntryAsync(c);
                    return sodop.PostOnHoldResult;
                };
            }
            else if (sodop.OperationType == OperationType.GET)
            {
                this.oDataBatch += c =>
                {
                    sodop.GetOnHoldResult = sodop.FindEntriesAsync(c);
                    return sodop.GetOnHoldResult;
                };
            }
            else if (sodop.OperationType == OperationType.PUT)
            {
                this.oDataBatch += c =>
                {
                    sodop.PutOnHoldResult = sodop.UpdateEntryAsync(c);
                    return sodop.PutOnHoldResult;
                };
            }
            else if (sodop.OperationType == OperationType.DELETE)
            {
                this.oDataBatch += c =>
                {
                    sodop.DeleteOnHoldResult = sodop.DeleteEntryAsync(c);
                    return sodop.DeleteOnHoldResult;
                };
            }
        }
    }
}
