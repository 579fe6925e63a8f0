namespace Brabefen.Cloud.Core.Server.Interfaces
{
	/// <summary>
	/// Registers, freezes and removes per-migration storage scopes; the one-argument register
	/// leaves the choice of storage account to the implementation.
	/// </summary>
	public interface IStorageValetScopeAdmin
	{
		/// <summary>
		/// Registers a storage scope with the Storage Valet backing store
		/// </summary>
		/// <param name="storageScope">The migration id</param>
		void RegisterStorageScope(string storageScope);
		/// <summary>
		/// Registers a storage scope with the Storage Valet backing store
		/// </summary>
		/// <param name="storageScope">The migration id</param>
		/// <param name="storageAccount">The storage account name to use</param>
		void RegisterStorageScope(string storageScope, string storageAccount);
		/// <summary>
		/// Freeze a storage scope, indicating it needs to be investigated before reuse.
		/// </summary>
		/// <param name="storageScope">The migration id</param>
		/// <param name="reason">The reason the scope is being frozen</param>
		void FreezeStorageScope(string storageScope, string reason);
		/// <summary>
		/// Removes a storage scope from the Storage Valet backing store
		/// </summary>
		/// <param name="storageScope">The migration id</param>
		void RemoveStorageScope(string storageScope);
		/// <summary>
		/// Checks if a <see cref="StorageScope"/> exists with the StorageValet backing store
		/// </summary>
		/// <param name="storageScope">The storage scope</param>
		/// <returns>Returns true if the storage scope exits with the StorageValet backing store</returns>
		bool StorageScopeExists(string storageScope);
	}
}
