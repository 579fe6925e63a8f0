namespace Brabefen.Cloud.Core.Server.Interfaces
{
	/// <summary>
	/// Manages which storage accounts the valet may issue scope tokens against; a frozen account
	/// stays registered but is held back for investigation.
	/// </summary>
	public interface IStorageValetAccountAdmin
	{
		/// <summary>
		/// Adds a storage account to the Storage Valet backing store
		/// </summary>
		/// <param name="storageAccountName">The name of the storage account in Azure</param>
		/// <param name="configKeyName">The setting name for the connection string for the storage account in Azure</param>
		void RegisterStorageAccount(string storageAccountName, string configKeyName);
		/// <summary>
		/// Freeze a storage account, indicating it needs to be investigated before reuse.
		/// </summary>
		/// <param name="storageAccountName">The name of the storage account in Azure</param>
		/// <param name="reason">The reason why the account is being frozen</param>
		void FreezeStorageAccount(string storageAccountName, string reason);
		/// <summary>
		/// Removes a storage account from the Storage Valet backing store
		/// </summary>
		/// <param name="storageAccountName">The name of the storage account in Azure</param>
		void RemoveStorageAccount(string storageAccountName);
	}
}
