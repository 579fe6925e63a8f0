/*
 * Turns a data adapter's select command into a queryable and editable SQL Server data source. The
 * Apply methods record sorting, grouping, item and group filters and paging. The next query build
 * wraps the adapter's select text as a subquery and adds where, group by, having, row_number
 * paging and order by clauses built from that state. Expression trees become T-SQL through the
 * IFormatter Format callbacks: operation IDs map to format strings, and constant leaves become @p
 * parameters that are copied onto the commands built from them. Executing a query clears the
 * recorded state but keeps a snapshot of the grouping fields and a prepared child query, so
 * grouped rows become lazy groups whose own command fetches their member rows by key parameters.
 * Plain rows become array-backed items read through column-index property descriptors, and delete,
 * update and insert run the adapter's commands with parameters filled by source column.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Data;
using System.Collections.Generic;
using SysaVo.WinForms.Data.Expressions;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;
using ColumnarGroup = SysaVo.WinForms.Data.Internal.IColumnarDataGroup;
using Text = System.Text;

#endregion Using directives

namespace SysaVo.WinForms.Data
{
    /// <summary>
    /// Instances come from CreateFromDataSource, since the constructor is private. Queries are
    /// shaped by the IQueryableDataProvider Apply calls and read through IIndexableEnumerable.
    /// Edits go through IUpdateableDataProvider, and expression trees call back into the public
    /// Format overloads to produce T-SQL text.
    /// </summary>
    public sealed class SqlServerDataProvider : IQueryableDataProvider, IUpdateableDataProvider, IFormatter<string>, IRandomAccessDataProvider
    {
        /// <summary>
        /// Alias of the row_number() column. PagingString filters on it, and NewQuery orders by it
        /// whenever grouping or paging is on.
        /// </summary>
        private const string RowNumberColumnName = "ROW_NUMBER";
        /// <summary>
        /// Alias of the count(*) column in a grouped query. Each grouped row's value under this
        /// name becomes the group's Count and sizes its child array.
        /// </summary>
        private const string RowCountColumnName = "ROW_COUNT";
        private const string DescendingOrder = "DESC";

        /// <summary>
        /// Message thrown by FormatOperation for an operation ID that has no entry in
        /// OperationFormats.
        /// </summary>
        private const string OperationNotFoundFormat = "Operation ID '{0}' was not found";

        /// <summary>
        /// Schema table column names read by GetPropertiesFromSchema. IsHidden may be absent, so it
        /// is checked with Columns.Contains before it is read.
        /// </summary>
        private const string IsHidden = "IsHidden";
        private const string IsKey = "IsKey";
        private const string AllowDBNull = "AllowDBNull";
        private const string ColumnName = "ColumnName";
        private const string DataType = "DataType";
        private const string IsReadOnly = "IsReadOnly";
        /// <summary>
        /// IgnoreCaseString appends these to string comparisons: the CI collation when case is
        /// ignored and the CS one when it is not.
        /// </summary>
        private const string CaseInsensitiveCollation = "COLLATE SQL_Latin1_General_CP1_CI_AS";
        private const string CaseSensitiveCollation = "COLLATE SQL_Latin1_General_CP1_CS_AS";

        /// <summary>
        /// Format(string) wraps text in this quote and doubles any quote inside the text.
        /// </summary>
        private const string Quotes = "'";
        private const string Null = "Null";

        /// <summary>
        /// Aggregation method keys. Four of them map to T-SQL aggregates in m_aggregationMethods,
        /// while First (and Last for expression keys) become top(1) subqueries.
        /// </summary>
        private const string AVERAGE = "Average";
        private const string SUM = "Sum";
        private const string MIN = "Min";
        private const string MAX = "Max";
        private const string FIRST = "First";
        private const string LAST = "Last";

        /// <summary>
        /// Line break and tab inserted into generated SQL; they only affect layout.
        /// </summary>
        private const string NL = "\r\n";
        public const string TAB = "\t";

        /// <summary>
        /// Every grouping field lands in GroupingFields. Fields with a grouping expression also go
        /// to m_groupingFieldsWithExpression, whose index i gives their alias key{i}; plain fields
        /// go to m_groupingFieldsWithoutExpression and are grouped by their column.
        /// </summary>
        private List<DataField> m_groupingFields;
        private List<DataField> m_groupingFieldsWithExpression;
        private List<DataField> m_groupingFieldsWithoutExpression;
        /// <summary>
        /// Maps the Average, Sum, Max and Min keys to the T-SQL aggregate names avg, sum, max and
        /// min.
        /// </summary>
        private Dictionary<string, string> m_aggregationMethods;
        /// <summary>
        /// Cached ORDER BY list for the query being built. GetItemProperties and ResetState null
        /// it, so within one build the sorting expression is formatted once and its parameters are
        /// registered once.
        /// </summary>
        private string m_sortingString;
        /// <summary>
        /// Maps alias to field for the expression keys selected by GroupingQuery. These aliases are
        /// excluded from item properties, and their values are read from the tail of each group
        /// row.
        /// </summary>
        private Dictionary<string, DataField> m_groupKeys;
        /// <summary>
        /// Snapshot of GroupingFields taken when a query is executed. ResetState then empties
        /// GroupingFields, but reading still needs to know whether rows are groups and how to bind
        /// their child keys.
        /// </summary>
        private List<DataField> m_lastGroupingFields;
        /// <summary>
        /// Both are filled together by BuildChildDataQuery. Parameter i belongs to grouping field i
        /// of m_lastGroupingFields, and GetDataGroup relies on that pairing.
        /// </summary>
        private string m_childDataQuery;
        private List<IDbDataParameter> m_childDataParameters;
        private string m_itemFilteringString;
        /// <summary>
        /// Rows read so far, as DbAdapterDataItem or SqlServerDataGroup objects; null means nothing
        /// has been read for the current query.
        /// </summary>
        private List<object> m_data;
        /// <summary>
        /// Reader of the last executed query. It is closed before another query runs or when data
        /// is cleared.
        /// </summary>
        private IDataReader m_reader;
        /// <summary>
        /// Schema of the untransformed select, cached by the first GetItemProperties call made with
        /// no transformation. RowNumberFieldString orders by its column names when paging has no
        /// sort.
        /// </summary>
        private ItemProperties m_originalItemProperties = null;
        /// <summary>
        /// Parameters registered while formatting, keyed by name. NewQuery clears them and the name
        /// counter at the start of each build.
        /// </summary>
        private Dictionary<string, IDbDataParameter> m_parameters;
        private int m_lastParameterNum = 0;
        private bool m_dataChanged = false;

        /// <summary>
        /// Returns a composite format string whose {0}, {1} and {2} receive the formatted children.
        /// The operation is passed in so that string comparisons can append a collation.
        /// </summary>
        private delegate string FormatDelegate(OperationBase value);

        /// <summary>
        /// Converts an item to list text for GetTList; an empty result means the item is left out.
        /// </summary>
        private delegate string TToString<T>(T field);

        private SqlServerDataProvider(IDbDataAdapter dataSource)
        {
            this.DataSource = dataSource;
            // Starting with DataChanged set makes the first read execute the query.
            this.DataChanged = true;
            InitializeAggregationsMethods();
            InitializeOperationFormats();
        }

        /// <summary>
        /// Clears the previous sorting and then accepts the new one only if three checks pass.
        /// Every sorting field must be in allFields, every field-level sorting expression must be a
        /// tree made of known operations, and the overall expression must be valid too. A null or
        /// empty field list counts as success. DataChanged is raised if sorting existed before or
        /// is accepted now, so a failed call with nothing set before leaves it untouched.
        /// </summary>
        bool IQueryableDataProvider.ApplySorting(IIndexableEnumerable<DataField> sortingFields, ISortingExpression sortingExpression, IIndexableEnumerable<DataField> allFields)
        {
            bool hadSorting = this.SortingFields != null || SortingExpression != null;
            this.SortingFields = null;
            this.SortingExpression = null;

            bool sorted = false;
            if (sortingFields == null || sortingFields.Count == 0)
            {
                sorted = true;
            }
            else if (FieldsExist(sortingFields, allFields))
            {
                sorted = true;
                foreach (DataField field in sortingFields)
                {
                    IDataFieldSortingExpression exp = field.SortingExpression;
                    TreeDataFieldSortingExpression tree = exp as TreeDataFieldSortingExpression;
                    if (exp != null)
                    {
                        // A non-null expression that is not a tree cannot be formatted here, so it
                        // fails the whole sort.
                        if (tree == null || !TreeIsValid(tree.Tree, allFields))
                        {
                            sorted = false;
                            break;
                        }
                    }
                }
            }
            if (sorted)
            {
                // A non-tree sorting expression yields a null tree, which TreeIsValid rejects.
                TreeSortingExpressionBase treeSortingExpression = sortingExpression as TreeSortingExpressionBase;
                IOperand opsortExp = treeSortingExpression == null ? null : treeSortingExpression.Tree;
                if (sortingExpression != null && !TreeIsValid(opsortExp, allFields))
                {
                    sorted = false;
                }
                else
                {
                    //they were checked above, exist
                    if (sortingFields != null)
                        this.SortingFields = new List<DataField>(sortingFields);
                    this.SortingExpression = treeSortingExpression;
                }
            }

            this.DataChanged |= (hadSorting || sorted);

            return sorted;
        }

        /// <summary>
        /// Validates the grouping against aggregatedFields, which is the full field list. A grouped
        /// field needs either a constant membership, a valid grouping expression, or none (plain
        /// column). Every other field needs a usable aggregation method. State is committed only if
        /// all fields pass, but descriptors are refreshed either way.
        /// </summary>
        bool IQueryableDataProvider.ApplyGroupping(IIndexableEnumerable<DataField> groupingFields, IIndexableEnumerable<DataField> aggregatedFields)
        {
            // Drops cached rows first. When AllFields is still set from an earlier grouping, this
            // also refreshes descriptors with a schema query for the current state.
            ClearData();

            bool grouped = false;
            bool hadGrouping = this.HasGrouping;
            this.ConstantGrouping = false;
            this.GroupingFieldsWithExpression.Clear();
            this.GroupingFieldsWithoutExpression.Clear();
            // The expression lists and AllFields are reset here; they are refilled only if every
            // field passes.
            this.AllFields = null;

            if (FieldsExist(groupingFields, aggregatedFields))
            {
                List<DataField> withoutExpression = new List<DataField>();
                List<DataField> withExpression = new List<DataField>();
                Dictionary<DataField, TreeGroupingExpression> expressions = new Dictionary<DataField, TreeGroupingExpression>();
                List<DataField> groupingFieldsList = new List<DataField>(groupingFields);
                grouped = true;
                foreach (DataField field in aggregatedFields)
                {
                    DataField.IGroupMembership gm;
                    if (groupingFieldsList.Contains(field))
                    {
                        gm = field.GroupMembership;
                        // A constant membership adds no group-by column. It only sets
                        // ConstantGrouping, which makes GroupingQuery use the keyed subquery form
                        // and makes SortingString skip grouping keys.
                        if (gm is DataField.IConstantGrouping)
                        {
                            ConstantGrouping = true;
                            continue;
                        }
                        bool success;
                        // The membership builds the grouping expression. A false success flag
                        // aborts the whole grouping, and a null expression means grouping on the
                        // raw column.
                        IGroupingExpression exp = gm.GetGroupExpression(aggregatedFields, field.SortDirection, out success);
                        if (!success)
                        {
                            grouped = false;
                            break;
                        }
                        else if (exp != null)
                        {
                            TreeGroupingExpression tree = exp as TreeGroupingExpression;
                            if (tree == null || !TreeIsValid(tree.Tree, aggregatedFields))
                            {
                                grouped = false;
                                break;
                            }
                            expressions.Add(field, tree);
                            withExpression.Add(field);
                            continue;
                        }
                        else
                        {
                            withoutExpression.Add(field);
                            continue;
                        }
                    }
                    else if (!IsValidAggregationMethod(field.AggregationMethod))
                    {
                        grouped = false;
                        break;
                    }
                }

                if (grouped)
                {
                    // Reached only when every field passed, so the split lists, expressions,
                    // GroupingFields and AllFields are set together.
                    GroupingFieldsWithoutExpression.AddRange(withoutExpression);
                    GroupingFieldsWithExpression.AddRange(withExpression);
                    GroupingExpressions = expressions;
                    GroupingFields.AddRange(groupingFields);
                    AllFields = aggregatedFields;
                }
            }

            this.DataChanged |= (hadGrouping || grouped);

            // Runs even when grouping failed, so field descriptors match the query the current
            // state would produce. It executes a schema-only query.
            UpdatePropertyDescriptors(aggregatedFields);

            return grouped;
        }

        /// <summary>
        /// Gives each field the descriptor found by its ID, or failing that by its DataPath, from a
        /// fresh GetItemProperties call. ColumnIndex counts only fields that found a descriptor,
        /// while ColumnarGroupIndex is the field's position. For fields A, B (no column) and C, A
        /// gets 0/0 and C gets 1/2; B gets null descriptors.
        /// </summary>
        private void UpdatePropertyDescriptors(IIndexableEnumerable<DataField> fields)
        {
            ItemProperties properties = GetItemProperties();
            int index = 0;
            for (int i = 0; i < fields.Count; i++)
            {
                DataField field = fields[i];
                PropertyDescriptor dsc = properties.Find(field.ID, true);
                if (dsc == null)
                    dsc = properties.Find(field.DataPath, true);
                if (dsc == null)
                    field.PropertyDescriptors = null;
                else
                {
                    SqlServerPropertyDescriptor sqlDsc = dsc as SqlServerPropertyDescriptor;
                    if (sqlDsc != null)
                    {
                        sqlDsc.ColumnIndex = index++;
                        sqlDsc.ColumnarGroupIndex = i;
                    }
                    field.PropertyDescriptors = new PropertyDescriptor[] { dsc };
                }
            }
        }

        /// <summary>
        /// Keeps only a tree-based condition whose operations are all known; anything else removes
        /// the item filter and returns false. The filter becomes a WHERE clause on the source rows,
        /// applied before any grouping.
        /// </summary>
        bool IQueryableDataProvider.ApplyItemLevelFiltering(IFilteringCondition filterCondition, IIndexableEnumerable<DataField> allFields)
        {
            ClearData();

            bool filtered = false;
            bool hadFilter = this.ItemLevelFiltering != null;
            this.ItemLevelFiltering = null;
            ITreeFilteringCondition condition = filterCondition as ITreeFilteringCondition;
            IOperand dataOperation = condition == null ? null : condition.Tree;
            if (dataOperation != null && TreeIsValid(dataOperation, allFields))
            {
                this.ItemLevelFiltering = condition;
                filtered = true;
            }

            this.DataChanged |= (hadFilter || filtered);

            return filtered;
        }

        /// <summary>
        /// Accepted only when grouping is already set, so ApplyGroupping must be called first. The
        /// condition becomes a HAVING clause in which non-grouping fields are replaced by their
        /// aggregates.
        /// </summary>
        bool IQueryableDataProvider.ApplyGroupLevelFiltering(IFilteringCondition filterCondition, IIndexableEnumerable<DataField> allFields)
        {
            ClearData();

            bool filtered = false;
            bool hadFilter = this.GroupLevelFiltering != null;
            this.GroupLevelFiltering = null;
            ITreeFilteringCondition condition = filterCondition as ITreeFilteringCondition;
            if (HasGrouping && condition != null && TreeIsValid(condition.Tree, allFields))
            {
                this.GroupLevelFiltering = condition;
                filtered = true;
            }

            this.DataChanged |= (hadFilter || filtered);

            return filtered;
        }

        /// <summary>
        /// A negative start or count removes paging and returns false. Start is zero-based: start
        /// 20 with count 10 keeps ROW_NUMBER 21 to 30.
        /// </summary>
        bool IQueryableDataProvider.ApplyPaging(int startIndex, int count)
        {
            ClearData();

            bool paged = false;
            bool hadPaging = this.HasPaging;
            this.StartIndex = null;
            this.PageCount = null;
            if (startIndex >= 0 && count >= 0)
            {
                this.StartIndex = startIndex;
                this.PageCount = count;
                paged = true;
            }

            this.DataChanged |= (hadPaging || paged);

            return paged;
        }

        /// <summary>
        /// Drops rows and every recorded query setting. If grouping is set, it is first snapshotted
        /// into m_lastGroupingFields together with a child query, as happens after a read.
        /// </summary>
        void IQueryableDataProvider.Reset()
        {
            ResetState(true);
        }

        /// <summary>
        /// Raised by the Apply calls and cleared by ReadDataIfNeeded once the query has run.
        /// </summary>
        private bool DataChanged
        {
            get { return m_dataChanged; }
            set { m_dataChanged = value; }
        }

        /// <summary>
        /// Adapter whose SelectCommand text is wrapped by each transformed query, and whose insert,
        /// update and delete commands carry out edits.
        /// </summary>
        private IDbDataAdapter DataSource { get; set; }

        /// <summary>
        /// Descriptors from the last GetItemProperties call. Each DbAdapterDataItem and
        /// SqlServerDataGroup built from a read receives them.
        /// </summary>
        private ItemProperties Properties { get; set; }

        private ITreeFilteringCondition ItemLevelFiltering { get; set; }

        private ITreeFilteringCondition GroupLevelFiltering { get; set; }

        #region sorting

        private TreeSortingExpressionBase SortingExpression { get; set; }

        #region grouping

        private List<DataField> GroupingFields
        {
            get
            {
                if (m_groupingFields == null)
                    m_groupingFields = new List<DataField>();
                return m_groupingFields;
            }
        }

        private List<DataField> GroupingFieldsWithoutExpression
        {
            get
            {
                if (m_groupingFieldsWithoutExpression == null)
                    m_groupingFieldsWithoutExpression = new List<DataField>();
                return m_groupingFieldsWithoutExpression;
            }
        }

        private List<DataField> GroupingFieldsWithExpression
        {
            get
            {
                if (m_groupingFieldsWithExpression == null)
                    m_groupingFieldsWithExpression = new List<DataField>();
                return m_groupingFieldsWithExpression;
            }
        }

        private Dictionary<DataField, TreeGroupingExpression> GroupingExpressions { get; set; }

        private bool ConstantGrouping { get; set; }

        #endregion grouping

        private bool HasGrouping
        {
            get { return this.GroupingFields.Count > 0; }
        }

        /// <summary>
        /// When false, NewQuery returns the select text unchanged. A group filter needs grouping,
        /// so it adds nothing to this test.
        /// </summary>
        private bool TransformData
        {
            get { return HasGrouping || HasSorting || HasItemFilter || HasPaging; }
        }

        /// <summary>
        /// Counts sorting fields only; a sorting expression set alone does not make TransformData
        /// true.
        /// </summary>
        private bool HasSorting { get { return SortingFields != null && SortingFields.Count > 0; } }

        private bool HasItemFilter { get { return this.ItemLevelFiltering != null; } }

        private bool HasGroupFilter { get { return this.GroupLevelFiltering != null; } }

        private IIndexableEnumerable<DataField> AllFields { get; set; }

        private List<DataField> SortingFields { get; set; }

        #endregion sorting

        #region paging

        /// <summary>
        /// ApplyPaging sets StartIndex and PageCount together, so checking StartIndex is enough.
        /// </summary>
        private bool HasPaging
        {
            get { return StartIndex != null; }
        }

        private int? StartIndex { get; set; }

        private int? PageCount { get; set; }

        /// <summary>
        /// Converts the zero-based start to the 1-based row_number range. With start 0 and count 25
        /// the text is "[ROW_NUMBER] between 1 and 25".
        /// </summary>
        private string PagingString
        {
            get
            {
                return string.Format(
                    "[{0}] between {1} and {2}",
                    RowNumberColumnName,
                    StartIndex == null ? null : StartIndex + 1,
                    StartIndex + PageCount
                    );
            }
        }

        /// <summary>
        /// row_number() needs an ORDER BY in T-SQL. When there is no sort but paging is on, this
        /// uses the comma-joined names of the untransformed columns, which requires
        /// m_originalItemProperties to be filled. Otherwise it uses "(select 0)", a constant that
        /// leaves row order to the server.
        /// </summary>
        private string RowNumberFieldString
        {
            get
            {
                string sorting = SortingString;

                if (sorting.Length == 0 && this.HasPaging)
                {
                    sorting = GetTList<PropertyDescriptor>(m_originalItemProperties, delegate(PropertyDescriptor desc)
                    {
                        SqlServerPropertyDescriptor sqlDesc = (SqlServerPropertyDescriptor)desc;
                        return sqlDesc.Name;
                    });
                }

                return string.Format("row_number() over(order by {0}) as {1}",
                    sorting.Length > 0 ? sorting : "(select 0)",
                    RowNumberColumnName
                    );
            }
        }

        #endregion paging

        private Dictionary<string, SqlServerDataProvider.FormatDelegate> OperationFormats { get; set; }

        private bool UseAggregationFunction { get; set; }

        private bool FormattingGrouping { get; set; }

        /// <summary>
        /// Read data if needed
        /// </summary>
        private void ReadDataIfNeeded()
        {
            // Runs the query when state changed or nothing was read yet. The flag is cleared only
            // after ReadData returns, so a failing read is retried next time.
            if (this.DataChanged || m_data == null)
            {
                ReadData();
                this.DataChanged = false;
            }
        }

        /// <summary>
        /// Read data
        /// </summary>
        private void ReadData()
        {
            // Builds the command from the current state before anything else, because ResetState
            // at the end wipes that state.
            IDbConnection conn = this.DataSource.SelectCommand.Connection;
            IDbCommand command = CreateCommand(conn);
            if (conn.State != ConnectionState.Open)
                conn.Open();
            // The previous reader is closed first, since a connection normally serves one open
            // reader at a time.
            if (m_reader != null && !m_reader.IsClosed)
                m_reader.Close();
            m_reader = command.ExecuteReader();
            // Clears the recorded state but keeps the fresh reader. Grouping is snapshotted for
            // the rows about to be read.
            ResetState(false);
        }

        /// <summary>
        /// Reset state
        /// </summary>
        /// <param name="clearData"></param>
        private void ResetState(bool clearData)
        {
            // clearData is false after a read, so the new reader and rows survive.
            if (clearData)
                ClearData();
            // This must run before the clears below, because BuildChildDataQuery reads
            // GroupingFields, GroupingExpressions, AllFields and the cached item filter.
            if (HasGrouping)
            {
                m_lastGroupingFields = new List<DataField>();
                m_lastGroupingFields.AddRange(GroupingFields);
                m_childDataQuery = BuildChildDataQuery();
            }
            else
            {
                m_lastGroupingFields = null;
            }
            // GroupingExpressions and AllFields are not touched here. The next ApplyGroupping
            // replaces them.
            this.SortingFields = null;
            this.SortingExpression = null;
            this.GroupingFields.Clear();
            this.GroupingFieldsWithExpression.Clear();
            this.GroupingFieldsWithoutExpression.Clear();
            this.ConstantGrouping = false;
            this.GroupLevelFiltering = null;
            this.ItemLevelFiltering = null;
            m_sortingString = null;
            m_itemFilteringString = null;
            this.StartIndex = null;
            this.PageCount = null;
        }

        /// <summary>
        /// Clear data
        /// </summary>
        private void ClearData()
        {
            // Closes the open reader and forgets cached rows, so the next read runs the query
            // again.
            if (m_reader != null && !m_reader.IsClosed)
                m_reader.Close();
            m_reader = null;
            m_data = null;
            // Refreshing descriptors calls GetItemProperties, which builds the query for the
            // current state and runs it schema-only.
            if (this.AllFields != null)
                UpdatePropertyDescriptors(this.AllFields);
        }

        /// <summary>
        /// Get item properties private
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private ItemProperties GetItemPropertiesPrivate(IDbCommand command)
        {
            // The untransformed schema is built once and reused. Transformed schemas are read anew
            // from the command, whose text must already be built so that m_groupKeys matches it.
            if (!TransformData && m_originalItemProperties != null)
                return m_originalItemProperties;

            DataTable table = GetSchemaTable(command);
            // Key aliases selected by GroupingQuery are left out, so group descriptors cover only
            // data columns.
            List<PropertyDescriptor> properties = GetPropertiesFromSchema(table,
                m_groupKeys == null ? null : new List<string>(m_groupKeys.Keys));
            ItemProperties itemProps = new ItemProperties(properties);
            if (!TransformData)
                m_originalItemProperties = itemProps;

            return itemProps;
        }

        /// <summary>
        /// Turns schema rows into descriptors, skipping ignored names and hidden columns. The index
        /// counts only the columns kept: for Id, Name (hidden), key0 (ignored) and Age, Id gets 0
        /// and Age gets 1. Callers may later change these indexes through
        /// UpdatePropertyDescriptors.
        /// </summary>
        internal static List<PropertyDescriptor> GetPropertiesFromSchema(DataTable table, ICollection<string> ignoreNames)
        {
            List<PropertyDescriptor> list = new List<PropertyDescriptor>();

            int index = 0;
            bool hasExplicitHidden = table.Columns.Contains(IsHidden);

            foreach (DataRow row in table.Rows)
            {
                // Direct casts require the schema table to carry these columns with non-null
                // values.
                bool key = (bool)row[IsKey];
                bool nullable = (bool)row[AllowDBNull];
                string name = (string)row[ColumnName];
                Type type = (Type)row[DataType];
                bool readOnly = (bool)row[IsReadOnly];
                if (ignoreNames == null || !ignoreNames.Contains(name))
                {
                    if (!hasExplicitHidden || !(bool)row[IsHidden])
                    {
                        list.Add(
                            new SqlServerPropertyDescriptor(name, index, type, readOnly)
                            {
                                AllowNull = nullable,
                                IsPrimaryKey = key
                            }
                        );
                        index++;
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Initialize aggregations methods
        /// </summary>
        private void InitializeAggregationsMethods()
        {
            // First and Last are not in this map; GetStringForAggregatedField handles them before
            // looking up a function here.
            m_aggregationMethods = new Dictionary<string, string>();
            m_aggregationMethods.Add(AVERAGE, "avg");
            m_aggregationMethods.Add(SUM, "sum");
            m_aggregationMethods.Add(MAX, "max");
            m_aggregationMethods.Add(MIN, "min");
        }

        /// <summary>
        /// Initialize operation formats
        /// </summary>
        private void InitializeOperationFormats()
        {
            // Keys are operation IDs from the expression trees, and TreeIsValid accepts operation
            // nodes only with these IDs. FormatOperation fills {0}, {1} and {2} with the formatted
            // children in Children order and wraps the result in parentheses.
            this.OperationFormats = new Dictionary<string, FormatDelegate>();
            Dictionary<string, FormatDelegate> formats = this.OperationFormats;
            formats.Add("addition", delegate(OperationBase operation)
            {
                return "{0} + {1}";
            });
            formats.Add("subtraction", delegate(OperationBase operation)
            {
                return "{0} - {1}";
            });
            formats.Add("division", delegate(OperationBase operation)
            {
                return "{0} / {1}";
            });
            formats.Add("multiplication", delegate(OperationBase operation)
            {
                return "{0} * {1}";
            });

            formats.Add("equal", delegate(OperationBase operation)
            {
                // Nulls don't match anything, so why not add special condition if both operands are nulls.
                return "({0} is null and {1} is null) or" +
                    "({0} is not null and {1} is not null and {0} = {1} " + IgnoreCaseString(operation) + ")";
            });
            formats.Add("notEqual", delegate(OperationBase operation)
            {
                // True when exactly one side is null, or when both are set and differ; two nulls
                // count as equal, matching the equal format.
                return "(({0} is null and {1} is not null) or ({0} is not null and {1} is null) or {0} <> {1}  " + IgnoreCaseString(operation) + ")";
            });
            formats.Add("lessThan", delegate(OperationBase operation)
            {
                // Ordering comparisons get a collation only when the operation is a string
                // comparison; otherwise the suffix is empty.
                return "{0} < {1} " + IgnoreCaseString(operation);
            });
            formats.Add("greaterThan", delegate(OperationBase operation)
            {
                return "{0} > {1} " + IgnoreCaseString(operation);
            });
            formats.Add("lessThanEqual", delegate(OperationBase operation)
            {
                return "{0} <= {1} " + IgnoreCaseString(operation);
            });
            formats.Add("greaterThanEqual", delegate(OperationBase operation)
            {
                return "{0} >= {1} " + IgnoreCaseString(operation);
            });
            formats.Add("isNull", delegate(OperationBase operation)
            {
                return "{0} is null " + IgnoreCaseString(operation);
            });

            formats.Add("notNull", delegate(OperationBase operation)
            {
                return "{0} is not null " + IgnoreCaseString(operation);
            });

            formats.Add("and", delegate(OperationBase operation)
            {
                return "{0} and {1}";
            });
            formats.Add("or", delegate(OperationBase operation)
            {
                return "{0} or {1}";
            });
            formats.Add("not", delegate(OperationBase operation)
            {
                return "not {0}";
            });
            // The value is joined to % wildcards in SQL rather than in .NET, so a parameter @p0
            // becomes like '%'+@p0+'%'.
            formats.Add("contains", delegate(OperationBase operation)
            {
                return "{0} like '%'+{1}+'%' " + IgnoreCaseString(operation);
            });
            formats.Add("startsWith", delegate(OperationBase operation)
            {
                return "{0} like {1}+'%' " + IgnoreCaseString(operation);
            });
            formats.Add("endsWith", delegate(OperationBase operation)
            {
                return "{0} like '%'+{1} " + IgnoreCaseString(operation);
            });
            // DateDiff counts unit boundaries crossed, so zero year boundaries between the two
            // values means the same calendar year; the other same-unit tests follow the same
            // pattern.
            formats.Add("sameYear", delegate(OperationBase operation)
            {
                return "DateDiff(year, {0}, {1}) = 0";
            });
            formats.Add("sameMonth", delegate(OperationBase operation)
            {
                return "DateDiff(month, {0}, {1}) = 0";
            });
            formats.Add("sameWeek", delegate(OperationBase operation)
            {
                return "DateDiff(week, {0}, {1}) = 0";
            });
            formats.Add("sameDay", delegate(OperationBase operation)
            {
                return "DateDiff(day, {0}, {1}) = 0";
            });
            formats.Add("sameDayAndDayBefore", delegate(OperationBase operation)
            {
                // True when the second value falls on the same day as the first or on the next
                // day; a second value on an earlier day gives a negative difference and fails.
                return "DateDiff(day, {0}, {1}) between 0 and 1";
            });
            formats.Add("sameHour", delegate(OperationBase operation)
            {
                return "DateDiff(hour, {0}, {1}) = 0";
            });
            formats.Add("sameQuarter", delegate(OperationBase operation)
            {
                return "DateDiff(quarter, {0}, {1}) = 0";
            });
            // Because boundaries are counted, 10:00:59 and 10:01:00 are one minute apart, while
            // 10:00:00 and 10:01:59 are also one apart.
            formats.Add("within1Minute", delegate(OperationBase operation)
            {
                return "abs(DateDiff(minute, {0}, {1})) <= 1";
            });
            formats.Add("within5Minutes", delegate(OperationBase operation)
            {
                return "abs(DateDiff(minute, {0}, {1})) <= 5";
            });
            formats.Add("within10Minutes", delegate(OperationBase operation)
            {
                return "abs(DateDiff(minute, {0}, {1})) <= 10";
            });
            formats.Add("within15Minutes", delegate(OperationBase operation)
            {
                return "abs(DateDiff(minute, {0}, {1})) <= 15";
            });
            formats.Add("within30Minutes", delegate(OperationBase operation)
            {
                return "abs(DateDiff(minute, {0}, {1})) <= 30";
            });
            formats.Add("within1Hour", delegate(OperationBase operation)
            {
                return "abs(DateDiff(hour, {0}, {1})) <= 1";
            });
            formats.Add("within12Hours", delegate(OperationBase operation)
            {
                return "abs(DateDiff(hour, {0}, {1})) <= 12";
            });
            // The number datepart(dw) returns depends on the session's DATEFIRST setting.
            formats.Add("dayOfWeek", delegate(OperationBase operation)
            {
                return "datepart(dw, {0})";
            });
            formats.Add("dayOfMonth", delegate(OperationBase operation)
            {
                return "datepart(day, {0})";
            });
            formats.Add("monthOfYear", delegate(OperationBase operation)
            {
                return "datepart(month, {0})";
            });
            formats.Add("yearOfDate", delegate(OperationBase operation)
            {
                return "datepart(year, {0})";
            });
            // Week-of-year of the date minus week-of-year of the month's first day, plus one.
            // dateadd(dd, 1 - day(x), x) steps back to the first day. If the first falls in week
            // 10 and the date in week 12, the result is 3.
            formats.Add("weekOfMonth", delegate(OperationBase operation)
            {
                return "datepart(week,{0}) - datepart(week,dateadd(dd,1 -day({0}),{0})) + 1";
            });
            formats.Add("ticks", delegate(OperationBase operation)
            {
                // Converting datetime to float gives days since the datetime base date, with the
                // time as a fraction. Multiplying by TimeSpan.TicksPerDay (864000000000) gives
                // 100-nanosecond ticks counted from that base.
                return "convert(float,convert(datetime,{0}))*" + TimeSpan.TicksPerDay;
            });
            formats.Add("timeOfDate", delegate(OperationBase operation)
            {
                // Keeps only the time part, which ends up on the datetime base date.
                return "convert(datetime,convert(time,{0}))";
            });
            formats.Add("dateOfDateTime", delegate(OperationBase operation)
            {
                // Drops the time part, so the value becomes midnight of the same day.
                return "convert(datetime,convert(date,{0}))";
            });
            formats.Add("condition", delegate(OperationBase operation)
            {
                // Children are test, true branch and false branch, in that order.
                return "case when {0} then {1} else {2} end";
            });
            formats.Add("floor", delegate(OperationBase operation)
            {
                return "Floor({0})";
            });
            formats.Add("round", delegate(OperationBase operation)
            {
                return "Round({0},{1})";
            });
            formats.Add("ceiling", delegate(OperationBase operation)
            {
                return "ceiling({0})";
            });
        }

        /// <summary>
        /// Ignore case string
        /// </summary>
        /// <param name="operation"></param>
        /// <returns></returns>
        private string IgnoreCaseString(OperationBase operation)
        {
            // Returns a collation suffix only for StringComparison operations; every other
            // operation gets an empty string.
            SysaVo.WinForms.Data.Expressions.StringComparison comparison = operation as SysaVo.WinForms.Data.Expressions.StringComparison;
            if (comparison != null)
            {
                if (!comparison.IgnoreCase)
                    return CaseSensitiveCollation;
                return CaseInsensitiveCollation;
            }
            return string.Empty;
        }

        /// <summary>
        /// Fields exist
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="allFields"></param>
        /// <returns></returns>
        private static bool FieldsExist(IEnumerable<DataField> fields, IEnumerable<DataField> allFields)
        {
            // A null allFields means there is nothing to check against, and an empty fields list
            // passes. Membership uses List.Contains, so it follows DataField equality.
            if (allFields == null)
                return true;
            List<DataField> fieldList = new List<DataField>(allFields);
            bool exist = true;
            foreach (DataField field in fields)
            {
                exist = fieldList.Contains(field);
                if (!exist)
                    break;
            }
            return exist;
        }

        /// <summary>
        /// Tree is valid
        /// </summary>
        /// <param name="tree"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        private bool TreeIsValid(IOperand tree, IIndexableEnumerable<DataField> fields)
        {
            List<DataField> fieldsList = new List<DataField>(fields);
            return TreeIsValid(tree, fieldsList);
        }

        /// <summary>
        /// Tree is valid
        /// </summary>
        /// <param name="tree"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        private bool TreeIsValid(IOperand tree, List<DataField> fields)
        {
            // A tree is valid if each operation node has a known ID and valid children, checked
            // recursively. FirstBase nodes and leaves are also valid. A null tree fails, which is
            // how non-tree expressions get rejected by the callers.
            if (tree == null)
                return false;
            if (this.OperationFormats.ContainsKey(tree.ID))
            {
                foreach (IOperand operand in tree.Children)
                    if (!TreeIsValid(operand, fields))
                        return false;
                return true;
            }
            // FirstBase nodes are formatted by Format(FirstBase) as a subquery, not through
            // OperationFormats.
            if (tree is FirstBase)
                return true;
            return tree is ILeafOperand;
        }

        /// <summary>
        /// Get sorting field string
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        private string GetSortingFieldString(DataField field)
        {
            // Builds one ORDER BY term. Expression-grouped fields sort on their key alias. A field
            // with its own sorting tree is formatted with aggregation while grouping. Other
            // non-grouping fields use their aggregate under grouping and their bracketed column
            // otherwise. A Price field with Sum, grouped by Region, descending gives "sum([Price])
            // DESC".
            string name;
            int groupingFieldIndex = GroupingFieldsWithExpression.IndexOf(field);
            if (groupingFieldIndex != -1)
                name = string.Format("key{0}", groupingFieldIndex);
            else
            {
                TreeDataFieldSortingExpression exp = field.SortingExpression as TreeDataFieldSortingExpression;
                if (exp == null)
                {
                    if (HasGrouping && !GroupingFieldsWithoutExpression.Contains(field))
                        name = GetStringForAggregatedField(field);
                    else
                        name = string.Format("[{0}]", field.DataPath);
                }
                else
                {
                    // The flag makes Format(ILeafOperand) turn non-grouping fields into
                    // aggregates, which is required in a grouped ORDER BY; it is switched off
                    // straight after.
                    UseAggregationFunction = HasGrouping;
                    name = GetStringFromSortingExpression(exp.Tree);
                    UseAggregationFunction = false;
                }
            }
            if (field.SortDirection == SortDirection.Descending)
                return string.Format("{0} {1}", name, DescendingOrder);
            return name;
        }

        /// <summary>
        /// Sorting string
        /// </summary>
        private string SortingString
        {
            // Built once per query build. The order is explicit sorting fields, then the sorting
            // expression, then grouping keys, with duplicates skipped. An empty expression string
            // is harmless because GetTList drops empty entries.
            get
            {
                if (m_sortingString != null)
                    return m_sortingString;
                List<string> fieldStrings = GetStringsFromSortingFields();
                string expressionString = GetStringFromSortingExpression();
                if (!fieldStrings.Contains(expressionString))
                    fieldStrings.Add(expressionString);
                // Grouping keys are appended after explicit sorts, skipping any already listed, so
                // rows with equal sort values stay in key order. Under ConstantGrouping nothing is
                // appended.
                if (this.HasGrouping && !ConstantGrouping)
                {
                    foreach (DataField field in GroupingFields)
                    {
                        string sorting = GetFieldStringForGroupBy(field);
                        if (field.SortDirection == SortDirection.Descending)
                            sorting = string.Format("{0} {1}", sorting, DescendingOrder);
                        if (!fieldStrings.Contains(sorting))
                            fieldStrings.Add(sorting);
                    }
                }
                m_sortingString = GetTList<string>(fieldStrings, delegate(string token) { return token; });
                return m_sortingString;
            }
        }

        /// <summary>
        /// Get strings from sorting fields
        /// </summary>
        /// <returns></returns>
        private List<string> GetStringsFromSortingFields()
        {
            // Returns the sorting field terms in order, without duplicates.
            List<string> strings = new List<string>();
            if (SortingFields != null)
            {
                foreach (DataField field in SortingFields)
                {
                    // Count fields take part only under grouping, where they format as count(*).
                    if (!(field is CountDataField) || HasGrouping)
                    {
                        string sorting = GetSortingFieldString(field);
                        if (!strings.Contains(sorting))
                            strings.Add(sorting);
                    }
                }
            }
            return strings;
        }

        /// <summary>
        /// Get string from sorting expression
        /// </summary>
        /// <param name="sortingTree"></param>
        /// <returns></returns>
        private string GetStringFromSortingExpression(IOperand sortingTree)
        {
            // T-SQL cannot order by a bare predicate, so a boolean tree is wrapped in a case that
            // yields 1 for true and 0 otherwise.
            IOperand<bool> sortingCondition = sortingTree as IOperand<bool>;
            if (sortingCondition != null)
            {
                sortingTree = new NumericCondition()
                {
                    TestCondition = sortingCondition,
                    TrueExpression = (NumericLeaf)1,
                    FalseExpression = (NumericLeaf)0
                };
            }
            return Format(sortingTree);
        }

        /// <summary>
        /// Get string from sorting expression
        /// </summary>
        /// <returns></returns>
        private string GetStringFromSortingExpression()
        {
            // An empty string means there is no sorting expression. Aggregation is on while
            // grouping, as in GetSortingFieldString.
            IOperand expression = this.SortingExpression == null ? null : this.SortingExpression.Tree;
            if (expression == null)
                return string.Empty;
            UseAggregationFunction = HasGrouping;
            string result = GetStringFromSortingExpression(expression);
            UseAggregationFunction = false;
            return result;
        }

        /// <summary>
        /// New query
        /// </summary>
        private string NewQuery
        {
            // Builds the SQL for the next command. Parameter state is reset first, because the
            // formatting below registers new ones. Grouped queries and paged ones order by the
            // ROW_NUMBER alias; otherwise the order comes from SortingString, and an empty order
            // adds no clause.
            get
            {
                IDbCommand command = DataSource.SelectCommand;

                // Restarting the counter lets names p0, p1 and so on be reused for each new query.
                m_lastParameterNum = 0;
                m_parameters = null;

                // With nothing to transform, the select text is returned as is and only the
                // adapter's own parameters apply.
                if (!TransformData)
                    return this.DataSource.SelectCommand.CommandText;

                string query;
                string ordering = RowNumberColumnName;
                if (this.HasGrouping)
                    query = GroupingQuery;
                else
                {
                    query = QueryWithoutGrouping;
                    if (!HasPaging)
                        ordering = SortingString;
                }

                if (ordering.Length > 0)
                    return string.Format("{0}{1}order by {2}", query, NL, ordering);
                return query;
            }
        }

        private string BuildChildDataQuery()
        {
            Text.StringBuilder query = new Text.StringBuilder();
            m_childDataParameters = new List<IDbDataParameter>();
            IEnumerable<DataField> groupingFields = this.GroupingFields;
            IEnumerable<DataField> expGroupingFields = this.GroupingFieldsWithExpression;
            IEnumerable<DataField> normalGroupingFields = this.GroupingFieldsWithoutExpression;
            this.FormattingGrouping = true;

            query.AppendFormat("select {0}",
                GetTList<DataField>(
                this.AllFields,
                delegate(DataField field)
                {
                    // Count fields select the constant 1, so each member row counts as one.
                    return (field is CountDataField) ? string.Format("1 as {0}", field.ID) : field.DataPath;
                }));

            query.AppendFormat("{0}from ({1}{0}) as tbl", NL, DataSource.SelectCommand.CommandText);

            Dictionary<DataField, string> fieldsAlias = new Dictionary<DataField, string>();

            string iOperandName = typeof(IOperand<>).FullName;
            foreach (DataField groupingField in groupingFields)
            {
                Type type;
                TreeGroupingExpression exp;
                if (this.GroupingExpressions.TryGetValue(groupingField, out exp))
                {
                    // Takes the T of the IOperand<T> that the tree implements; a tree that is an
                    // IOperand<double> yields a Double parameter.
                    type = exp.Tree.GetType().GetInterface(iOperandName).GetGenericArguments()[0];
                }
                else
                {
                    type = groupingField.Type;
                }
                // The value stays null here. GetDataGroup makes a copy for each group that carries
                // the group's key value under the same name and DbType.
                IDbDataParameter parameter = GetParameter(null, type);
                m_childDataParameters.Add(parameter);
                fieldsAlias.Add(groupingField, string.Format("@{0}", parameter.ParameterName));
            }

            string innerItemFilter = GetInnerItemFilter(fieldsAlias);
            if (innerItemFilter.Length > 0)
                query.AppendFormat("{0}{1}", NL, innerItemFilter);

            // FormattingGrouping is on only while this query and GroupingQuery are built, and it
            // affects how Format(double?) writes whole numbers.
            this.FormattingGrouping = false;

            return query.ToString();
        }

        /// <summary>
        /// Grouping query
        /// </summary>
        private string GroupingQuery
        {
            // Builds the grouped select: each field plain or aggregated, the row number, count(*)
            // as ROW_COUNT, and key aliases. It reads from the base select, or, when there are
            // expression keys or ConstantGrouping, from a subquery that adds those key columns.
            // Then come the where, group by and having clauses, and paging when set. Grouping
            // Orders by Region with Sum of Amount gives "select [Region] as [Region],sum([Amount])
            // as [Amount], row_number() over(order by [Region]) as ROW_NUMBER, count(*) as
            // [ROW_COUNT]" plus from and "Group by [Region]".
            get
            {
                Text.StringBuilder query = new Text.StringBuilder();
                IEnumerable<DataField> groupingFields = this.GroupingFields;
                IEnumerable<DataField> normalGroupingFields = this.GroupingFieldsWithoutExpression;
                this.FormattingGrouping = true;

                // Paging wraps the grouped select so that the WHERE on ROW_NUMBER can refer to the
                // alias.
                if (HasPaging)
                    query.AppendFormat("select *{0}{1}from({0}{1}", NL, TAB);

                IEnumerable<DataField> selectFields = this.AllFields;
                List<DataField> alreadyInSelect = new List<DataField>();
                // A field listed twice in AllFields yields an empty string the second time, which
                // GetTList drops.
                TToString<DataField> fnGetFieldStringSelect = delegate(DataField field)
                {
                    if (alreadyInSelect.Contains(field))
                        return string.Empty;
                    alreadyInSelect.Add(field);
                    return GetFieldStringForSelect(field);
                };
                query.AppendFormat("select {0}, {1}, count(*) as [{2}]",
                    GetTList<DataField>(selectFields, fnGetFieldStringSelect),
                    RowNumberFieldString, RowCountColumnName);

                string groupBy = string.Empty;
                m_groupKeys = new Dictionary<string, DataField>();

                // Keys are appended after ROW_COUNT, so they are the last columns of each row;
                // GetDataGroup and GetItemPropertiesPrivate depend on that position.
                if (this.GroupingFieldsWithExpression.Count > 0 || ConstantGrouping)
                {
                    for (int i = 0; i < this.GroupingFieldsWithExpression.Count; i++)
                    {
                        string alias = string.Format("key{0}", i);
                        query.AppendFormat(",{0}", alias);
                        m_groupKeys.Add(alias, this.GroupingFieldsWithExpression[i]);
                    }
                    // The inner select adds the key columns computed from each source row, so
                    // GROUP BY can use the aliases.
                    query.AppendFormat("{0}{1}from (select *", NL, "\t");
                    if (GroupingExpressions.Count > 0)
                        query.AppendFormat(", {0}", GetTList<KeyValuePair<DataField, TreeGroupingExpression>>(GroupingExpressions, delegate(KeyValuePair<DataField, TreeGroupingExpression> item)
                        {
                            return GetStringForGroupingExpression(item.Key, item.Value);
                        }));
                    query.AppendFormat("{0}{1}{1}from ({2}{0}{1}) as tbl{0}) as tbl", NL, "\t", DataSource.SelectCommand.CommandText);
                    // Under ConstantGrouping the constant field maps to an empty string and is
                    // dropped, so group by may end up empty and then is not written.
                    groupBy = GetTList<DataField>(groupingFields, GetFieldStringForGroupBy);
                }
                else
                {
                    query.AppendFormat("{0}from ({1}{0}) as tbl", NL, DataSource.SelectCommand.CommandText);
                    groupBy = GetTList<DataField>(groupingFields, delegate(DataField field) { return string.Format("[{0}]", field.DataPath); });
                }

                // The item filter sits before GROUP BY, so it removes source rows before they are
                // grouped.
                string filter = this.ItemFilteringString;
                if (filter.Length > 0)
                    query.AppendFormat("{0}{1}", NL, filter);

                if (groupBy.Length > 0)
                    query.AppendFormat("{0}Group by {1}", NL, groupBy);

                if (HasGroupFilter)
                    query.Append(GroupFilterString);

                if (HasPaging)
                    query.AppendFormat("{0}) as tbl{0}where {1}", NL, PagingString);

                this.FormattingGrouping = false;

                return query.ToString();
            }
        }

        /// <summary>
        /// Writes one grouping expression as a key column; a boolean tree is first turned into 1 or
        /// 0 because T-SQL cannot select a predicate. An expression on the first expression-grouped
        /// field gives "(...) as [key0]".
        /// </summary>
        private string GetStringForGroupingExpression(DataField field, TreeGroupingExpression expression)
        {
            string alias = "key" + GroupingFieldsWithExpression.IndexOf(field);
            IOperand tree = expression.Tree;
            IOperand<bool> booleanTree = tree as IOperand<bool>;
            if (booleanTree != null)
            {
                tree = new NumericCondition()
                {
                    TestCondition = booleanTree,
                    TrueExpression = (NumericLeaf)1,
                    FalseExpression = (NumericLeaf)0
                };
            }
            return string.Format("{0} as [{1}]", Format(tree), alias);
        }

        /// <summary>
        /// Get field string for select
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        private string GetFieldStringForSelect(DataField field)
        {
            // Plain grouping fields are selected as their column; everything else goes through its
            // aggregate, and an empty result leaves the field out.
            if (GroupingFieldsWithoutExpression.Contains(field))
                return string.Format("[{0}] as [{1}]", field.DataPath, field.ID);
            string fieldString = GetStringForAggregatedField(field);
            if (fieldString.Length > 0)
                return string.Format("{0} as [{1}]", fieldString, field.ID);
            return string.Empty;
        }

        /// <summary>
        /// Get field string for group by
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        private string GetFieldStringForGroupBy(DataField field)
        {
            // Empty for a grouping field that is neither plain nor expression-based, such as a
            // constant one.
            string fieldString = string.Empty;
            if (GroupingFieldsWithoutExpression.Contains(field))
                fieldString = string.Format("[{0}]", field.DataPath);
            else if (GroupingExpressions.ContainsKey(field))
                fieldString = string.Format("key{0}", GroupingFieldsWithExpression.IndexOf(field));
            return fieldString;
        }

        /// <summary>
        /// Get string for aggregated field
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        private string GetStringForAggregatedField(DataField field)
        {
            // Count fields count group rows. First becomes a correlated top(1) subquery; so do
            // Last and Sum for an expression-grouped field, which get the first value in key
            // order. Other keys must be in m_aggregationMethods, or NotSupportedException is
            // thrown.
            if (field is CountDataField)
                return string.Format("count(*)");
            string methodKey = field.AggregationMethod.Key;
            if (methodKey == FIRST)
                return GetStringForFirstAggregationMethod(field);
            if (this.GroupingFieldsWithExpression.Contains(field))
                if (methodKey == LAST || methodKey == SUM)
                    return GetStringForFirstAggregationMethod(field);
            string method;
            if (m_aggregationMethods.TryGetValue(methodKey, out method))
                return string.Format("{0}([{1}])", method, field.DataPath);
            throw new NotSupportedException(string.Format(Resources.AggregationMethodNotSupported, methodKey));
        }

        /// <summary>
        /// Get string for first aggregation method
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        private string GetStringForFirstAggregationMethod(DataField field)
        {
            // Builds "(select top(1) [col] from (<base>) as tbl11 <where> order by <keys>)". Its
            // WHERE ties each grouping field to the outer row's tbl.[DataPath] or tbl.[keyN], so
            // the value comes from the current group's rows. The order lists plain key columns,
            // then each expression with its direction, and also its raw column unless the
            // expression is just that column.
            Text.StringBuilder query = new Text.StringBuilder();
            query.AppendFormat("(select top(1) [{0}] from ({1}) as tbl11 ", field.DataPath, DataSource.SelectCommand.CommandText);
            Dictionary<DataField, TreeGroupingExpression> expressions = GroupingExpressions;
            Dictionary<DataField, string> fieldsAlias = new Dictionary<DataField, string>();
            IEnumerable<DataField> groupingFields = this.GroupingFields;
            Text.StringBuilder groupBy = new Text.StringBuilder();
            int expIndex;
            foreach (DataField groupingField in groupingFields)
            {
                expIndex = GroupingFieldsWithExpression.IndexOf(groupingField);
                String fieldAlias;
                if (expIndex == -1)
                {
                    fieldAlias = string.Format("tbl.[{0}]", groupingField.DataPath);
                    groupBy.AppendFormat("{0},", groupingField.DataPath);
                }
                else
                {
                    fieldAlias = string.Format("tbl.[key{0}]", expIndex);
                    string direction = (groupingField.SortDirection == SortDirection.Descending) ? DescendingOrder : string.Empty;
                    string expStr = Format(expressions[groupingField].Tree);
                    groupBy.AppendFormat("{0} {1},", expStr, direction);
                    string fieldStr = string.Format("[{0}]", groupingField.DataPath);
                    if (groupingField.DataPath != expStr && fieldStr != expStr)
                        groupBy.AppendFormat("[{0}] {1},", groupingField.DataPath, direction);
                }
                fieldsAlias.Add(groupingField, fieldAlias);
            }
            // Drops the trailing comma left by the loop; GroupingFields is non-empty whenever
            // grouping is on, so there is one to drop.
            groupBy.Length -= 1;
            query.Append(GetInnerItemFilter(fieldsAlias));
            query.AppendFormat("{0}order by {1}", NL, groupBy);
            query.Append(')');
            return query.ToString();
        }

        /// <summary>
        /// Get inner item filter
        /// </summary>
        /// <param name="fieldsAlias"></param>
        /// <returns></returns>
        private string GetInnerItemFilter(Dictionary<DataField, string> fieldsAlias)
        {
            // Builds the WHERE text that limits rows to one group. It starts with the item filter,
            // then adds "DataPath = alias" for plain keys and a null-safe equality for expression
            // keys. The first part written uses "where" and the rest "and"; each part begins with
            // a space.
            Text.StringBuilder builder = new Text.StringBuilder();
            bool noExpGroups = GroupingFieldsWithoutExpression.Count > 0;
            bool expGroups = GroupingExpressions != null && GroupingExpressions.Count > 0;
            string statement = "where";
            if (this.ItemLevelFiltering != null)
            {
                builder.Append(ItemFilteringString);
                statement = "and";
            }
            if (noExpGroups)
            {
                builder.AppendFormat(" {0} {1}", statement, GetTList<DataField>(GroupingFieldsWithoutExpression, " and ",
                    delegate(DataField groupingField)
                  {
                      return string.Format("{0} = {1}", groupingField.DataPath, fieldsAlias[groupingField]);
                  }));
                statement = "and";
            }
            if (expGroups)
            {
                builder.AppendFormat(" {0} {1}", statement, GetTList<KeyValuePair<DataField, TreeGroupingExpression>>(GroupingExpressions, " and ",
                    delegate(KeyValuePair<DataField, TreeGroupingExpression> pairFieldExpression)
                    {
                        // Two nulls match here, so rows whose key expression is null still join
                        // the group keyed null.
                        return string.Format("(({0} is null and {1} is null) or ({0} is not null and {1} is not null and {0} = {1}))",
                        Format(pairFieldExpression.Value.Tree),
                        fieldsAlias[pairFieldExpression.Key]);
                    }));
            }

            return builder.ToString();
        }

        /// <summary>
        /// Item filtering string
        /// </summary>
        private string ItemFilteringString
        {
            // Cached per build, so the filter's constants are registered as parameters once. Empty
            // when there is no item filter.
            get
            {
                if (m_itemFilteringString == null)
                {
                    ITreeFilteringCondition filtering = ItemLevelFiltering;
                    if (filtering != null)
                    {
                        // The tree's Parent is detached while formatting so AddEquals treats the
                        // root as top level, turning a lone boolean leaf into "leaf = true". It is
                        // restored afterwards.
                        IOperand p = filtering.Tree.Parent;
                        filtering.Tree.Parent = null;
                        m_itemFilteringString = string.Format("where {0}", Format((IOperand)filtering.Tree));
                        filtering.Tree.Parent = p;
                    }
                    else
                        m_itemFilteringString = string.Empty;
                }
                return m_itemFilteringString;
            }
        }

        /// <summary>
        /// Group filter string
        /// </summary>
        private string GroupFilterString
        {
            // Formats the group filter with aggregation on, so non-grouping fields appear as their
            // aggregates inside HAVING.
            get
            {
                ITreeFilteringCondition filtering = GroupLevelFiltering;
                if (filtering == null)
                    return string.Empty;
                UseAggregationFunction = true;
                string result = string.Format("{0}having {1} ", NL, Format((IOperand)filtering.Tree));
                UseAggregationFunction = false;
                return result;
            }
        }

        /// <summary>
        /// Get numeric condition
        /// </summary>
        /// <param name="operand"></param>
        /// <returns></returns>
        public NumericCondition GetNumericCondition(IOperand<bool> operand)
        {
            // Maps a predicate to a number: 1 when it holds, 0 when its negation holds, and NULL
            // when neither does, as when the predicate involves NULL. This lets predicates be
            // compared or returned where T-SQL expects values.
            return new NumericCondition()
            {
                TestCondition = operand,
                TrueExpression = (NumericLeaf)1,
                FalseExpression = new NumericCondition()
                {
                    TestCondition = new Not(operand),
                    TrueExpression = (NumericLeaf)0,
                    FalseExpression = new NumericLeaf() { Value = null }
                }
            };
        }

        /// <summary>
        /// Query without grouping
        /// </summary>
        private string QueryWithoutGrouping
        {
            // Wraps the base select as tbl and applies the item filter. With paging, a middle
            // select adds row_number(), and an outer select keeps the page range. Page 0 to 10
            // with filter f gives "select * from (select *, row_number() ... from(<base>) as tbl
            // where f) as tbl where [ROW_NUMBER] between 1 and 10".
            get
            {
                Text.StringBuilder query = new Text.StringBuilder();
                query.AppendFormat("select *{0}", NL);
                if (HasPaging)
                    query.AppendFormat("from ({0}{1}select *, {2}{0}{1}", NL, TAB, RowNumberFieldString);
                query.AppendFormat("from({2}{0}{1}) as tbl", NL, TAB, DataSource.SelectCommand.CommandText);
                string filter = ItemFilteringString;
                if (filter.Length > 0)
                    query.AppendFormat("{0}{1}", NL, filter);
                if (HasPaging)
                    query.AppendFormat("{0}) as tbl{0}where {1}", NL, PagingString);
                return query.ToString();
            }
        }

        /// <summary>
        /// Get T list
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items"></param>
        /// <param name="TToStringFunction"></param>
        /// <returns></returns>
        private static string GetTList<T>(IEnumerable<T> items, TToString<T> TToStringFunction)
        {
            return GetTList<T>(items, ",", TToStringFunction);
        }

        /// <summary>
        /// Get T list
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="items"></param>
        /// <param name="separator"></param>
        /// <param name="TToStringFunction"></param>
        /// <returns></returns>
        private static string GetTList<T>(IEnumerable<T> items, string separator, TToString<T> TToStringFunction)
        {
            // Joins the converted items with the separator, skipping empty strings so no doubled
            // separators appear: "a", "" and "b" give "a,b". An empty input gives an empty string.
            Text.StringBuilder builder = new Text.StringBuilder();
            bool first = true;
            string toString;

            foreach (T item in items)
            {
                toString = TToStringFunction(item);
                if (toString.Length > 0)
                {
                    if (!first)
                        builder.Append(separator);
                    first = false;
                    builder.Append(toString);
                }
            }
            return builder.ToString();
        }

        private bool IsValidAggregationMethod(DataField.IAggregationMethod method)
        {
            // Rejects a missing method, an empty key, and the Last method name.
            bool valid = method != null
                && !string.IsNullOrEmpty(method.Key)
                && method.Key != Resources.LastAggregationMethodName;
            return valid;
        }

        /// <summary>
        /// Get item properties
        /// </summary>
        /// <returns></returns>
        public ItemProperties GetItemProperties()
        {
            // The command text must be built before the schema is read, because building it sets
            // m_groupKeys, which GetItemPropertiesPrivate uses. The caches are then cleared so the
            // next build formats again.
            Properties = GetItemPropertiesPrivate(CreateCommand(DataSource.SelectCommand.Connection));
            m_sortingString = null;
            m_itemFilteringString = null;
            return Properties;
        }

        /// <summary>
        /// Creates a command on the adapter's connection with freshly built text. It adds copies of
        /// the generated parameters followed by copies of the adapter's own select parameters.
        /// </summary>
        private IDbCommand CreateCommand(IDbConnection conn)
        {
            IDbCommand command = conn.CreateCommand();
            command.CommandText = NewQuery;
            foreach (IDbDataParameter param in SelectParameters.Values)
            {
                command.Parameters.Add(CopyParameter(param, command));
            }
            foreach (IDbDataParameter param in this.DataSource.SelectCommand.Parameters)
            {
                command.Parameters.Add(CopyParameter(param, command));
            }
            return command;
        }

        /// <summary>
        /// Copies only name, value and DbType into a parameter created by the target command,
        /// because ADO.NET providers such as SqlClient refuse a parameter object already held by
        /// another command.
        /// </summary>
        private IDbDataParameter CopyParameter(IDbDataParameter parameter, IDbCommand command)
        {
            IDbDataParameter param = command.CreateParameter();
            param.ParameterName = parameter.ParameterName;
            param.Value = parameter.Value;
            param.DbType = parameter.DbType;
            return param;
        }

        /// <summary>
        /// Opens the connection if needed and runs the command schema-only with key info, which
        /// fills IsKey without fetching rows. Any exception is swallowed and the result stays null.
        /// </summary>
        internal static DataTable GetSchemaTable(IDbCommand command)
        {
            DataTable table = null;
            try
            {
                IDbConnection conn = command.Connection;
                if (conn.State != ConnectionState.Open)
                    conn.Open();
                IDataReader reader = command.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo);
                table = reader.GetSchemaTable();
                reader.Close();
            }
            catch
            {
            }

            return table;
        }

        public static SqlServerDataProvider CreateFromDataSource(IDbDataAdapter adapter)
        {
            return new SqlServerDataProvider(adapter);
        }

        public string Format(string value)
        {
            if (value == null)
                throw new ArgumentNullException("value", Resources.CannotFormatNull);
            // Doubles embedded quotes and wraps the text in quotes: it's becomes 'it''s'. Null
            // throws ArgumentNullException.
            return string.Format("{0}{1}{0}", Quotes, value.Replace(Quotes, Quotes + Quotes));
        }

        public string Format(DateTime? value)
        {
            if (value == null || value == null)
                throw new ArgumentNullException("value", Resources.CannotFormatNull);

            // Writes the date with the invariant culture, so the text does not depend on the
            // current culture, and then quotes it like a string.
            return Format(((DateTime)value).ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public string Format(TimeSpan? value)
        {
            if (value == null || value == null)
                throw new ArgumentNullException("value", Resources.CannotFormatNull);
            TimeSpan ts = (TimeSpan)value;
            // Spans of one day or more throw OverflowException; shorter spans are written as
            // TimeSpan text such as 01:30:00, in quotes.
            if (ts.Ticks >= TimeSpan.TicksPerDay)
                throw new OverflowException(Resources.TimeSpanOverFlow);
            return Format(ts.ToString());
        }

        public string Format(double? value)
        {
            if (value == null || value == null)
                throw new ArgumentNullException("value", Resources.CannotFormatNull);
            double d = (double)value;
            // Uses invariant text. While FormattingGrouping is on, whole numbers get ".0", so 3
            // becomes 3.0, which T-SQL reads as a decimal rather than an int: 7/2 gives 3 but
            // 7/2.0 gives 3.5.
            return d.ToString(System.Globalization.CultureInfo.InvariantCulture) + (d.Equals((int)d) && FormattingGrouping ? ".0" : string.Empty);
        }

        public string Format(bool? value)
        {
            if (value == null || value == null)
                throw new ArgumentNullException("value", Resources.CannotFormatNull);
            // T-SQL bit literals: false is 0 and true is 1.
            if (!(bool)value)
                return "0";
            return "1";
        }

        /// <summary>
        /// FirstBase nodes become a subquery here; other operands dispatch back into the matching
        /// Format overload through their own Format.
        /// </summary>
        public string Format(IOperand operand)
        {
            FirstBase first = operand as FirstBase;
            if (first != null)
                return Format(first);
            return operand.Format(this);
        }

        /// <summary>
        /// For an equal or notEqual whose two boolean sides are not both leaves, T-SQL cannot
        /// compare predicates directly. A leaf side is first made into "leaf = true", each side
        /// becomes a 1/0/NULL number through GetNumericCondition, and the pair is formatted as a
        /// numeric comparison. Other operations are formatted directly.
        /// </summary>
        public string Format(OperationBase operation)
        {
            BinaryOperation<bool, bool> trick = null;
            IOperand<bool> booleanLeaf1 = null, booleanLeaf2 = null;

            trick = operation as BinaryOperation<bool, bool>;
            if (trick != null && (trick.ID == "equal" || trick.ID == "notEqual"))
            {
                booleanLeaf1 = trick.LeftHandOperand;
                booleanLeaf2 = trick.RightHandOperand;
                bool firstIsLeaf = booleanLeaf1 is ILeafOperand,
                    secondIsLeaf = booleanLeaf2 is ILeafOperand;
                if (!(firstIsLeaf && secondIsLeaf))
                {
                    if (firstIsLeaf)
                        booleanLeaf1 = new BooleanEqual(booleanLeaf1, (BooleanLeaf)true);
                    else if (secondIsLeaf)
                        booleanLeaf2 = new BooleanEqual(booleanLeaf2, (BooleanLeaf)true);
                    operation = new NumericEqual(GetNumericCondition(booleanLeaf1), GetNumericCondition(booleanLeaf2));
                }
            }
            else
                trick = null;

            string result = FormatOperation(operation);

            // The compared operands get the original operation back as their Parent, because
            // AddEquals decides on Parent links.
            if (trick != null)
            {
                booleanLeaf1.Parent = booleanLeaf2.Parent = trick;
            }
            return result;
        }

        private string FormatOperation(OperationBase operation)
        {
            FormatDelegate format;
            if (!OperationFormats.TryGetValue(operation.ID, out format))
                throw new Exception(string.Format(OperationNotFoundFormat, operation.ID));
            IOperand[] children = operation.Children;
            string[] operands = new string[children.Length];
            for (int i = 0; i < children.Length; i++)
                operands[i] = string.Format("{0}", children[i].Format(this));
            string formatted = string.Format(format(operation), operands);
            return string.Format("({0})", formatted);
        }

        /// <summary>
        /// Tells whether a boolean leaf stands where T-SQL needs a predicate and must become "leaf
        /// = true". That is the case with no parent, under not, and or or, as a condition's test,
        /// or in a boolean binary operation whose other side is not a leaf. A null input, or a leaf
        /// compared with another leaf, needs nothing.
        /// </summary>
        private bool AddEquals(IOperand<bool> leaf)
        {
            if (leaf == null)
                return false;
            IOperand parent = leaf.Parent;
            if (parent == null || parent.ID == "not" || parent.ID == "and" || parent.ID == "or")
                return true;
            if (parent.ID == "condition" && parent.Children[0] == leaf)
                return true;

            BinaryOperation<bool, bool> p = parent as BinaryOperation<bool, bool>;
            if (p != null)
            {
                IOperand<bool> another = null;
                if (p.LeftHandOperand == leaf)
                    another = p.RightHandOperand;
                else
                    another = p.LeftHandOperand;
                if (another == null || !(another is ILeafOperand))
                    return true;
            }

            return false;
        }

        public string Format(ILeafOperand leaf)
        {
            IOperand parent = leaf.Parent;
            if (AddEquals(leaf as IOperand<bool>))
            {
                string expected = Format(new BooleanEqual((IOperand<bool>)leaf, (BooleanLeaf)true));
                leaf.Parent = parent;
                return expected;
            }
            DataField field = leaf.DataField;
            if (field == null)
                return AddParameter(leaf.Value, GetIOperandType(leaf));
            if (UseAggregationFunction && !GroupingFieldsWithoutExpression.Contains(field))
                return GetStringForAggregatedField(field);
            return string.Format("[{0}]", field.DataPath);
        }

        /// <summary>
        /// Finds IOperand&lt;T&gt; by interface name and returns T, which GetParameter maps to a
        /// DbType.
        /// </summary>
        private Type GetIOperandType(IOperand operand)
        {
            return operand.GetType().GetInterface(typeof(IOperand<>).Name).GetGenericArguments()[0];
        }

        /// <summary>
        /// Writes the first non-null value of the field as "(select top (1) [col] from
        /// (&lt;base&gt;) as tbl &lt;filter&gt; [col] is not null order by &lt;keys&gt;)". The
        /// filter is the item WHERE followed by " and ", or a bare "where ". The order uses
        /// grouping field paths or their formatted expressions.
        /// </summary>
        private string Format(FirstBase first)
        {
            DataField field = first.DataField;
            string columnString = "[{0}]";
            string sorting = string.Format(columnString, field.DataPath);
            string groupBy = GetTList<DataField>(m_groupingFields, delegate(DataField groupingField)
            {
                TreeGroupingExpression exp;
                // An expression that itself contains first is ordered by the field's path, because
                // formatting it here would re-enter this method for the same grouping expression
                // without end.
                if (!GroupingExpressions.TryGetValue(groupingField, out exp) || HasFirst(exp.Tree))
                    return groupingField.DataPath;
                else
                    return Format(exp.Tree);
            });
            string filtering = ItemFilteringString;
            if (filtering.Length == 0)
                filtering = "where ";
            else
                filtering += " and ";
            return string.Format(
                "(select top (1) {0} from ({1}) as tbl {2} {0} is not null order by {3})",
                sorting, this.DataSource.SelectCommand.CommandText, filtering, groupBy
                );
        }

        /// <summary>
        /// A condition whose branches are boolean becomes a numeric case whose branches are
        /// 1/0/NULL numbers compared with 1, since T-SQL case cannot return predicates. The
        /// branches are saved before and reassigned after formatting, so the caller's condition
        /// keeps its original branch objects.
        /// </summary>
        public string Format<T>(Condition<T> condition) where T : IComparable
        {
            string code = null;

            BooleanCondition booleanCondition = condition as BooleanCondition;
            IOperand<bool> expTrueBackup = null, expFalseBackup = null;
            if (booleanCondition != null)
            {
                expTrueBackup = booleanCondition.TrueExpression;
                expFalseBackup = booleanCondition.FalseExpression;
                NumericEqual expression = new NumericEqual(
                        new NumericCondition()
                    {
                        TestCondition = booleanCondition.TestCondition,
                        TrueExpression = GetNumericCondition(booleanCondition.TrueExpression),
                        FalseExpression = GetNumericCondition(booleanCondition.FalseExpression)
                    },
                        (NumericLeaf)1
                    );
                code = Format((OperationBase)expression);
                booleanCondition.TrueExpression = expTrueBackup;
                booleanCondition.FalseExpression = expFalseBackup;
            }
            else
                code = Format((OperationBase)condition);
            return code;
        }

        /// <summary>
        /// Maps the .NET type code to a DbType, with anything else becoming Object. A TimeSpan
        /// value of one day or more throws; a shorter one is passed as its text. A null value
        /// becomes DBNull.Value, and the name comes from CreateParameter.
        /// </summary>
        private IDbDataParameter GetParameter(object value, Type type)
        {
            DbType dbType = DbType.Object;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                    dbType = DbType.Boolean;
                    break;
                case TypeCode.DateTime:
                    dbType = DbType.DateTime;
                    break;
                case TypeCode.Double:
                    dbType = DbType.Double;
                    break;
                case TypeCode.String:
                    dbType = DbType.String;
                    break;
                default:
                    dbType = DbType.Object;
                    if (type == typeof(TimeSpan) && value != null)
                    {
                        TimeSpan ts = (TimeSpan)value;
                        if (ts.Ticks >= TimeSpan.TicksPerDay)
                            throw new OverflowException(Resources.TimeSpanOverFlow);
                        value = ((TimeSpan)value).ToString();
                    }
                    break;
            }
            IDbDataParameter parameter = CreateParameter();
            parameter.Value = value == null ? DBNull.Value : value;
            parameter.DbType = dbType;
            return parameter;
        }

        private string AddParameter(object value, Type type)
        {
            IDbDataParameter parameter = GetParameter(value, type);
            SelectParameters.Add(parameter.ParameterName, parameter);
            return "@" + parameter.ParameterName;
        }

        /// <summary>
        /// Picks the next free name p0, p1 and so on, skipping names used by the adapter's select
        /// parameters or already registered. If the adapter already has p0, the first name given is
        /// p1.
        /// </summary>
        private IDbDataParameter CreateParameter()
        {
            IDataParameterCollection existing = DataSource.SelectCommand.Parameters;
            IDbDataParameter parameter = DataSource.SelectCommand.CreateParameter();
            string alias = null;
            do
            {
                alias = "p" + (m_lastParameterNum++);
            } while (existing.Contains(alias) || SelectParameters.ContainsKey(alias));
            parameter.ParameterName = alias;
            return parameter;
        }

        private Dictionary<string, IDbDataParameter> SelectParameters
        {
            get
            {
                if (m_parameters == null)
                    m_parameters = new Dictionary<string, IDbDataParameter>();
                return m_parameters;
            }
        }

        /// <summary>
        /// Searches the tree for a node with ID "first", stopping at "Leaf" nodes.
        /// </summary>
        private bool HasFirst(IOperand operand)
        {
            if (operand == null || operand.ID == "Leaf")
                return false;
            if (operand.ID == "first")
                return true;
            foreach (IOperand child in operand.Children)
                if (HasFirst(child))
                    return true;
            return false;
        }

        /// <summary>
        /// Reads a column value by position from the row containers used by this provider.
        /// ColumnIndex is the position in a flat row; ColumnarGroupIndex is the field's position
        /// for columnar groups.
        /// </summary>
        private sealed class SqlServerPropertyDescriptor : TypedPropertyDescriptor, IDataBoundPropertyDescriptor
        {
            bool m_isReadOnly;

            public SqlServerPropertyDescriptor(string name, int columnIndex, Type type, bool isReadOnly)
                : base(name, type)
            {
                m_isReadOnly = isReadOnly;
                this.ColumnIndex = columnIndex;
                this.ColumnarGroupIndex = columnIndex;
            }

            /// <summary>
            /// Picks the index by container type: row items, group items, groups and raw arrays use
            /// ColumnIndex, while IColumnarDataGroup uses ColumnarGroupIndex. Any other object
            /// yields null.
            /// </summary>
            private object GetValuePrivate(object obj)
            {
                DbAdapterDataItem dbAdapter = obj as DbAdapterDataItem;
                if (dbAdapter != null)
                    return dbAdapter.Data[this.ColumnIndex];

                SqlServerDataGroupItem serverGroupItem = obj as SqlServerDataGroupItem;
                if (serverGroupItem != null)
                    return serverGroupItem[this.ColumnIndex];

                SqlServerDataGroup serverGroup = obj as SqlServerDataGroup;
                if (serverGroup != null)
                    return serverGroup.Data[this.ColumnIndex];

                object[] array = obj as object[];
                if (array != null)
                    return array[this.ColumnIndex];

                ColumnarGroup group = obj as ColumnarGroup;
                if (group != null)
                    return group.GetData(this.ColumnarGroupIndex);
                return null;
            }

            public override bool IsReadOnly
            {
                get { return m_isReadOnly; }
            }

            public int ColumnIndex { get; set; }

            public int ColumnarGroupIndex { get; set; }

            public override object GetValue(object obj)
            {
                object value = GetValuePrivate(obj);
                // Database nulls are returned as plain null.
                if (value is DBNull)
                    return null;
                return value;
            }

            public bool IsPrimaryKey { get; set; }

            public bool AllowNull { get; set; }

            public object UnderlyingObject
            {
                get { return null; }
            }
        }

        #region groups

        /// <summary>
        /// One grouped row: its values, its member count and a ready child command. The title is
        /// built on first use from the last grouping field, and member rows are fetched on first
        /// access. Count comes from ROW_COUNT, not from the fetched rows.
        /// </summary>
        private sealed class SqlServerDataGroup : IDataGroup, IIndexableEnumerable, ICustomTypeDescriptor
        {
            ItemProperties m_itemProperties;
            PropertyDescriptorCollection m_propertyCollection;
            object[] m_data;
            int m_count;
            List<DataField> m_groupingFields;
            Dictionary<DataField, IDbDataParameter> m_parameters;
            DataField m_lastGroupingField;
            DataField.GroupDefinition m_groupDefinition;
            DataFieldCollection m_dataFields;
            IDbCommand m_command;
            SqlServerDataGroupItem[] m_children;
            PropertyDescriptorCollection m_childrenPropertyColletion;

            public SqlServerDataGroup(
                ItemProperties properties,
                object[] data,
                int count,
                List<DataField> groupingFields,
                Dictionary<DataField, IDbDataParameter> groupParameters,
                IEnumerable<DataField> dataFields,
                IDbCommand command)
            {
                m_data = data;
                m_count = count;
                m_itemProperties = properties;
                m_groupingFields = groupingFields;
                m_parameters = groupParameters;
                // groupingFields must be non-empty; its last entry defines the title and display
                // values.
                m_lastGroupingField = m_groupingFields[m_groupingFields.Count - 1];
                m_dataFields = new DataFieldCollection();
                if (dataFields != null)
                    m_dataFields.AddRange(dataFields);
                m_command = command;
            }

            /// <summary>
            /// Indexing loads every member row first.
            /// </summary>
            private IDataGroupItem this[int index]
            {
                get
                {
                    ReadChildDataIfNeeded();
                    return m_children[index];
                }
            }

            /// <summary>
            /// Runs the child command schema-only, once, to obtain descriptors for member rows.
            /// </summary>
            private void EnsureChildrenProperties()
            {
                if (m_childrenPropertyColletion == null)
                {
                    List<PropertyDescriptor> properties = GetPropertiesFromSchema(GetSchemaTable(m_command), null);
                    m_childrenPropertyColletion = new PropertyDescriptorCollection(properties.ToArray());
                }
            }

            /// <summary>
            /// The group definition is created from the last grouping field's value in this row,
            /// and it points back to this group.
            /// </summary>
            private void CreateGroupDefinition()
            {
                object value = m_lastGroupingField.GetValue(m_data);
                m_groupDefinition = m_lastGroupingField.GroupMembership.CreateGroupFromValue(value, m_lastGroupingField.SortDirection, m_dataFields);
                m_groupDefinition.Group = this;
            }

            /// <summary>
            /// Fills m_children with every row from the child command in one pass, on first use.
            /// </summary>
            private void ReadChildDataIfNeeded()
            {
                EnsureChildrenProperties();
                //lazy loading
                if (m_children != null)
                    return;
                m_children = new SqlServerDataGroupItem[m_count];
                IDataReader reader = m_command.ExecuteReader();
                int fieldCount = reader.FieldCount;
                int childIndex = 0;
                while (reader.Read())
                {
                    GetGroupItem(reader, fieldCount, childIndex++);
                }
                reader.Close();
            }

            private SqlServerDataGroupItem GetGroupItem(IDataReader reader, int fieldCount, int childIndex)
            {
                object[] values = new object[fieldCount];
                reader.GetValues(values);
                SqlServerDataGroupItem item = new SqlServerDataGroupItem(values, this, m_childrenPropertyColletion);
                m_children[childIndex] = item;
                return item;
            }

            /// <summary>
            /// Streams member rows while filling m_children. Nothing runs until the first MoveNext,
            /// and the finally block closes the reader even when the caller stops early.
            /// </summary>
            private IEnumerator<IDataGroupItem> ReadAndGetYieldEnumerator()
            {
                EnsureChildrenProperties();
                m_children = new SqlServerDataGroupItem[m_count];
                IDataReader reader = m_command.ExecuteReader();
                try
                {
                    int fieldCount = reader.FieldCount;
                    int childIndex = 0;
                    while (reader.Read())
                    {
                        yield return GetGroupItem(reader, fieldCount, childIndex++);
                    }
                }
                finally
                {
                    reader.Close();
                }
            }

            private IEnumerator<IDataGroupItem> GetYieldEnumerator()
            {
                for (int i = 0; i < m_children.Length; i++)
                    yield return m_children[i];
            }

            /// <summary>
            /// The first enumeration reads from the database; later ones replay m_children.
            /// </summary>
            private IEnumerator<IDataGroupItem> GetEnumerator()
            {
                if (m_children == null)
                    return ReadAndGetYieldEnumerator();
                return GetYieldEnumerator();
            }

            #region IDataGroup

            public bool ContainsGroups
            {
                get { return false; }
            }

            public string Title
            {
                get
                {
                    if (m_groupDefinition == null)
                        CreateGroupDefinition();
                    return m_groupDefinition.Title;
                }
            }

            /// <summary>
            /// Descriptors of the provider's item properties that match a data field ID, collected
            /// once. Fields without a matching descriptor are left out.
            /// </summary>
            public PropertyDescriptorCollection Properties
            {
                get
                {
                    if (m_propertyCollection == null)
                    {
                        List<PropertyDescriptor> properties = new List<PropertyDescriptor>();
                        PropertyDescriptor dsc;
                        foreach (DataField field in m_dataFields)
                        {
                            dsc = m_itemProperties.Find(field.ID, true);
                            if (dsc != null)
                                properties.Add(dsc);
                        }
                        m_propertyCollection = new PropertyDescriptorCollection(properties.ToArray());
                    }
                    return m_propertyCollection;
                }
            }

            public IDataGroup Parent { get; set; }

            #endregion IDataGroup

            #region IDataObject

            public int Count
            {
                get { return m_count; }
            }

            #endregion IDataObject

            #region IColumnarDataGroup

            public object[] Data
            {
                get { return m_data; }
            }

            #endregion IColumnarDataGroup

            #region IDataGroupItem

            /// <summary>
            /// The last grouping field shows this group's title. Other fields are asked of the
            /// parent group, and null is returned when there is no parent or no field.
            /// </summary>
            public string GetDisplayValue(DataField field)
            {
                if (field == null || m_lastGroupingField == null)
                    return null;
                if (field.ID == m_lastGroupingField.ID)
                    return this.Title;
                if (this.Parent != null)
                    return this.Parent.GetDisplayValue(field);
                return null;
            }

            #endregion IDataGroupItem

            #region IndexableEnumerable Members

            object IIndexableEnumerable.this[int index]
            {
                get { return this[index]; }
            }

            IDataGroupItem IIndexableEnumerable<IDataGroupItem>.this[int index]
            {
                get { return this[index]; }
            }

            #endregion IndexableEnumerable Members

            #region IEnumerable Members

            IEnumerator<IDataGroupItem> IEnumerable<IDataGroupItem>.GetEnumerator()
            {
                return GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            #endregion

            #region ICustomTypeDescriptor Members

            AttributeCollection ICustomTypeDescriptor.GetAttributes()
            {
                return new AttributeCollection();
            }

            string ICustomTypeDescriptor.GetClassName()
            {
                return typeof(SqlServerDataGroup).Name;
            }

            string ICustomTypeDescriptor.GetComponentName()
            {
                return null;
            }

            TypeConverter ICustomTypeDescriptor.GetConverter()
            {
                return null;
            }

            EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
            {
                return null;
            }

            PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
            {
                return null;
            }

            object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
            {
                return null;
            }

            EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
            {
                return new EventDescriptorCollection(new EventDescriptor[0]);
            }

            EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
            {
                return new EventDescriptorCollection(new EventDescriptor[0]);
            }

            PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
            {
                return this.Properties;
            }

            PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
            {
                return this.Properties;
            }

            object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
            {
                return this;
            }

            #endregion
        }

        /// <summary>
        /// A flat result row. It keeps the values array and a snapshot of the descriptors given at
        /// construction, which read from Data by ColumnIndex.
        /// </summary>
        internal sealed class DbAdapterDataItem : ICustomTypeDescriptor
        {
            public DbAdapterDataItem(object[] data, ItemProperties itemProperties)
            {
                m_data = data;
                List<PropertyDescriptor> properties = new List<PropertyDescriptor>();
                foreach (PropertyDescriptor property in itemProperties)
                {
                    properties.Add(property);
                }
                m_propertyCollection = new PropertyDescriptorCollection(properties.ToArray());
            }

            object[] m_data;
            PropertyDescriptorCollection m_propertyCollection;

            public object[] Data
            {
                get { return m_data; }
            }

            #region ICustomTypeDescriptor Members

            AttributeCollection ICustomTypeDescriptor.GetAttributes()
            {
                return new AttributeCollection();
            }

            string ICustomTypeDescriptor.GetClassName()
            {
                return typeof(SqlServerDataGroup).Name;
            }

            string ICustomTypeDescriptor.GetComponentName()
            {
                return null;
            }

            TypeConverter ICustomTypeDescriptor.GetConverter()
            {
                return null;
            }

            EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
            {
                return null;
            }

            PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
            {
                return null;
            }

            object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
            {
                return null;
            }

            EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
            {
                return new EventDescriptorCollection(new EventDescriptor[0]);
            }

            EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
            {
                return new EventDescriptorCollection(new EventDescriptor[0]);
            }

            PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
            {
                return m_propertyCollection;
            }

            PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
            {
                return m_propertyCollection;
            }

            object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
            {
                return this;
            }

            #endregion
        }

        /// <summary>
        /// Represents a child item of a grouped result, holding its values in an array.
        /// </summary>
        private sealed class SqlServerDataGroupItem : IDataGroupItem, ICustomTypeDescriptor
        {
            private PropertyDescriptorCollection Properties { get; set; }

            public SqlServerDataGroupItem(object[] data, IDataGroup parent, PropertyDescriptorCollection properties)
            {
                this.Parent = parent;
                m_data = data;
                this.Properties = properties;
            }

            object[] m_data;

            public object this[int index]
            {
                get { return m_data[index]; }
            }

            public IDataGroup Parent { get; set; }

            #region ICustomTypeDescriptor

            AttributeCollection ICustomTypeDescriptor.GetAttributes()
            {
                return new AttributeCollection();
            }

            string ICustomTypeDescriptor.GetClassName()
            {
                return typeof(SqlServerDataProvider.SqlServerDataGroupItem).Name;
            }

            string ICustomTypeDescriptor.GetComponentName()
            {
                return null;
            }

            System.ComponentModel.TypeConverter ICustomTypeDescriptor.GetConverter()
            {
                return null;
            }

            EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
            {
                return null;
            }

            PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
            {
                return null;
            }

            object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
            {
                return null;
            }

            EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
            {
                return new EventDescriptorCollection(new EventDescriptor[0]);
            }

            EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
            {
                return new EventDescriptorCollection(new EventDescriptor[0]);
            }

            PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
            {
                return this.Properties;
            }

            PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
            {
                return this.Properties;
            }

            object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
            {
                return this;
            }

            #endregion ICustomTypeDescriptor
        }

        #endregion groups

        #region IReadOnlyList

        /// <summary>
        /// Count and the indexer read every row into m_data first.
        /// </summary>
        int IIndexableEnumerable.Count
        {
            get { ReadAllDataIfNeeded(); return m_data.Count; }
        }

        object IIndexableEnumerable.this[int index]
        {
            get { return this[index]; }
        }

        object this[int index]
        {
            get { ReadAllDataIfNeeded(); return m_data[index]; }
        }

        /// <summary>
        /// Runs the query if needed and reads every row. A grouped snapshot yields a
        /// SqlServerDataGroup per row with its ROW_COUNT, and otherwise rows become
        /// DbAdapterDataItem. The reader is closed at the end.
        /// </summary>
        private void ReadAllDataIfNeeded()
        {
            if (m_data != null)
                return;
            ReadDataIfNeeded();
            m_data = new List<object>();
            int fieldCount = m_reader.FieldCount;
            bool grouped = m_lastGroupingFields != null;
            object[] values;
            while (m_reader.Read())
            {
                values = new object[fieldCount];
                m_reader.GetValues(values);
                if (grouped)
                    m_data.Add(GetDataGroup(values, (int)m_reader[RowCountColumnName]));
                else
                    m_data.Add(new DbAdapterDataItem(values, this.Properties));
            }
            m_reader.Close();
        }

        /// <summary>
        /// Builds the child command for one group row. It first copies the generated parameters,
        /// then adds one key parameter per grouping field, in the order built by
        /// BuildChildDataQuery. Expression keys take values from the trailing key columns, and
        /// plain keys from DataField.GetValue on the row.
        /// </summary>
        private SqlServerDataGroup GetDataGroup(object[] data, int count)
        {
            IDbCommand nogrouping = DataSource.SelectCommand;
            IDbConnection conn = nogrouping.Connection;
            IDbCommand childCommand = conn.CreateCommand();
            foreach (IDbDataParameter parameter in SelectParameters.Values)
            {
                IDbDataParameter newParam = childCommand.CreateParameter();
                newParam.DbType = parameter.DbType;
                newParam.ParameterName = parameter.ParameterName;
                newParam.Value = parameter.Value;
                childCommand.Parameters.Add(newParam);
            }
            childCommand.CommandText = m_childDataQuery;
            Dictionary<DataField, IDbDataParameter> groupParameters = new Dictionary<DataField, IDbDataParameter>();
            // Key columns are the last ones in the row. With 6 values and 2 keys, d starts at 4,
            // so key columns 4 and 5 are used in turn.
            int d = data.Length - m_groupKeys.Count;
            for (int i = 0; i < m_lastGroupingFields.Count; i++)
            {
                DataField field = m_lastGroupingFields[i];
                IDbDataParameter original = m_childDataParameters[i];
                IDbDataParameter newParameter = GetParameter(null, field.Type);
                newParameter.ParameterName = original.ParameterName;
                newParameter.DbType = original.DbType;
                if (m_groupKeys.ContainsValue(field))
                    newParameter.Value = data[d++];
                else
                    newParameter.Value = field.GetValue(data);
                childCommand.Parameters.Add(newParameter);
                groupParameters.Add(field, newParameter);
            }
            return new SqlServerDataGroup(Properties, data, count, m_lastGroupingFields, groupParameters, AllFields, childCommand);
        }

        #endregion IReadOnlyList

        #region IEnumerable Members

        /// <summary>
        /// Replays cached rows when present; otherwise it streams groups or plain rows depending on
        /// the grouping snapshot.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            if (m_data != null)
                return m_data.GetEnumerator();
            if (m_lastGroupingFields != null)
                return GetGroupsEnumerator();
            return GetItemsEnumerator();
        }

        /// <summary>
        /// Rows are added to m_data as they are yielded, so a finished pass leaves the cache filled
        /// for Count and the indexer. The reader is closed after the last row.
        /// </summary>
        private System.Collections.IEnumerator GetGroupsEnumerator()
        {
            ReadDataIfNeeded();
            m_data = new List<object>();
            int fieldCount = m_reader.FieldCount;
            while (m_reader.Read())
            {
                object[] values = new object[fieldCount];
                m_reader.GetValues(values);
                SqlServerDataGroup group = GetDataGroup(values, (int)m_reader[RowCountColumnName]);
                m_data.Add(group);
                yield return group;
            }
            m_reader.Close();
        }

        /// <summary>
        /// Same streaming as for groups, but each row becomes a DbAdapterDataItem.
        /// </summary>
        private System.Collections.IEnumerator GetItemsEnumerator()
        {
            m_data = null;
            ReadDataIfNeeded();
            m_data = new List<object>();
            int fieldCount = m_reader.FieldCount;
            while (m_reader.Read())
            {
                object[] values = new object[fieldCount];
                m_reader.GetValues(values);
                DbAdapterDataItem item = new DbAdapterDataItem(values, this.Properties);
                m_data.Add(item);
                yield return item;
            }
            m_reader.Close();
        }

        #endregion

        #region IUpdateableDataProvider Members

        void IUpdateableDataProvider.Format(EditingDetailsCollection rowData)
        {
            foreach (EditingDetail column in (System.Collections.ObjectModel.Collection<EditingDetail>)rowData)
            {
                FormatColumnData(column);
            }
        }

        /// <summary>
        /// Passes the raw value through and maps null to DBNull.Value.
        /// </summary>
        private void FormatColumnData(EditingDetail column)
        {
            column.FormattedValue = column.RawValue == null ? DBNull.Value : column.RawValue;
        }

        /// <summary>
        /// Sets each command parameter from the detail named by its SourceColumn. A missing detail
        /// gives DBNull when addNulls is set; otherwise the parameter keeps its current value.
        /// </summary>
        private void FillParameters(IDataParameterCollection parameters, EditingDetailsCollection data, bool addNulls)
        {
            EditingDetail column;
            object value;

            foreach (IDbDataParameter param in parameters)
            {
                column = data[param.SourceColumn];
                value = null;
                if (column == null)
                {
                    if (!addNulls)
                        continue;
                    value = null;
                }
                else
                {
                    value = column.FormattedValue;
                }
                param.Value = value == null ? DBNull.Value : value;
            }
        }

        /// <summary>
        /// Runs the delete command with key values inside a RepeatableRead transaction. It commits
        /// when at least one row is affected and rolls back otherwise. Any exception gives false.
        /// </summary>
        bool IUpdateableDataProvider.Delete(EditingDetailsCollection keyData)
        {
            bool result = false;
            IDbCommand command = this.DataSource.DeleteCommand;
            FillParameters(command.Parameters, keyData, true);
            try
            {
                IDbConnection conn = command.Connection;
                if (conn.State != ConnectionState.Open)
                    conn.Open();
                using (IDbTransaction transaction = conn.BeginTransaction(IsolationLevel.RepeatableRead))
                {
                    command.Transaction = transaction;
                    int retVal = command.ExecuteNonQuery();
                    result = retVal > 0;
                    if (result)
                        transaction.Commit();
                    else
                        transaction.Rollback();
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        int IUpdateableDataProvider.DeleteMultiple(IOperand<bool> deletionCriteria)
        {
            throw new InvalidOperationException("Multirow delete operations are not supported by this data source.");
        }

        /// <summary>
        /// Keys are filled first with nulls for missing columns, then updated values overwrite only
        /// the columns they carry. Success means exactly one row affected, and exceptions give
        /// false.
        /// </summary>
        bool IUpdateableDataProvider.Update(EditingDetailsCollection keyData, EditingDetailsCollection updatedValues)
        {
            IDbCommand command = this.DataSource.UpdateCommand;
            IDataParameterCollection parameters = command.Parameters;
            FillParameters(parameters, keyData, true);
            FillParameters(parameters, updatedValues, false);
            bool result = false;
            try
            {
                int retVal = command.ExecuteNonQuery();
                result = retVal == 1;
            }
            catch
            {
                result = false;
            }
            return result;
        }

        int IUpdateableDataProvider.UpdateMultiple(IOperand<bool> filteringCondition, EditingDetailsCollection updatedValues)
        {
            throw new InvalidOperationException("Multirow update operations are not supported by this data source.");
        }

        /// <summary>
        /// Each row runs in its own Serializable transaction, committed when rows are affected and
        /// rolled back otherwise. FillParameters with addNulls resets every parameter, so nothing
        /// carries over from the previous row. The count grows after each row's command, and an
        /// exception ends the loop with the count so far.
        /// </summary>
        int IUpdateableDataProvider.Insert(EditingDetailsCollection[] rowData)
        {
            IDbCommand command = this.DataSource.InsertCommand;
            IDataParameterCollection parameters = command.Parameters;
            int result = 0;
            IDbConnection conn = command.Connection;
            try
            {
                foreach (EditingDetailsCollection data in rowData)
                {
                    FillParameters(parameters, data, true);
                    if (conn.State != ConnectionState.Open)
                        conn.Open();
                    using (IDbTransaction transaction = conn.BeginTransaction(IsolationLevel.Serializable))
                    {
                        command.Transaction = transaction;
                        int retVal = command.ExecuteNonQuery();
                        if (retVal > 0)
                            transaction.Commit();
                        else
                            transaction.Rollback();
                    }
                    result++;
                }
            }
            catch
            {
            }
            return result;
        }

        void IUpdateableDataProvider.Validate(EditingDetailsCollection data)
        {
        }

        /// <summary>
        /// Any insert command with text enables multi-row inserts; update and delete below enable
        /// single-row edits.
        /// </summary>
        DataEditingCapability IUpdateableDataProvider.InsertSupport
        {
            get
            {
                IDbCommand insertCommand = this.DataSource.InsertCommand;
                if (insertCommand != null && !string.IsNullOrEmpty(insertCommand.CommandText))
                    return DataEditingCapability.MultiRow;
                return DataEditingCapability.None;
            }
        }

        DataEditingCapability IUpdateableDataProvider.UpdateSupport
        {
            get
            {
                IDbCommand updateCommand = this.DataSource.UpdateCommand;
                if (updateCommand != null && !string.IsNullOrEmpty(updateCommand.CommandText))
                    return DataEditingCapability.SingleRow;
                return DataEditingCapability.None;
            }
        }

        DataEditingCapability IUpdateableDataProvider.DeleteSupport
        {
            get
            {
                IDbCommand deleteCommand = this.DataSource.DeleteCommand;
                if (deleteCommand != null && !string.IsNullOrEmpty(deleteCommand.CommandText))
                    return DataEditingCapability.SingleRow;
                return DataEditingCapability.None;
            }
        }

        #endregion
    }
}
