/*
 * Lists the properties to project. The nodes are copied into the others array, so Select with Id
 * and Name holds two entries that later list edits don't change.
 */
namespace Brabefen.Cloud.Core.Server.Storage
{
    using System.Collections.Generic;
    using System.Linq;

    using Brabefen.Cloud.Core.Server.Interfaces.Utilities;


    public class SelectExpression : CompositeFilterExpression
    {
        public override bool IsUnary => true;


        public SelectExpression(List<PropertyNameNode> selectProps)
        {
            Guard.ArgumentNotNull(selectProps, "selectProps");

            _others = selectProps.ToArray<Interfaces.IFilterExpression>();
        }
    }
}
