using System;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
	/// <summary>
	/// Internal, so externally issued scope tokens can be registered, frozen and removed only from
	/// inside this assembly.
	/// </summary>
	internal interface IStorageValetExternalScopeAdmin
	{
		/// <summary>
		/// Registers an externally generated scope token with the Storage Valet backing store
		/// </summary>
		/// <param name="storageScope">The storage scope</param>
		/// <param name="externalScopeToken">The external scope token</param>
		/// <param name="reason">The reason the scope is being registered</param>
		/// <returns></returns>
		Guid RegisterExternalStorageScope(string storageScope, string externalScopeToken, string reason);	
		/// <summary>
		/// Freezes an external storage scope, indicating it needs to be investigated before reuse.
		/// </summary>
		/// <param name="storageScope">The migration id</param>
		/// <param name="reason">The reason the scope is being frozen</param>
		void FreezeExternalStorageScope(string storageScope, string reason);
		/// <summary>
		/// Removes a storage scope from the Storage Valet backing store
		/// </summary>
		/// <param name="storageScope">The migration id</param>
		void RemoveExternalStorageScope(string storageScope);
	}
}
