/*
 * A node whose Children are left, right and then otherFilters, in that order, skipping nulls; only
 * its type tells it apart from the And node.
 */
namespace Brabefen.Cloud.Core.Server.Storage
{
    /// <summary>
    /// Disjunction of two or more filters.
    /// </summary>
    public class OrFilterExpression : CompositeFilterExpression
    {
        public OrFilterExpression(Interfaces.IFilterExpression left, Interfaces.IFilterExpression right, params Interfaces.IFilterExpression[] otherFilters)
        {
            _left = left;
            _right = right;
            _others = otherFilters;
        }
    }
}
