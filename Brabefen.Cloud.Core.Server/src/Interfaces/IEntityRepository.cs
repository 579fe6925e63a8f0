using System.Collections.Generic;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    /// <summary>
    /// Consumers should not use the repository to manage relationships between cards. They should leverage
    /// the CardRelationshipRepository for that.
    /// </summary>
    public interface IEntityRepository<T>
    {
        T Add(T entity);

        /// <summary>
        /// Returns whether an entity was deleted.
        /// </summary>
        bool Delete(T entity);

        /// <summary>
        /// Bulk delete
        /// </summary>
        /// <returns>Number of entities deleted.</returns>
        int Delete(IQueryOptions queryOptions);

        /// <summary>
        /// Get one instance of <see cref="T"/> from the backing store that can be updated.
        /// </summary>
        /// <param name="entity">Entity with keys that can lookup a persisted entity. Fields should only be used within the storage provider if the implementation 
        /// takes advantage of an optimal querying mechanism to ensure only one entity is returned.</param>
        /// <returns>The first instance of the entity (mapped from the underlying provider) that matches the query.</returns>
        T Fetch(T entity);

        /// <summary>
        /// Prefer the IQueryOptions overload, which also supports ordering, paging and expansion.
        /// </summary>
        IEnumerable<T> FindWhere(IFilterExpression filter);
        IEnumerable<T> FindWhere(IQueryOptions queryOptions);
        
        /// <summary>
        /// Informs the repository that the client is finished working with the entity so it may be committed
        /// to storage.
        /// </summary>
        /// <remarks>
        /// The only time a new entity instance will be returned from the repository is when the entity is not 
        /// set to Persisted. Otherwise the repository will return the instance that was passed into the update 
        /// method. Care should be taken when using the return from an update method.
        /// </remarks>
        T Update(T entity);

        /// <summary>
        /// Writes only the named properties, so other fields in the stored record are left as they
        /// are.
        /// </summary>
        T UpdateProperties(T entity, IEnumerable<string> properties);

        int Count(T entityWithCriteria); // Returns a count of the collection of entities that matching the filter implied from entity.
        // Use the Where,After, and Before fields to limit the range of entities counted by the query.

        /// <summary>
        /// Get the count of records matching query options.
        /// </summary>
        int Count(IQueryOptions queryOptions);
    }
}
