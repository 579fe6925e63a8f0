using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
	/// <summary>
	/// A storage file
	/// </summary>
	public interface IStorageFile
	{
		/// <summary>
		/// Path of the file
		/// </summary>
		/// <returns></returns>
		string GetPath();
		/// <summary>
		/// Name of the file
		/// </summary>
		/// <returns></returns>
		string GetName();
		/// <summary>
		/// Size of the file, in bytes
		/// </summary>
		/// <returns></returns>
		long GetSize();
		/// <summary>
		/// Last updated date/time
		/// </summary>
		/// <returns></returns>
		DateTime GetLastUpdated();
		/// <summary>
		/// Date/time created
		/// </summary>
		/// <returns></returns>
		DateTime GetCreated();
        /// <summary>
        /// Gets the last updated date/time in UTC
        /// </summary>
        /// <returns></returns>
        DateTime GetLastUpdatedUtc();
        /// <summary>
        /// Gets the creation date/time in UTC
        /// </summary>
        /// <returns></returns>
        DateTime GetCreatedUtc();
		/// <summary>
		/// File name extension . E.g ".txt"
		/// </summary>
		/// <returns></returns>
		string GetFileType();	
		/// <summary>
		/// Returns an opened stream of the file - Deprecated please use OpenReadAsync
		/// </summary>
		/// <returns></returns>
        [Obsolete("OpenRead is deprecated, please use OpenReadAsync instead.")]
		Stream OpenRead();

        /// <summary>
        /// Returns an opened stream of the file
        /// </summary>
        /// <returns></returns>
        Task<Stream> OpenReadAsync(CancellationToken cancellationToken);
        /// <summary>
        /// Return a writable stream
        /// </summary>
        /// <returns></returns>
        Stream OpenWrite();
		/// <summary>
		/// Creates an empty file on the specified path (if file exists, it overwrites it). Returns a writeable stream.
		/// </summary>
		/// <returns></returns>
		Stream CreateFile();
	}
}
