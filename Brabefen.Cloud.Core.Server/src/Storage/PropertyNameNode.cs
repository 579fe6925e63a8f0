namespace Brabefen.Cloud.Core.Server.Storage
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Leaf naming the property a filter, order or select refers to.
    /// </summary>
    public class PropertyNameNode : Interfaces.IFilterExpression
    {
        public PropertyNameNode(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }

        public IEnumerable<Interfaces.IFilterExpression> Children => Enumerable.Empty<Interfaces.IFilterExpression>();
    }
}
