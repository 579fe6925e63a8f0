/*
 * The tolower function node: the argument list is copied into the extra operands, so Children
 * gives the arguments in order, with nulls skipped.
 */
namespace Brabefen.Cloud.Core.Server.Storage
{
    using System.Collections.Generic;

    /// <summary>
    /// tolower(...) of its arguments.
    /// </summary>
    public class ToLowerExpression : CompositeFilterExpression, IFunctionExpression
    {
        public FilterFunction Function => FilterFunction.ToLower;

        public ToLowerExpression(List<Interfaces.IFilterExpression> arguments)
        {
            _others = arguments.ToArray();
        }
    }
}
