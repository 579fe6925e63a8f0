namespace Brabefen.Cloud.Core.Server.Storage
{
    /// <summary>
    /// Only to be used for Azure Filters, has no Sql Behaviors
    /// </summary>
    public class InFilterExpression : CompositeFilterExpression, IOperationExpression
    {
        public FilterOperand Operand => FilterOperand.In;


        /// <summary>
        /// Here the property name is stored on the right and the value on the left, the reverse of
        /// the other binary filters.
        /// </summary>
        public InFilterExpression(string propertyName, object value)
        {
            _right = new PropertyNameNode(propertyName);
            _left = new ValueNode(value);
        }
    }
}
