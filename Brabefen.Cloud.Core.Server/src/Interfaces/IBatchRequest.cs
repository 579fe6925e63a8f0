using System;
using System.Collections.Generic;
using Brabefen.Cloud.Core.Server.Models;

namespace Brabefen.Cloud.Core.Server.Interfaces
{   
    /// <summary>
    /// AddRequest can spill past RequestLimit into a following batch, so Count and AllRequests may
    /// cover more than one HTTP call.
    /// </summary>
    public interface IBatchRequest
    {
        /// <summary>
        /// The fully-qualified location of the BatchRequest
        /// </summary>
        Uri BatchUrl { get; }

        /// <summary>
        /// The maximum number of requests allowed in a batch.
        /// </summary>
        int RequestLimit { get; }

        /// <summary>
        /// Gets a list of each individual request in the batch.
        /// </summary>
        IReadOnlyList<IRequest> AllRequests { get; }

        /// <summary>
        /// Gets the number of requests in the batch.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Adds a request to the batch. If the request limit has been reached, the request will be added to the next batch.
        /// </summary>
        /// <param name="request"></param>
        void AddRequest<T>(IRequest<T> request) where T : class;
    }
}
