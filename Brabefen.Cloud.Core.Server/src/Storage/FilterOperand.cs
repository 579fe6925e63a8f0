/*
 * Comparison and ordering operators a filter can use, including null checks and In.
 */
namespace Brabefen.Cloud.Core.Server.Storage
{
	public enum FilterOperand
	{
        Equal,
        NotEqual,
		GreaterThan,
		GreaterThanOrEqual,
		LessThan,
		LessThanOrEqual,
		NotNull,
		Null,
		OrderBy,
		Contains,
		Like,
		In
	}
}
