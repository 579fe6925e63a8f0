using System;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
	/// <summary>
	/// A storage folder
	/// </summary>
	public interface IStorageFolder
	{
		/// <summary>
		/// Path of the Storage Folder
		/// </summary>
		/// <returns></returns>
		string GetPath();
		/// <summary>
		/// Name of the Storage Folder
		/// </summary>
		/// <returns></returns>
		string GetName();
		/// <summary>
		/// The combined size, in bytes, of all the files in this folder
		/// </summary>
		/// <returns></returns>
		long GetSize();
		/// <summary>
		/// Date and time this folder was last updated
		/// </summary>
		/// <returns></returns>
		DateTime GetLastUpdated();
		/// <summary>
		/// Parent folder, null, if none
		/// </summary>
		/// <returns></returns>
		IStorageFolder GetParent();
	}
}
