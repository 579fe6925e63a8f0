/*
 * Gathers the static factory methods that callers use to build storage queries without
 * constructing the expression classes directly. Leaf helpers make property and value nodes.
 * Comparison helpers make two-sided operator nodes, either from a property name and a literal or
 * from two nested expressions. And and Or combine any number of filters. The resulting trees are
 * passed to the QueryOptions overloads as the select, where and order-by parts, with optional
 * paging. The ExpandQueryOptions overloads add a navigation property.
 */
namespace Brabefen.Cloud.Core.Server.Storage
{
    using System.Collections.Generic;

    using Brabefen.Cloud.Core.Server.Interfaces;
    using Brabefen.Cloud.Core.Server.Interfaces.Storage;


    public static class FilterBuilder
    {
        #region Fields
        /// <summary>
        /// Returns null, so passing FindAll as a where clause is the same as passing no filter
        /// expression at all.
        /// </summary>
        public static Brabefen.Cloud.Core.Server.Interfaces.IFilterExpression FindAll => null;
        #endregion

        #region Methods

        /// <summary>
        /// Wraps a name so it can be used as either side of the expression-pair overloads, for
        /// example IsEqual(Property("Name"), Value("fred")).
        /// </summary>
        public static PropertyNameNode Property(string propertyName)
        {
            return new PropertyNameNode(propertyName);
        }

        public static ValueNode Value(object value)
        {
            return new ValueNode(value);
        }

        /// <summary>
        /// Needs at least two filters, and extra ones go through the params array: And(a, b, c)
        /// passes c as a one-item array, and And(a, b) passes an empty one.
        /// </summary>
        public static AndFilterExpression And(Interfaces.IFilterExpression left, Interfaces.IFilterExpression right,
                                              params Interfaces.IFilterExpression[] otherFilters)
        {
            return new AndFilterExpression(left, right, otherFilters);
        }

        /// <summary>
        /// Has the same shape as And, but combines the filters with Or.
        /// </summary>
        public static OrFilterExpression Or(Interfaces.IFilterExpression left, Interfaces.IFilterExpression right,
                                            params Interfaces.IFilterExpression[] otherFilters)
        {
            return new OrFilterExpression(left, right, otherFilters);
        }

        /// <summary>
        /// The property-and-literal overload of each comparison puts the property on the left and
        /// the value on the right. The expression overloads keep both sides in the order given.
        /// </summary>
        public static EqualFilterExpression IsEqual(string propertyName, object value)
        {
            return new EqualFilterExpression(propertyName, value);
        }

        public static EqualFilterExpression IsEqual(Interfaces.IFilterExpression expression1,
                                                    Interfaces.IFilterExpression expression2)
        {
            return new EqualFilterExpression(expression1, expression2);
        }

        public static NotEqualFilterExpression IsNotEqual(string propertyName, object value)
        {
            return new NotEqualFilterExpression(propertyName, value);
        }

        public static NotEqualFilterExpression IsNotEqual(Interfaces.IFilterExpression expression1,
                                                          Interfaces.IFilterExpression expression2)
        {
            return new NotEqualFilterExpression(expression1, expression2);
        }

        public static GreaterThanFilterExpression IsGreaterThan(string propertyName, object value)
        {
            return new GreaterThanFilterExpression(propertyName, value);
        }

        public static GreaterThanFilterExpression IsGreaterThan(Interfaces.IFilterExpression expression1,
                                                                Interfaces.IFilterExpression expression2)
        {
            return new GreaterThanFilterExpression(expression1, expression2);
        }

        public static GreaterThanOrEqualFilterExpression IsGreaterThanOrEqual(string propertyName, object value)
        {
            return new GreaterThanOrEqualFilterExpression(propertyName, value);
        }

        public static GreaterThanOrEqualFilterExpression IsGreaterThanOrEqual(Interfaces.IFilterExpression expression1,
                                                                              Interfaces.IFilterExpression expression2)
        {
            return new GreaterThanOrEqualFilterExpression(expression1, expression2);
        }

        public static LessThanFilterExpression IsLessThan(string propertyName, object value)
        {
            return new LessThanFilterExpression(propertyName, value);
        }

        public static LessThanFilterExpression IsLessThan(Interfaces.IFilterExpression expression1,
                                                          Interfaces.IFilterExpression expression2)
        {
            return new LessThanFilterExpression(expression1, expression2);
        }

        public static LessThanOrEqualFilterExpression IsLessThanOrEqual(string propertyName, object value)
        {
            return new LessThanOrEqualFilterExpression(propertyName, value);
        }

        public static LessThanOrEqualFilterExpression IsLessThanOrEqual(Interfaces.IFilterExpression expression1,
                                                                        Interfaces.IFilterExpression expression2)
        {
            return new LessThanOrEqualFilterExpression(expression1, expression2);
        }

        /// <summary>
        /// Adds percent signs around the value, so IsLike("Name", "red") matches any name
        /// containing red. The expression overload adds none.
        /// </summary>
        public static LikeFilterExpression IsLike(string propertyName, object value)
        {
            return new LikeFilterExpression(propertyName, value);
        }

        public static LikeFilterExpression IsLike(Interfaces.IFilterExpression expression1,
                                                  Interfaces.IFilterExpression expression2)
        {
            return new LikeFilterExpression(expression1, expression2);
        }

        /// <summary>
        /// Sets only one side, so no value argument is taken.
        /// </summary>
        public static NotNullFilterExpression IsNotNull(string propertyName)
        {
            return new NotNullFilterExpression(propertyName);
        }

        public static NullFilterExpression IsNull(string propertyName)
        {
            return new NullFilterExpression(propertyName);
        }

        /// <summary>
        /// Per its class summary, Contains is meant for Azure filters only and has no SQL behavior.
        /// </summary>
        public static ContainsFilterExpression Contains(string propertyName, object value)
        {
            return new ContainsFilterExpression(propertyName, value);
        }

        /// <summary>
        /// Also Azure-only. Unlike the other helpers, this node stores the value on its left and
        /// the property on its right.
        /// </summary>
        public static InFilterExpression In(string propertyName, object value)
        {
            return new InFilterExpression(propertyName, value);
        }

        /// <summary>
        /// The list is copied as-is, in order, into the expression.
        /// </summary>
        public static OrderByExpression OrderBy(List<OrderExpression> orderByProps)
        {
            return new OrderByExpression(orderByProps);
        }

        public static OrderExpression Order(string propertyName, OrderByDirection direction)
        {
            return new OrderExpression(propertyName, direction);
        }

        /// <summary>
        /// Wraps property nodes for the select part of QueryOptions.
        /// </summary>
        public static SelectExpression Select(List<PropertyNameNode> selectProps)
        {
            return new SelectExpression(selectProps);
        }

        /// <summary>
        /// ToLower and ToUpper take their arguments as a list and pass it straight to the node
        /// constructor.
        /// </summary>
        public static ToLowerExpression ToLower(List<Interfaces.IFilterExpression> arguments)
        {
            return new ToLowerExpression(arguments);
        }
        public static ToUpperExpression ToUpper(List<Interfaces.IFilterExpression> arguments)
        {
            return new ToUpperExpression(arguments);
        }

        /// <summary>
        /// The first argument is where to search, and the second is the text to find.
        /// </summary>
        public static IndexOfExpression IndexOf(Interfaces.IFilterExpression seearchLocation, Interfaces.IFilterExpression searchText)
        {
            return new IndexOfExpression(seearchLocation, searchText);
        }

        /// <summary>
        /// QueryOptions is internal, so these overloads hand it out as IQueryOptions. The empty
        /// overload leaves every clause null and sets Top and Skip to zero.
        /// </summary>
        public static IQueryOptions QueryOptions()
        {
            return new QueryOptions();
        }

        /// <summary>
        /// Reads Select, Where, OrderBy, Top and Skip from the source. The new instance starts with
        /// an empty expand list.
        /// </summary>
        public static IQueryOptions QueryOptions(IQueryOptions queryOptions)
        {
            return new QueryOptions(queryOptions);
        }

        /// <summary>
        /// Paging defaults to Top 0 and Skip 0.
        /// </summary>
        public static IQueryOptions QueryOptions(Interfaces.IFilterExpression selectExpression, Interfaces.IFilterExpression whereExpression, Interfaces.IFilterExpression orderByExpression)
        {
            return new QueryOptions(selectExpression, whereExpression, orderByExpression);
        }

        /// <summary>
        /// The QueryOptions setters clamp negative top or skip values to zero, so QueryOptions(s,
        /// w, o, -5, 10) ends with Top 0 and Skip 10.
        /// </summary>
        public static IQueryOptions QueryOptions(Interfaces.IFilterExpression selectExpression,
                                                 Interfaces.IFilterExpression whereClause,
                                                 Interfaces.IFilterExpression orderByClause,
                                                 int top,
                                                 int skip)
        {
            return new QueryOptions(selectExpression, whereClause, orderByClause, top, skip);
        }

        /// <summary>
        /// The ExpandQueryOptions overloads follow the same pattern but add a navigation property.
        /// A result can be attached to a QueryOptions through its AddExpandQueryOptions method.
        /// </summary>
        public static IExpandQueryOptions ExpandQueryOptions()
        {
            return new ExpandQueryOptions();
        }

        public static IExpandQueryOptions ExpandQueryOptions(IExpandQueryOptions expandQueryOptions)
        {
            return new ExpandQueryOptions(expandQueryOptions);
        }

        public static IExpandQueryOptions ExpandQueryOptions(
            Interfaces.IFilterExpression selectExpression,
            Interfaces.IFilterExpression whereExpression,
            Interfaces.IFilterExpression orderByExpression,
            Interfaces.IFilterExpression navigationProperty)
        {
            return new ExpandQueryOptions(selectExpression, whereExpression, orderByExpression, navigationProperty);
        }

        public static IExpandQueryOptions ExpandQueryOptions(
            Interfaces.IFilterExpression selectExpression,
            Interfaces.IFilterExpression whereClause,
            Interfaces.IFilterExpression orderByClause,
            Interfaces.IFilterExpression navigationProperty,
            int top,
            int skip)
        {
            return new ExpandQueryOptions(selectExpression, whereClause, orderByClause, navigationProperty, top, skip);
        }
        #endregion
    }
}
