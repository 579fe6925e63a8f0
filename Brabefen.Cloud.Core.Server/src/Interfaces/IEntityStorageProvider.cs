using System;
using System.Collections.Generic;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    /// <summary>
    /// Low-level storage used by repositories; capabilities differ by backend, so check
    /// HasCapability before relying on a feature.
    /// </summary>
    public interface IEntityStorageProvider<T>
    {
        T Create(T entity);

        /// <summary>
        /// Obsolete; use the IQueryOptions overload.
        /// </summary>
        [Obsolete("Please use ExecuteQuery(IQueryOptions queryOptions) method instead.")]
        IEnumerable<T> ExecuteQuery(IFilterExpression query);

        IEnumerable<T> ExecuteQuery(IQueryOptions queryOptions);
        
        T Update(T entity);

        T UpdateProperties(T entity, IEnumerable<string> properties);
        
        bool Delete(T entity);

        int Delete(IQueryOptions queryOptions);

        /// <summary>
        /// Reports whether this backend supports the given feature.
        /// </summary>
        bool HasCapability(StorageCapabilities ability);

        /// <summary>
        /// Get an object from store with the keys populated. This is used by the repository to give clients a mechanism
        /// to work with objects without need to populate all the properties.
        /// </summary>
        T Fetch(T entity);

        int Count(T entity);// Returns a count of the collection of entities that matching the filter implied from entity.
        // For best performance, this should match specific keys/indexes/etc. If the underlying storage provider doesn't support queries
        // Then this will be super slow.

        /// <summary>
        /// Get the count of records matching query options.
        /// </summary>
        int Count(IQueryOptions queryOptions);
    }
}
