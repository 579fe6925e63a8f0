/*
 * Declares a repository over one entity type with add, fetch, query-based find, update, property
 * update, delete and count, all asynchronous with cancellation. Unlike the storage provider
 * interface, it has no ResultPreference overloads and no capability check.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Brabefen.Cloud.Core.Server.Interfaces;

namespace Brabefen.Cloud.EntityStorage.Repositories
{
	public interface IAsyncEntityRepository<T>
	{
		Task<T> AddAsync(T entity, CancellationToken cancellationToken);
		Task<bool> DeleteAsync(T entity, CancellationToken cancellationToken);
		Task<int> DeleteAsync(IQueryOptions queryOptions, CancellationToken cancellationToken);
		Task<T> FetchAsync(T entity, CancellationToken cancellationToken);
		Task<IEnumerable<T>> FindWhereAsync(IQueryOptions queryOptions, CancellationToken cancellationToken);
		Task<T> UpdateAsync(T entity, CancellationToken cancellationToken);
		Task<T> UpdatePropertiesAsync(T entity, IEnumerable<string> properties, CancellationToken cancellationToken);
		Task<int> CountAsync(IQueryOptions queryOptions, CancellationToken cancellationToken);
	}
}
