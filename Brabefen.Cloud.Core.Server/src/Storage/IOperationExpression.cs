/*
 * Exposes the FilterOperand that an operation expression uses.
 */
namespace Brabefen.Cloud.Core.Server.Storage
{
	public interface IOperationExpression
	{
		FilterOperand Operand { get; }
	}
}
