/*
 * Holds an equality test as a two-sided node, either a named property against a literal value or
 * two filter expressions, with the operator fixed as FilterOperand.Equal.
 */
namespace Brabefen.Cloud.Core.Server.Storage
{
    public class EqualFilterExpression : CompositeFilterExpression, IOperationExpression
    {
        public FilterOperand Operand => FilterOperand.Equal;

        
        /// <summary>
        /// Leaves both sides unassigned.
        /// </summary>
        public EqualFilterExpression() : base() { }

        public EqualFilterExpression(string propertyName, object value)
        {
            _left = new PropertyNameNode(propertyName);
            _right = new ValueNode(value);
        }

        public EqualFilterExpression(Interfaces.IFilterExpression expression1,
                                     Interfaces.IFilterExpression expression2)
        {
            _left = expression1;
            _right = expression2;
        }
    }
}
