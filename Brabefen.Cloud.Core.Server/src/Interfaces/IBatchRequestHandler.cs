using System.Threading.Tasks;
using Brabefen.Cloud.Core.Server.Constants;
using Brabefen.Cloud.Core.Server.Models;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    /// <summary>
    /// Runs a batch; OnAuthorize lets the caller supply authorization before requests are sent.
    /// </summary>
    public interface IBatchRequestHandler
    {
        event OnAuthorizeBatchHandler OnAuthorize;

        /// <summary>
        /// Executes a batch request.
        /// </summary>
        /// <param name="batchRequest">Batch request to be executed.</param>
        Task ExecuteAsync(IBatchRequest batchRequest);

        /// <summary>
        /// Executes a batch request.
        /// </summary>
        /// <param name="batchRequest">Batch request to be executed.</param>
        /// <param name="retry">Determines how to retry HTTP requests when an error is encountered.</param>
        Task ExecuteAsync(IBatchRequest batchRequest, IRetryPolicy retry);
    }
}
