/*
 * Expression helpers that rebind a lambda's body to a new parameter of a given type, build
 * single-parameter arrays, and lift value-typed expressions to Nullable.
 */
namespace SysaVo.WinForms.Data
{
    using SysaVo.WinForms.Data.Internal;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;

    public partial class QueryableProvider : IQueryableDataProvider, IObservableDataProvider, IRandomAccessDataProvider, IUpdateableDataProvider
    {
        #region Class Methods
        private LambdaExpression RewriteLambda(LambdaExpression fromLambda, Type tType)
        {
            ParameterExpression toParm = Expression.Parameter(tType, "item");
            ElementScope visitor = new ElementScope(tType, toParm);

            // The old lambda's parameters are dropped and only its body is rebound through
            // ElementScope, so the result has exactly one parameter, of tType.
            return Expression.Lambda(visitor.BindExpression(fromLambda.Body), toParm);
        }
        /// <summary>
        /// Returns a one-element array holding a new parameter named item.
        /// </summary>
        private static ParameterExpression[] CreateItemParameters(Type typeArg)
        {
            List<ParameterExpression> result = new List<ParameterExpression>();
            ParameterExpression parameter = Expression.Parameter(typeArg, "item");
            result.Add(parameter);
            return result.ToArray();
        }
        private Expression WrapInNullable(Expression node)
        {
            Type type = node.Type;
            // Example: an int node becomes a Convert to int?, while int? nodes and reference types
            // such as string pass through unchanged.
            if (type.IsValueType && (type.IsGenericType == false || type.GetGenericTypeDefinition() != typeof(System.Nullable<>)))
            {
                return Expression.Convert(node, typeof(System.Nullable<>).MakeGenericType(new Type[] { node.Type }));
            }

            return node;
        }
        #endregion
    }
}
