using System;
using System.Threading;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
	/// <summary>
	/// A command object for querying files in storage
	/// </summary>
	public interface IStorageQuery<T>
	{
		/// <summary>
		/// The command string for querying files, null is wildcard for all files
		/// </summary>
		string StorageCommand { get; set; }
		/// <summary>
		/// A predicate function for local storage providers, that can't filter commands themselves
		/// </summary>
		Predicate<T> LocalFilter { get; set; }
		/// <summary>
		/// Cancel a request programatically
		/// </summary>
		CancellationToken Cancellation { get; set; }
	}
}
