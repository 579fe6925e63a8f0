namespace Brabefen.Cloud.Core.Server.Storage
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Base of the filter tree nodes: a left and a right operand and any further operands; the
    /// children are the operands that are set, left first.
    /// </summary>
    public abstract class CompositeFilterExpression : Interfaces.IFilterExpression
    {
        protected Interfaces.IFilterExpression _left;
        protected Interfaces.IFilterExpression _right;
        protected Interfaces.IFilterExpression[] _others = new Interfaces.IFilterExpression[0];

        protected CompositeFilterExpression() { }

        public virtual bool IsUnary => false;

        public IEnumerable<Interfaces.IFilterExpression> Children
        {
            get
            {
                return new[] { _left, _right }.Concat(_others ?? new Interfaces.IFilterExpression[0]).Where(child => child != null);
            }
        }
    }
}
