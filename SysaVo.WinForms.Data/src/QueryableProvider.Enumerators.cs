/*
 * Supports the provider that runs its data through LINQ queries. DynamicTypeParent gives the
 * emitted key and row types value equality. The item enumerators walk the final query once and
 * cache what they yield. QueryTranslator wraps a query expression in filtering, grouping,
 * aggregation, ordering and paging, and it switches to the aggregated row type once grouping
 * applies. ExpressionRewriter rebuilds only the nodes whose children changed and otherwise returns
 * the original object, so callers can detect a change by reference.
 */
namespace SysaVo.WinForms.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;

    using SysaVo.WinForms.Internal;

    public partial class QueryableProvider
    {
        /// <summary>
        /// Base of the record types DynamicTypeFactory emits for group keys and grouped rows. Two
        /// records are equal when they are of the same type and all their properties are equal,
        /// so a query groups rows by the values of a composite key.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public abstract class DynamicTypeParent
        {
            public override bool Equals(object obj)
            {
                // Types must match exactly, so two emitted record types with the same properties
                // are never equal, and neither is a subclass and its base.
                if (obj == null || obj.GetType() != GetType())
                    return false;
                // Properties are read through reflection on every call. object.Equals handles null
                // on either side, so two null members match.
                foreach (PropertyInfo property in GetType().GetProperties())
                    if (!object.Equals(property.GetValue(this, null), property.GetValue(obj, null)))
                        return false;
                return true;
            }

            public override int GetHashCode()
            {
                // Mixes in each property's hash in the order GetProperties returns them. For two
                // properties with hashes 5 and 7, the result is (17*31+5)*31+7 = 16499; a null
                // member adds 0.
                int hash = 17;
                foreach (PropertyInfo property in GetType().GetProperties())
                {
                    object value = property.GetValue(this, null);
                    hash = hash * 31 + (value == null ? 0 : value.GetHashCode());
                }
                return hash;
            }

            public override string ToString()
            {
                // Gives text such as "Region=West, Year=2020"; a null member prints as empty after
                // its equals sign.
                return string.Join(", ", GetType().GetProperties().Select(property => property.Name + "=" + property.GetValue(this, null)).ToArray());
            }
        }

        /// <summary>
        /// Enumerates the modified query once, keeping each item in cachedItems2 as it goes, so
        /// later enumerations and the indexer read the cached list.
        /// </summary>
        private class ItemsEnumerator : IEnumerator
        {
            /// <summary>
            /// Must be assigned before the first MoveNext, because MoveNext reads both the query
            /// and the cache from it.
            /// </summary>
            public QueryableProvider owner;
            private IEnumerator source;
            private object current;

            /// <summary>
            /// The state argument is not stored.
            /// </summary>
            public ItemsEnumerator(int state)
            {
            }

            /// <summary>
            /// A hook for subclasses to turn a raw query result into what the enumerator yields and
            /// caches; the base yields the result itself.
            /// </summary>
            protected virtual object Wrap(object item)
            {
                return item;
            }

            public object Current
            {
                get { return current; }
            }

            public bool MoveNext()
            {
                // The query runs on the first MoveNext, not when the enumerator is made.
                if (source == null)
                    source = owner.ModifiedQuery.GetEnumerator();
                if (!source.MoveNext())
                    return false;
                current = Wrap(source.Current);
                // Each item is cached the moment it is yielded, so stopping early leaves
                // cachedItems2 holding only the items read so far.
                owner.cachedItems2.Add(current);
                return true;
            }

            public void Reset()
            {
                // Rewinding is refused; to enumerate again, use a new enumerator.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Like ItemsEnumerator, for a grouped query: each result row becomes a DataGroup that can
        /// query its own source rows.
        /// </summary>
        private sealed class FilteredItemsEnumerator : ItemsEnumerator
        {
            public FilteredItemsEnumerator(int state) : base(state)
            {
            }

            protected override object Wrap(object item)
            {
                // Each group gets the owner's count descriptor, properties, fields, filter and
                // cache. ApplyGroupingQuery is passed as a delegate so the group can build the
                // query for its own rows.
                return new DataGroup(item, owner.countDescriptor, owner.itemProperties, owner.dataFields, owner.filterExpression, owner.cachedItems, new DataGroup.ModifiedQueryFunction(owner.ApplyGroupingQuery));
            }
        }

        private partial class QueryTranslator
        {
            private Type elementType;
            private TreeToExpressionFunction treeConverter;
            private LambdaExpression sourceLambda;
            private LambdaExpression groupFilter;
            private GroupLevel[] groupLevels;
            private IIndexableEnumerable<DataField> dataFields;
            private CachedRow[] sortLevels;
            /// <summary>
            /// -1 means no paging; Translate pages only when a value is above zero, so 0 also turns
            /// paging off.
            /// </summary>
            private int pageStart = -1;
            private int pageLength = -1;
            private bool isApplied;
            private bool groupingApplied;
            private bool hasSourceFilter;
            private bool hasSecondaryFilter;
            /// <summary>
            /// Set only while Rebind visits a body, holding the new parameter under the old
            /// parameter's name; null at all other times.
            /// </summary>
            private Dictionary<string, ParameterExpression> parametersByName;

            public QueryTranslator(Type elementType, TreeToExpressionFunction treeConverter)
            {
                this.elementType = elementType;
                this.treeConverter = treeConverter;
            }

            public void SetFilter(LambdaExpression filter) { sourceLambda = filter; }
            public void SetGroupFilter(LambdaExpression filter) { groupFilter = filter; }
            public void SetGroupLevels(GroupLevel[] levels) { groupLevels = levels; }
            public void SetDataFields(IIndexableEnumerable<DataField> fields) { dataFields = fields; }
            public void SetCachedRows(CachedRow[] rows) { sortLevels = rows; }
            public void SetPageStart(int start) { pageStart = start; }
            public void SetPageLength(int length) { pageLength = length; }

            private LambdaExpression GetSourceLambda() { return sourceLambda; }
            private GroupLevel[] GetGroupLevels() { return groupLevels; }
            private IIndexableEnumerable<DataField> GetDataFields() { return dataFields; }
            /// <summary>
            /// The sort fields are the same collection as the data fields.
            /// </summary>
            private IIndexableEnumerable<DataField> GetSortFields() { return dataFields; }
            private CachedRow[] GetSortLevels() { return sortLevels; }
            private TreeToExpressionFunction GetTreeConverter() { return treeConverter; }

            /// <summary>
            /// Wraps the query expression in the provider's operations: the item filter, then (with
            /// group levels) GroupBy and one aggregated row per group, the group filter, the
            /// ordering and the page.
            /// </summary>
            public Expression Translate(Expression expression)
            {
                Expression node = expression;
                Type type = elementType;
                Type keyType;
                // On success, node yields groupings, which the next lines take apart.
                if (TryBuildGroupBy(type, null, ref node, out keyType))
                {
                    // node is an IQueryable of IGrouping<key, item>, so its first generic argument
                    // is the grouping type, and that type's second argument is the source item
                    // type.
                    Type groupingType = node.Type.GetGenericArguments()[0];
                    Type itemType = groupingType.GetGenericArguments()[1];
                    Expression newExpression;
                    Expression selector = BuildAggregateSelector(itemType, keyType, out newExpression);
                    // Queryable.Select is looked up among its two-argument overloads and closed
                    // over the grouping type and the aggregated row type, giving one row per
                    // group.
                    MethodInfo select = FindMethodsByArgCount(typeof(Queryable), new string[] { "Select" }, 2)[0].MakeGenericMethod(groupingType, newExpression.Type);
                    node = Expression.Call(select, node, selector);
                    // From here on the element type is the aggregated row, so the group filter,
                    // sorting and paging all run on grouped rows.
                    type = newExpression.Type;
                    // The group filter is rebound to take the aggregated row before its Where is
                    // added.
                    if (groupFilter != null)
                        ApplyWhere(type, ref node, Rebind(groupFilter, type));
                }

                if (sortLevels != null)
                {
                    // Sort keys built against the source rows are read from the same-named
                    // members of the grouped rows.
                    CachedRow[] rows = new CachedRow[sortLevels.Length];
                    for (int i = 0; i < rows.Length; i++)
                    {
                        rows[i] = sortLevels[i];
                        LambdaExpression rowSelector = rows[i].GetSelector();
                        // Only selectors built for another type are rebound; without grouping,
                        // their parameter already matches and they are kept as they are.
                        if (rowSelector != null && rowSelector.Parameters[0].Type != type)
                            rows[i].SetSelector(Rebind(rowSelector, type));
                    }
                    // The field is replaced before ApplyOrderingChain runs on the same type.
                    sortLevels = rows;
                }
                ApplyOrderingChain(type, null, ref node);

                // Skip comes before Take, so a page is cut from the ordered results: pageStart 40
                // and pageLength 20 return items 41 to 60.
                if (pageStart > 0)
                    node = Expression.Call(typeof(Queryable), "Skip", new Type[] { type }, node, Expression.Constant(pageStart));
                if (pageLength > 0)
                    node = Expression.Call(typeof(Queryable), "Take", new Type[] { type }, node, Expression.Constant(pageLength));
                return node;
            }

            /// <summary>
            /// Rewrites a one-parameter lambda to take a parameter of <paramref name="type"/>,
            /// reading the members of the same names.
            /// </summary>
            private LambdaExpression Rebind(LambdaExpression lambda, Type type)
            {
                // The new parameter keeps the old name, so the dictionary key matches references
                // to that parameter in the body.
                ParameterExpression parameter = Expression.Parameter(type, lambda.Parameters[0].Name);
                parametersByName = new Dictionary<string, ParameterExpression>();
                parametersByName.Add(parameter.Name, parameter);
                Expression body = Visit(lambda.Body);
                // Cleared after the visit so that visits outside Rebind see no mapping.
                parametersByName = null;
                return Expression.Lambda(body, parameter);
            }
        }

        private partial class ExpressionRewriter
        {
            protected virtual Expression VisitLambda(LambdaExpression lambda)
            {
                Expression body = this.Visit(lambda.Body);
                // lambda.Type keeps the original delegate type, and the parameters are reused
                // unchanged.
                if (body != lambda.Body)
                    return Expression.Lambda(lambda.Type, body, lambda.Parameters);
                return lambda;
            }

            protected virtual Expression VisitInvocation(InvocationExpression invocation)
            {
                // Arguments are visited before the invoked expression, and a new node is built
                // only if either changed.
                ReadOnlyCollection<Expression> arguments = this.VisitExpressionList(invocation.Arguments);
                Expression expression = this.Visit(invocation.Expression);
                if (arguments != invocation.Arguments || expression != invocation.Expression)
                    return Expression.Invoke(expression, arguments);
                return invocation;
            }

            protected virtual Expression VisitListInit(ListInitExpression init)
            {
                // VisitNew always returns a NewExpression, so the cast holds.
                NewExpression newExpression = (NewExpression)this.VisitNew(init.NewExpression);
                List<ElementInit> initializers = init.Initializers.Select(VisitElementInit).ToList();
                // SequenceEqual compares the initializers by reference here, so any rebuilt
                // initializer counts as a change.
                if (newExpression != init.NewExpression || !initializers.SequenceEqual(init.Initializers))
                    return Expression.ListInit(newExpression, initializers);
                return init;
            }

            protected virtual Expression VisitMemberInit(MemberInitExpression init)
            {
                NewExpression newExpression = (NewExpression)this.VisitNew(init.NewExpression);
                List<MemberBinding> bindings = init.Bindings.Select(VisitMemberBinding).ToList();
                if (newExpression != init.NewExpression || !bindings.SequenceEqual(init.Bindings))
                    return Expression.MemberInit(newExpression, bindings);
                return init;
            }

            protected virtual Expression VisitNew(NewExpression newExpression)
            {
                ReadOnlyCollection<Expression> arguments = this.VisitExpressionList(newExpression.Arguments);
                if (arguments == newExpression.Arguments)
                    return newExpression;
                // Members is set for constructors that map arguments to members, as with anonymous
                // types, and it is passed on so the rebuilt node keeps that mapping.
                if (newExpression.Members != null)
                    return Expression.New(newExpression.Constructor, arguments, newExpression.Members);
                return Expression.New(newExpression.Constructor, arguments);
            }

            protected virtual Expression VisitNewArray(NewArrayExpression newArray)
            {
                ReadOnlyCollection<Expression> expressions = this.VisitExpressionList(newArray.Expressions);
                if (expressions == newArray.Expressions)
                    return newArray;
                // NewArrayInit lists the elements, while NewArrayBounds gives dimension lengths;
                // the node type picks which one to rebuild, and the element type comes from the
                // array type.
                if (newArray.NodeType == ExpressionType.NewArrayInit)
                    return Expression.NewArrayInit(newArray.Type.GetElementType(), expressions);
                return Expression.NewArrayBounds(newArray.Type.GetElementType(), expressions);
            }

            protected virtual MemberAssignment VisitMemberAssignment(MemberAssignment assignment)
            {
                Expression expression = this.Visit(assignment.Expression);
                // Rebinding the same member to the new expression keeps the binding's target.
                if (expression != assignment.Expression)
                    return Expression.Bind(assignment.Member, expression);
                return assignment;
            }

            protected virtual MemberListBinding VisitMemberListBinding(MemberListBinding binding)
            {
                List<ElementInit> initializers = binding.Initializers.Select(VisitElementInit).ToList();
                if (!initializers.SequenceEqual(binding.Initializers))
                    return Expression.ListBind(binding.Member, initializers);
                return binding;
            }

            protected virtual MemberMemberBinding VisitMemberMemberBinding(MemberMemberBinding binding)
            {
                List<MemberBinding> bindings = binding.Bindings.Select(VisitMemberBinding).ToList();
                // Nested bindings are visited in turn, and a new MemberBind is made only if one of
                // them comes back as a new object.
                if (!bindings.SequenceEqual(binding.Bindings))
                    return Expression.MemberBind(binding.Member, bindings);
                return binding;
            }
        }
    }
}
