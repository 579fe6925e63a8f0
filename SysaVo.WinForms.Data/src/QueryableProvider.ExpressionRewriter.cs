/*
 * Handles edits for a queryable data provider and supplies a base rewriter for LINQ expression
 * trees. An update opens a fresh context, finds the root table, and locates the target rows. It
 * then sets each changed property on them by reflection, using the field's DataPath as the
 * property name, and submits. Each edit reports failure through its return value (false or 0)
 * rather than by throwing. The nested ExpressionRewriter walks an expression tree node by node and
 * rebuilds a node only when a child comes back as a different instance. Unchanged subtrees keep
 * their identity, so a subclass can override a single Visit method to replace chosen nodes.
 */
namespace SysaVo.WinForms.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data.Linq;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using Internal;
    using System.Collections.ObjectModel;

    /// <summary>Class that understands how to query a IQueryable instance using our DataProvider infrastructure.</summary>
    public partial class QueryableProvider : IQueryableDataProvider, IObservableDataProvider, IRandomAccessDataProvider, IUpdateableDataProvider
    {
        /// <summary>
        /// Updates the one record identified by keys and returns true only if it was found, changed
        /// and submitted. The guards run in this order: no context, no root table, no keys,
        /// read-only table, no matching record. Each of them returns false before any property is
        /// touched.
        /// </summary>
        bool IUpdateableDataProvider.Update(EditingDetailsCollection keys, EditingDetailsCollection changes)
        {
            using (var context = this.CreateContext())
            {
                if (context == null)
                {
                    return false;
                }

                var table = this.GetRootTable(context);
                if (table == null)
                {
                    return false;
                }

                // An empty key collection cannot identify a record, so the update is refused
                // instead of being passed to FindMatchingRecord.
                if (keys.Count == 0)
                {
                    return false;
                }

                if (table.IsReadOnly)
                {
                    return false;
                }

                var elementType = table.ElementType;
                // A null result means no row matched the keys, and the method returns false.
                var record = this.FindMatchingRecord(keys, table);
                if (record == null)
                {
                    return false;
                }

                foreach (var detail in changes)
                {
                    // The DataPath of each changed field is used directly as a property name on
                    // the table's element type. The value is written with a null index argument
                    // list, so the property is treated as non-indexed.
                    var property = elementType.GetProperty((detail.DataField).DataPath);
                    property.SetValue(record, detail.RawValue, null);
                }

                // Changes are only assigned to the in-memory record up to this point.
                // SubmitChanges sends them to the store, and any exception it throws is turned
                // into a false result.
                try
                {
                    context.SubmitChanges();
                }
                catch
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Applies the same set of changes to every row matching condition and returns how many
        /// rows were updated, or 0 on any refusal or failure. A return of 0 therefore cannot tell
        /// "nothing matched" apart from "submit failed".
        /// </summary>
        int IUpdateableDataProvider.UpdateMultiple(Expressions.IOperand<bool> condition, EditingDetailsCollection changes)
        {
            using (var context = this.CreateContext())
            {
                if (context == null)
                {
                    return 0;
                }

                var table = this.GetRootTable(context);
                if (table == null)
                {
                    return 0;
                }

                // ReferenceEquals is used so that any operator overloads on the operand type
                // cannot take part in the null test.
                if (object.ReferenceEquals(condition, null))
                {
                    return 0;
                }

                if (table.IsReadOnly)
                {
                    return 0;
                }

                var elementType = table.ElementType;
                // The generic operand is cast to the non-generic IOperand form that
                // SelectMatchingRows takes. A null array ends the call with 0.
                var rows = this.SelectMatchingRows((Expressions.IOperand)condition, table);
                if (rows == null)
                {
                    return 0;
                }

                // The outer loop runs over changes and the inner loop over rows, so each property
                // is looked up once and then written to every row. For example, 2 changes on 3
                // rows cause 6 SetValue calls.
                foreach (var detail in changes)
                {
                    var property = elementType.GetProperty((detail.DataField).DataPath);

                    var items = rows;
                    for (var index = 0; index < items.Length; index++)
                    {
                        var row = items[index];
                        property.SetValue(row, detail.RawValue, null);
                    }
                }

                try
                {
                    context.SubmitChanges();
                }
                catch
                {
                    return 0;
                }

                // The count is the number of matched rows, not the number of changes. For example,
                // 3 matched rows with a successful submit return 3, and this holds even if changes
                // is empty.
                var count = rows.Length;
                return count;
            }
        }

        /// <summary>
        /// Opens a context only to check whether a root table exists. It reports MultiRow when one
        /// is found and None otherwise, and does not check the table's read-only flag.
        /// </summary>
        DataEditingCapability IUpdateableDataProvider.UpdateSupport
        {
            get
            {
                using (var context = this.CreateContext())
                {
                    if (this.GetRootTable(context) == null)
                    {
                        return DataEditingCapability.None;
                    }

                    else
                    {
                        return DataEditingCapability.MultiRow;
                    }
                }
            }
        }

        /// <summary>
        /// Accepts every set of details without checking them, so Validate never rejects an edit
        /// from this provider.
        /// </summary>
        void IUpdateableDataProvider.Validate(EditingDetailsCollection details)
        {
            return;
        }

        /// <summary>
        /// LoadItems is called first so that cachedItems2 is filled before its count is read. This
        /// lets Count be the first member accessed.
        /// </summary>
        int SysaVo.WinForms.Internal.IIndexableEnumerable.Count
        {
            get
            {
                this.LoadItems();
                return this.cachedItems2.Count;
            }
        }

        /// <summary>
        /// Like Count, it calls LoadItems first. The valid index range is whatever cachedItems2
        /// holds after loading.
        /// </summary>
        object SysaVo.WinForms.Internal.IIndexableEnumerable.this[int index]
        {
            get
            {
                this.LoadItems();
                return this.cachedItems2[index];
            }
        }

        private partial class ExpressionRewriter
        {
            public ExpressionRewriter()
            {
            }

            /// <summary>
            /// Central dispatch for the rewriter. A null node comes back as null, which lets
            /// optional children (a binary node's Conversion, the Object of a static call or static
            /// member access) pass through unchanged. Each supported node type is cast to its
            /// concrete class and sent to the matching Visit method.
            /// </summary>
            protected virtual System.Linq.Expressions.Expression Visit(System.Linq.Expressions.Expression expression)
            {
                if (expression == null)
                {
                    return expression;
                }

                System.Linq.Expressions.Expression result = null;
                switch (expression.NodeType)
                {
                    case System.Linq.Expressions.ExpressionType.Add:
                    case System.Linq.Expressions.ExpressionType.AddChecked:
                    case System.Linq.Expressions.ExpressionType.And:
                    case System.Linq.Expressions.ExpressionType.AndAlso:
                    case System.Linq.Expressions.ExpressionType.ArrayIndex:
                    case System.Linq.Expressions.ExpressionType.Coalesce:
                    case System.Linq.Expressions.ExpressionType.Divide:
                    case System.Linq.Expressions.ExpressionType.Equal:
                    case System.Linq.Expressions.ExpressionType.ExclusiveOr:
                    case System.Linq.Expressions.ExpressionType.GreaterThan:
                    case System.Linq.Expressions.ExpressionType.GreaterThanOrEqual:
                    case System.Linq.Expressions.ExpressionType.LeftShift:
                    case System.Linq.Expressions.ExpressionType.LessThan:
                    case System.Linq.Expressions.ExpressionType.LessThanOrEqual:
                    case System.Linq.Expressions.ExpressionType.Modulo:
                    case System.Linq.Expressions.ExpressionType.Multiply:
                    case System.Linq.Expressions.ExpressionType.MultiplyChecked:
                    case System.Linq.Expressions.ExpressionType.NotEqual:
                    case System.Linq.Expressions.ExpressionType.Or:
                    case System.Linq.Expressions.ExpressionType.OrElse:
                    case System.Linq.Expressions.ExpressionType.RightShift:
                    case System.Linq.Expressions.ExpressionType.Subtract:
                    case System.Linq.Expressions.ExpressionType.SubtractChecked:
                        result = this.VisitBinary((BinaryExpression)expression);
                        break;
                    // Quote, Convert, ConvertChecked and TypeAs all arrive here as UnaryExpression
                    // and share the same rebuild logic in VisitUnary.
                    case System.Linq.Expressions.ExpressionType.Quote:
                    case System.Linq.Expressions.ExpressionType.Negate:
                    case System.Linq.Expressions.ExpressionType.Not:
                    case System.Linq.Expressions.ExpressionType.NegateChecked:
                    case System.Linq.Expressions.ExpressionType.ArrayLength:
                    case System.Linq.Expressions.ExpressionType.ConvertChecked:
                        result = this.VisitUnary((UnaryExpression)expression);
                        break;
                    case System.Linq.Expressions.ExpressionType.Call:
                        result = this.VisitMethodCall((MethodCallExpression)expression);
                        break;
                    case System.Linq.Expressions.ExpressionType.Conditional:
                        result = this.VisitConditional((ConditionalExpression)expression);
                        break;
                    case System.Linq.Expressions.ExpressionType.Constant:
                        result = this.VisitConstant((ConstantExpression)expression);
                        break;
                    case System.Linq.Expressions.ExpressionType.Lambda:
                        result = this.VisitLambda((LambdaExpression)expression);
                        break;
                    case System.Linq.Expressions.ExpressionType.Invoke:
                        result = this.VisitInvocation((InvocationExpression)expression);
                        break;
                    case System.Linq.Expressions.ExpressionType.ListInit:
                        result = this.VisitListInit((ListInitExpression)expression);
                        break;
                    case System.Linq.Expressions.ExpressionType.MemberAccess:
                        result = this.VisitMember((MemberExpression)expression);
                        break;
                    case System.Linq.Expressions.ExpressionType.MemberInit:
                        result = this.VisitMemberInit((MemberInitExpression)expression);
                        break;
                    case System.Linq.Expressions.ExpressionType.New:
                        result = this.VisitNew((NewExpression)expression);
                        break;
                    case System.Linq.Expressions.ExpressionType.NewArrayInit:
                    case System.Linq.Expressions.ExpressionType.NewArrayBounds:
                        result = this.VisitNewArray((NewArrayExpression)expression);
                        break;
                    case System.Linq.Expressions.ExpressionType.Parameter:
                        result = this.VisitParameter((ParameterExpression)expression);
                        break;
                    case System.Linq.Expressions.ExpressionType.TypeAs:
                    case System.Linq.Expressions.ExpressionType.Convert:
                        result = this.VisitUnary((UnaryExpression)expression);
                        break;
                    case System.Linq.Expressions.ExpressionType.TypeIs:
                        result = this.VisitTypeBinary((TypeBinaryExpression)expression);
                        break;
                    // UnaryPlus and Power are named explicitly but share the default branch. They
                    // throw just like any node type not listed in this switch.
                    case System.Linq.Expressions.ExpressionType.UnaryPlus:
                    case System.Linq.Expressions.ExpressionType.Power:
                    default:
                        throw new Exception(string.Format("Unhandled expression type: '{0}'", expression.NodeType));
                }

                return result;
            }

            /// <summary>
            /// Chooses the handler for a member-initializer binding by its BindingType, casting the
            /// binding to its concrete class. Any other binding type throws.
            /// </summary>
            protected virtual System.Linq.Expressions.MemberBinding VisitMemberBinding(System.Linq.Expressions.MemberBinding binding)
            {
                switch (binding.BindingType)
                {
                    case System.Linq.Expressions.MemberBindingType.Assignment:
                        return this.VisitMemberAssignment((MemberAssignment)binding);
                    case System.Linq.Expressions.MemberBindingType.ListBinding:
                        return this.VisitMemberListBinding((MemberListBinding)binding);
                    case System.Linq.Expressions.MemberBindingType.MemberBinding:
                        return this.VisitMemberMemberBinding((MemberMemberBinding)binding);
                    default:
                        throw new Exception(string.Format("Unhandled binding type '{0}'", binding.BindingType));
                }
            }

            /// <summary>
            /// A new ElementInit is built only when VisitExpressionList returned a different
            /// collection. That happens exactly when at least one argument was replaced.
            /// </summary>
            protected virtual ElementInit VisitElementInit(ElementInit initializer)
            {
                var arguments = this.VisitExpressionList(initializer.Arguments);
                if (arguments != initializer.Arguments)
                {
                    return Expression.ElementInit(initializer.AddMethod, arguments);
                }

                return initializer;
            }

            /// <summary>
            /// MakeUnary is given the original node type, result type and operator method, so a
            /// rebuilt node differs from the old one only in its operand.
            /// </summary>
            protected virtual System.Linq.Expressions.Expression VisitUnary(UnaryExpression unary)
            {
                var operand = this.Visit(unary.Operand);
                if (operand != unary.Operand)
                {
                    return Expression.MakeUnary(unary.NodeType, operand, unary.Type, unary.Method);
                }

                return unary;
            }

            /// <summary>
            /// Left, right and the optional conversion lambda are each visited. For most nodes the
            /// conversion is null and stays null, because Visit returns null for null.
            /// </summary>
            protected virtual System.Linq.Expressions.Expression VisitBinary(BinaryExpression binary)
            {
                var left = this.Visit(binary.Left);
                var right = this.Visit(binary.Right);
                var conversion = this.Visit(binary.Conversion);
                if ((left != binary.Left) || (right != binary.Right) || (conversion != binary.Conversion))
                {
                    // A coalesce that carries a conversion lambda is rebuilt with
                    // Expression.Coalesce, because the MakeBinary call below takes no conversion
                    // argument and would drop it.
                    if (binary.NodeType == System.Linq.Expressions.ExpressionType.Coalesce && binary.Conversion != null)
                    {
                        return Expression.Coalesce(left, right, conversion as System.Linq.Expressions.LambdaExpression);
                    }

                    // The lifted-to-null flag and the operator method are copied from the original
                    // node, so user-defined or lifted operators survive the rewrite.
                    return Expression.MakeBinary(binary.NodeType, left, right, binary.IsLiftedToNull, binary.Method);
                }

                return binary;
            }

            /// <summary>
            /// Rebuilds a type test only when its operand changed, keeping the original target
            /// type.
            /// </summary>
            protected virtual System.Linq.Expressions.Expression VisitTypeBinary(TypeBinaryExpression typeBinary)
            {
                var operand = this.Visit(typeBinary.Expression);
                if (operand != typeBinary.Expression)
                {
                    return Expression.TypeIs(operand, typeBinary.TypeOperand);
                }

                return typeBinary;
            }

            /// <summary>
            /// Constants are leaves and are returned unchanged. A subclass can override this to
            /// substitute values.
            /// </summary>
            protected virtual System.Linq.Expressions.Expression VisitConstant(ConstantExpression constant)
            {
                return constant;
            }

            /// <summary>
            /// Test and both branches are visited in order. The condition is rebuilt if any of the
            /// three changed, and its type is taken from the new branches.
            /// </summary>
            protected virtual System.Linq.Expressions.Expression VisitConditional(ConditionalExpression conditional)
            {
                var test = this.Visit(conditional.Test);
                var ifTrue = this.Visit(conditional.IfTrue);
                var ifFalse = this.Visit(conditional.IfFalse);
                if ((test != conditional.Test) || (ifTrue != conditional.IfTrue) || (ifFalse != conditional.IfFalse))
                {
                    return Expression.Condition(test, ifTrue, ifFalse);
                }

                return conditional;
            }

            /// <summary>
            /// Parameters are returned as-is. A subclass that replaces parameters must override
            /// this method.
            /// </summary>
            protected virtual System.Linq.Expressions.Expression VisitParameter(ParameterExpression parameter)
            {
                return parameter;
            }

            /// <summary>
            /// For a static member the instance expression is null. Visit then returns null, so the
            /// comparison sees no change and the node is kept.
            /// </summary>
            protected virtual System.Linq.Expressions.Expression VisitMember(MemberExpression member)
            {
                var instance = this.Visit(member.Expression);
                if (instance != member.Expression)
                {
                    return Expression.MakeMemberAccess(instance, member.Member);
                }

                return member;
            }

            /// <summary>
            /// A static call has a null Object, which passes through as null. The node is rebuilt
            /// only if the instance changed or VisitExpressionList returned a new collection.
            /// </summary>
            protected virtual System.Linq.Expressions.Expression VisitMethodCall(MethodCallExpression methodCall)
            {
                var instance = this.Visit(methodCall.Object);
                var arguments = this.VisitExpressionList(methodCall.Arguments);
                if ((instance != methodCall.Object) || (arguments != methodCall.Arguments))
                {
                    return Expression.Call(instance, methodCall.Method, arguments);
                }

                return methodCall;
            }

            /// <summary>
            /// Copies lazily. No list is allocated until the first argument that changes, so if
            /// nothing changes the same collection instance is returned. That identity is what lets
            /// callers detect "no change" with a reference comparison.
            /// </summary>
            protected virtual ReadOnlyCollection<System.Linq.Expressions.Expression> VisitExpressionList(ReadOnlyCollection<System.Linq.Expressions.Expression> original)
            {
                List<System.Linq.Expressions.Expression> list = null;
                for (int index = 0, count = original.Count; index < count; index++)
                {
                    var visited = this.Visit(original[index]);
                    // While list is null, every earlier element was left unchanged. On the first
                    // change, those earlier originals are copied and the changed element is
                    // appended. For example, with [a, b, c] and only b rewritten, index 0
                    // continues, index 1 builds [a, b'], and index 2 appends c, giving [a, b', c].
                    if (list == null)
                    {
                        if (visited != original[index])
                        {
                            list = new List<System.Linq.Expressions.Expression>(count);
                            for (var copyIndex = 0; copyIndex < index; copyIndex++)
                            {
                                list.Add(original[copyIndex]);
                            }

                            list.Add(visited);
                        }

                        continue;
                    }

                    // Once a copy has started, every later element is appended whether it changed
                    // or not, so positions stay aligned with the original.
                    list.Add(visited);
                }

                if (list != null)
                {
                    return list.AsReadOnly();
                }

                return original;
            }
        }
    }
}
