/*
 * A node whose Children are left, right and then otherFilters, in that order, with null operands
 * skipped; it adds no members of its own.
 */
namespace Brabefen.Cloud.Core.Server.Storage
{
    /// <summary>
    /// Conjunction of two or more filters.
    /// </summary>
    public class AndFilterExpression : CompositeFilterExpression
    {
        public AndFilterExpression(Interfaces.IFilterExpression left, Interfaces.IFilterExpression right, params Interfaces.IFilterExpression[] otherFilters)
        {
            _left = left;
            _right = right;
            _others = otherFilters;
        }
    }
}
