/*
 * Declares asynchronous storage operations for one entity type: create, query, fetch, full or
 * property-level update, delete of one entity or of a query's matches, and count. Each operation
 * takes a CancellationToken. Two update overloads take a ResultPreference that picks the form of
 * the returned entity. HasCapability lets a caller test a StorageCapabilities flag before it calls
 * an operation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Brabefen.Cloud.Core.Server.Interfaces;

namespace Brabefen.Cloud.EntityStorage
{
	public interface IAsyncEntityStorageProvider<T>
	{
		Task<T> CreateAsync(T entity, CancellationToken cancellationToken);
		Task<IEnumerable<T>> ExecuteQueryAsync(IQueryOptions queryOptions, CancellationToken cancellationToken);
		Task<T> UpdateAsync(T entity, CancellationToken cancellationToken);
		Task<T> UpdateAsync(T entity, ResultPreference resultPreference, CancellationToken cancellationToken);
		Task<T> UpdatePropertiesAsync(T entity, IEnumerable<string> properties, CancellationToken cancellationToken);
		Task<T> UpdatePropertiesAsync(T entity, IEnumerable<string> properties, ResultPreference resultPreference, CancellationToken cancellationToken);
		Task<bool> DeleteAsync(T entity, CancellationToken cancellationToken);
		Task<int> DeleteAsync(IQueryOptions queryOptions, CancellationToken cancellationToken);
		bool HasCapability(StorageCapabilities ability);
		Task<T> FetchAsync(T entity, CancellationToken cancellationToken);
		Task<int> CountAsync(IQueryOptions queryOptions, CancellationToken cancellationToken);
	}
}
