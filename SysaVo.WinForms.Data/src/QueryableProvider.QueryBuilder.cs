/*
 * Builds the LINQ call chain for a grouped query: a Where over the source lambda, then ordering,
 * then an optional Select into a projection type created at run time, then Queryable.GroupBy keyed
 * by the group levels. TryBuildGroupBy drives these steps in that order. ApplySelect and
 * BuildProjection reshape each row and rewrite every group level's key lambda to read from the
 * projected row, and TryBuildGroupBy then uses those lambdas as the key selector. The flags
 * groupingApplied, hasSourceFilter and hasSecondaryFilter make grouping and each filter happen at
 * most once per translator. Reflection helpers find Queryable overloads by name, arity and loose
 * type matching, and a visitor moves expressions onto the source lambda's parameters.
 */
namespace SysaVo.WinForms.Data {
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Collections.Generic;
    using SysaVo.WinForms.Data.Expressions;

    public partial class QueryableProvider {

        private partial class QueryTranslator : ExpressionRewriter {

            /// <summary>
            /// Shape of the converter returned by GetTreeConverter: it turns an operand tree into
            /// an expression over the given parameters. BuildProjection wraps the result in a
            /// lambda over those same parameters, so the body must use them.
            /// </summary>
            public delegate Expression TreeToExpressionFunction(IOperand tree, ParameterExpression[] parameteres, Type elementType);

            /// <summary>
            /// The Where step runs even when the method then returns false with resultType null.
            /// That happens when grouping was already applied or there are no group levels.
            /// Otherwise node becomes a GroupBy call and resultType is the key type.
            /// </summary>
            private bool TryBuildGroupBy(Type type, Expression[] arguments, ref Expression node, out Type resultType) {
                ApplyWhere(type, ref node, GetSourceLambda());
                resultType = null;
                if (groupingApplied || GetGroupLevels() == null) {
                    return false;
                }

                Type selectType;
                ApplyOrdering(type, null, ref node);
                // Marks grouping as done, so any later call only adds its Where and returns false.
                groupingApplied = true;
                // Must run before the key selector is read, because BuildProjection may replace
                // each group level's Expression with a lambda over the projected row; selectType
                // becomes the GroupBy source element type.
                ApplySelect(type, arguments, ref node, out selectType);
                // A null array gets two slots, source and key selector, matching the two-parameter
                // GroupBy that is looked up next.
                if (arguments == null) {
                    arguments = new Expression[2];
                }

                MethodInfo m = FindMethodsByArgCount(typeof(Queryable), new string[] { "GroupBy" }, arguments.Length)[0];
                Type[] typeArguments = new Type[2];
                typeArguments[0] = selectType;
                arguments[0] = node;

                int count = GetGroupLevels().Length;
                LambdaExpression keySelector;
                // With a single level, its lambda is the key selector as it stands, and its body
                // type is the key type.
                if (count <= 1) {
                    keySelector = GetGroupLevels()[0].Expression;
                    resultType = keySelector.Body.Type;
                } else {
                    Type[] keyTypes = new Type[count];
                    string[] keyNames = new string[count];
                    Expression[] keyValues = new Expression[count];
                    // The first level's parameter binds every body; once BuildProjection has
                    // rewritten the levels, they all share its one item parameter.
                    ParameterExpression p = GetGroupLevels()[0].Expression.Parameters[0];
                    for (int i = 0; i < count; i++) {
                        keyTypes[i] = GetGroupLevels()[i].Expression.Body.Type;
                        keyNames[i] = GetGroupLevels()[i].Name;
                        keyValues[i] = GetGroupLevels()[i].Expression.Body;
                    }

                    // Example: levels Region (string) and Year (int) give a run-time type whose
                    // constructor takes (string, int). The key selector is then item => new
                    // T(item.Region, item.Year), with the arguments paired in order with
                    // keyType.GetProperties().
                    Type keyType = DynamicTypeFactory.CreateDynamicType(keyTypes, keyNames);
                    resultType = keyType;
                    Expression key = Expression.New(keyType.GetConstructor(keyTypes), (IEnumerable<Expression>)keyValues, keyType.GetProperties());
                    keySelector = Expression.Lambda(key, p);
                }

                typeArguments[1] = keySelector.Body.Type;
                m = m.MakeGenericMethod(typeArguments);
                arguments[1] = keySelector;
                // The GroupBy call replaces the source in slot 0 and becomes the new node.
                arguments[0] = Expression.Call(m, arguments);
                node = arguments[0];
                return true;
            }

            private void ApplySelect(Type type, Expression[] arguments, ref Expression node, out Type resultType) {
                Expression projection;
                Expression selector = BuildProjection(type, ref node, out projection);
                // When BuildProjection returns no selector, node is left as it was and resultType
                // stays the input element type.
                resultType = projection != null ? projection.Type : type;
                if (selector != null) {
                    MethodInfo m = FindMethodsByArgCount(typeof(Queryable), new string[] { "Select" }, 2)[0].MakeGenericMethod(type, projection.Type);
                    node = Expression.Call(null, m, node, selector);
                }
            }

            /// <summary>
            /// Collects three parallel lists in sort-field order: member values, their types and
            /// their names. Returns null with a null projection when no member needs computing;
            /// otherwise it returns a quoted Select lambda and rewrites the group levels.
            /// </summary>
            private Expression BuildProjection(Type type, ref Expression node, out Expression projection) {
                int keyIndex = 0;
                bool needsProjection = false;
                var list1 = new List<Expression>();
                var list2 = new List<Type>();
                var list3 = new List<string>();
                ParameterExpression p = Expression.Parameter(type, "item");
                ParameterExpression[] parameters = new ParameterExpression[] { p };

                for (int i = 0; i < GetSortFields().Count; i++) {
                    DataField field = GetSortFields()[i];
                    bool isGroupField = false;
                    foreach (GroupLevel level in GetGroupLevels()) {
                        if (level.Field == field) {
                            isGroupField = true;
                            break;
                        }
                    }

                    if (isGroupField) {
                        // Only tree-based groupings add a computed key here; other group fields
                        // enter below as ordinary members.
                        TreeGroupingExpression g = field.GroupMembership.GetGroupExpression(GetSortFields(), field.SortDirection, out _) as TreeGroupingExpression;
                        if (g != null) {
                            var e = Expression.Lambda(GetTreeConverter()(g.Tree, parameters, type), parameters);
                            needsProjection = true;
                            list1.Add(e.Body);
                            list2.Add(e.Body.Type);
                            // Names _GroupKey0, _GroupKey1 and so on are handed out in sort-field
                            // order; the second loop counts them again in group-level order to
                            // find them.
                            list3.Add("_GroupKey" + (keyIndex++));
                        }
                    }

                    // A field with a value delegate gets no member of its own, though any tree key
                    // for it was already added above.
                    if (field.GetValueDelegate != null) continue;

                    Expression value;
                    if (field is CountDataField) {
                        // A count field contributes the constant 1 for every row.
                        value = Expression.Constant(1, typeof(int));
                    } else if (field.NullUsage == NullUsage.AssumeValue && field.NullValue != null) {
                        needsProjection = true;
                        Expression property = Expression.Property(p, field.DataPath);
                        value = Expression.Condition(
                            Expression.Equal(property, Expression.Constant(null, property.Type)),
                            Expression.Convert(Expression.Constant(field.NullValue, field.NullValue.GetType()), property.Type),
                            property);
                    } else {
                        value = Expression.Property(p, field.DataPath);
                    }

                    // An ID already present is skipped, so each name appears once in the run-time
                    // type.
                    if (list3.Contains(field.ID)) continue;
                    list1.Add(value);
                    list3.Add(field.ID);
                    list2.Add(value.Type);
                }

                // Plain property copies and constants alone never trigger a projection; without a
                // tree key or a null substitution the group levels keep their existing lambdas.
                if (!needsProjection) {
                    projection = null;
                    return null;
                }

                Expression[] arrMembers = list1.ToArray();
                Type[] arrType = list2.ToArray();
                string[] arrNames = list3.ToArray();
                Type projectionType = DynamicTypeFactory.CreateDynamicType(arrType, arrNames);
                projection = Expression.New(projectionType.GetConstructor(arrType), (IEnumerable<Expression>)arrMembers, projectionType.GetProperties());

                // Each group level's lambda is rebuilt to read a property of the projected row. It
                // reads the field ID, or the next _GroupKey name when the field has a tree
                // grouping.
                keyIndex = 0;
                ParameterExpression item = Expression.Parameter(projection.Type, "item");
                for (int i = 0; i < GetGroupLevels().Length; i++) {
                    DataField field = GetGroupLevels()[i].Field;
                    string path = field.ID;
                    TreeGroupingExpression g = field.GroupMembership.GetGroupExpression(GetSortFields(), field.SortDirection, out _) as TreeGroupingExpression;
                    if (g != null) {
                        path = "_GroupKey" + (keyIndex++);
                    }
                    GetGroupLevels()[i].Expression = Expression.Lambda(Expression.Property(item, path), item);
                }

                // Returned quoted, as item => new Projection(...) over the element parameter p,
                // and used as the Select argument.
                return Expression.Quote(Expression.Lambda(projection, p));
            }

            /// <summary>
            /// A null predicate adds nothing. The source lambda is added once, and after any other
            /// predicate has been applied no further Where is added, not even the source one.
            /// </summary>
            private void ApplyWhere(Type type, ref Expression node, LambdaExpression predicate) {
                if (predicate == null) return;
                if (hasSourceFilter && predicate == GetSourceLambda()) return;
                if (hasSecondaryFilter) return;

                if (predicate != GetSourceLambda()) {
                    hasSecondaryFilter = true;
                } else {
                    hasSourceFilter = true;
                }

                MethodInfo m = FindMethodsByArgCount(typeof(Queryable), new string[] { "Where" }, 2)[0].MakeGenericMethod(type);
                node = Expression.Call(m, node, predicate);
            }

            internal static MethodInfo[] FindMatchingMethods(Type type, string[] names, Type[] argTypes) {
                return FindMethodsByParameterTypes(type, names, argTypes.Length, argTypes);
            }

            /// <summary>
            /// Same search without type checks: every public static method with a matching name and
            /// parameter count qualifies.
            /// </summary>
            internal static MethodInfo[] FindMethodsByArgCount(Type type, string[] names, int paramCount) {
                return FindMethodsByParameterTypes(type, names, paramCount, null);
            }

            /// <summary>
            /// Scans the public static methods of type, keeping those whose name is in names and
            /// whose parameter count equals paramCount. When argTypes is given, each parameter must
            /// also pass AreTypesCompatible. Matches come back in GetMethods order, and the array
            /// is empty when none qualify.
            /// </summary>
            internal static MethodInfo[] FindMethodsByParameterTypes(Type type, string[] names, int paramCount, Type[] argTypes) {

                var list = new List<MethodInfo>();
                foreach (var item in type.GetMethods(BindingFlags.Public | BindingFlags.Static)) {
                    if (names.Contains(item.Name)) {
                        var parameters = item.GetParameters();
                        if (parameters.Length == paramCount) {
                            if (argTypes == null) {
                                list.Add(item);
                            } else {
                                bool match = true;
                                for (int i = 0; i < paramCount; i++) {
                                    if (!AreTypesCompatible(parameters[i].ParameterType, argTypes[i])) {
                                        match = false;
                                        break;
                                    }
                                }
                                if (match) list.Add(item);
                            }
                        }
                    }
                }
                return list.ToArray();
            }

            /// <summary>
            /// A generic parameter on either side matches anything. Example:
            /// IQueryable&lt;TSource&gt; against IQueryable&lt;int&gt; has equal names, both are
            /// generic, and the inner TSource is a generic parameter, so the result is true.
            /// </summary>
            private static bool AreTypesCompatible(Type type, Type argType) {
                if (type.IsGenericParameter) return true;
                if (argType.IsGenericParameter) return true;
                // Only Name is compared, not namespace; a generic type's Name carries its arity,
                // as in IQueryable`1.
                if (type.Name != argType.Name) return false;
                // If either side is not generic, equal names are enough.
                if (!type.IsGenericType || !argType.IsGenericType) return true;

                var inner1 = type.GetGenericArguments();
                var inner2 = argType.GetGenericArguments();
                if (inner1.Length != inner2.Length) return false;

                for (var x = 0; x < inner1.Length; x++) {
                    if (!AreTypesCompatible(inner1[x], inner2[x]))
                        return false;
                }
                return true;
            }

            /// <summary>
            /// Maps the source lambda's parameters by name for the duration of one visit.
            /// Dictionary.Add throws if two of them share a name.
            /// </summary>
            private Expression RebindParameters(Expression node) {
                parametersByName = new Dictionary<string, ParameterExpression>();
                foreach (ParameterExpression item in GetSourceLambda().Parameters) parametersByName.Add(item.Name, item);

                node = Visit(node);
                // Cleared so that VisitParameter passes parameters through unchanged in any other
                // visit.
                parametersByName = null;
                return node;
            }

            protected override Expression VisitParameter(ParameterExpression node) {
                ParameterExpression e;
                if (parametersByName != null) {
                    if (parametersByName.TryGetValue(node.Name, out e)) {
                        return e;
                    }
                    // On a name miss with exactly one source parameter, that parameter is still
                    // used, so a lambda whose parameter has another name is rebound as well.
                    if (parametersByName.Count == 1) {
                        using (var en = parametersByName.Values.GetEnumerator()) {
                            if (en.MoveNext()) {
                                return en.Current;
                            }
                        }
                    }
                }
                return base.VisitParameter(node);
            }

            protected override Expression VisitMember(MemberExpression node) {
                var e = Visit(node.Expression);
                // Also covers static members, whose null Expression visits to null and so compares
                // equal.
                if (e == node.Expression) {
                    return node;
                }
                if (node.Member.MemberType != MemberTypes.Property) {
                    return Expression.MakeMemberAccess(e, node.Member);
                }
                // The rebound object may be of a different type, so the property is looked up
                // again by name on that type.
                foreach (var item in e.Type.GetProperties()) {
                    if (item.Name == node.Member.Name) {
                        return Expression.MakeMemberAccess(e, item);
                    }
                }
                // When the new type has no property of that name, the rebound inner expression
                // itself is the result.
                return e;
            }
        }

        private partial class ElementScope : ExpressionRewriter {
            private Type elementType;
            private ParameterExpression parameter;

            /// <summary>
            /// Keeps the element type and parameter it is given; nothing else is set up here.
            /// </summary>
            public ElementScope(Type type, ParameterExpression p) {
                this.elementType = type;
                this.parameter = p;
            }
        }
    }
}
