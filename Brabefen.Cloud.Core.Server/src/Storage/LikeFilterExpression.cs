/*
 * Holds a pattern match whose operator is FilterOperand.Like. The expression overload passes both
 * sides through without wildcards.
 */
namespace Brabefen.Cloud.Core.Server.Storage
{
    public class LikeFilterExpression : CompositeFilterExpression, IOperationExpression
    {
        private Interfaces.IFilterExpression _expression;


        public FilterOperand Operand => FilterOperand.Like;

        public Interfaces.IFilterExpression FilterExpression { get; set; }


        public LikeFilterExpression(string propertyName, object value)
        {
            // "fred" becomes "%fred%", and a null value becomes "%%" because string concatenation
            // treats null as empty.
            string wildcard = "%";
            _left = new PropertyNameNode(propertyName);
            _right = new ValueNode(wildcard + value + wildcard);
        }

        public LikeFilterExpression(Interfaces.IFilterExpression left, Interfaces.IFilterExpression right)
        {
            _left = left;
            _right = right;
        }
    }
}
