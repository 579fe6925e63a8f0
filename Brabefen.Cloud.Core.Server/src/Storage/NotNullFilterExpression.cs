/*
 * Holds a one-sided not-null check, so IsUnary is true and only one side is set.
 */
namespace Brabefen.Cloud.Core.Server.Storage
{
    public class NotNullFilterExpression : CompositeFilterExpression, IOperationExpression
    {
        public FilterOperand Operand => FilterOperand.NotNull;

        public override bool IsUnary => true;


        public NotNullFilterExpression(string propertyName)
        {
            _left = new PropertyNameNode(propertyName);
        }

        /// <summary>
        /// Fills only the right side. A string argument binds to the other overload.
        /// </summary>
        public NotNullFilterExpression(object value)
        {
            _right = new ValueNode(value);
        }
    }
}
