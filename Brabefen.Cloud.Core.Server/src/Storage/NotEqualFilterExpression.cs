/*
 * Holds an inequality test, built either from a property name and a literal, which are wrapped in
 * property and value nodes, or from two existing expressions.
 */
namespace Brabefen.Cloud.Core.Server.Storage
{
    public class NotEqualFilterExpression : CompositeFilterExpression, IOperationExpression
    {
        public FilterOperand Operand => FilterOperand.NotEqual;


        public NotEqualFilterExpression(string propertyName, object value)
        {
            _left = new PropertyNameNode(propertyName);
            _right = new ValueNode(value);
        }

        public NotEqualFilterExpression(Interfaces.IFilterExpression left, Interfaces.IFilterExpression right)
        {
            _left = left;
            _right = right;
        }
    }
}
