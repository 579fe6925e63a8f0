using System;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
	/// <summary>
	/// Defines the base model class for a multi-tenant hosted instance of the CSC
	/// </summary>
	public interface ITenantDataEntity
	{
		/// <summary>
		/// The tenant id the data belongs to
		/// </summary>
		string Tenant { get; set; }
		/// <summary>
		/// Date Created
		/// </summary>
		DateTime? Created { get; set; }
		/// <summary>
		/// Date Last Modified
		/// </summary>
		DateTime? LastModified { get; set; }
	}
}
