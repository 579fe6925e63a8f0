/*
 * Holds a less-than-or-equal comparison. IsLessThanOrEqual("Count", 10) stores Count as a property
 * node on the left and 10 as a value node on the right, reading as Count <= 10.
 */
namespace Brabefen.Cloud.Core.Server.Storage
{
    public class LessThanOrEqualFilterExpression : CompositeFilterExpression, IOperationExpression
    {
        public FilterOperand Operand => FilterOperand.LessThanOrEqual;


        public LessThanOrEqualFilterExpression(string propertyName, object value)
        {
            _left = new PropertyNameNode(propertyName);
            _right = new ValueNode(value);
        }

        public LessThanOrEqualFilterExpression(Interfaces.IFilterExpression left, Interfaces.IFilterExpression right)
        {
            _left = left;
            _right = right;
        }
    }
}
