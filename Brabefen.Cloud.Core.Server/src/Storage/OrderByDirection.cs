/*
 * Sort direction for ordering; Ascending is 0, the default value.
 */
namespace Brabefen.Cloud.Core.Server.Storage
{
	public enum OrderByDirection
	{
		Ascending,
		Descending
	}
}
