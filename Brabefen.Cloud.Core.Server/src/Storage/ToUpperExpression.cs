/*
 * The toupper function node: the argument list is copied into the extra operands, so Children
 * gives the arguments in order, with nulls skipped.
 */
namespace Brabefen.Cloud.Core.Server.Storage
{
    using System.Collections.Generic;

    /// <summary>
    /// toupper(...) of its arguments.
    /// </summary>
    public class ToUpperExpression : CompositeFilterExpression, IFunctionExpression
    {
        public FilterFunction Function => FilterFunction.ToUpper;

        public ToUpperExpression(List<Interfaces.IFilterExpression> arguments)
        {
            _others = arguments.ToArray();
        }
    }
}
