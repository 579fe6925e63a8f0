/*
 * Holds a greater-than-or-equal comparison, with the operator fixed as
 * FilterOperand.GreaterThanOrEqual. The left side is the property or expression being tested, and
 * the right side is the bound.
 */
namespace Brabefen.Cloud.Core.Server.Storage
{
    public class GreaterThanOrEqualFilterExpression : CompositeFilterExpression, IOperationExpression
    {
        public FilterOperand Operand => FilterOperand.GreaterThanOrEqual;


        public GreaterThanOrEqualFilterExpression(string propertyName, object value)
        {
            _left = new PropertyNameNode(propertyName);
            _right = new ValueNode(value);
        }

        public GreaterThanOrEqualFilterExpression(Interfaces.IFilterExpression left, Interfaces.IFilterExpression right)
        {
            _left = left;
            _right = right;
        }
    }
}
