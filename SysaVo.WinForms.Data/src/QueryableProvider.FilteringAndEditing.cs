/*
 * Records paging and filtering settings for a queryable source, and deletes or inserts rows in a
 * LINQ to SQL table. Each filtering method turns either a lambda condition or a supported tree
 * condition into a lambda over the element type. The result is stored in groupFilter or
 * filterExpression after ResetModifiedQuery has run. Each editing method creates its own
 * DataContext from contextType, finds the table for Query.ElementType, stages its changes and
 * calls SubmitChanges, turning any exception into false or 0. Queries over tables whose element
 * type is only known at run time are built by invoking Queryable.Select and Where through
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data.Linq;
using System.Reflection;
using System.Linq.Expressions;

using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Data.Expressions;
using SysaVo.WinForms.Data.Internal;

namespace SysaVo.WinForms.Data {
    /// <summary>
    /// This provider is designed to work with LINQ to SQL queries as data source.
    /// </summary>
    public partial class QueryableProvider :
        IQueryableDataProvider,
        IObservableDataProvider,
        IRandomAccessDataProvider,
        IUpdateableDataProvider {

        /// <summary>
        /// Stores the window as given and always reports success; Reset puts both values back to
        /// -1.
        /// </summary>
        bool IQueryableDataProvider.ApplyPaging(int offset, int limit) {
            ResetModifiedQuery();

            pageStart = offset;
            pageLength = limit;

            return true;
        }

        bool IQueryableDataProvider.ApplyGroupLevelFiltering(IFilteringCondition group, IIndexableEnumerable<DataField> fields) {
            // Takes the element type from baseQuery when one is set, otherwise from Query.
            Type elementType = baseQuery != null ? baseQuery.ElementType : Query.ElementType;

            ResetModifiedQuery();
            // Clears the previous group filter first, so a condition that cannot be converted
            // leaves no group filter active rather than a stale one.
            groupFilter = null;

            LambdaFilteringCondition lambdaCondition = group as LambdaFilteringCondition;
            if (lambdaCondition != null) {
                groupFilter = RewriteLambda(lambdaCondition.Expression, elementType);
            }
            else {
                ITreeFilteringCondition treeCondition = group as ITreeFilteringCondition;
                // A tree condition is used only if IsSupportedOperand accepts its root; otherwise
                // groupFilter stays null and the method returns false.
                if (treeCondition != null && IsSupportedOperand((IOperand) treeCondition.Tree))
                    groupFilter = CreateLambdaExpression((IOperand) treeCondition.Tree, elementType);
            }

            return groupFilter != null;
        }

        /// <summary>
        /// Works the same way as the group-level method but writes filterExpression, so item and
        /// group filters are kept separately.
        /// </summary>
        bool IQueryableDataProvider.ApplyItemLevelFiltering(IFilteringCondition condition, IIndexableEnumerable<DataField> fields) {
            Type elementType = baseQuery != null ? baseQuery.ElementType : Query.ElementType;

            ResetModifiedQuery();
            filterExpression = null;

            LambdaFilteringCondition lambdaCondition = condition as LambdaFilteringCondition;
            if (lambdaCondition != null) {
                filterExpression = RewriteLambda(lambdaCondition.Expression, elementType);
            }
            else {
                ITreeFilteringCondition treeCondition = condition as ITreeFilteringCondition;
                if (treeCondition != null && IsSupportedOperand((IOperand) treeCondition.Tree))
                    filterExpression = CreateLambdaExpression((IOperand) treeCondition.Tree, elementType);
            }

            return filterExpression != null;
        }

        /// <summary>
        /// Drops the cached expression, rows and items along with both filters and the paging
        /// window.
        /// </summary>
        void IQueryableDataProvider.Reset() {
            ResetModifiedQuery();

            cachedExpression = null;

            cachedRows = null;
            cachedItems = null;

            groupFilter = null;
            filterExpression = null;

            pageStart = -1;
            pageLength = -1;
        }

        #region IUpdateableDataProvider interface implementation

        /// <summary>
        /// Opens a throwaway context only to check that a root table exists; IsReadOnly is not
        /// consulted here, only in Delete, DeleteMultiple and Insert.
        /// </summary>
        DataEditingCapability IUpdateableDataProvider.DeleteSupport {
            get {
                using (DataContext dataContext = CreateContext()) {
                    if (GetRootTable(dataContext) != null)
                        return DataEditingCapability.MultiRow;

                    return DataEditingCapability.None;
                }
            }
        }

        DataEditingCapability IUpdateableDataProvider.InsertSupport {
            get {
                using (DataContext dataContext = CreateContext()) {
                    if (GetRootTable(dataContext) != null)
                        return DataEditingCapability.MultiRow;

                    return DataEditingCapability.None;
                }
            }
        }

        /// <summary>
        /// Returns false for a missing context, a missing or read-only table, an empty detail
        /// collection, no matching record, or a failed submit; at most one record, the first match,
        /// is deleted.
        /// </summary>
        bool IUpdateableDataProvider.Delete(EditingDetailsCollection items) {
            using (DataContext dataContext = CreateContext()) {
                if (dataContext == null)
                    return false;

                ITable table = GetRootTable(dataContext);

                if (table == null || table.IsReadOnly)
                    return false;

                if (items.Count == 0)
                    return false;

                object item2delete = FindMatchingRecord(items, table);
                if (item2delete == null)
                    return false;

                table.DeleteOnSubmit(item2delete);
                try {
                    // SubmitChanges is what actually runs the staged delete; any exception it
                    // throws is swallowed and reported as false.
                    dataContext.SubmitChanges();
                    return true;
                }
                catch {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns the number of rows deleted, or 0 for a null filter, no matches, a missing or
        /// read-only table, or a failed submit; for example three matches that submit without error
        /// give 3.
        /// </summary>
        int IUpdateableDataProvider.DeleteMultiple(IOperand<bool> filteringExpr) {
            using (DataContext dataContext = CreateContext()) {
                if (dataContext == null)
                    return 0;

                ITable table = GetRootTable(dataContext);

                if (table == null || table.IsReadOnly)
                    return 0;

                if (filteringExpr == null)
                    return 0;

                // SelectMatchingRows returns null rather than an empty array when nothing matches,
                // which is why null maps to 0 here.
                object[] items2delete = SelectMatchingRows(filteringExpr, table);
                if (items2delete == null)
                    return 0;

                table.DeleteAllOnSubmit(items2delete);
                try {
                    dataContext.SubmitChanges();
                    return items2delete.Length;
                }
                catch {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Each row becomes a new instance of the table's element type, built with its
        /// parameterless constructor, with every property named by a DataPath set to the detail's
        /// RawValue.
        /// </summary>
        int IUpdateableDataProvider.Insert(EditingDetailsCollection[] rows) {
            using (DataContext dataContext = CreateContext()) {
                if (dataContext == null)
                    return 0;

                ITable table = GetRootTable(dataContext);

                if (table == null || table.IsReadOnly)
                    return 0;

                Type type = table.ElementType;
                object item;
                foreach (EditingDetailsCollection itemDetails in rows) {
                    item = Activator.CreateInstance(type);
                    foreach (EditingDetail detail in itemDetails)
                        type.GetProperty(detail.DataField.DataPath).SetValue(item, detail.RawValue, null);

                    table.InsertOnSubmit(item);
                }

                // All rows go in a single SubmitChanges, so the result is either rows.Length or 0.
                try {
                    dataContext.SubmitChanges();
                    return rows.Length;
                }
                catch {
                    return 0;
                }
            }
        }

        #endregion

        /// <summary>
        /// contextType must have a parameterless constructor; every call yields a new context that
        /// callers dispose through their using blocks.
        /// </summary>
        DataContext CreateContext() {
            return (DataContext) Activator.CreateInstance(contextType);
        }

        /// <summary>
        /// Builds a predicate that ANDs one equality per detail, so details Id=5 and Name="A" give
        /// item.Id == 5 And item.Name == "A". It then returns the first row that matches, or null.
        /// </summary>
        object FindMatchingRecord(EditingDetailsCollection conditions, ITable table) {
            Type t = table.ElementType;

            // Takes the first two-argument Queryable overload that FindMethodsByArgCount returns
            // for each name, closed over t; Select needs both source and result types, Where only
            // one.
            MethodInfo selectMethod = QueryTranslator.FindMethodsByArgCount(typeof(Queryable), new string[] { "Select" }, 2)[0].MakeGenericMethod(t, t);
            MethodInfo condMethod = QueryTranslator.FindMethodsByArgCount(typeof(Queryable), new string[] { "Where" }, 2)[0].MakeGenericMethod(t);

            Expression whereExpr = null;

            ParameterExpression itemArg = Expression.Parameter(t, "item");

            foreach (EditingDetail detail in conditions) {
                PropertyInfo property = t.GetProperty(detail.DataField.DataPath);

                // Each value is embedded as a constant, so RawValue must already have the
                // property's type for Expression.Equal to accept it.
                Expression eq = Expression.Equal(
                    Expression.Property(itemArg, property),
                    Expression.Constant(detail.RawValue)
                );

                if (whereExpr == null)
                    whereExpr = eq;
                else
                    whereExpr = Expression.And(whereExpr, eq);
            }
            
            // The identity Select (item => item) turns the untyped table into an IQueryable of t
            // so the generic Where can be applied to it; the static method ignores the first
            // Invoke argument.
            IQueryable selector = (IQueryable) selectMethod.Invoke(table, new object[2] {
                table,
                Expression.Lambda(
                    itemArg,
                    itemArg
                )
            });

            selector = (IQueryable) condMethod.Invoke(selector, new object[2] {
                selector,
                Expression.Lambda(
                    whereExpr,
                    itemArg
                )
            });

            // Enumerating runs the query; the loop returns on the first row, so later matches are
            // never read.
            foreach (object item in selector)
                return item;

            return null;
        }

        object[] SelectMatchingRows(IOperand filteringExpr, ITable table) {
            Type t = table.ElementType;

            MethodInfo selectMethod = QueryTranslator.FindMethodsByArgCount(typeof(Queryable), new string[] { "Select" }, 2)[0].MakeGenericMethod(t, t);
            MethodInfo condMethod = QueryTranslator.FindMethodsByArgCount(typeof(Queryable), new string[] { "Where" }, 2)[0].MakeGenericMethod(t);

            // The Where uses the lambda from CreateLambdaExpression with its own parameter;
            // itemArg below serves only the identity Select.
            Expression expression = CreateLambdaExpression(filteringExpr, t);

            ParameterExpression itemArg = Expression.Parameter(t, "item");

            IQueryable selector = (IQueryable) selectMethod.Invoke(table, new object[2] {
                table,
                Expression.Lambda(
                    itemArg,
                    itemArg
                )
            });

            selector = (IQueryable) condMethod.Invoke(selector, new object[2] {
                selector,
                expression
            });

            List<object> items2delete = new List<object>();
            // Enumeration executes the query and loads every matching entity so DeleteAllOnSubmit
            // can track each one.
            foreach (object item in selector)
                items2delete.Add(item);

            if (items2delete.Count > 0)
                return items2delete.ToArray();

            return null;
        }

        ITable GetRootTable(DataContext dataContext) {
            // The table is chosen by Query.ElementType, not by baseQuery, so editing always
            // targets the table of the current query's element type.
            return dataContext.GetTable(Query.ElementType);
        }
    }
}
