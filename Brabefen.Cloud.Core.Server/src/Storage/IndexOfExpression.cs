/*
 * The indexof function node: searchLocation takes the left slot and searchText the right, so
 * Children yields them in that order.
 */
namespace Brabefen.Cloud.Core.Server.Storage
{
    /// <summary>
    /// indexof(searchLocation, searchText).
    /// </summary>
    public class IndexOfExpression : CompositeFilterExpression, IFunctionExpression
    {
        public FilterFunction Function => FilterFunction.IndexOf;

        public IndexOfExpression(Interfaces.IFilterExpression searchLocation, Interfaces.IFilterExpression searchText)
        {
            _left = searchLocation;
            _right = searchText;
        }
    }
}
