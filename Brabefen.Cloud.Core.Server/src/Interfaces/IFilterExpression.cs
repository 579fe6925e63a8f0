using System.Collections.Generic;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    /// <summary> 
    /// Stores information on the query to be filtered. When building the filter, ensure at least one node has a valid name and a value object. 
    /// Then go through the tree of the query you would like to build and add child left and/or right as appropriate with the appropriate operand.
    /// 
    /// Warning if all three fields are null Storage providers will assume no additional filtering is being requested.
    /// </summary>
    public interface IFilterExpression
    {
        /// <summary>
        /// A filter node; its child nodes make up the expression tree.
        /// </summary>
        IEnumerable<IFilterExpression> Children { get; }
    }
}
