/*
 * A generic message queue supporting put, get one or a batch, delete, clear, count and dropping
 * the whole queue. An event reports messages sent to the dead-letter queue.
 */
using System;
using System.Collections.Generic;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface IQueue<T> : IDisposable
    {
        event EventHandler<T> OnSentToDeadLetterQueue;

        void Put(T message);

        bool DeleteMessage(T message);

        void Clear();

        T Get();

        IEnumerable<T> Get(int count, TimeSpan visibilityTimeout);

        IEnumerable<T> Get(int count);

        void DeleteQueue();

        int GetCount();
    }
}
