/*
 * Carries the batch request being authorized in a public, writable field.
 */
namespace Brabefen.Cloud.Core.Server.Interfaces
{

    public class OnAuthorizeBatchEventArgs
    {
        public IBatchRequest BatchRequest;
        public OnAuthorizeBatchEventArgs(IBatchRequest batchRequest)
        {
            BatchRequest = batchRequest;
        }
    }

}
