/*
 * Wraps a sort direction as a filter tree leaf, so tree walks reach it but find nothing beneath
 * it.
 */
namespace Brabefen.Cloud.Core.Server.Storage
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Leaf holding the direction of one sort key.
    /// </summary>
    public class DirectionNode : Interfaces.IFilterExpression
    {
        public DirectionNode(OrderByDirection direction)
        {
            Direction = direction;
        }

        public OrderByDirection Direction { get; }

        /// <summary>
        /// An empty sequence rather than null, so any node's children can be enumerated without a
        /// null check.
        /// </summary>
        public IEnumerable<Interfaces.IFilterExpression> Children => Enumerable.Empty<Interfaces.IFilterExpression>();
    }
}
