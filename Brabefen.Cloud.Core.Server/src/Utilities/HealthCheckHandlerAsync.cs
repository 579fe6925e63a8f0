namespace Brabefen.Cloud.Core.Server.Utilities
{
	using System.Threading.Tasks;
	using Brabefen.Cloud.Core.Server.Utilities;

	/// <summary>
	/// Delegate to handle application, component, or service health status.
	/// </summary>
	/// <param name="t">Type of responding entity (e.g. class).</param>
	/// <returns>Result indicating health status.</returns>
	public delegate Task<HealthCheckResult> HealthCheckHandlerAsync<out T>(System.Type t);
}
