namespace Brabefen.Cloud.Core.Server.Storage
{
    using System.Collections.Generic;
    using Interfaces;
    using Brabefen.Cloud.Core.Server.Interfaces.Utilities;
    using Brabefen.Cloud.Core.Server.Interfaces.Storage;
    using Brabefen.Cloud.Core.Server.Constants;

    /// <summary> Class used for complex Querying, allows definition for Filtering, Sorting, and Project onto </summary>
    internal class QueryOptions : IQueryOptions
    {
        /// <summary>
        /// Each clause may be null; a null clause applies no constraint of that kind.
        /// </summary>
        private IFilterExpression _whereClause;
        private IFilterExpression _orderByClause;
        private IFilterExpression _selectClause;
        private int _top;
        private int _skip;

        #region Properties
        /// <summary> Gets/Sets the Filtering Criteria </summary>
        /// <example> The Filter could be "Name Eq fred" </example>
        public IFilterExpression Where
        {
            get { return _whereClause; }
            set { _whereClause = value; }
        }

        /// <summary> Gets/Sets the Sorting Criteria </summary>
        /// <example> The Sort could be "LastName logic" </example>
        public IFilterExpression OrderBy
        {
            get { return _orderByClause; }
            set { _orderByClause = value; }
        }

        /// <summary> Gets/Sets the Projecting Criteria </summary>
        /// <example> The Project could be "Id, Name" </example>
        public IFilterExpression Select
        {
            get { return _selectClause; }
            set { _selectClause = value; }
        }

        /// <summary>
        /// Expand entries can only be changed through AddExpandQueryOptions and
        /// RemoveExpandQueryOptions; the property exposes the list read-only.
        /// </summary>
        IList<IExpandQueryOptions> _expandClause = new List<IExpandQueryOptions>();
        public IEnumerable<IExpandQueryOptions> Expand
        {
            get { return _expandClause; }
        }

        /// <summary> Gets/Sets the Paging Limit </summary>
        public int Top
        {
            get { return _top; }
            // Negative values are stored as 0, so Top is never negative. For example, -5 becomes
            // 0.
            set
            {
                if (value < 0)
                {
                    _top = 0;
                }
                else
                {
                    _top = value;
                }
            }
        }
        /// <summary>
        /// Number of records to skip before returning results; same clamping as Top, so -1 becomes
        /// 0.
        /// </summary>
        public int Skip
        {
            get { return _skip; }
            set
            {
                if (value < 0)
                {
                    _skip = 0;
                }
                else
                {
                    _skip = value;
                }
            }
        }
        #endregion

        #region Constructors

        /// <summary> Initializes a new instance of the <see cref="QueryOptions"/> class. </summary>
        public QueryOptions()
            : base() { }

        /// <summary>
        /// Expand entries from the source are not carried over; the new instance starts with an
        /// empty expand list.
        /// </summary>
        public QueryOptions(IQueryOptions queryOptions)
            : this(
            queryOptions.Select,
            queryOptions.Where,
            queryOptions.OrderBy,
            queryOptions.Top,
            queryOptions.Skip)
        { }

        public QueryOptions(
            Interfaces.IFilterExpression selectExpression,
            Interfaces.IFilterExpression whereExpression,
            Interfaces.IFilterExpression orderByExpression)
            : this(selectExpression, whereExpression, orderByExpression, 0, 0) { }

        public QueryOptions(Interfaces.IFilterExpression selectExpression,
                            Interfaces.IFilterExpression whereClause,
                            Interfaces.IFilterExpression orderByClause,
                            int top,
                            int skip)
        {
            // Assigns through the properties so that Top and Skip are clamped to 0 or more.
            this.Select = selectExpression;
            this.Where = whereClause;
            this.OrderBy = orderByClause;
            this.Top = top;
            this.Skip = skip;
        }
        #endregion

        #region Methods

        /// <summary> Adds the expand query options to the current query options </summary>
        /// <param name="expandQueryOptions"> IExpandQueryOptions to add to the ExpandClause </param>
        public void AddExpandQueryOptions(IExpandQueryOptions expandQueryOptions)
        {
            // Null is rejected. The same instance can be added more than once.
            Guard.ArgumentNotNull(expandQueryOptions, "expandQueryOptions");

            _expandClause.Add(expandQueryOptions);
        }

        /// <summary> Removes the Expand Query Options from the current query options </summary>
        /// <param name="expandQueryOptions"> IExpandQueryOptions to remove from the ExpandClause </param>
        public void RemoveExpandQueryOptions(IExpandQueryOptions expandQueryOptions)
        {
            Guard.ArgumentNotNull(expandQueryOptions, "expandQueryOptions");

            // Removes only the first matching entry; does nothing if the entry is absent.
            _expandClause.Remove(expandQueryOptions);
        }

        #endregion
    }
}
