using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brabefen.Cloud.Monitor.OData.Interfaces
{
    /// <summary>
    /// An operation on one collection of the OData service.
    /// </summary>
    public interface IOperation
    {
        OperationType OperationType { get; }
    }

    /// <summary>
    /// Fluent OData operation: name the collection, key, filter or entry, then run it now (Post,
    /// Get, Put, Delete) or hold it for a batch (the OnHold verbs), whose results land in the
    /// OnHoldResult properties.
    /// </summary>
    public interface IOperation<T> : IOperation where T : class
    {
        IOperation<T> For(string collectionName);

        IOperation<T> Set(object entry);

        IOperation<T> Key(object key);

        IOperation<T> Filter(string filter);

        Task<T> Post(bool resultRequired = false);

        Task<IEnumerable<T>> Get();

        Task<T> Put(bool resultRequired = false);

        Task Delete();

        IOperation<T> PostOnHold(bool resultRequired = false);

        IOperation<T> GetOnHold();

        IOperation<T> PutOnHold(bool resultRequired = false);

        IOperation<T> DeleteOnHold();

        Task<T> PostOnHoldResult { get; set; }

        Task<IEnumerable<T>> GetOnHoldResult { get; set; }

        Task<T> PutOnHoldResult { get; set; }

        Task DeleteOnHoldResult { get; set; }
    }
}
