/*
 * Pairs a property name with a sort direction. The constructor sets the left node to a property
 * and the right node to a direction, which the two getters cast back.
 */
namespace Brabefen.Cloud.Core.Server.Storage
{
    public class OrderExpression : CompositeFilterExpression, Interfaces.IFilterExpression
    {
        public string PropertyName => (_left as PropertyNameNode).PropertyName;

        public OrderByDirection Direction => (_right as DirectionNode).Direction;

        public bool IsUnary => true;


        public OrderExpression(string propertyName, OrderByDirection direction)
        {
            _left = new PropertyNameNode(propertyName);
            _right = new DirectionNode(direction);
        }
    }
}
