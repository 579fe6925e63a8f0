using Brabefen.Cloud.Core.Server.Interfaces.Models;
using System.Collections.Generic;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
	/// <summary>
	/// Looks up service catalog entries; the overloads without a flag are the default view, and the
	/// flag opts in to inactive entries.
	/// </summary>
	public interface IServiceCatalogProvider
	{
		/// <summary>
		/// Get a service from the Service Catalog
		/// </summary>
		/// <param name="serviceName"></param>
		/// <returns></returns>
		ServiceCatalog GetService(string serviceName);
		/// <summary>
		/// Get a service from the Service Catalog, with option to include inactive
		/// </summary>
		/// <param name="serviceName"></param>
		/// <param name="includeInactive"></param>
		/// <returns></returns>
		ServiceCatalog GetService(string serviceName, bool includeInactive);
		/// <summary>
		/// Returns the Service Catalog
		/// </summary>
		/// <returns></returns>
		List<ServiceCatalog> GetServiceCatalog();
		/// <summary>
		/// Returns the Service Catalog, with the option to include inactive
		/// </summary>
		/// <param name="includeInactive"></param>
		/// <returns></returns>
		List<ServiceCatalog> GetServiceCatalog(bool includeInactive);
	}
}
