/*
 * Wraps a source IQueryable as a data provider that can group, filter and page it. The Query
 * setter stores the source and clears cached state; ModifiedQuery then translates the source
 * expression through QueryTranslator with the current grouping levels, filter, group filter, data
 * fields, cached rows and paging, and keeps the result until ResetModifiedQuery. GetItemProperties
 * describes the elements of that modified query, pairing each with a source property when
 * grouping. LoadItems materializes the query into a cached list, wrapping grouped rows in
 * DataGroup objects that call back into ApplyGroupingQuery to fetch a group's source items.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections;
using System.Reflection;
using System.Linq.Expressions;
using System.Collections.Generic;

using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Data.Expressions;

namespace SysaVo.WinForms.Data
{
    /// <summary>
    /// The <c>QueryableProvider</c> class provides access to data that is exposed through an
    /// IQueryable object.
    /// </summary>
    public partial class QueryableProvider : IQueryableDataProvider, IObservableDataProvider, IRandomAccessDataProvider, IUpdateableDataProvider
    {
        /// <summary>
        /// Same text as the literal that ApplyGroupingQuery uses to build key property names such
        /// as "_GroupKey0".
        /// </summary>
        private const string GroupKeyPrefix = "_GroupKey";
        /// <summary>
        /// Same text as the literal GetItemProperties looks up to find the per-group count
        /// property.
        /// </summary>
        private const string CountFieldName = "_CountField";

        /// <summary>
        /// Cached modified query built by ModifiedQuery; null means it must be rebuilt on next
        /// access.
        /// </summary>
        private IQueryable baseQuery;
        /// <summary>
        /// Source query behind the Query property; every translation starts from its expression and
        /// element type.
        /// </summary>
        private IQueryable baseQuery2;
        /// <summary>
        /// Runtime type of the object held in the source query's private "context" field, captured
        /// by the Query setter.
        /// </summary>
        private Type contextType;
        private CachedRow[] cachedRows;
        /// <summary>
        /// Grouping levels; a non-null value is what makes IsGrouping true and switches enumeration
        /// to DataGroup rows.
        /// </summary>
        private GroupLevel[] cachedItems;
        private LambdaExpression filterExpression;
        private LambdaExpression groupFilter;
        private DataFieldCollection dataFields;
        private PropertyDescriptor countDescriptor;
        private PropertyDescriptorCollection itemProperties;
        /// <summary>
        /// Materialized items; once non-null, LoadItems returns early and CreateItemEnumerator
        /// enumerates this list.
        /// </summary>
        private List<object> cachedItems2;
        /// <summary>
        /// A negative pageStart or pageLength leaves the query unmodified when no grouping, cached
        /// rows or filter are set.
        /// </summary>
        private int pageStart;
        private int pageLength;
        /// <summary>
        /// Cache for SortedItemFilteredExpression, cleared by ResetModifiedQuery.
        /// </summary>
        private Expression cachedExpression;
        private bool isContextBound;
        /// <summary>
        /// Single handler invoked by OnListChanged with this provider as sender.
        /// </summary>
        private ListChangedEventHandler dataChangedHandler;
        private bool useDynamicDescriptors;

        public QueryableProvider()
        {
            // Matches the DefaultValue(true) declared on the property.
            this.UseDynamicPropertyDescriptors = true;
        }

        /// <summary>
        /// Initializes a new instance of the QueryableProvider class with a specific IQueryable object.
        /// </summary>
        /// <param name="query">The IQueryable object.</param>
        public QueryableProvider(IQueryable query) : this()
        {
            // Goes through the setter, so the context lookup, reset and Reset notification all
            // happen here too.
            this.Query = query;
        }

        #region Expression Construction

        private Expression SortedItemFilteredExpression
        {
            get
            {
                // The translated expression is built from the grouping levels and the filter
                // current at that time, then reused until ResetModifiedQuery clears it.
                if (this.cachedExpression == null)
                {
                    // Each grouping level becomes a CachedRow with the level's field and
                    // expression, so the translator orders by the grouping keys without grouping
                    // them. This loop expects cachedItems to be non-null.
                    List<CachedRow> array = new List<CachedRow>();
                    foreach (GroupLevel info in this.cachedItems)
                    {
                        CachedRow row = default(CachedRow);
                        row.SetField(info.Field);
                        row.SetExpression(info.Expression);
                        array.Add(row);
                    }
                    QueryTranslator expression = new QueryTranslator(this.baseQuery2.ElementType, new QueryTranslator.TreeToExpressionFunction(this.GetExpressionBody));
                    expression.SetCachedRows(array.ToArray());
                    expression.SetFilter(this.filterExpression);
                    // Only the filter and these rows are applied; paging, data fields and the
                    // group filter are left out, unlike BuildQueryExpression.
                    this.cachedExpression = expression.Translate(this.Query.Expression);
                }
                return this.cachedExpression;
            }
        }

        /// <summary>
        /// Builds an expression equal to First(sortedFiltered, item2 =&gt; item2.DataPath !=
        /// null).DataPath, the first non-null value of the field in the ordered, filtered source.
        /// </summary>
        private Expression BuildFirstValueExpression(DataField field, Type itemType, ParameterExpression parameter)
        {
            Expression firstFilterExpression = this.SortedItemFilteredExpression;

            ParameterExpression expression2 = Expression.Parameter(itemType, "item2");
            Expression expression3 = Expression.Property(expression2, field.DataPath);
            Type type = expression3.Type;
            // A non-nullable value type cannot be compared with null, so for example an int
            // property is converted to int? first; reference types and Nullable<T> are used as
            // they are.
            if (type.IsValueType && (!type.IsGenericType || (type.GetGenericTypeDefinition() != typeof(Nullable<>))))
            {
                expression3 = Expression.Convert(expression3, typeof(Nullable<>).MakeGenericType(type));
            }

            Expression conditionExpression = Expression.Not(Expression.Equal(expression3, Expression.Constant(null, expression3.Type)));
            LambdaExpression methodArgument = Expression.Lambda(conditionExpression, new ParameterExpression[] { expression2 });
            // Picks the two-argument Queryable.First overload (source plus predicate) and closes
            // it over the item type.
            MethodInfo methodInfo = QueryTranslator.FindMethodsByArgCount(typeof(Queryable), new string[] { "First" }, 2)[0].MakeGenericMethod(new Type[] {expression2.Type});
            MethodInfo info2 = methodInfo;
            
            return Expression.Property(Expression.Call(info2, new Expression[] { firstFilterExpression, methodArgument }), field.DataPath);
        }

        #endregion

        #region IDataProvider Members
        ItemProperties IDataProvider.GetItemProperties()
        {
            PropertyDescriptorCollection properties;
            // Reading ModifiedQuery may build and cache the translated query as a side effect.
            if (this.ModifiedQuery == null)
            {
                this.itemProperties = new PropertyDescriptorCollection(new PropertyDescriptor[0]);
            }
            else
            {
                if (this.IsGrouping)
                {
                    if (this.UseDynamicPropertyDescriptors)
                    {
                        // Describes the grouped element type, which carries the key properties and
                        // the count property.
                        properties = DynamicTypeFactory.CreateDescriptors(this.ModifiedQuery.ElementType);
                    }
                    else
                    {
                        properties = TypeDescriptor.GetProperties(this.ModifiedQuery.ElementType);
                    }
                    // Stored for LoadItems, which hands it to every DataGroup it creates.
                    this.countDescriptor = properties["_CountField"];

                    PropertyDescriptorCollection sortedProperties = TypeDescriptor.GetProperties(this.Query.ElementType);
                    List<PropertyDescriptor> list = new List<PropertyDescriptor>();
                    foreach (PropertyDescriptor descriptor in properties)
                    {
                        PropertyDescriptor descriptor2 = descriptor;
                        // Finds the source property with the same name, ignoring case; a grouped
                        // property with no source counterpart, such as the count field, is paired
                        // with a constant descriptor whose value is 1.
                        PropertyDescriptor descriptor3 = sortedProperties.Find(descriptor.Name, true);
                        if (descriptor3 == null)
                        {
                            descriptor3 = new CountDataField.ConstantPropertyDescriptor(descriptor.Name, descriptor.ComponentType, 1);
                        }
                        list.Add(new DataGroup.GroupPropertyDescriptor(descriptor2, descriptor3));
                    }
                    this.itemProperties = new PropertyDescriptorCollection(list.ToArray());
                }
                else
                {
                    this.itemProperties = TypeDescriptor.GetProperties(this.ModifiedQuery.ElementType);
                }
            }
            // The result is also kept in itemProperties for LoadItems and BindDataFields.
            return new ItemProperties((IList)this.itemProperties);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.CreateItemEnumerator();
        }
        private IEnumerator CreateItemEnumerator()
        {
            // After the first call the list exists, so later calls enumerate it instead of
            // creating a new enumerator.
            if (this.cachedItems2 != null)
            {
                return this.cachedItems2.GetEnumerator();
            }

            // The list is set before the enumerator is returned, so LoadItems called later sees it
            // as already loaded and returns early.
            this.cachedItems2 = new List<object>();
            // Grouped providers use the filtered enumerator; otherwise plain items are enumerated.
            if (this.cachedItems != null)
            {
                return this.CreateFilteredEnumerator();
            }
            return this.CreateItemsEnumerator();
        }
        private IEnumerator CreateItemsEnumerator()
        {
            ItemsEnumerator enumerator = new ItemsEnumerator(0);
            // The enumerator is given this provider as its owner.
            enumerator.owner = this;
            return enumerator;
        }
        private IEnumerator CreateFilteredEnumerator()
        {
            FilteredItemsEnumerator enumerator = new FilteredItemsEnumerator(0);
            enumerator.owner = this;
            return enumerator;
        }

        public void ResetModifiedQuery()
        {
            // Clearing these forces ModifiedQuery and the first-value expression to be rebuilt
            // and the items to be enumerated again on next access.
            this.baseQuery = null;
            // The grouping levels, filter and paging fields are kept, so the rebuilt query
            // reflects their current values.
            this.cachedItems2 = null;
            this.cachedExpression = null;
        }

        #endregion

        #region Query
        /// <summary>
        /// Applies every piece of provider state to the source expression; ModifiedQuery wraps the
        /// result in a query from the source provider.
        /// </summary>
        private Expression BuildQueryExpression()
        {
            QueryTranslator visitor = new QueryTranslator(this.baseQuery2.ElementType, new QueryTranslator.TreeToExpressionFunction(this.GetExpressionBody));
            visitor.SetFilter(this.filterExpression);
            visitor.SetGroupFilter(this.groupFilter);
            visitor.SetGroupLevels(this.cachedItems);
            visitor.SetDataFields((IIndexableEnumerable<DataField>)this.dataFields);
            visitor.SetCachedRows(this.cachedRows);
            visitor.SetPageStart(this.pageStart);
            visitor.SetPageLength(this.pageLength);

            return visitor.Translate(this.baseQuery2.Expression);
        }

        /// <summary>
        /// Returns a query over the source restricted to the rows of one group: for each grouping
        /// level an equality between the item's key and the group's key value is ANDed onto the
        /// filter. A null item gives null; null levels apply only the filter.
        /// </summary>
        private IQueryable ApplyGroupingQuery(object item, LambdaExpression filter, GroupLevel[] levels)
        {
            if (item == null)
            {
                return null;
            }

            QueryTranslator treeToExpressionVisitor = new QueryTranslator(this.baseQuery2.ElementType, new QueryTranslator.TreeToExpressionFunction(GetExpressionBody));
            if (levels != null)
            {
                Type elementType = this.Query.ElementType;
                ParameterExpression parameterArgument;
                // Reusing the filter's own parameter keeps a single parameter shared by the old
                // body and each new equality.
                if (filter != null && filter.Parameters.Count != 0)
                {
                    parameterArgument = filter.Parameters[0];
                }
                else
                {
                    parameterArgument = Expression.Parameter(elementType, "item");
                }

                // Counts only tree-grouped levels, so levels [A tree, B plain, C tree] read the
                // group keys "_GroupKey0" for A and "_GroupKey1" for C.
                int num = 0;
                GroupLevel[] infoArray = levels;
                for (int i = 0; i < infoArray.Length; i++)
                {
                    GroupLevel info = infoArray[i];
                    DataField field = info.Field;
                    bool ascending;
                    TreeGroupingExpression groupExpression = field.GroupMembership.GetGroupExpression(this.dataFields, field.SortDirection, out ascending) as TreeGroupingExpression;
                    Expression[] arguments = new Expression[2];
                    if (groupExpression != null)
                    {
                        string propertyName = string.Format("{0}{1}", "_GroupKey", num++);
                        ParameterExpression[] parameters = new ParameterExpression[] { parameterArgument };
                        arguments[0] = GetExpressionBody(groupExpression.Tree, parameters, elementType);
                        // The computed key is read back from the grouped row by name, because the
                        // row does not expose the tree result under the field's path.
                        arguments[1] = Expression.Constant(this.GetMemberValue(item, propertyName));
                    }
                    else
                    {
                        // Plain levels compare the source property at the field's path with the
                        // field's value taken from the group row.
                        arguments[0] = Expression.Property(parameterArgument, field.DataPath);
                        arguments[1] = Expression.Constant(field.GetValue(item));
                    }
                    // Both sides go through ConvertArguments before Expression.Equal, which can
                    // rewrite either of them.
                    ConvertArguments(ref arguments);
                    Expression left = Expression.Equal(arguments[0], arguments[1]);
                    if (filter == null)
                    {
                        filter = Expression.Lambda(left, parameterArgument);
                    }
                    else
                    {
                        // Combined with Expression.And, not AndAlso, and rebuilt as a lambda over
                        // the same parameter.
                        BinaryExpression body = Expression.And(filter.Body, left);
                        filter = Expression.Lambda(body, new ParameterExpression[] { parameterArgument });
                    }
                }
            }
            // This translator receives only the filter, so the returned query carries no grouping,
            // ordering or paging of its own.
            treeToExpressionVisitor.SetFilter(filter);

            return this.baseQuery2.Provider.CreateQuery(treeToExpressionVisitor.Translate(this.baseQuery2.Expression));
        }
        #endregion

        /// <summary>
        /// Reads a public instance property by name through reflection; a null item yields null.
        /// </summary>
        private object GetMemberValue(object item, string name)
        {
            if (item == null)
            {
                return null;
            }
            Type type = item.GetType();
            PropertyInfo property = type.GetProperty(name);
            return property.GetValue(item, null);
        }

        private void OnListChanged(ListChangedEventArgs e)
        {
            if (this.dataChangedHandler != null)
            {
                this.dataChangedHandler(this, e);
            }
        }

        /// <summary>
        /// True when grouping, cached rows or a filter exist; otherwise true only if both paging
        /// values are non-negative, so pageStart 0 with pageLength 20 is true and pageStart -1 is
        /// false.
        /// </summary>
        private bool ModifyExpression
        {
            get
            {
                if (this.cachedItems != null || this.cachedRows != null || this.filterExpression != null)
                    return true;

                if (this.pageStart < 0)
                    return false;

                return this.pageLength >= 0;
            }
        }

        private bool IsGrouping
        {
            get
            {
                return this.cachedItems != null;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="System.Linq.IQueryable"/> instance to use for retrieving data.
        /// </summary>
        public IQueryable Query
        {
            get
            {
                return this.baseQuery2;
            }
            set
            {
                this.baseQuery2 = value;
                if (value != null)
                {
                    // Looks up a private instance field named "context" on the query's runtime
                    // type; if present, its value's type is recorded and isContextBound says
                    // whether it was non-null.
                    FieldInfo field = value.GetType().GetField("context", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (field != null)
                    {
                        object queriedObject = field.GetValue(value);
                        if (queriedObject != null)
                        {
                            this.contextType = queriedObject.GetType();
                        }
                        // When the field is absent, contextType and isContextBound keep whatever
                        // values they had before.
                        this.isContextBound = queriedObject != null;
                    }
                }
                // Runs for null too, so clearing the source also drops every cached query and
                // item.
                this.ResetModifiedQuery();
                // An index of -1 with Reset tells listeners to reload everything.
                OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
            }
        }

        /// <summary>
        /// Gets the query with the grouping, filtering and paging of the provider applied.
        /// </summary>
        public IQueryable ModifiedQuery
        {
            get
            {
                // Stays cached until ResetModifiedQuery; with no source query the result is null.
                if (this.baseQuery != null)
                {
                    return this.baseQuery;
                }
                if (this.baseQuery2 == null)
                {
                    return this.baseQuery;
                }
                // When nothing would change the expression, the source query is used directly with
                // no translation.
                if (this.ModifyExpression)
                {
                    this.baseQuery = this.baseQuery2.Provider.CreateQuery(BuildQueryExpression());
                }
                else
                {
                    this.baseQuery = this.baseQuery2;
                }
                return this.baseQuery;
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether dynamic property descriptors are used for grouped items.
        /// </summary>
        [DefaultValue(true)]
        public bool UseDynamicPropertyDescriptors
        {
            get
            {
                return this.useDynamicDescriptors;
            }
            set
            {
                this.useDynamicDescriptors = value;
            }
        }

        /// <summary>
        /// Fills cachedItems2 once from ModifiedQuery; later calls do nothing until
        /// ResetModifiedQuery clears the list.
        /// </summary>
        private void LoadItems()
        {
            if (this.cachedItems2 != null)
            {
                return;
            }

            this.cachedItems2 = new List<object>();
            if (this.cachedItems != null)
            {
                foreach (object item in this.ModifiedQuery)
                {
                    // Each grouped row uses the countDescriptor and itemProperties last set by
                    // GetItemProperties, so that must run first for them to match this query.
                    this.cachedItems2.Add(new DataGroup(item, this.countDescriptor, this.itemProperties, this.dataFields, this.filterExpression, this.cachedItems, new DataGroup.ModifiedQueryFunction(this.ApplyGroupingQuery)));
                }
                return;
            }
            foreach (object item in this.ModifiedQuery)
            {
                this.cachedItems2.Add(item);
            }
        }

        /// <summary>
        /// Gives each data field the descriptor whose name matches its ID, or failing that its
        /// DataPath, ignoring case; null fields do nothing.
        /// </summary>
        private void BindDataFields(IIndexableEnumerable<DataField> fields)
        {
            ItemProperties itemProperties;
            if (fields != null)
            {
                // Calling this refreshes itemProperties and countDescriptor as a side effect.
                itemProperties = ((IDataProvider)this).GetItemProperties();
                int columnIndex = 0;
                foreach (DataField field in fields)
                {
                    PropertyDescriptor propertyDescriptor = itemProperties.Find(field.ID, true);
                    if (propertyDescriptor == null && field.DataPath != null)
                    {
                        propertyDescriptor = itemProperties.Find(field.DataPath, true);
                    }
                    // A field with no match gets null descriptors, clearing any earlier binding.
                    if (propertyDescriptor == null)
                    {
                        ((IDataFieldEx)field).PropertyDescriptors = null;
                    }
                    else
                    {
                        ((IDataFieldEx)field).PropertyDescriptors = new PropertyDescriptor[] { propertyDescriptor };

                        DataGroup.GroupPropertyDescriptor groupPropertyDescriptor = propertyDescriptor as DataGroup.GroupPropertyDescriptor;
                        if (groupPropertyDescriptor != null)
                        {
                            groupPropertyDescriptor.ColumnIndex = columnIndex;
                        }
                    }
                    // Counts every field, matched or not, so with fields [X unmatched, Y matched]
                    // the descriptor of Y gets column index 1.
                    columnIndex++;
                }
            }
        }

        /// <summary>
        /// Turns an operand into a lambda over the item parameters from CreateItemParameters, using
        /// GetExpressionBody for the body.
        /// </summary>
        private LambdaExpression CreateLambdaExpression(IOperand operand, Type itemType)
        {
            ParameterExpression[] parameters = CreateItemParameters(itemType);

            Expression formulaExpression = this.GetExpressionBody(operand, parameters, itemType);
            return Expression.Lambda(formulaExpression, parameters);
        }
    }
}
