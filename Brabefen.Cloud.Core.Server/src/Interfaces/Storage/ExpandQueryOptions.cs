using System.Collections.Generic;
using Brabefen.Cloud.Core.Server.Interfaces.Utilities;

namespace Brabefen.Cloud.Core.Server.Interfaces.Storage
{
    /// <summary>
    /// This class is used to aggregate filter query option parameter used in implementing $expand query option.
    /// An instance of this class is passed as a collection as 1 of the parameter on ITenantDataService.GetEntity method call.
    /// </summary>
    internal class ExpandQueryOptions : IExpandQueryOptions, IQueryOptions
    {
        #region Private Properties

        /// <summary>
        /// Nothing validates the expressions: null is stored as given and all four default to null.
        /// Only Top and Skip are range-checked, defaulting to 0.
        /// </summary>
        private IFilterExpression _whereClause;
        private IFilterExpression _orderByClause;
        private IFilterExpression _selectClause;
        private IFilterExpression _navigationProperty;
        private int _top;
        private int _skip;

        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the filter expression for where clause.
        /// </summary>
        public IFilterExpression Where
        {
            get { return _whereClause; }
            set { _whereClause = value; }
        }

        /// <summary>
        /// Gets or sets the filter expression for order by clause.
        /// </summary>
        public IFilterExpression OrderBy
        {
            get { return _orderByClause; }
            set { _orderByClause = value; }
        }

        /// <summary>
        /// Gets or sets the filter expression for select clause.
        /// </summary>
        public IFilterExpression Select
        {
            get { return _selectClause; }
            set { _selectClause = value; }
        }

        /// <summary>
        /// Gets or sets the filter expression for navigation property.
        /// </summary>
        public IFilterExpression NavigationProperty
        {
            get { return _navigationProperty; }
            set { _navigationProperty = value; }
        }

        /// <summary>
        /// Gets the collection of ExpandQueryOptions.
        /// This collections represents the nested sub-structure for implementing $expand on any navigation property specified in main
        /// filter options.
        /// </summary>
        public IEnumerable<IExpandQueryOptions> Expand
        {
            get
            {
                // Returns the live list, so entries added or removed later show up through a
                // reference taken earlier.
                return _expandClause;
            }
        }

        /// <summary>
        /// Gets or sets the value specifying the max number of instances service should return.
        /// </summary>
        public int Top
        {
            get
            {
                return _top;
            }
            set
            {
                // Negative values are clamped to 0, e.g. Top = -5 stores 0; zero and positive
                // values pass unchanged.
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
        /// Gets or sets the value specifying the number of instances to be skipped by the service.
        /// </summary>
        public int Skip
        {
            get
            {
                return _skip;
            }
            set
            {
                // Same clamp as Top, e.g. Skip = -3 stores 0.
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

        #region Private fields

        /// <summary>
        /// Underlying list for exposing IEnumerable
        /// </summary>
        private IList<IExpandQueryOptions> _expandClause = new List<IExpandQueryOptions>();

        #endregion

        #region Constructors
        /// <summary>
        /// Instantiate new instance of ExpandQueryOptions without any filter expressions.
        /// </summary>
        public ExpandQueryOptions()
        {
        }

        /// <summary>
        /// Instantiate new instance of ExpandQueryOptions using a ExpandQueryOptions instance.
        /// </summary>
        /// <param name="expandQueryOptions">The ExpandQueryOptions instance which will be used to initialize the all the filter expressions and $expand list.</param>
        public ExpandQueryOptions(IExpandQueryOptions expandQueryOptions) : 
            this(expandQueryOptions.Select, expandQueryOptions.Where, expandQueryOptions.OrderBy, expandQueryOptions.NavigationProperty, expandQueryOptions.Top, expandQueryOptions.Skip)
        {            
            foreach (IExpandQueryOptions nestedOptions in expandQueryOptions.Expand)
            {
                _expandClause.Add(nestedOptions);
            }
        }

        /// <summary>
        /// Instantiate new instance of ExpandQueryOptions with the filter expressions.
        /// Default Top (0) and Skip (0) will be used by the ExpandQueryOptions instance
        /// </summary>
        /// <param name="selectExpression">The filter expression representing the select clause.</param>
        /// <param name="whereExpression">The filter expression representing the where clause.</param>
        /// <param name="orderByExpression">The filter expresssion representing the order by clause.</param>
        /// <param name="navigationProperty">The filter expression representing the expand clause.</param>
        public ExpandQueryOptions(IFilterExpression selectExpression, IFilterExpression whereExpression, IFilterExpression orderByExpression, IFilterExpression navigationProperty) :
            this(selectExpression, whereExpression, orderByExpression, navigationProperty, 0, 0)
        {
        }

        /// <summary>
        /// Instantiate new instance of ExpandQueryOptions with the filter expression, top and skip values.
        /// </summary>
        /// <param name="selectExpression">The filter expression representing the select clause.</param>
        /// <param name="whereClause">The filter expression representing the where clause.</param>
        /// <param name="orderByClause">The filter expresssion representing the order by clause.</param>
        /// <param name="navigationProperty">The filter expression representing the expand clause.</param>
        /// <param name="top">The value representing the top query option.</param>
        /// <param name="skip">The value representing the skip query option.</param>
        public ExpandQueryOptions(IFilterExpression selectExpression, IFilterExpression whereClause, IFilterExpression orderByClause, IFilterExpression navigationProperty, int top, int skip)
        {
            // Assigning through the properties applies the Top and Skip clamp to constructor
            // arguments too, e.g. top -1 and skip 10 give Top 0 and Skip 10.
            Select = selectExpression;
            Where = whereClause;
            OrderBy = orderByClause;
            NavigationProperty = navigationProperty;
            Top = top;
            Skip = skip;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Adds a new instance of ExpandQueryOptions which represents the sub query for $expand on its parent
        /// ExpandQueryOptions instance.
        /// </summary>
        /// <param name="expandQueryOptions">The instance of ExpandQueryOptions representing the $expand query.</param>
        public void AddExpandQueryOptions(IExpandQueryOptions expandQueryOptions)
        {
            // Duplicates are allowed; adding the same instance twice stores it twice.
            Guard.ArgumentNotNull(expandQueryOptions, "expandQueryOptions");
            _expandClause.Add(expandQueryOptions);

        }

        /// <summary>
        /// Removes an instance of ExpandQueryOptions from the existing list of $expand query options.
        /// </summary>
        /// <param name="expandQueryOptions">The instance of ExpandQueryOptions that needs to be removed.</param>
        public void RemoveExpandQueryOptions(IExpandQueryOptions expandQueryOptions)
        {
            Guard.ArgumentNotNull(expandQueryOptions, "expandQueryOptions");
            // List Remove drops only the first entry matching by Equals. An absent entry leaves
            // the list unchanged without an error.
            _expandClause.Remove(expandQueryOptions);
        }
        #endregion
    }
}
