/*
 * Holds a greater-than comparison. The string overload puts a property name on the left and a
 * literal on the right, so IsGreaterThan("Age", 18) reads as Age > 18.
 */
namespace Brabefen.Cloud.Core.Server.Storage
{
    public class GreaterThanFilterExpression : CompositeFilterExpression, IOperationExpression
    {
        public FilterOperand Operand => FilterOperand.GreaterThan;


        public GreaterThanFilterExpression(string propertyName, object value)
        {
            _left = new PropertyNameNode(propertyName);
            _right = new ValueNode(value);
        }

        public GreaterThanFilterExpression(Interfaces.IFilterExpression left, Interfaces.IFilterExpression right)
        {
            _left = left;
            _right = right;
        }
    }
}
