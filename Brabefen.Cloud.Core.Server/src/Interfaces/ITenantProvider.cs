namespace Brabefen.Cloud.Core.Server.Interfaces
{
	/// <summary>
	/// Supplies the tenant for the current context; check TenantIsKnown before relying on
	/// CurrentTenant.
	/// </summary>
	public interface ITenantProvider
	{
		/// <summary>
		/// The current tenant
		/// </summary>
		string CurrentTenant { get; }

		/// <summary>
		/// If the current tenant is known
		/// </summary>
		/// <returns></returns>
		bool TenantIsKnown();
	}
}
