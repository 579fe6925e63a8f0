using Brabefen.Cloud.Monitor.OData.Client;
using Brabefen.Cloud.Monitor.OData.Interfaces;
using Simple.OData.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;

namespace Brabefen.Cloud.Monitor.OData.Client
{
	/// <summary>
	/// 	Base OData operation class.
	/// </summary>
	/// <typeparam name="T">Type of entity handled by this operation.</typeparam>
	public class SimpleODataOperation<T> : IOperation<T>
		where T : class
	{

		//// Fields
		protected SimpleODataClient simpleODataClient;
		protected string collectionName;
		protected object key;
		protected string filter;
		protected Dictionary<string, object> entry;
		protected bool resultRequired;
		protected OperationType operationType;

		/// <summary>
		/// 	Creates an OData operation.
		/// </summary>
		/// <param name="simpleODataClient">Simple OData client to execute the operation.</param>
		public SimpleODataOperation(SimpleODataClient simpleODataClient)
		{
			this.simpleODataClient = simpleODataClient;
			// An empty filter means FindEntriesAsync reads the whole collection.
			this.filter = string.Empty;
			this.resultRequired = false;
		}


		//// Methods

		/// <summary>
		/// 	Describes the name of a collection where operations are to be posted.
		/// </summary>
		/// <param name="collectionName">Name of the target collection.</param>
		/// <returns>The same operation to chain methods.</returns>
		public IOperation<T> For(string collectionName)
		{
			this.collectionName = collectionName;

			return this;
		}

		/// <summary>
		/// 	Describes the information to be set in the remote entry; an object that exposes its properties which are to be encapsuled in a dictionary structure.
		/// </summary>
		/// <param name="entry">Structure in the target collection.</param>
		/// <returns>The same operation to chain methods.</returns>
		public IOperation<T> Set(object entry)
		{
			// Only public instance properties of the object are copied, and each value is read
			// once, now. Later changes to the object are not seen.
			this.entry = entry.GetType().GetProperties().ToDictionary(propertyInfo => propertyInfo.Name, propertyInfo => propertyInfo.GetValue(entry));

			return this;
		}

		/// <summary>
		/// 	Describes the name of one or more key names.
		/// </summary>
		/// <param name="key">Remote entry's ID.</param>
		/// <returns>The same operation to chain methods.</returns>
		public IOperation<T> Key(object key)
		{
			this.key = key;

			return this;
		}

		/// <summary>
		/// 	Describes a query filter.
		/// </summary>
		/// <param name="filter">A query filter.</param>
		/// <returns>The same operation to chain methods.</returns>
		public IOperation<T> Filter(string filter)
		{
			this.filter = filter;

			return this;
		}

		/// <summary>
		/// 	Asynchronously posts the entry to the collection.
		/// </summary>
		/// <param name="resultRequired">True, if a response is needed; otherwise, false.</param>
		/// <returns>A task to wait for.</returns>
		public Task<T> Post(bool resultRequired = false)
		{
			this.resultRequired = resultRequired;
			// Post, Put, Get and Delete run immediately. The OnHold methods only record the type
			// and leave the batch to run it.
			operationType = OperationType.POST;

			return this.InsertEntryAsync();
		}

		/// <summary>
		/// 	Inserts the entry to the remote entity, using either the default client or an existing batch.
		/// </summary>
		/// <returns>The same operation to chain methods.</returns>
		public Task<T> InsertEntryAsync(IODataClient client = null)
		{
			client = client ?? this.simpleODataClient.Client;
			return client
				.For(this.collectionName)
				.Set(this.entry)
				.InsertEntryAsync(this.resultRequired) as Task<T>;
		}

		/// <summary>
		/// 	Asynchronously gets entries from the collection.
		/// </summary>
		/// <returns>A task to wait for.</returns>
		public Task<IEnumerable<T>> Get()
		{
			operationType = OperationType.GET;

			return this.FindEntriesAsync();
		}

		/// <summary>
		/// 	Finds entries from the collection, using either the default client or an existing batch.
		/// </summary>
		/// <returns>The same operation to chain methods.</returns>
		public Task<IEnumerable<T>> FindEntriesAsync(IODataClient client = null)
		{
			client = client ?? this.simpleODataClient.Client;
			// With no filter the query reads the whole collection.
			if (String.IsNullOrEmpty(this.filter))
			{
				return client
			   .For(this.collectionName)
			   .FindEntriesAsync() as Task<IEnumerable<T>>;
			}

			return client
				.For(this.collectionName)
				.Filter(this.filter)
				.FindEntriesAsync() as Task<IEnumerable<T>>;
		}

		/// <summary>
		/// 	Updates a remote entry.
		/// </summary>
		/// <param name="resultRequired">True, if a response is needed; otherwise, false.</param>
		/// <returns>A task to wait for.</returns>
		public Task<T> Put(bool resultRequired = false)
		{
			this.resultRequired = resultRequired;
			operationType = OperationType.PUT;

			return this.UpdateEntryAsync();
		}

		/// <summary>
		/// 	Updates a remote entry.
		/// </summary>
		/// <returns>A task to wait for.</returns>
		public Task<T> UpdateEntryAsync(IODataClient client = null)
		{
			client = client ?? this.simpleODataClient.Client;
			return client
				.For(this.collectionName)
				.Key(this.key)
				.Set(this.entry)
				.UpdateEntryAsync(this.resultRequired) as Task<T>;
		}

		/// <summary>
		/// 	Deletes a remote entry.
		/// </summary>
		/// <returns>A task to wait for.</returns>
		public Task Delete()
		{
			this.operationType = OperationType.DELETE;

			return this.DeleteEntryAsync();
		}

		/// <summary>
		/// 	Deletes a remote entry.
		/// </summary>
		/// <returns>A task to wait for.</returns>
		public Task DeleteEntryAsync(IODataClient client = null)
		{
			client = client ?? this.simpleODataClient.Client;
			return client
				.For(this.collectionName)
				.Key(this.key)
				.DeleteEntryAsync();
		}

		/// <summary>
		/// 	'On hold' hand to post the entry with an allocated place for a result, blocking will supported.
		/// </summary>
		/// <param name="resultRequired">True, if a response is needed; otherwise, false.</param>
		/// <returns>The same operation to chain methods.</returns>
		public IOperation<T> PostOnHold(bool resultRequired = false)
		{
			this.resultRequired = resultRequired;
			operationType = OperationType.POST;

			return this;
		}

		/// <summary>
		/// 	'On hold' hand to retrieves entries where an allocated place for results is stored; blocking will supported.
		/// </summary>
		/// <returns>The same operation to chain methods.</returns>
		public IOperation<T> GetOnHold()
		{
			this.operationType = OperationType.GET;

			return this;
		}

		/// <summary>
		/// 	'On hold' hand to update the entry with an allocated place for a result, blocking will supported.
		/// </summary>
		/// <param name="resultRequired">True, if a response is needed; otherwise, false.</param>
		/// <returns>The same operation to chain methods.</returns>
		public IOperation<T> PutOnHold(bool resultRequired = false)
		{
			this.resultRequired = resultRequired;
			this.operationType = OperationType.PUT;

			return this;
		}

		/// <summary>
		/// 	'On hold' hand to delete the entry with an allocated place for a result, blocking will supported.
		/// </summary>
		/// <returns>The same operation to chain methods.</returns>
		public IOperation<T> DeleteOnHold()
		{
			this.operationType = OperationType.DELETE;

			return this;
		}

		/// <summary>
		/// These stay null until a batch containing the operation runs.
		/// </summary>
		public Task<T> PostOnHoldResult { get; set; }

		public Task<IEnumerable<T>> GetOnHoldResult { get; set; }

		public Task<T> PutOnHoldResult { get; set; }

		public Task DeleteOnHoldResult { get; set; }

		/// <summary>
		/// Holds its default value until one of Post, Get, Put, Delete or an OnHold method sets it.
		/// </summary>
		public OperationType OperationType
		{
			get
			{
				return this.operationType;
			}
		}
	}
}
