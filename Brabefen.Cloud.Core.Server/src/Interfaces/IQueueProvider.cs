/*
 * Creates, opens or deletes named queues of reference-type messages within one storage scope.
 */
using System;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface IQueueProvider : IDisposable
    {
        string StorageScope { get; }

        IQueue<T> CreateQueue<T>(string queueName) where T : class;

        IQueue<T> GetQueue<T>(string queueName) where T : class;

        void DeleteQueue(string queueName);
    }
}
