/*
 * Groups OrderExpression items into one sort clause. The list is copied into the others array, so
 * later changes to the caller's list don't affect it.
 */
namespace Brabefen.Cloud.Core.Server.Storage
{
    using System.Collections.Generic;
    using System.Linq;

    using Brabefen.Cloud.Core.Server.Interfaces.Utilities;


    public class OrderByExpression : CompositeFilterExpression
    {
        public FilterOperand Operand => FilterOperand.OrderBy;

        public override bool IsUnary => true;


        /// <summary> <c>ctor</c> </summary>
        public OrderByExpression()
            : base() { }

        public OrderByExpression(List<OrderExpression> orderByProps)
        {
            Guard.ArgumentNotNull(orderByProps, "orderByProps");

            // An empty list yields an empty array.
            _others = orderByProps.ToArray<Interfaces.IFilterExpression>();
        }
    }
}
