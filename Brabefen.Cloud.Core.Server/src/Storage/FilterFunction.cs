/*
 * Functions a filter expression can apply: case conversion or IndexOf.
 */
namespace Brabefen.Cloud.Core.Server.Storage
{
	public enum FilterFunction
	{
		ToLower,
		ToUpper,
		IndexOf
	}
}
