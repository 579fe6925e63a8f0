/*
 * Builds LINQ expression pieces for a query translator: a grouped projection that turns each group
 * into an instance of a dynamically created type, and OrderBy/ThenBy chains built from the sort
 * levels. BuildAggregateSelector walks the data fields and group levels and picks an Enumerable
 * aggregate for each field by reflection. It returns a quoted lambda over the group and hands back
 * the inner New expression through an out parameter. ApplyOrderingChain and ApplyOrdering both
 * rewrite a source expression in place through a ref parameter. The first runs at most once per
 * translator because it sets isApplied, and it reuses selectors already cached on sort levels; the
 * second rebuilds every selector from the field's data path.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections;
using System.Collections.Generic;

using SysaVo.WinForms.Data.Expressions;
using SysaVo.WinForms.Data.Internal;

namespace SysaVo.WinForms.Data
{   
    public partial class QueryableProvider : IQueryableDataProvider, IObservableDataProvider, IRandomAccessDataProvider, IUpdateableDataProvider
    {
        private partial class QueryTranslator : QueryableProvider.ExpressionRewriter
        {
            private Expression BuildAggregateSelector(Type itemType, Type keyType, out Expression newExpression)
            {
                // The group parameter is typed IGrouping<keyType, itemType>, so the expressions
                // built on it can read Key and also enumerate the group's items as a sequence.
                Type groupingType = typeof(IGrouping<,>).MakeGenericType(new Type[] { keyType, itemType });
                ParameterExpression group = Expression.Parameter(groupingType, "group");
                List<Expression> values = new List<Expression>();
                List<Type> types = new List<Type>();
                List<string> names = new List<string>();
                // Key members are named _GroupKey0, _GroupKey1 and so on, in field order; only
                // group fields whose group expression is a TreeGroupingExpression consume a
                // number.
                int keyIndex = 0;

                for (int fieldIndex = 0; fieldIndex < GetDataFields().Count; fieldIndex++)
                {
                    DataField field = GetDataFields()[fieldIndex];
                    bool isGroupField = false;
                    // A field counts as a group field when it is the Field of any group level.
                    foreach (QueryableProvider.GroupLevel level in GetGroupLevels())
                    {
                        if (level.Field == field)
                        {
                            isGroupField = true;
                            break;
                        }
                    }

                    if (isGroupField)
                    {
                        bool hasGroups;
                        TreeGroupingExpression grouping = field.GroupMembership.GetGroupExpression(GetDataFields(), field.SortDirection, out hasGroups) as TreeGroupingExpression;
                        if (grouping != null)
                        {
                            string keyName = string.Format("{0}{1}", "_GroupKey", keyIndex++);
                            Expression key = Expression.Property(group, "Key");
                            // With several group levels the key is a composite object, so this
                            // field's part is read by its ID; with a single level, Key is already
                            // the value.
                            if (GetGroupLevels().Length > 1)
                            {
                                key = Expression.Property(key, field.ID);
                            }

                            values.Add(key);
                            names.Add(keyName);
                            types.Add(key.Type);
                        }
                    }

                    // Fields computed by a delegate get no aggregate member, though a key member
                    // may already have been added for them above.
                    if (field.GetValueDelegate != null)
                    {
                        continue;
                    }

                    Expression value;
                    if (field is CountDataField)
                    {
                        // This uses the one-argument Enumerable.Count overload, so the value is
                        // the number of items in the group.
                        System.Reflection.MethodInfo[] countMethods = FindMethodsByArgCount(typeof(Enumerable), new string[] { "Count" }, 1);
                        System.Reflection.MethodInfo countMethod = countMethods[0].MakeGenericMethod(new Type[] { itemType });
                        value = Expression.Call(countMethod, new Expression[] { group });
                    }
                    else
                    {
                        Type valueType = field.Type;
                        bool isBoolean = valueType.Equals(typeof(bool)) || typeof(bool).Equals(Nullable.GetUnderlyingType(valueType));
                        bool isByte = field.Type.Equals(typeof(byte)) || typeof(byte).Equals(Nullable.GetUnderlyingType(field.Type));
                        // A field with no aggregation method takes its value from the group's
                        // first item.
                        string methodName = field.AggregationMethod == null ? "First" : field.AggregationMethod.Key;

                        // Sum over a group field and Last are both turned into First, so such
                        // fields also show the first item's value.
                        if ((isGroupField && methodName == "Sum") || methodName == "Last")
                        {
                            methodName = "First";
                        }

                        // Enumerable has no Sum overload for byte, so byte sums, and Min or Max
                        // over bool, use an int? selector instead; for example, a byte Sum becomes
                        // Sum(group, item => (int?)item.Field) and yields int?.
                        if ((isBoolean && (methodName.Equals("Min") || methodName.Equals("Max"))) || (isByte && methodName.Equals("Sum")))
                        {
                            valueType = typeof(Nullable<Int32>);
                        }

                        Type selectorType = typeof(Func<,>).MakeGenericType(new Type[] { itemType, valueType });
                        string[] methodNames = new string[] { methodName };
                        // This first looks for an overload that takes a sequence plus a selector
                        // of exactly this type; if there is none, or for First over bool, it falls
                        // back to the overload that takes only the sequence.
                        System.Reflection.MethodInfo[] methods = FindMatchingMethods(typeof(Enumerable), methodNames, new Type[] { typeof(IEnumerable<>), selectorType });
                        bool hasSelector = true;
                        if (methods.Length == 0 || (methodName.Equals("First") && isBoolean))
                        {
                            methods = FindMatchingMethods(typeof(Enumerable), methodNames, new Type[] { typeof(IEnumerable<>) });
                            hasSelector = false;
                        }

                        // The number of generic parameters decides how the method is closed:
                        // Sum(source, Func<T, int?>) has one (itemType), while Max<TSource,
                        // TResult> has two (itemType, valueType).
                        Type[] genericArguments = methods[0].GetGenericArguments();
                        System.Reflection.MethodInfo method;
                        if (genericArguments.Length == 0)
                        {
                            method = methods[0];
                        }
                        else if (genericArguments.Length == 1)
                        {
                            method = methods[0].MakeGenericMethod(new Type[] { itemType });
                        }
                        else
                        {
                            method = methods[0].MakeGenericMethod(new Type[] { itemType, valueType });
                        }

                        ParameterExpression item = Expression.Parameter(itemType, "item");
                        if (hasSelector)
                        {
                            Expression member = Expression.PropertyOrField(item, field.DataPath);
                            // The member is converted when the chosen value type differs from the
                            // property type, for example from byte to int? in the byte Sum case.
                            if (member.Type != valueType)
                            {
                                member = Expression.Convert(member, valueType);
                            }

                            Expression selector = Expression.Lambda(member, new ParameterExpression[] { item });
                            value = Expression.Call(method, new Expression[] { group, selector });
                        }
                        else
                        {
                            // Without a selector, the aggregate returns a whole item, and the
                            // field's property is then read from that item.
                            value = Expression.Property(Expression.Call(method, new Expression[] { group }), field.DataPath);
                        }
                    }

                    // Each member name is added once; a later field whose ID is already in the
                    // list is dropped, and so is its aggregate.
                    if (!names.Contains(field.ID))
                    {
                        values.Add(value);
                        names.Add(field.ID);
                        types.Add(value.Type);
                    }
                }

                // Every result type gets a _CountField member holding the group size, unless a
                // field already supplied one under that ID.
                if (!names.Contains("_CountField"))
                {
                    System.Reflection.MethodInfo[] totalCountMethods = FindMethodsByArgCount(typeof(Enumerable), new string[] { "Count" }, 1);
                    System.Reflection.MethodInfo totalCountMethod = totalCountMethods[0].MakeGenericMethod(new Type[] { itemType });
                    Expression count = Expression.Call(totalCountMethod, new Expression[] { group });
                    values.Add(count);
                    names.Add("_CountField");
                    types.Add(count.Type);
                }

                Type[] memberTypes = types.ToArray();
                // The constructor arguments are paired with resultType.GetProperties() by
                // position, so the factory's property order must match the order of names.
                Type resultType = QueryableProvider.DynamicTypeFactory.CreateDynamicType(memberTypes, names.ToArray());
                newExpression = Expression.New(resultType.GetConstructor(memberTypes), values.ToArray(), resultType.GetProperties());
                return Expression.Quote(Expression.Lambda(newExpression, new ParameterExpression[] { group }));
            }

            private void ApplyOrderingChain(Type itemType, Expression[] arguments, ref Expression source)
            {
                // After the first successful call, later calls return at once, even when they pass
                // a different source.
                if (isApplied)
                {
                    return;
                }

                if (GetSortLevels() == null)
                {
                    return;
                }

                isApplied = true;
                // With no buffer passed, two slots are used: slot 0 for the source and slot 1 for
                // the key selector. The length also selects the overloads, so two picks
                // OrderBy(source, keySelector) and not the comparer variant.
                if (arguments == null)
                {
                    arguments = new Expression[2];
                }

                System.Reflection.MethodInfo[] methods = FindMethodsByArgCount(typeof(System.Linq.Queryable), new string[] { "OrderBy", "ThenBy", "OrderByDescending", "ThenByDescending" }, arguments.Length);
                System.Reflection.MethodInfo orderBy = null;
                System.Reflection.MethodInfo thenBy = null;
                System.Reflection.MethodInfo orderByDescending = null;
                System.Reflection.MethodInfo thenByDescending = null;
                // Candidates are sorted by name; if several overloads shared a name and an
                // argument count, the last one found would win.
                foreach (System.Reflection.MethodInfo candidate in methods)
                {
                    switch (candidate.Name)
                    {
                        case "OrderBy":
                            orderBy = candidate;
                            break;
                        case "ThenBy":
                            thenBy = candidate;
                            break;
                        case "OrderByDescending":
                            orderByDescending = candidate;
                            break;
                        case "ThenByDescending":
                            thenByDescending = candidate;
                            break;
                    }
                }

                Type[] genericArguments = new Type[] { itemType, null };
                arguments[0] = source;
                for (int i = 0; i < GetSortLevels().Length; i++)
                {
                    QueryableProvider.CachedRow sortLevel = GetSortLevels()[i];
                    // A level is skipped when it has no cached selector and the item type has no
                    // property at the field's data path.
                    if (sortLevel.GetSelector() == null && itemType.GetProperty(sortLevel.GetField().DataPath) == null)
                    {
                        continue;
                    }

                    // A level without a field is sorted ascending; otherwise the field's
                    // SortDirection chooses the method.
                    System.Reflection.MethodInfo method = (sortLevel.GetField() == null || sortLevel.GetField().SortDirection == SortDirection.Ascending) ? orderBy : orderByDescending;
                    if (sortLevel.GetSelector() == null)
                    {
                        ParameterExpression item = Expression.Parameter(itemType, "item");
                        System.Linq.Expressions.MemberExpression member = Expression.Property(item, sortLevel.GetField().DataPath);
                        // The built selector is cached on the sort level, so later passes can
                        // reuse it.
                        sortLevel.SetSelector(Expression.Lambda(member, new ParameterExpression[] { item }));
                    }

                    genericArguments[1] = sortLevel.GetSelector().Body.Type;
                    method = method.MakeGenericMethod(genericArguments);
                    arguments[1] = sortLevel.GetSelector();
                    // Each call wraps the previous one. After the first applied level, the
                    // ascending and descending slots switch to ThenBy and ThenByDescending. For
                    // example, Name ascending then Date descending gives
                    // ThenByDescending(OrderBy(source, item => item.Name), item => item.Date).
                    arguments[0] = Expression.Call(method, arguments);
                    orderBy = thenBy;
                    orderByDescending = thenByDescending;
                }

                // When every level is skipped, source is left unchanged.
                source = arguments[0];
            }

            /// <summary>
            /// Unlike ApplyOrderingChain, this has no once-only guard, skips any level without a
            /// field, and always replaces the level's cached selector with one built from its data
            /// path.
            /// </summary>
            private void ApplyOrdering(Type itemType, Expression[] arguments, ref Expression source)
            {
                if (GetSortLevels() == null)
                {
                    return;
                }

                if (arguments == null)
                {
                    arguments = new Expression[2];
                }

                System.Reflection.MethodInfo[] methods = FindMethodsByArgCount(typeof(System.Linq.Queryable), new string[] { "OrderBy", "ThenBy", "OrderByDescending", "ThenByDescending" }, arguments.Length);
                System.Reflection.MethodInfo orderBy = null;
                System.Reflection.MethodInfo thenBy = null;
                System.Reflection.MethodInfo orderByDescending = null;
                System.Reflection.MethodInfo thenByDescending = null;
                foreach (System.Reflection.MethodInfo candidate in methods)
                {
                    switch (candidate.Name)
                    {
                        case "OrderBy":
                            orderBy = candidate;
                            break;
                        case "ThenBy":
                            thenBy = candidate;
                            break;
                        case "OrderByDescending":
                            orderByDescending = candidate;
                            break;
                        case "ThenByDescending":
                            thenByDescending = candidate;
                            break;
                    }
                }

                Type[] genericArguments = new Type[] { itemType, null };
                arguments[0] = source;
                for (int i = 0; i < GetSortLevels().Length; i++)
                {
                    QueryableProvider.CachedRow sortLevel = GetSortLevels()[i];
                    // Levels without a field, or whose data path is not a property of the item
                    // type, are left out, and they do not use up the OrderBy slot.
                    if (sortLevel.GetField() == null || itemType.GetProperty(sortLevel.GetField().DataPath) == null)
                    {
                        continue;
                    }

                    System.Reflection.MethodInfo method = sortLevel.GetField().SortDirection == SortDirection.Ascending ? orderBy : orderByDescending;
                    ParameterExpression item = Expression.Parameter(itemType, "item");
                    System.Linq.Expressions.MemberExpression member = Expression.Property(item, sortLevel.GetField().DataPath);
                    // Any selector cached earlier on this level is overwritten here.
                    sortLevel.SetSelector(Expression.Lambda(member, new ParameterExpression[] { item }));
                    genericArguments[1] = sortLevel.GetSelector().Body.Type;
                    method = method.MakeGenericMethod(genericArguments);
                    arguments[1] = sortLevel.GetSelector();
                    arguments[0] = Expression.Call(method, arguments);
                    orderBy = thenBy;
                    orderByDescending = thenByDescending;
                }

                source = arguments[0];
            }
        }
    }
}
