namespace Brabefen.Cloud.Core.Server.Storage
{
    /// <summary>
    /// Only to be used for Azure Filters, has no Sql Behaviors
    /// </summary>
    public class ContainsFilterExpression : CompositeFilterExpression, IOperationExpression
    {
        /// <summary>
        /// Operand values are stored as given, with no wildcard wrapping as in
        /// LikeFilterExpression.
        /// </summary>
        public FilterOperand Operand => FilterOperand.Contains;


        public ContainsFilterExpression(string propertyName, object value)
        {
            _left = new PropertyNameNode(propertyName);
            _right = new ValueNode(value);
        }
    }
}
