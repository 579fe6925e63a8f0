/*
 * A filter expression that also names the FilterFunction it applies.
 */
using Brabefen.Cloud.Core.Server.Interfaces;

namespace Brabefen.Cloud.Core.Server.Storage
{
	public interface IFunctionExpression : IFilterExpression
	{
		FilterFunction Function { get; }
	}
}
