/*
 * Outcome of a health check; CheckFailed is 0, so an unset value reads as failed.
 */
namespace Brabefen.Cloud.Core.Server.Utilities
{
	public enum HealthDisposition
	{
		CheckFailed = 0,
		Healthy = 1,
		UnHealthy = 2
	}
}
