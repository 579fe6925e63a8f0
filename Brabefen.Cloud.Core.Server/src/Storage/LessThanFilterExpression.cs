/*
 * Holds a less-than comparison, either a property name on the left against a wrapped literal on
 * the right, or two caller-supplied expressions kept in the order given.
 */
namespace Brabefen.Cloud.Core.Server.Storage
{
    public class LessThanFilterExpression : CompositeFilterExpression, IOperationExpression
    {
        public FilterOperand Operand => FilterOperand.LessThan;


        public LessThanFilterExpression(string propertyName, object value)
        {
            _left = new PropertyNameNode(propertyName);
            _right = new ValueNode(value);
        }

        public LessThanFilterExpression(Interfaces.IFilterExpression left, Interfaces.IFilterExpression right)
        {
            _left = left;
            _right = right;
        }
    }
}
