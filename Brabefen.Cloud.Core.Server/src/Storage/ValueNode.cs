namespace Brabefen.Cloud.Core.Server.Storage
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Leaf holding the value a property is compared with.
    /// </summary>
    public class ValueNode : Interfaces.IFilterExpression
    {
        public ValueNode(object value)
        {
            Value = value;
        }

        public object Value { get; }

        public IEnumerable<Interfaces.IFilterExpression> Children => Enumerable.Empty<Interfaces.IFilterExpression>();
    }
}
