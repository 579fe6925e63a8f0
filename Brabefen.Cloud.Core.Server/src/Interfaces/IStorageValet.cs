namespace Brabefen.Cloud.Core.Server.Interfaces
{
	/// <summary>
	/// Entry point for retrieving Shared Access Signature tokens for scoped
	/// access to storage resources ( Entities, Blobs, and Queues ).
	/// </summary>
	public interface IStorageValet
	{
		/// <summary>
		/// Get an available ScopeToken for a storage scope and resource type.
		/// </summary>
		/// <param name="storageScope">Scope of storage resource (e.g. a Migration ID)</param>
		/// <param name="resourceName">The name of a specific resource (e.g. a filename or queue name), or null to access all resources under the storage scope</param>
		/// <param name="resourceType">The type of resource</param>
		/// <param name="withStatus">Status to search for</param>
		/// <returns>A Scope Token for the request</returns>
		string FetchScopeToken(string storageScope, string resourceName = null, ResourceType resourceType = ResourceType.Entity, ValetTokenStatus withStatus = ValetTokenStatus.Available);
		/// <summary>
		/// Fetch or create a new ScopeToken for a storage scope and resource type.
		/// </summary>
		/// <param name="storageScope">Scope of storage resource (e.g. a Migration ID)</param>
		/// <param name="resourceName">The name of a specific resource (e.g. a filename or queue name), or null to access all resources under the storage scope</param>
		/// <param name="resourceType">The type of resource</param>
		/// <returns>A Scope Token for the request</returns>
		string EnsureScopeToken(string storageScope, string resourceName = null, ResourceType resourceType = ResourceType.Entity);
		/// <summary>
		/// Returns true if a scope token exists for the request.
		/// </summary>
		/// <param name="storageScope">Scope of storage resource (e.g. a Migration ID)</param>
		/// <param name="resourceName">The name of a specific resource (e.g. a filename or queue name), or null to access all resources under the storage scope</param>
		/// <param name="resourceType">The type of resource</param>
		/// <param name="withStatus">Status to search for</param>
		/// <returns>True, if scoped token exists matching search criteria</returns>
		bool ScopeTokenExists(string storageScope, string resourceName = null, ResourceType resourceType = ResourceType.Entity, ValetTokenStatus withStatus = ValetTokenStatus.Available);
		/// <summary>
		/// Provides a mechanism to revoke a scope token - for example, if the requestor 
		/// has indicated task completion.
		/// </summary>
		/// <param name="storageScope">Scope of storage resource (e.g. a Migration ID)</param>
		/// <param name="resourceName">The name of a specific resource (e.g. a filename or queue name), or null to access all resources under the storage scope</param>
		/// <param name="resourceType">The type of resource</param>
		/// <param name="reason">Reason for revocation</param>
		void RevokeScopeToken(string storageScope, string resourceName = null, ResourceType resourceType = ResourceType.Entity, string reason = "unknown");
	}
}
