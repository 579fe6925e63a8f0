/*
 * Adds grouping, pivoting, item and group filtering, sorting, threshold bucketing and paging to a
 * flat item sequence, handing parts of the work to an IQueryableDataProvider when the items are
 * one and it accepts them. A consumer calls TransformDataFields first, which stores the field
 * list, clears cached results and rewraps field descriptors. It then calls TransformItems or
 * TransformItemRange, which either run the filter-sort-page pipeline or build a GroupTree of
 * DataGroup nodes and read its last group level. Pivoting collapses that level into
 * PivotedDataItem rows and gives each value field one PivotPropertyDescriptor per distinct pivot
 * key. The tree, the grouped level and the filtered list are cached until OnDataChanged drops
 * them, and settings persist through a PropertyManager indexed by the PropertyIndex constants.
 */
using System;
using System.IO;
using System.Data;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Reflection.Emit;
using System.Diagnostics;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using Debug = SysaVo.WinForms.Internal.TraceManager;

using SysaVo.WinForms;
using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Data.Expressions;

namespace SysaVo.WinForms.Data
{
	/// <summary>
	/// Transforms an untyped (collection) data source by adding the capabilities defined in IDataAnalysisProvider: grouping, pivoting, item filtering, group filtering, sorting, and selection of top items.
	/// </summary>
	/// <seealso cref="T:SysaVo.WinForms.Samples.DataAnalysisExplorer"/>
	/// <seealso cref="T:SysaVo.WinForms.Samples.TotalsEvaluator"/>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public sealed class AnalysisDataTransformer : IDataAnalysisTransformer, IDataTransformer, IPersistable, IPropertyManagerContainer
	{
		/// <summary>
		/// Field list from the last TransformDataFields call; OnDataChanged sets it to null, so
		/// TransformDataFields must run again before grouping, because CreateGroupTreeIfNeeded
		/// calls m_dataFields.GetPropertyDescriptors().
		/// </summary>
		private DataFieldCollection m_dataFields;
		/// <summary>
		/// The pivoting, grouping and sorting collections are created lazily by their getters,
		/// which hook CollectionChanged to OnDataChanged; Load replaces them directly and AfterLoad
		/// reattaches the handler.
		/// </summary>
		private DataFieldCollection m_pivotingFields;
		private DataFieldCollection m_groupingFields;
		private DataFieldCollection m_sortingFields;
		private ISortingExpression m_sortingExpression;
		private IFilteringCondition m_itemsFilter;
		private IFilteringCondition m_groupsFilter;
		private IFilteringCondition m_thresholdGroupFilter;

		/// <summary>
		/// Bucket collecting the groups matched by ThresholdGroupFilter; set back to null at the
		/// start of every CreateGroupTreeIfNeeded run and created at most once per tree.
		/// </summary>
		private DataGroup m_thresholdGroup;

		private string m_thresholdGroupTitle;

		/// <summary>
		/// Result of FilterAndSortAndPage, returned as is on later calls; TransformDataFields and
		/// OnDataChanged clear it.
		/// </summary>
		private IEnumerable m_sortedAndFilteredData;

		/// <summary>
		/// Built lazily by CreateGroupTreeIfNeeded; null means the next grouping or pivoting call
		/// rebuilds it from the items.
		/// </summary>
		private GroupTree m_groupTree;
		/// <summary>
		/// Last group level, sorted if needed, as returned by GetGroupedData; reset whenever a new
		/// tree is built.
		/// </summary>
		private IEnumerable m_groupedData;
		/// <summary>
		/// Both flags start as HasSorting and HasGroupFiltering in TransformDataFields and are
		/// cleared in CreateGroupTreeIfNeeded when the provider groups and accepts group sorting or
		/// group filtering itself.
		/// </summary>
		private bool m_needToSortGroups;
		private bool m_needToFilterGroups;

		/// <summary>
		/// True when the provider accepted grouping: its items are then already groups, the
		/// GroupTree gets no separate item level, and paging is passed to the provider.
		/// </summary>
		private bool m_providerCreatesGroups;

		/// <summary>
		/// Paging window. HasPaging needs a page size above zero and a start of zero or more, so
		/// the -1/-1 pair set by Top turns paging off.
		/// </summary>
		private int m_pagingStartIndex;
		private int m_pagingPageSize;

		/// <summary>
		/// Property manager indexed by the PropertyIndex constants; Save asks it through
		/// ShouldSerialize before writing each setting, and the Set calls below record values with
		/// it.
		/// </summary>
		private PropertyManager Properties = new PropertyManager(PropertyNames, new int[] { PropertyIndex.EnableUI });

		/// <summary>
		/// Writes go through Properties.Set so the value counts as set for persistence;
		/// TransformItemRange assigns m_pagingStartIndex directly and so bypasses this tracking.
		/// </summary>
		private int PagingStartIndex
		{
			get { return m_pagingStartIndex; }
			set
			{
				m_pagingStartIndex = Properties.Set(value, PropertyIndex.PagingStartIndex);
			}
		}

		/// <summary>
		/// Same tracking as PagingStartIndex; the getter of Top reads the backing field.
		/// </summary>
		private int PagingPageSize
		{
			get { return m_pagingPageSize; }
			set
			{
				m_pagingPageSize = Properties.Set(value, PropertyIndex.PagingPageSize);
			}
		}

		/// <summary>
		/// Initializes a new instance of <see cref="T:AnalysisDataTransformer"/> component class with grouping, pivoting, item filtering, group filtering, sorting, and selection of top items disabled.
		/// </summary>
		public AnalysisDataTransformer()
		{
			// Top = 0 stores -1 in both paging values, so HasPaging is false and nothing is cut;
			// it also raises DataChanged, which has no handlers yet.
			Top = 0; //All.
			this.EnableUI = true;
		}

		/// <summary>
		/// Must run before TransformItems or TransformItemRange. It records the fields, discards
		/// the tree and the cached list, and with grouping or pivoting replaces each field's first
		/// descriptor with a DataGroupItemDescriptor carrying the field's position, so that on a
		/// DataGroup the descriptor returns the aggregate that AggregateGroupItems stored in that
		/// column. For a field at position 2, GetValue on a group returns GetData(2).
		/// </summary>
		void IDataTransformer.TransformDataFields(DataFieldCollection dataFields, IEnumerable items)
		{
			m_dataFields = dataFields;
			m_groupTree = null;
			m_sortedAndFilteredData = null;

			// Group filtering and sorting are assumed to run in memory until a provider takes them
			// over in CreateGroupTreeIfNeeded.
			m_needToFilterGroups = this.HasGroupFiltering;
			m_needToSortGroups = this.HasSorting;
			m_providerCreatesGroups = false;

			// The provider is reset here and again after the grouping probe below, so each probe
			// starts from an unqueried provider.
			var queryable = items as IQueryableDataProvider;
			if (queryable != null)
				queryable.Reset();

			if (this.HasGrouping || this.HasPivoting)
			{
				if (!m_providerCreatesGroups)
				{
					// Fields without descriptors are left as they are; only the first descriptor
					// of each field is kept, inside the wrapper.
					for (int i = 0; i < dataFields.Count; i++)
					{
						DataField field = dataFields[i];
						if (field.PropertyDescriptors != null)
							field.PropertyDescriptors = new PropertyDescriptor[] { new DataGroupItemDescriptor(field.PropertyDescriptors[0], i) };
					}
				}

				if (queryable != null)
				{
					// ApplyGroupping is tried only when no items filter is set or the provider
					// accepted it; otherwise m_providerCreatesGroups stays false and grouping runs
					// in memory over the filtered items.
					bool canFilter = true;
					if (this.ItemsFilter != null)
						canFilter = queryable.ApplyItemLevelFiltering(this.ItemsFilter, m_dataFields);

					m_providerCreatesGroups = canFilter && queryable.ApplyGroupping(this.GetGroupingFields(), m_dataFields);
					queryable.Reset();
				}

				//Reset current Descriptors.
				if (queryable != null && !m_providerCreatesGroups)
				{
					// When the provider declined grouping, each field's first descriptor, which is
					// now the wrapper made above, is wrapped once more with the same column index.
					for (int i = 0; i < dataFields.Count; i++)
					{
						DataField field = dataFields[i];
						if (field.PropertyDescriptors != null)
							field.PropertyDescriptors = new PropertyDescriptor[] { new DataGroupItemDescriptor(field.PropertyDescriptors[0], i) };
					}
				}
			}

			// The tree is discarded again after probing; with pivoting, GeneratePivots rebuilds it
			// now so that SetPivotedItemProperties has put the pivot descriptors on the fields
			// before any item is read, and the GeneratePivots call in TransformItems then returns
			// early.
			m_groupTree = null;

			//Force object graph formation.
			if (this.HasPivoting)
				this.GeneratePivots(items);
		}

		/// <summary>
		/// Returns the items unchanged when no capability is active. With grouping or pivoting it
		/// returns the last group level, groups or PivotedDataItem rows, cut to the paging window
		/// when HasPaging; otherwise it returns the filtered, sorted and paged leaf items. Both
		/// paths read caches, so repeated calls return the same objects until a setting changes.
		/// </summary>
		IEnumerable IDataTransformer.TransformItems(DataFieldCollection dataFields, IEnumerable items)
		{
			IEnumerable result = null;
			if (this.TranformsData)
			{
				if (this.HasPivoting || this.HasGrouping)
				{
					if (this.HasPivoting)
						this.GeneratePivots(items);
					else
						this.CreateGroupTreeIfNeeded(items);

					// Paging applies to groups here: with grouping by region and Top = 5, the
					// first five region groups after sorting are returned.
					if (this.HasPaging)
						result = this.GetGroupedDataRange(m_pagingStartIndex, m_pagingPageSize);
					else
						result = this.GetGroupedData();
				}
				else
				{
					result = this.FilterAndSortAndPage(items);
				}
			}
			else
				result = items;

			return result;
		}

		/// <summary>
		/// returnLeaves asks for leaf items even when grouping is set, sorted by the grouping
		/// fields so the consumer can group them itself. The requested range overwrites the paging
		/// fields for every later call, including what Top's getter returns.
		/// </summary>
		IEnumerable IDataTransformer.TransformItemRange(int startIndex, int count, IEnumerable items, bool returnLeaves)
		{
			m_pagingStartIndex = startIndex;
			m_pagingPageSize = count;

			IEnumerable transformedItems = null;
			bool itemsProcessed = false;
			var addedSortingFields = new List<DataField>();
			if (!returnLeaves && (this.HasPivoting || this.HasGrouping))
			{
				if (this.HasPivoting)
					this.GeneratePivots(items);
				else
					this.CreateGroupTreeIfNeeded(items);

				// When the provider grouped, CreateGroupTreeIfNeeded has already passed the paging
				// window to ApplyPaging, so the whole last level is returned instead of being cut
				// again.
				if (m_providerCreatesGroups)
					transformedItems = this.GetGroupedData();
				else
					transformedItems = this.GetGroupedDataRange(startIndex, count);

				itemsProcessed = true;
			}
			else
			{
				// The handler is detached so the temporary edits to Sorting neither clear the
				// caches nor raise DataChanged; it is reattached after each edit block.
				if (returnLeaves)
				{
					//Replace Sorting fields with Grouping fields so that consumer can continue groupping in memory.
					m_sortingFields.CollectionChanged -= this.OnDataChanged;
					// Example: Grouping [Region, Year] and Sorting [Year, Amount]. Region is
					// missing and is inserted at 0, giving [Region, Year, Amount]; Year is already
					// present and stays where it is; the added list holds only Region.
					for (int i = 0; i < this.Grouping.Count; i++)
					{
						if (!this.Sorting.Contains(this.Grouping[i]))
						{
							this.Sorting.Insert(i, this.Grouping[i]);
							addedSortingFields.Add(this.Grouping[i]);
						}
					}
					m_sortingFields.CollectionChanged += this.OnDataChanged;
				}

				// If FilterAndSortAndPage already holds a cached list, that list is returned and
				// the temporary sorting fields have no effect on it.
				transformedItems = this.FilterAndSortAndPage(items);
				itemsProcessed = true;

				if (returnLeaves)
				{
					//Restore Sorting fields.
					m_sortingFields.CollectionChanged -= this.OnDataChanged;
					// Only the fields inserted above are removed, so fields that were in Sorting
					// before keep their place.
					foreach (DataField field in addedSortingFields)
						this.Sorting.Remove(field);
					m_sortingFields.CollectionChanged += this.OnDataChanged;
				}
			}

			if (!itemsProcessed && transformedItems is IIndexableEnumerable)
			{
				//Scope the items if consumer requests visible items only.
				var items2 = new List<object>();
				IIndexableEnumerable enumerableItems = transformedItems as IIndexableEnumerable;
				int endIndex = startIndex + count;
				endIndex = endIndex > enumerableItems.Count ? enumerableItems.Count : endIndex;
				for (int i = startIndex; i < endIndex; i++)
					items2.Add(enumerableItems[i]);
				transformedItems = items2;
			}

			return transformedItems;
		}

		/// <summary>
		/// Forwards the field list only to collections that already exist; reading the backing
		/// fields avoids creating empty collections through the getters.
		/// </summary>
		void IDataAnalysisTransformer.ResolveReferences(DataFieldCollection fields)
		{
			if (m_pivotingFields != null)
				m_pivotingFields.ResolveReferences(fields);

			if (m_groupingFields != null)
				m_groupingFields.ResolveReferences(fields);
		}

		/// <summary>
		/// Occurs when the transformation settings change.
		/// </summary>
		public event ListChangedEventHandler DataChanged;

		/// <summary>
		/// True when any of the six capabilities is active; when false, TransformItems passes the
		/// items through untouched.
		/// </summary>
		private bool TranformsData
		{
			get { return this.HasGrouping || this.HasPivoting || this.HasSorting || this.HasItemFiltering || this.HasGroupFiltering || this.HasPaging; }
		}

		/// <summary>
		/// Appends one row to dataTable. When pivoting, the first two columns get the series and
		/// point group indices; then each index in dataColumns copies that column of row into the
		/// next column in order. With pivoting and dataColumns [3, 5], columns 0 and 1 hold the
		/// indices and columns 2 and 3 hold row[3] and row[5].
		/// </summary>
		private void AddGrouppedRow(DataTable dataTable, List<int> dataColumns,
			int currentSeriesGroupIndex, int currentPointGroupIndex, DataRowView row)
		{
			DataRow newRow = dataTable.NewRow();

			int fieldIndex = 0;
			if (this.HasPivoting)
			{
				newRow[fieldIndex++] = currentSeriesGroupIndex;
				newRow[fieldIndex++] = currentPointGroupIndex;
			}

			foreach (int i in dataColumns)
				newRow[fieldIndex++] = row[i];

			dataTable.Rows.Add(newRow);
		}

		private bool HasPivoting { get { return m_pivotingFields != null && m_pivotingFields.Count != 0; } }

		/// <summary>
		/// Example: after Top = 10, start 0 and size 10 give true; after Top = 0, -1 and -1 give
		/// false; after the Load defaults of 0 and 0 the zero page size also gives false.
		/// </summary>
		private bool HasPaging { get { return m_pagingPageSize > 0 && m_pagingStartIndex >= 0; } }

		private bool HasGrouping { get { return m_groupingFields != null && m_groupingFields.Count != 0; } }

		private bool HasThresholdGrouping { get { return m_thresholdGroupFilter != null; } }

		/// <summary>
		/// Reading Sorting creates the collection on first use, so once TransformDataFields has
		/// evaluated HasSorting, m_sortingFields is not null.
		/// </summary>
		private bool HasSortingFields { get { return this.Sorting.Count > 0; } }

		private bool HasSortingExpression { get { return this.SortingExpression != null; } }

		private bool HasSorting { get { return this.HasSortingExpression || this.HasSortingFields; } }

		private bool HasItemFiltering { get { return this.ItemsFilter != null; } }

		private bool HasGroupFiltering { get { return this.GroupsFilter != null; } }

		/// <summary>
		/// Exchanges the two arrays so the definitions just computed become lastGroup for the next
		/// item and the old array is reused as scratch, with no allocation per item.
		/// </summary>
		private static void Swap(ref DataField.GroupDefinition[] a, ref DataField.GroupDefinition[] b)
		{
			DataField.GroupDefinition[] temp = a;
			a = b;
			b = temp;
		}

		/// <summary>
		/// Drops the field list, the tree and the leaf cache, then forwards the original sender and
		/// arguments; m_groupedData is left alone here and reset when the next tree is built.
		/// </summary>
		private void OnDataChanged(object sender, ListChangedEventArgs e)
		{
			m_dataFields = null;
			m_groupTree = null;
			m_sortedAndFilteredData = null;

			if (DataChanged != null)
				DataChanged(sender, e);
		}

		/// <summary>
		/// Load assigns the collections directly, bypassing the lazy getters, so the OnDataChanged
		/// handler is attached here; collections Load left null get the handler later from their
		/// getters.
		/// </summary>
		private void AfterLoad(IPersistReader reader)
		{
			if (m_pivotingFields != null)
				m_pivotingFields.CollectionChanged += new ListChangedEventHandler(OnDataChanged);

			if (m_groupingFields != null)
				m_groupingFields.CollectionChanged += new ListChangedEventHandler(OnDataChanged);

			if (m_sortingFields != null)
				m_sortingFields.CollectionChanged += new ListChangedEventHandler(OnDataChanged);
		}

		#region Analysis

		/// <summary>
		/// Gets or sets a <see cref="DataFieldCollection"/> that describes pivoting of data items. Pivoting is a special case of grouping that splits the visual output evenly.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentProperty(true)]
		[Browsable(false)]
		public DataFieldCollection Pivoting
		{
			get
			{
				// Created on first read and hooked to OnDataChanged, so adding or removing fields
				// drops the caches.
				if (m_pivotingFields == null)
				{
					m_pivotingFields = new DataFieldCollection();
					m_pivotingFields.CollectionChanged += new ListChangedEventHandler(OnDataChanged);
				}

				return m_pivotingFields;
			}
			set
			{
				// Stores the given collection without attaching OnDataChanged and without raising
				// DataChanged.
				m_pivotingFields = value;
				//hasPivoting is evaluated dynamically
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="DataFieldCollection"/> that describes groupping of data items on a per-field basis.
		/// </summary>
		[Browsable(false)]
		[NotifyParentProperty(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataFieldCollection Grouping
		{
			get
			{
				if (m_groupingFields == null)
				{
					m_groupingFields = new DataFieldCollection();
					m_groupingFields.CollectionChanged += new ListChangedEventHandler(OnDataChanged);
				}

				return m_groupingFields;
			}
			set
			{
				// Same as the Pivoting setter: no handler is attached and no DataChanged is
				// raised.
				m_groupingFields = value;
				//hasGrouping is evaluated dynamically
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="DataFieldCollection"/> that describes hierarchical sorting of data items on a per-field basis.
		/// </summary>
		/// <seealso cref="SortingExpression"/>
		[NotifyParentProperty(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public DataFieldCollection Sorting
		{
			// There is no setter; outside this getter the collection is replaced only by Load.
			get
			{
				if (m_sortingFields == null)
				{
					m_sortingFields = new DataFieldCollection();
					m_sortingFields.CollectionChanged += new ListChangedEventHandler(OnDataChanged);
				}

				return m_sortingFields;
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="ISortingExpression"/> that evaluates sorting of items based on expression.
		/// </summary>
		/// <remarks>
		/// A single sorting expression can be defined in two ways: by setting <see cref="SortingExpression"/> property or using unbound field directly in sorting. In the latter case 
		/// the field will be bound to the sorting expression automatically when the first call to <see cref="ITabularConsumer.ReadMetaData(int)"/> is made.
		/// </remarks>
		/// <seealso cref="Sorting"/>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ISortingExpression SortingExpression
		{
			get { return m_sortingExpression; }
			set
			{
				// Reference comparison, so assigning the same instance does nothing. IPersistable
				// values go through Properties.Set and count as set for Save; other values are
				// stored unrecorded. Either way the caches are dropped and DataChanged is raised
				// as ItemChanged at index -1.
				if (m_sortingExpression == (object)value)
					return;

				m_sortingExpression = (value is IPersistable) ? Properties.Set(value, PropertyIndex.SortingExpression) : value;
				OnDataChanged(this, new ListChangedEventArgs(ListChangedType.ItemChanged, -1));
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="IFilteringCondition"/> that evaluates whether a data item should be included in the data set.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IFilteringCondition ItemsFilter
		{
			get { return m_itemsFilter; }
			set
			{
				// Same pattern as SortingExpression; a filter set here is evaluated per item, by
				// the provider when it accepts it, otherwise in memory.
				if (m_itemsFilter == (object)value)
					return;

				m_itemsFilter = (value is IPersistable) ? Properties.Set(value, PropertyIndex.ItemsFilter) : value;
				OnDataChanged(this, new ListChangedEventArgs(ListChangedType.ItemChanged, -1));
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="IFilteringCondition"/> that evaluates whether a group should be included in the data set. This condition is applied to groups only if grouping is defined.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IFilteringCondition GroupsFilter
		{
			get { return m_groupsFilter; }
			set
			{
				// Same pattern as SortingExpression; the filter is applied per group, in memory
				// through AggregateGroup or by the provider when it groups.
				if (m_groupsFilter == (object)value)
					return;

				m_groupsFilter = (value is IPersistable) ? Properties.Set(value, PropertyIndex.GroupsFilter) : value;
				OnDataChanged(this, new ListChangedEventArgs(ListChangedType.ItemChanged, -1));
			}
		}

		#endregion

		#region Top
		
		/// <summary>
		/// Gets or sets the number of top items to retrieve: 0 - All; negative - None.
		/// </summary>
		/// <remarks>
		/// Also controls number of items returned upon call to <see cref="ITabularConsumer.ReadData(int, int)"/>.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Top
		{
			// Returns the stored page size, which is -1 after Top is set to zero or below, the
			// last count given to TransformItemRange, or 0 after Load fills defaults.
			get { return m_pagingPageSize; }
			set
			{
				// Any value of zero or below sets both paging values to -1, which turns paging
				// off; Top = 10 stores start 0 and size 10, so the first ten results are kept.
				if (value <= 0)
				{
					this.PagingStartIndex = -1;
					this.PagingPageSize = -1;
				}
				else
				{
					this.PagingStartIndex = 0;
					this.PagingPageSize = value;
				}

				OnDataChanged(this, new ListChangedEventArgs(ListChangedType.ItemChanged, -1));
			}
		}

		/// <summary>
		/// Indicates whether any UI should be used by the tranform for aggreagation.
		/// </summary>
		[DefaultValue(true)]
		public bool EnableUI { get; set; }

		#endregion

		#region Total
		/// <summary>
		/// Gets or sets a <see cref="IFilteringCondition"/> that evaluates whether a group should be moved to a threshold bucket (labeled "Other").
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IFilteringCondition ThresholdGroupFilter
		{
			get { return m_thresholdGroupFilter; }
			set
			{
				// Same pattern as SortingExpression; a null filter makes HasThresholdGrouping
				// false and no bucket is formed.
				if (m_thresholdGroupFilter == (object)value)
					return;

				m_thresholdGroupFilter = (value is IPersistable) ? Properties.Set(value, PropertyIndex.ThresholdGroupFilter) : value;
				OnDataChanged(this, new ListChangedEventArgs(ListChangedType.ItemChanged, -1));
			}
		}

		/// <summary>
		/// Gets or sets the title of threshold group where all <see cref="DataGroup"/> matching the <see cref="ThresholdGroupFilter"/> are collected. The threshold group always appears in the very end of the list.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ThresholdGroupTitle
		{
			get { return m_thresholdGroupTitle; }
			set
			{
				// String comparison; unlike the filter setters, every new value goes through
				// Properties.Set. The title is only read when the threshold group is created.
				if (m_thresholdGroupTitle == value)
					return;

				m_thresholdGroupTitle = Properties.Set(value, PropertyIndex.ThresholdGroupTitle);
				OnDataChanged(this, new ListChangedEventArgs(ListChangedType.ItemChanged, -1));
			}
		}
		#endregion

		#region Transform Helpers

		/// <summary>
		/// Builds the group tree once and caches it. Items are filtered and sorted by the grouping
		/// fields, the provider is offered grouping, group filtering, group sorting and paging, and
		/// then one pass over the items opens a new branch whenever a group key changes,
		/// aggregating each group as it closes. Groups that fail GroupsFilter are removed during
		/// that pass, and afterwards groups matching ThresholdGroupFilter are moved into a single
		/// bucket group at the end of the last group level.
		/// </summary>
		private void CreateGroupTreeIfNeeded(IEnumerable items)
		{
			if (m_groupTree != null)
				return;

			m_groupedData = null;
			m_thresholdGroup = null;

			// Grouping levels come first, then pivot levels; the items are then sorted by these
			// fields so equal keys arrive next to each other, which TestForGroupBreak needs
			// because it compares each item only with the previous one.
			var groupingFields = GetGroupingFields();

			//Necessary if the consumer done grouping/pivoting in memory.
			items = FilterAndSortForGrouping(groupingFields, items);

			//Delegate grouping if the data consumer supports grouping.
			var queryable = items as IQueryableDataProvider;
			// Once the provider groups, it is also asked to filter and sort groups, and each need
			// flag stays true only if the provider declines; when it does not group, neither is
			// asked and both flags keep their values.
			if (queryable != null)
			{
				m_providerCreatesGroups = queryable.ApplyGroupping(groupingFields, m_dataFields);
				m_needToFilterGroups &= !m_providerCreatesGroups || !queryable.ApplyGroupLevelFiltering(this.GroupsFilter, m_dataFields);
				m_needToSortGroups &= !m_providerCreatesGroups || !queryable.ApplySorting(this.Sorting, this.SortingExpression, m_dataFields);

				// With provider grouping the window is applied by the provider, which is why
				// TransformItemRange then returns the whole last level.
				if (m_providerCreatesGroups)
					queryable.ApplyPaging(m_pagingStartIndex, m_pagingPageSize);
			}

			// Captured once; every DataGroup sizes its column array to this collection and returns
			// it as its property list.
			PropertyDescriptorCollection properties = m_dataFields.GetPropertyDescriptors();
			// Levels: root at 0, one level per grouping field, plus an item level when grouping
			// runs in memory. Two grouping fields in memory give Depth 4 (root, first group,
			// second group, items); with provider grouping Depth is 3 and the provider's groups
			// fill the last level.
			m_groupTree = new GroupTree(groupingFields.Count, properties, m_providerCreatesGroups);

			// One group definition per level built here: n for n grouping fields in memory, n - 1
			// with provider grouping, whose last level comes from the provider.
			int currentGroupLevelCount = m_groupTree.Depth - 2;
			DataField.GroupDefinition[] currentGroup = new DataField.GroupDefinition[currentGroupLevelCount];
			DataField.GroupDefinition[] lastGroup = new DataField.GroupDefinition[currentGroupLevelCount];

			// Stays true only when there are no items; the tree then holds just the root and no
			// final aggregation runs.
			bool isFirstItem = true;
			// Starting at the root means the first item always breaks, because all lastGroup
			// entries are null, and nothing is aggregated before the first branch exists.
			DataGroup groupLeaf = m_groupTree.Root;

			//Create and insert grouping levels.
			foreach (var item in items)
			{
				isFirstItem = false;

				//Make sure we are dealing with IDataGroupItem so it can wrapped into DataGroup.
				IDataGroupItem groupItem = item as IDataGroupItem;
				// Raw items are wrapped so they can have a Parent and expose the field
				// descriptors.
				if (groupItem == null)
					groupItem = new DataGroupItem(m_dataFields, item);

				//Test if the current data item advances groups or extends the current one.
				int groupBreak = this.TestForGroupBreak(currentGroup, lastGroup, groupItem, groupingFields);
				// groupBreak is the first level whose key changed, or -1. Previous (East, Red)
				// then (East, Blue) gives 1; then (West, Blue) gives 0; a repeat of (West, Blue)
				// gives -1, and the item joins the current leaf.
				if (groupBreak >= 0)
				{
					// The closed leaf and the ancestors that closed with it are aggregated, then
					// CreateBranch adds new groups from level groupBreak + 1 down: with two
					// levels, a break at 0 creates two groups and a break at 1 creates one, under
					// the last group of the level above.
					if (groupLeaf != m_groupTree.Root)
						AggregateGroup(groupLeaf, m_needToFilterGroups, ref groupBreak, currentGroupLevelCount); //Aggregate and pivot current group. Modifies the group and item trees.

					//Insert the new group item -- it is composed form 2 levels of DataGroup, the grouping and the items themselves.
					groupLeaf = m_groupTree.CreateBranch(currentGroupLevelCount - groupBreak, properties, currentGroup, groupingFields);

					// The definitions just computed become lastGroup, the reference for the next
					// item.
					Swap(ref currentGroup, ref lastGroup);
				}

				bool removeCurrentGroup = false;
				// With provider grouping each item is itself a group, so GroupsFilter is evaluated
				// on it directly and failing groups are never added.
				if (m_providerCreatesGroups && m_needToFilterGroups)
					removeCurrentGroup = !this.GroupsFilter.Evaluate((IDataGroup)groupItem, m_dataFields);

				if (!removeCurrentGroup)
					groupLeaf.AddItem(groupItem);
			}
			if (!isFirstItem)
			{
				// -1 makes AggregateGroup walk every ancestor of the final leaf, because no group
				// remains open.
				int groupBreak = -1;
				AggregateGroup(groupLeaf, m_needToFilterGroups, ref groupBreak, currentGroupLevelCount);
			}

			//Form threshold group if needed.
			if (this.HasThresholdGrouping)
			{
				// Only the last group level takes part; its Count is read on every pass because
				// removals and the new bucket change the level.
				IIndexableEnumerable lastLevel = m_groupTree.GetLastGroupLevel();

				for (int i = 0; i < lastLevel.Count; i++)
				{
					IDataGroup group = (IDataGroup)lastLevel[i];
					// The bucket itself also lands on this level, so it is skipped rather than
					// tested against the filter.
					bool needsMoveToThresholdGroup = group != m_thresholdGroup && this.ThresholdGroupFilter.Evaluate(group, m_dataFields);

					if (needsMoveToThresholdGroup)
					{
						//Get Level subject to threshold operation.
						var parent = group.Parent;

						//Remove the node from the tree. Note that the node decrements the Count of all of it's parents, so this loop
						//removes exactly those nodes which participate in threshold evaluation. Levels not subject to threshold
						//evaluation are not impacted.
						DataGroup.Remove(group);

						//We've removed the child, adjust the position of the enumerator.
						i--;

						// The bucket is created at the first match only; later matches join the
						// same group.
						if (m_thresholdGroup == null)
						{
							//Create Threshold Group if not created yet.
							int branchDepth = groupingFields.Count;
							// With provider grouping the bucket is a new DataGroup with no group
							// definition and its own children list, added under the removed
							// group's parent, so it appears at the end of that level.
							if (m_providerCreatesGroups)
							{
								//If data provider already did groupping, then we need to add threshold group on the layer where specified by threshold filter.
								m_thresholdGroup = new DataGroup(properties, null, new List<IDataGroupItem>(), groupingFields[(branchDepth)-1]);
								m_thresholdGroup.Title = ThresholdGroupTitle;
								((DataGroup)parent).AddItem(m_thresholdGroup);
							}
							else
							{
								//Otherwise add it into the first subgroup level.
								m_thresholdGroup = m_groupTree.CreateBranch(branchDepth, properties, currentGroup, groupingFields);
								// In memory, CreateBranch with a depth equal to the grouping field
								// count starts at the root and adds one new group per level,
								// reusing the last item's definitions, so the bucket is the newest
								// group on the last group level.
								m_thresholdGroup.Title = ThresholdGroupTitle;
							}
						}

						//Add the leaf to the Threshold Bucket.
						m_thresholdGroup.AddItem(group);
					}
				}

				//Aggregate and pivot Threshold Group if needed.
				if (m_thresholdGroup != null)
				{
					// groupBreak equals LastGroupLevelIndex, which is the grouping field count in
					// both modes, so the ancestor loop in AggregateGroup runs count - count - 1,
					// that is no times: only the bucket's own columns are aggregated.
					int groupBreak = m_groupTree.LastGroupLevelIndex;
					AggregateGroup(m_thresholdGroup, m_needToFilterGroups, ref groupBreak, groupingFields.Count);
				}
			}
		}

		/// <summary>
		/// Fills currentGroups with one definition per level and returns the first level that
		/// changed, or -1. A level whose value still belongs to the previous definition reuses it,
		/// even below a level that changed.
		/// </summary>
		private int TestForGroupBreak(DataField.GroupDefinition[] currentGroups, DataField.GroupDefinition[] lastGroups, IDataGroupItem item, IIndexableEnumerable<DataField> grouping)
		{
			int currentGroupBreak = -1;

			//Perform all grouping operations.
			for (int i = 0; i < currentGroups.Length; i++)
			{
				DataField group = grouping[i];

				//Obtain group value if group test is required.
				object groupValue = group.GetValue(item);

				// The same null substitution as FieldComparer in grouping mode, so sorting and
				// break detection see the same value.
				if (groupValue == null && group.NullUsage == NullUsage.AssumeValue)
					groupValue = group.NullValue;

				DataField.GroupDefinition lastGroupDef = lastGroups[i];

				//Test whether the current groups represent a new combination, or we are dealing with a subsequent sub-group.
				if (lastGroupDef == null || !lastGroupDef.Belongs(groupValue))
				{
					//Create a new Rule from the data value. The rule will be matched against future data values and tell taht that a new group started.
					currentGroups[i] = group.GroupMembership.CreateGroupFromValue(groupValue, group.SortDirection, m_dataFields);
					// Only the first changed level is kept; deeper changes still get new
					// definitions but do not alter the result.
					if (currentGroupBreak < 0)
						currentGroupBreak = i;
				}
				else
					currentGroups[i] = lastGroups[i];
			}

			return currentGroupBreak;
		}

		/// <summary>
		/// Aggregates the leaf and then the ancestors that closed with it: the loop runs
		/// groupKeySize - groupBreak - 1 times. With key size 2, a break at 1 aggregates none, a
		/// break at 0 aggregates the parent, and -1 aggregates the parent and the root.
		/// </summary>
		private void AggregateGroup(DataGroup groupLeaf, bool needToFilterGroups, ref int groupBreak, int groupKeySize)
		{
			AggregateGroupItems(groupLeaf);

			var parent = groupLeaf.Parent;

			if (needToFilterGroups)
			{
				// Runs only while group filtering stays in memory; the filter sees the freshly
				// aggregated columns.
				bool removeGroupLeaf = !this.GroupsFilter.Evaluate(groupLeaf, m_dataFields);
				if (removeGroupLeaf)
				{
					// The leaf is always the newest child of its parent, so Remove drops the last
					// entry and, when that empties the parent, continues upward; it returns how
					// many ancestors emptied, and groupBreak is lowered to groupKeySize minus that
					// count.
					int removalCount = groupLeaf.Remove();
					groupBreak = Math.Min(groupBreak, groupKeySize - removalCount);
				}
			}

			//The loop should not aggregate the top, which is the invisble root
			for (int i = 0; i < groupKeySize - groupBreak - 1; i++)
			{
				AggregateGroupItems((DataGroup)parent);
				parent = parent.Parent;
			}
		}

		/// <summary>
		/// Stores each field's aggregate of the group in the column of the same index, which
		/// DataGroupItemDescriptor.GetValue reads back through GetData.
		/// </summary>
		private void AggregateGroupItems(DataGroup group)
		{
			for (int j = 0; j < m_dataFields.Count; j++)
				group.SetData(j, m_dataFields[j].AggregateGroup(group));
		}

		/// <summary>
		/// Returns grouping fields followed by pivot fields, an empty array when neither is set, or
		/// the grouping collection itself when there are no pivots. Grouping [Region] with Pivoting
		/// [Color, Size] gives [Region, Color, Size].
		/// </summary>
		private IIndexableEnumerable<DataField> GetGroupingFields()
		{
			if (!this.HasPivoting)
			{
				if (!this.HasGrouping)
					return IndexableEnumerable<DataField>.FromArray(new DataField[0]);

				return m_groupingFields;
			}
			else
			{
				int count = m_pivotingFields.Count;
				if (this.HasGrouping)
					count += m_groupingFields.Count;

				DataField[] result = new DataField[count];
				int index = 0;
				if (this.HasGrouping)
				{
					//Grouping layers go first.
					foreach (DataField field in m_groupingFields)
						result[index++] = field;
				}

				foreach (DataField field in m_pivotingFields)
					result[index++] = field;

				return IndexableEnumerable<DataField>.FromArray(result);
			}
		}

		/// <summary>
		/// Builds the tree with grouping and pivot levels, then replaces the last grouping level
		/// with one PivotedDataItem per group whose columns are the distinct pivot key
		/// combinations, and finally gives the fields matching descriptors. Returns at once if a
		/// tree exists, so it only pivots a tree it built itself.
		/// </summary>
		private void GeneratePivots(IEnumerable items)
		{
			if (m_groupTree != null)
				return;

			this.CreateGroupTreeIfNeeded(items);

			// Shared by all groups, so a pivot key gets one column index across the whole result,
			// in order of first appearance.
			var pivots = new Dictionary<CompundedKey<object>, int>();
			var pivotKeys = new List<CompundedKey<object>>();

			// Index of the last grouping level, which equals the grouping field count; without
			// grouping it is 0, and the root alone is pivoted.
			int pivotGroupLevelIndex = 0;
			if (this.HasGrouping)
				pivotGroupLevelIndex += m_groupingFields.Count;

			IIndexableEnumerable lastLevel = m_groupTree.GetLevel(pivotGroupLevelIndex);
			IDataGroup[] pivotedItems = new IDataGroup[lastLevel.Count];

			int itemCount = 0;
			foreach (IDataGroupItem i in lastLevel)
			{
				IDataGroup lastLevelGroup = (IDataGroup)i;
				var pivotKeyIndexMapping = new List<int>();
				// The mapping list is per group and translates a global pivot index into a
				// position in that group's own pivot items.
				var newItems = this.GeneratePivotItems(pivotGroupLevelIndex, lastLevelGroup, pivotKeyIndexMapping, pivots, pivotKeys);
				pivotedItems[itemCount++] = new PivotedDataItem(lastLevelGroup, newItems, pivotKeyIndexMapping.ToArray(), lastLevelGroup.Title);
			}

			// Levels below the pivoted one are cut off, so GetLastGroupLevel now returns the
			// PivotedDataItem rows.
			m_groupTree.ReplaceLastGroupLevel(pivotGroupLevelIndex, pivotedItems);

			//Update descriptors.
			this.SetPivotedItemProperties(pivotKeys);
		}

		/// <summary>
		/// Scans the deepest-but-one pivot level and keeps the children whose ancestor, the
		/// pivot-field count of levels up, is parent. Each kept child gets a key built innermost
		/// first and a global index. Example: East has Red then Blue and West has only Blue; Red
		/// gets 0 and Blue 1, East's mapping is [0, 1], West's is [-1, 0].
		/// </summary>
		private List<IDataGroupItem> GeneratePivotItems(int pivotGroupLevelIndex, IDataGroup parent, List<int> pivotKeyIndexMapping, Dictionary<CompundedKey<object>, int> pivots, List<CompundedKey<object>> pivotKeys)
		{
			List<IDataGroupItem> newItemGroups = new List<IDataGroupItem>();

			// With Grouping [Region] and Pivoting [Color, Size], pivotGroupLevelIndex is 1 and
			// this reads level 2, the Color groups, whose children are the Size groups.
			IIndexableEnumerable level = m_groupTree.GetLevel(pivotGroupLevelIndex + m_pivotingFields.Count - 1);

			int itemNo = 0;
			foreach (IDataGroupItem i in level)
			{
				IDataGroup grouppedByFieldsItem = (IDataGroup)i;
				foreach (IDataGroupItem j in grouppedByFieldsItem)
				{
					var key = new CompundedKey<object>(new object[m_pivotingFields.Count]);
					IDataGroup itemToInspect = (IDataGroup)j;

					for (int p = 0; p < m_pivotingFields.Count; p++)
					{
						key.Keys[p] = itemToInspect.Title;
						itemToInspect = itemToInspect.Parent;
					}

					// Climbing one level per pivot field ends at the grouping-level ancestor; only
					// children of the group being pivoted are kept.
					if (itemToInspect == parent)
					{
						//Generate or retrieve collection of grouping items.
						int index;
						if (!pivots.TryGetValue(key, out index))
						{
							index = pivots.Count;
							pivotKeys.Add(key);
							pivots.Add(key, index);
						}

						// The mapping grows with -1 entries, so indices of keys this group lacks
						// read as -1.
						while (pivotKeyIndexMapping.Count <= index)
							pivotKeyIndexMapping.Add(-1);

						pivotKeyIndexMapping[index] = itemNo;
						newItemGroups.Add(j);

						itemNo++;
					}
				}
			}

			return newItemGroups;
		}

		/// <summary>
		/// Grouping and pivot fields get a PivotPropertyDescriptor with index -1, which reads the
		/// aggregate of the whole group. Every other field gets one descriptor per pivot key, named
		/// from the field and the key, whose index selects that pivot's group inside a
		/// PivotedDataItem.
		/// </summary>
		private void SetPivotedItemProperties(List<CompundedKey<object>> pivotKeys)
		{
			//Grouping.
			if (this.HasGrouping)
				foreach (var field in this.m_groupingFields)
					field.PropertyDescriptors = new PropertyDescriptor[] { new PivotPropertyDescriptor(field.PropertyDescriptors[0]) };

			//Generate accessible property names.
			foreach (var field in this.m_pivotingFields)
				field.PropertyDescriptors = new PropertyDescriptor[] { new PivotPropertyDescriptor(field.PropertyDescriptors[0]) }; //Not relevant to specific pivot, but needed for pivot-item drop on series.

			//Complement with other fields.
			foreach (var field in m_dataFields)
			{
				// Fields are matched by ID, so a value field is skipped whenever a grouping or
				// pivot field has the same ID.
				if (this.m_pivotingFields.Find(field.ID) == null)
					if (!this.HasGrouping || this.m_groupingFields.Find(field.ID) == null)
					{
						PropertyDescriptor[] pivotDescriptors = new PropertyDescriptor[pivotKeys.Count];
						for (int i = 0; i < pivotKeys.Count; i++)
						{
							// A field named Amount and the key from sizes L and color Red give the
							// name Amount-L-Red, with display name L-Red.
							pivotDescriptors[i] = new PivotPropertyDescriptor(field.PropertyDescriptors[0], pivotKeys[i].ToString(), i);
						}

						field.PropertyDescriptors = pivotDescriptors;
					}
			}
		}

		/// <summary>
		/// Reads the last level once and sorts it only if the provider did not take over group
		/// sorting; the result stays cached until the next tree build.
		/// </summary>
		private IEnumerable GetGroupedData()
		{
			if (m_groupedData == null)
			{
				m_groupedData = m_groupTree.GetLastGroupLevel();
				if (m_needToSortGroups)
					m_groupedData = this.Sort(m_groupedData, false);	//false because the call to GetLastGroupLevel may already called Sort.
			}

			return m_groupedData;
		}

		/// <summary>
		/// Unlike GetGroupedData, sorts again on every call and caches nothing. Throws when no tree
		/// has been built.
		/// </summary>
		private IEnumerable GetGroupedDataRange(int startIndex, int count)
		{
			if (m_groupTree == null)
				throw new NullReferenceException("Group tree was not formed before calling GetGroupedDataRange.");

			IIndexableEnumerable groupedData = m_groupTree.GetLastGroupLevel();
			// With useQuery false, Sort always sorts in memory and returns an
			// IIndexableEnumerable, so the cast holds even for provider results.
			if (m_needToSortGroups)
				groupedData = (IIndexableEnumerable)this.Sort(groupedData, false);	//false because the call to GetLastGroupLevel may already called Sort.

			// Example: 25 groups, startIndex 20, count 10 gives indices 20 to 24. startIndex must
			// not exceed the group count, since the list capacity endIndex - startIndex must not
			// be negative.
			int endIndex = Math.Min(startIndex + count, groupedData.Count);
			var output = new List<object>(endIndex - startIndex);
			for (int i = startIndex; i < endIndex; i++)
				output.Add(groupedData[i]);

			return IndexableEnumerable<object>.FromList(output);
		}

		/// <summary>
		/// Common helper between transform and consume group functions.
		/// The pipeline is executed in the following order:
		///		1) Filtering
		///		2) Sorting
		///		3) Paging (which returns on the first hit).
		/// </summary>
		/// <param name="items"></param>
		/// <returns></returns>
		private IEnumerable FilterAndSortAndPage(IEnumerable items)
		{
			// Once set, the cache is returned for any items argument and any paging values until
			// OnDataChanged or TransformDataFields clears it.
			if (m_sortedAndFilteredData != null)
				return m_sortedAndFilteredData;

			if (this.HasItemFiltering)
				items = this.Filter(items);

			if (this.HasSorting)
				items = this.Sort(items, true);

			if (this.HasPaging)
				items = this.Page(items);

			m_sortedAndFilteredData = items;

			return items;
		}

		/// <summary>
		/// The provider pages when it accepts; otherwise one pass keeps positions start to start +
		/// size - 1 and stops at the first item after the window. Start 10 and size 5 keep items 10
		/// to 14 and stop at 15. Called only when HasPaging holds.
		/// </summary>
		private IEnumerable Page(IEnumerable items)
		{
			var queryable = items as IQueryableDataProvider;
			if (queryable != null)
				if (queryable.ApplyPaging(m_pagingStartIndex, m_pagingPageSize))
					return queryable;

			int endIndex = m_pagingStartIndex + m_pagingPageSize;
			var paged = new List<object>(m_pagingPageSize);

			int count = 0;
			foreach (object i in items)
			{
				if (count >= m_pagingStartIndex && count < endIndex)
					paged.Add(i);
				else if (count >= endIndex)
					break;

				count++;
			}

			return IndexableEnumerable<object>.FromList(paged);
		}

		/// <summary>
		/// Used before grouping: filters, then sorts by the grouping fields, skipping the sort when
		/// there are none.
		/// </summary>
		private IEnumerable FilterAndSortForGrouping(IIndexableEnumerable<DataField> sortingFields, IEnumerable items)
		{
			if (this.HasItemFiltering)
				items = this.Filter(items);

			//Do not query sort as query servers may not support sorting on computed fields.
			if (sortingFields != null && sortingFields.Count > 0)
				items = this.SortForGrouping(sortingFields, items);

			return items;
		}

		/// <summary>
		/// The provider is asked first; if it declines, the items are filtered in memory instead.
		/// </summary>
		private IEnumerable Filter(IEnumerable items)
		{
			IEnumerable result = null;

			bool mustProcessInMemory = true;
			var queryable = items as IQueryableDataProvider;

			if (queryable != null)
			{
				mustProcessInMemory = !queryable.ApplyItemLevelFiltering(this.ItemsFilter, m_dataFields);
				result = queryable;
			}

			if (mustProcessInMemory)
				result = this.Filter(items, this.ItemsFilter);

			return result;
		}

		/// <summary>
		/// Keeps every item the condition accepts, in input order; an empty input gives an empty
		/// list.
		/// </summary>
		private IIndexableEnumerable Filter(IEnumerable items, IFilteringCondition filter)
		{
			IList<object> filtered = new List<object>();
			foreach (var item in items)
			{
				if (filter.Evaluate(item, m_dataFields))
					filtered.Add(item);
			}

			return (IIndexableEnumerable)IndexableEnumerable<object>.FromList(filtered);
		}

		/// <summary>
		/// With provider grouping the provider's order is kept as is; otherwise the items are
		/// sorted in memory by the grouping fields, with the sorting expression as a final
		/// tiebreaker.
		/// </summary>
		private IEnumerable SortForGrouping(IEnumerable<DataField> sortingFields, IEnumerable items)
		{
			IEnumerable result = null;

			var queryable = items as IQueryableDataProvider;
			if (queryable != null && m_providerCreatesGroups)
				result = queryable;
			else
				result = this.Sort(items, new FieldComparer(sortingFields, m_dataFields, m_sortingExpression, true)); //true for grouping

			return result;
		}

		/// <summary>
		/// With useQuery true the provider may sort; otherwise, or if it declines, the items are
		/// sorted in memory by the Sorting fields.
		/// </summary>
		private IEnumerable Sort(IEnumerable items, bool useQuery)
		{
			IEnumerable result = null;

			bool mustProcessInMemory = true;
			var queryable = items as IQueryableDataProvider;

			if (queryable != null)
			{
				if (useQuery) //Only for sorting, because for grouping the Sorting list sometimes also holds grouping fields.
					mustProcessInMemory = !queryable.ApplySorting(m_sortingFields, m_sortingExpression, m_dataFields);

				result = queryable;
			}

			if (mustProcessInMemory)
				result = this.Sort(items, new FieldComparer(m_sortingFields, m_dataFields, m_sortingExpression, false)); //false for sorting.

			return result;
		}

		/// <summary>
		/// Copies the items into a list and uses List.Sort, which is not stable: items comparing
		/// equal may change their relative order.
		/// </summary>
		private IIndexableEnumerable Sort(IEnumerable items, IComparer<object> comparer)
		{
			var toSort = new List<object>();
			foreach (var o in items)
				toSort.Add(o);

			toSort.Sort(comparer);
			return (IIndexableEnumerable)IndexableEnumerable<object>.FromList(toSort);
		}

		/// <summary>
		/// Orders items by a list of fields, each in its own direction, then by an optional sorting
		/// expression. In grouping mode null values are replaced and each field's GroupMembership
		/// comparer is used, so the order matches how TestForGroupBreak splits groups.
		/// </summary>
		private class FieldComparer : IComparer<object>, IComparer
		{
			private ISortingExpression m_sortingExpression;
			private IEnumerable<DataField> m_sortingFields;
			private DataFieldCollection m_allFields;
			private bool m_forGrouping;

			public FieldComparer(IEnumerable<DataField> sortingFields, DataFieldCollection allFields, ISortingExpression sortingExpression, bool forGrouping)
			{
				m_sortingFields = sortingFields;
				m_allFields = allFields;
				m_sortingExpression = sortingExpression;
				m_forGrouping = forGrouping;
			}

			/// <summary>
			/// The first field whose comparison is not zero decides. A field with its own
			/// SortingExpression compares the evaluated values with CompareTo; other fields compare
			/// raw values with the field itself or the group comparer.
			/// </summary>
			public int Compare(object x, object y)
			{
				int result = 0;
				if (m_sortingFields != null)
				{
					foreach (var field in m_sortingFields)
					{
						if (field.SortingExpression != null)
						{
							IComparable a = field.SortingExpression.Evaluate(x, field);
							IComparable b = field.SortingExpression.Evaluate(y, field);
							result = a.CompareTo(b);
						}
						else
						{
							//Can parallelize by copying all fields into different containers and passing read lock.
							object left = field.GetValue(x);
							object right = field.GetValue(y);

							//Must be under group. Ungrouped sorts can use NULL as a perfectly valid value.
							if (m_forGrouping)
							{
								if (left == null && field.NullUsage == NullUsage.AssumeValue)
									left = field.NullValue;

								if (right == null && field.NullUsage == NullUsage.AssumeValue)
									right = field.NullValue;
							}

							var comparer = m_forGrouping ? field.GroupMembership.GetComparer() : field;
							result = comparer.Compare(left, right);
						}

						if (result != 0)
						{
							// Descending negates the result: with Amount descending, 5 against 9
							// gives -1, which becomes 1, so 9 sorts first.
							result = field.SortDirection == SortDirection.Ascending ? result : -result;
							break;
						}
					}
				}

				// Tiebreak by the transformer's expression; the direction is not applied here, and
				// a null left value sorts before a non-null one.
				if (result == 0 && m_sortingExpression != null)
				{
					IComparable a = m_sortingExpression.Evaluate(x, m_allFields);
					IComparable b = m_sortingExpression.Evaluate(y, m_allFields);
					if (a != null)
						result = a.CompareTo(b);
					else if (b != null)
						result = -1;
					else
						result = 0;
				}

				return result;
			}
		}

		/// <summary>
		/// Composite key of pivot group titles, used as a dictionary key in GeneratePivots and
		/// turned into descriptor names.
		/// </summary>
		private class CompundedKey<T>
		{
			private const string KeySeparator = "-";

			public T[] Keys { get; private set; }

			public CompundedKey(T[] keys)
			{
				this.Keys = keys;
			}

			public override bool Equals(object obj)
			{
				return CheckEquality(this, obj as CompundedKey<T>);
			}

			private static bool CheckEquality(CompundedKey<T> x, CompundedKey<T> y)
			{
				if (ReferenceEquals(x, y))
					return true;

				if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
					return false;

				// Keys compare element by element with Comparer<T>.Default, which treats two nulls
				// as equal.
				if (x.Keys.Length != y.Keys.Length)
					return false;

				for (int i = 0; i < x.Keys.Length; i++)
				{
					if (Comparer<T>.Default.Compare(x.Keys[i], y.Keys[i]) != 0)
						return false;
				}

				return true;
			}

			public static bool operator==(CompundedKey<T> x, CompundedKey<T> y)
			{
				return CheckEquality(x, y);
			}

			public static bool operator !=(CompundedKey<T> x, CompundedKey<T> y)
			{
				return !CheckEquality(x, y);
			}

			/// <summary>
			/// Sums element hashes and skips nulls, so keys with the same elements in a different
			/// order hash alike but are still unequal.
			/// </summary>
			public override int GetHashCode()
			{
				int hashCode = 0;
				foreach (T i in this.Keys)
				{
					if (i != null)
						hashCode += i.GetHashCode();
				}

				return hashCode;
			}

			/// <summary>
			/// Joins the elements with "-", writing nothing for a null. ["L", null, "Red"] gives
			/// "L--Red".
			/// </summary>
			public override string ToString()
			{
				StringBuilder sb = new StringBuilder();
				foreach (T i in this.Keys)
				{
					if (i != null)
						sb.Append(i.ToString());
					sb.Append(KeySeparator);
				}

				// Drops the trailing separator; Keys must not be empty, which holds for pivot keys
				// because pivoting needs at least one field.
				sb.Length -= KeySeparator.Length;

				return sb.ToString();
			}
		}
		#endregion

		#region Data Item Types

		/// <summary>
		/// A tree node whose children are a contiguous range of its level's shared list. It stores
		/// one aggregate per column, and its Parent link lets titles and display values be read up
		/// the tree.
		/// </summary>
		private sealed class DataGroup : IColumnarDataGroup, IIndexableEnumerable, ICustomTypeDescriptor
		{
			private object[] m_data;
			/// <summary>
			/// The list of the next level, shared by every group on this level, not a list owned by
			/// this group.
			/// </summary>
			private IList<IDataGroupItem> m_childrenLevelList;
			/// <summary>
			/// The list's count when this group was created: its children occupy positions from
			/// here up to here plus Count. Children must be appended before any later group on this
			/// level adds its own, which the sorted build order ensures.
			/// </summary>
			private int m_firstChildOffset;
			private PropertyDescriptorCollection m_properties;

			public DataGroup(PropertyDescriptorCollection properties, DataField.GroupDefinition groupDefinition, IList<IDataGroupItem> childrenLevelList, DataField groupingField)
			{
				m_properties = properties;
				m_data = new object[properties.Count];
				m_childrenLevelList = childrenLevelList;
				// If the shared list already holds 7 entries, the offset is 7 and the third child
				// is list[9].
				m_firstChildOffset = childrenLevelList.Count;
				m_groupingField = groupingField;

				m_groupDefinition = groupDefinition;
				if (m_groupDefinition != null)
					m_groupDefinition.Group = this;
			}

			public IDataGroup Parent { get; set; }

			public PropertyDescriptorCollection Properties { get { return m_properties; } }

			public bool ContainsGroups { get; private set; }

			public int Count { get; private set; }

			private DataField m_groupingField;
			private DataField.GroupDefinition m_groupDefinition;

			private string m_title;
			/// <summary>
			/// An explicit title wins, then the group definition's title; a group with neither,
			/// like the root, shows Resources.AllGroupTitle.
			/// </summary>
			public string Title
			{
				get
				{
					if (m_title == null)
					{
						if (m_groupDefinition == null)
							return Resources.AllGroupTitle;

						return m_groupDefinition.Title;
					}

					return m_title;
				}
				set { m_title = value; }
			}

			bool IColumnarDataGroup.IsPivoted { get { return false; } }

			int IColumnarDataGroup.PivotCount { get { return 0; } }

			/// <summary>
			/// Sets the child's Parent and appends it to the shared level list, so it lands in this
			/// group's range only if no other group on this level added a child in between.
			/// </summary>
			public void AddItem(IDataGroupItem item)
			{
				this.Count++;
				item.Parent = this;

				//Manage the object tree
				m_childrenLevelList.Add(item);
			}

			public void AddItems(IEnumerable<IDataGroupItem> items)
			{
				foreach (IDataGroupItem item in items)
					this.AddItem(item);
			}

			/// <summary>
			/// Marks the group as holding groups rather than leaf items.
			/// </summary>
			public void AddItem(IDataGroup group)
			{
				this.AddItem((IDataGroupItem)group);
				this.ContainsGroups = true;
			}

			/// <summary>
			/// Resets only Count and ContainsGroups; the entries stay in the shared list but fall
			/// outside this group's range.
			/// </summary>
			public void ClearChildren()
			{
				this.ContainsGroups = false;
				this.Count = 0;
			}

			/// <summary>
			/// Removes this group, which must be its parent's newest child, and keeps going up
			/// while parents become empty; returns the number of ancestors removed. A leaf that is
			/// the only child of a parent with siblings returns 1.
			/// </summary>
			public int Remove()
			{
				DataGroup parent = this.Parent as DataGroup;
				if (parent != null)
					if (parent.RemoveLastChild())
						if (parent.Count == 0)
							return parent.Remove() + 1;

				return 0;
			}

			private bool RemoveLastChild()
			{
				if (this.Count > 0)
				{
					this.Count--;

					//Manage the object tree
					m_childrenLevelList.RemoveAt(m_childrenLevelList.Count - 1);
					return true;
				}

				return false;
			}

			/// <summary>
			/// Walks up the Parent chain to the group whose grouping field has the same ID and
			/// returns its title; null when no such ancestor exists or this group has no grouping
			/// field, as with the root.
			/// </summary>
			public string GetDisplayValue(DataField field)
			{
				if (field == null || m_groupingField == null)
					return null;

				if (field.ID == m_groupingField.ID)
					return this.Title;
				else
				{
					if (this.Parent != null)
						return this.Parent.GetDisplayValue(field);
					else
						return null;
				}
			}

			#region IIndexableEnumerable<IDataGroup> Members

			/// <summary>
			/// Index 0 is the first child of this group, not of the shared list.
			/// </summary>
			public IDataGroupItem this[int index]
			{
				get { return m_childrenLevelList[m_firstChildOffset + index]; }
			}
			#endregion

			public object GetData(int columnIndex)
			{
				return m_data[columnIndex];
			}

			public void SetData(int columnIndex, object data)
			{
				m_data[columnIndex] = data;
			}

			#region Static Methods
			/// <summary>
			/// Detaches group from its parent. When it is the parent's only child, the parent is
			/// cleared and, unless it has no parent of its own, removed in turn; otherwise the
			/// entry is taken out of the shared list and the parent's Count drops by one.
			/// </summary>
			public static void Remove(IDataGroup group)
			{
				DataGroup parent = group.Parent as DataGroup;
				if (parent != null)
				{
					//One of the cases:

					//This is a first instance of this group and it is the only layer of this group => remove group recursively.
					if (parent.Count == 1)
					{
						parent.ClearChildren();
						if (parent.Parent != null)	// The very first level group always has to exist, so when we reach it, jsut finish elaboration.
							DataGroup.Remove(parent);
					}
					else
					{
						bool itemRemoved = false;
						//Go thru all the group siblings.
						for (int i = 0; i < parent.Count; i++)
						{
							//This is first instance of the this group, but there are others already => remove group as single component.
							if (parent[i] == group)
							{
								// The entry is removed from the shared list itself, so later
								// entries move down one place; i is stepped back so the next
								// sibling is not skipped.
								parent.m_childrenLevelList.RemoveAt(parent.m_firstChildOffset + i);
								parent.Count--;
								i--;

								itemRemoved = true;
							}
							else if (itemRemoved)
							{
								//Adjust Children (it is not coded that well to let children do this).
								var siblingGroup = parent[i] as DataGroup;
								// Each later sibling that is a DataGroup with a positive
								// first-child offset has the offset lowered by one.
								if (siblingGroup != null)
									if (siblingGroup.m_firstChildOffset > 0)
										siblingGroup.m_firstChildOffset--;
							}

						}
					}
				}
			}
			#endregion

			#region DataGroupEnumerator

			/// <summary>
			/// Enumerates list positions first to first + count - 1; count is fixed when the
			/// enumerator is made, so children added later are not seen.
			/// </summary>
			private class ListRangeEnumerator<T> : IEnumerator<T>
			{
				private int m_first;
				private int m_current;
				private int m_count;
				private IList<T> m_list;

				public ListRangeEnumerator(IList<T> list, int first, int count)
				{
					m_first = first;
					m_count = count;
					m_list = list;

					Reset();
				}

				#region IEnumerator<T> Members
				public T Current
				{
					get { return m_list[m_current]; }
				}

				#endregion

				#region IDisposable Members

				public void Dispose()
				{
					//It's just an object.
				}

				#endregion

				#region IEnumerator Members

				object IEnumerator.Current
				{
					get { return m_list[m_current]; }
				}

				/// <summary>
				/// The start position is first - 1, so with a count of 0 MoveNext returns false at
				/// once.
				/// </summary>
				public bool MoveNext()
				{
					if (m_current >= m_first + m_count - 1)
						return false;

					m_current++;
					return true;
				}

				public void Reset()
				{
					m_current = m_first - 1;
				}

				#endregion
			}
			#endregion
			#region IEnumerable Members

			/// <summary>
			/// Both enumerators cover only this group's range of the shared level list.
			/// </summary>
			IEnumerator<IDataGroupItem> IEnumerable<IDataGroupItem>.GetEnumerator()
			{
				return new ListRangeEnumerator<IDataGroupItem>(m_childrenLevelList, m_firstChildOffset, this.Count);
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return new ListRangeEnumerator<IDataGroupItem>(m_childrenLevelList, m_firstChildOffset, this.Count);
			}

			#endregion

			#region IIndexableEnumerable Members

			object IIndexableEnumerable.this[int index]
			{
				get { return this[index]; }
			}

			#endregion

			#region ICustomTypeDescriptor Members

			AttributeCollection ICustomTypeDescriptor.GetAttributes()
			{
				return new AttributeCollection();
			}

			string ICustomTypeDescriptor.GetClassName()
			{
				return typeof(DataGroup).Name;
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

			/// <summary>
			/// Returns the collection captured when the tree was built, holding the field
			/// descriptors whose GetValue reads this group's columns.
			/// </summary>
			PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
			{
				return m_properties;
			}

			PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
			{
				return m_properties;
			}

			object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
			{
				return this;
			}

			#endregion

			public override string ToString()
			{
				return this.Title;
			}
		}

		/// <summary>
		/// Wraps a raw item so it can carry a Parent in the tree; the wrapped object stays in Data
		/// for descriptors to read.
		/// </summary>
		private sealed class DataGroupItem : IDataGroupItem, ICustomTypeDescriptor
		{
			private DataFieldCollection m_dataFields;

			public DataGroupItem(DataFieldCollection dataFields, object data)
			{
				this.Data = data;
				m_dataFields = dataFields;
			}

			public object Data { get; private set; }

			public IDataGroup Parent { get; set; }

			#region ICustomTypeDescriptor Members

			AttributeCollection ICustomTypeDescriptor.GetAttributes()
			{
				return new AttributeCollection();
			}

			string ICustomTypeDescriptor.GetClassName()
			{
				// Reports the DataGroup name, the same class name the groups report.
				return typeof(DataGroup).Name;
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

			/// <summary>
			/// Reads the descriptors from the fields on each call, so later descriptor changes on
			/// the fields are seen.
			/// </summary>
			PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
			{
				return m_dataFields.GetPropertyDescriptors();
			}

			PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
			{
				return m_dataFields.GetPropertyDescriptors();
			}

			object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
			{
				return this;
			}
			#endregion
		}

		/// <summary>
		/// Reads a field on any tree element: a DataGroup gives its aggregate for the stored
		/// column, a DataGroupItem is unwrapped, and anything else goes straight to the inner
		/// descriptor. Column index, display name and inner descriptor can be saved and loaded.
		/// </summary>
		internal class DataGroupItemDescriptor : TypedPropertyDescriptor, IGroupPropertyDescriptor, IPersistable, IPropertyManagerContainer
		{
			private string m_displayName;

			protected int ColumnIndex  { get; private set; }
			public PropertyDescriptor InnerPropertyDescriptor { get; private set; }

			private PropertyManager Properties = new PropertyManager(PropertyNames, new int[] { PropertyIndex.ColumnIndex, PropertyIndex.DisplayName, PropertyIndex.InnerPropertyDescriptor });

			/// <summary>
			/// Creates a descriptor named "None" with no type and no inner descriptor; GetValue
			/// needs an inner descriptor, which Load can supply.
			/// </summary>
			protected DataGroupItemDescriptor()
				: base("None", null)
			{
			}

			public DataGroupItemDescriptor(PropertyDescriptor innerPropertyDescriptor, int columnIndex)
				: this(innerPropertyDescriptor, innerPropertyDescriptor.Name, columnIndex)
			{
			}

			/// <summary>
			/// The display name is copied from the inner descriptor once, while the property name
			/// may differ, as with pivot descriptors.
			/// </summary>
			public DataGroupItemDescriptor(PropertyDescriptor innerPropertyDescriptor, string propertyName, int columnIndex)
				: base(propertyName, innerPropertyDescriptor.PropertyType)
			{
				ColumnIndex = columnIndex;
				InnerPropertyDescriptor = innerPropertyDescriptor;
				m_displayName = innerPropertyDescriptor.DisplayName;
			}

			/// <summary>
			/// The group check comes first, so on a DataGroup the inner descriptor is never called
			/// and only the stored aggregate is returned.
			/// </summary>
			public override object GetValue(object component)
			{
				DataGroup group = component as DataGroup;
				if (group != null)
					return group.GetData(ColumnIndex);

				DataGroupItem item = component as DataGroupItem;
				if (item != null)
					component = item.Data;

				return this.InnerPropertyDescriptor.GetValue(component);
			}

			public override string DisplayName { get { return m_displayName; } }

			public override string ToString()
			{
				return this.DisplayName;
			}

			#region INestedPropertyManager
			private PropertyManager.ContainerCollection GetPropertyManagerContainers()
			{
				return null;
			}

			/// <summary>
			/// Saves this descriptor's property state and reports the manager's set and dirty
			/// flags; there are no nested containers.
			/// </summary>
			protected virtual void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
			{
				this.Properties.SaveState(savedPropertyManagers, level, index);
				isAnyPropertySet = this.Properties.IsAnySet;
				isAnyPropertyDirty = this.Properties.IsAnyDirty;
			}

			void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
			{
				ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
			}

			protected virtual void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
			{
				this.Properties.RestoreFromState(savedPropertyManagers, level, index);
			}

			void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
			{
				RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
			}

			protected virtual void ResetDirty()
			{
				this.Properties.ResetDirty();
			}

			void IPropertyManagerContainer.ResetDirty()
			{
				ResetDirty();
			}

			protected virtual void MakeSetDirty()
			{
				this.Properties.MakeSetDirty();
			}

			void IPropertyManagerContainer.MakeSetDirty()
			{
				MakeSetDirty();
			}
			#endregion

			void IPersistable.Save(IPersistWriter writer)
			{
				Save(writer);
			}

			/// <summary>
			/// Writes all three values unconditionally after the property manager's own data.
			/// </summary>
			protected virtual void Save(IPersistWriter writer)
			{
				Properties.Save(writer);

				writer.Write("ColumnIndex", this.ColumnIndex);
				writer.Write("DisplayName", m_displayName);
				writer.WriteObject("InnerPropertyDescriptor", this.InnerPropertyDescriptor, null);
			}

			void IPersistable.Load(IPersistReader reader)
			{
				Load(reader);
			}

			/// <summary>
			/// Each value is read only when the manager says it was serialized. When it is missing
			/// and the reader's style lacks KeepOldValues, defaults apply: column 0, no display
			/// name, no inner descriptor.
			/// </summary>
			protected virtual void Load(IPersistReader reader)
			{
				Properties.Load(reader);

				bool setDefaults = (reader.Style & PersistableStyle.KeepOldValues) == 0;
				bool foundProperty = false;

				if (this.Properties.ShouldSerialize(reader, PropertyIndex.ColumnIndex))
				{
					int value = 0;
					foundProperty = reader.Read("ColumnIndex", ref value);
					if (foundProperty)
						this.ColumnIndex = value;
				}

				if (setDefaults && !foundProperty)
				{
					// Set the default value.
					this.ColumnIndex = 0;
				}

				// The flag is reset before each property, so a value found earlier does not
				// suppress the defaults of a later one.
				foundProperty = false;

				if (this.Properties.ShouldSerialize(reader, PropertyIndex.DisplayName))
				{
					string value = null;
					foundProperty = reader.Read("DisplayName", ref value);
					if (foundProperty)
						m_displayName = value;
				}

				if (setDefaults && !foundProperty)
				{
					// Set the default value.
					m_displayName = null;
				}

				foundProperty = false;

				if (this.Properties.ShouldSerialize(reader, PropertyIndex.InnerPropertyDescriptor))
				{
					PropertyDescriptor value = (PropertyDescriptor)reader.ReadObject("InnerPropertyDescriptor", this.InnerPropertyDescriptor, null, out foundProperty);
					if (foundProperty)
						this.InnerPropertyDescriptor = value;
				}

				if (setDefaults && !foundProperty)
				{
					// Set the default value.
					this.InnerPropertyDescriptor = null;
				}

			}

			/// <summary>
			/// Entries must stay in the order of the PropertyIndex constants below.
			/// </summary>
			private static readonly string[] PropertyNames = new string[] {
				"ColumnIndex",
				"DisplayName",
				"InnerPropertyDescriptor"
			};

			private static class PropertyIndex
			{
				public const int ColumnIndex = 0;
				public const int DisplayName = 1;
				public const int InnerPropertyDescriptor = 2;
			}
		}

		/// <summary>
		/// A pivoted row for one group: column i holds the group's pivot item for global pivot
		/// index i, and column -1 holds the group itself; enumeration, Count, indexing and Parent
		/// all go to that group.
		/// </summary>
		private class PivotedDataItem : IColumnarDataGroup
		{
			private int[] m_pivotToIndexMapping;
			List<IDataGroupItem> m_lastLevelItems;

			public PivotedDataItem(IDataGroup group, List<IDataGroupItem> lastLevelItems, int[] pivotToIndexMapping, string title)
			{
				this.Group = group;
				m_lastLevelItems = lastLevelItems;
				m_pivotToIndexMapping = pivotToIndexMapping;
				this.Title = title;
			}

			public IDataGroup Group { get; private set; }
			public string Title { get; private set; }

			#region IDataGroup
			public PropertyDescriptorCollection Properties { get { return this.Group.Properties; } }

			/// <summary>
			/// Indexes past the mapping's end return null, since a group's mapping only grows to
			/// the highest pivot index it contains. With mapping [-1, 0], column 0 is null, column
			/// 1 is the first pivot item, and column 2 is null.
			/// </summary>
			public object GetData(int columnIndex)
			{
				if (columnIndex == -1)
					return this.Group;

				if (columnIndex >= m_pivotToIndexMapping.Length)
					return null;

				int itemIndex = m_pivotToIndexMapping[columnIndex];
				if (itemIndex < 0)
					return null;
				else
					return m_lastLevelItems[itemIndex];
			}
			#endregion

			#region IEnumerable Implementation

			/// <summary>
			/// Enumerates the wrapped group's children, not the pivot items.
			/// </summary>
			System.Collections.Generic.IEnumerator<IDataGroupItem> System.Collections.Generic.IEnumerable<IDataGroupItem>.GetEnumerator()
			{
				return ((IEnumerable<IDataGroupItem>)this.Group).GetEnumerator();
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return ((IEnumerable<IDataGroupItem>)this.Group).GetEnumerator();
			}
			#endregion
			#region IDatagroupItem implementation

			bool IDataGroup.ContainsGroups { get { return this.Group.ContainsGroups; } }

			IDataGroup IDataGroupItem.Parent { get { return this.Group.Parent; } set { this.Group.Parent = value; } }

			#endregion
			#region IIndexableEnumerable implementation

			int IIndexableEnumerable<IDataGroupItem>.Count { get { return this.Group.Count; } }

			IDataGroupItem IIndexableEnumerable<IDataGroupItem>.this[int index]
			{
				get { return this.Group[index]; }
			}
			#endregion

			bool IColumnarDataGroup.IsPivoted { get { return true; } }

			int IColumnarDataGroup.PivotCount { get { return m_pivotToIndexMapping.Length; } }

			public string GetDisplayValue(DataField field)
			{
				return this.Group.GetDisplayValue(field);
			}

			public override string ToString()
			{
				return this.Title;
			}
		}

		/// <summary>
		/// Reads a value through a PivotedDataItem column: index -1 reads the whole group and a
		/// pivot index reads one pivot's group, after which the inner DataGroupItemDescriptor
		/// returns the stored aggregate.
		/// </summary>
		internal class PivotPropertyDescriptor : DataGroupItemDescriptor
		{
			string m_pivotKey;

			PivotPropertyDescriptor() { }

			/// <summary>
			/// The property name joins the field name and the pivot key with '-'; the display name
			/// is the key alone.
			/// </summary>
			public PivotPropertyDescriptor(PropertyDescriptor underlyingDescriptor, string pivotKey, int pivotIndex)
				: base(underlyingDescriptor, underlyingDescriptor.Name + '-' + pivotKey, pivotIndex)
			{
				m_pivotKey = pivotKey;
			}

			/// <summary>
			/// Index -1 makes GetValue read the whole group inside a PivotedDataItem.
			/// </summary>
			public PivotPropertyDescriptor(PropertyDescriptor underlyingDescriptor)
				: base(underlyingDescriptor, underlyingDescriptor.Name, -1)
			{
			}

			public override string DisplayName
			{
				get
				{
					if (m_pivotKey == null)
						return base.DisplayName;
					else
						return m_pivotKey;
				}
			}

			/// <summary>
			/// A pivot column the row lacks resolves to null, and null is returned without calling
			/// the inner descriptor.
			/// </summary>
			public override object GetValue(object component)
			{
				PivotedDataItem pivotedDataItem = component as PivotedDataItem;
				if (pivotedDataItem != null)
					component = pivotedDataItem.GetData(this.ColumnIndex);

				if (component == null || this.InnerPropertyDescriptor == null)
					return null;
				else
					return this.InnerPropertyDescriptor.GetValue(component);
			}
		}

		/// <summary>
		/// Keeps one list per level; every group's children live in the list of the next level, and
		/// a parallel array wraps each list as an IIndexableEnumerable for readers.
		/// </summary>
		private class GroupTree
		{
			IList<IDataGroupItem>[] m_levelsLists;
			IIndexableEnumerable[] m_levels;

			private bool m_leafsAreGroups;

			/// <summary>
			/// Level count is grouping levels plus the root, plus an item level when leaves are not
			/// groups: 2 fields give 4 levels in memory and 3 with provider grouping.
			/// </summary>
			public GroupTree(int groupingLevelCount, PropertyDescriptorCollection properties, bool leafsAreGroups)
			{
				int levelCount = groupingLevelCount + 1;
				if (!leafsAreGroups)
					levelCount++;

				m_leafsAreGroups = leafsAreGroups;
				m_levels = new IIndexableEnumerable[levelCount];
				m_levelsLists = new List<IDataGroupItem>[levelCount];
				for (int i = 0; i < levelCount; i++)
				{
					m_levelsLists[i] = new List<IDataGroupItem>();
					m_levels[i] = (IIndexableEnumerable)IndexableEnumerable<IDataGroupItem>.FromList(m_levelsLists[i]);
				}

				//Initial Groups (All Data).
				m_levelsLists[0].Add(new DataGroup(properties, null, m_levelsLists[1], null));
			}

			/// <summary>
			/// Both modes give the grouping level count: 4 - 2 = 2 in memory and 3 - 1 = 2 with
			/// provider groups.
			/// </summary>
			public int LastGroupLevelIndex { get { return this.Depth - (m_leafsAreGroups ? 1 : 2); } }
			public IIndexableEnumerable GetLastGroupLevel()
			{
				return m_levels[this.LastGroupLevelIndex];
			}
			public IIndexableEnumerable GetLevel(int level)
			{
				return m_levels[level];
			}

			public int Depth { get { return m_levels.Length; } }

			public DataGroup Root { get { return (DataGroup)m_levelsLists[0][0]; } }
			/// <summary>
			/// Adds a chain of new groups under the newest group of the level branchDepth levels
			/// above the last group level and returns the deepest one. With Depth 4, branchDepth 2
			/// starts at the root and creates levels 1 and 2; branchDepth 1 starts at the newest
			/// level-1 group and creates level 2 only.
			/// </summary>
			public DataGroup CreateBranch(int branchDepth, PropertyDescriptorCollection properties, DataField.GroupDefinition[] currentGroup, IIndexableEnumerable<DataField> groupingFields)
			{
				int lastLevelIndex = this.Depth - branchDepth - 2;

				var currentLeafLevel = (DataGroup)m_levels[lastLevelIndex][m_levels[lastLevelIndex].Count - 1];
				lastLevelIndex++;

				for (int i = lastLevelIndex; i < this.Depth - 1; i++)
				{
					//The -1 is to offset current group, not list of group items.
					var group = new DataGroup(properties, currentGroup[i - 1], m_levelsLists[i + 1], groupingFields[i - 1]);
					currentLeafLevel.AddItem(group);
					currentLeafLevel = group;
				}

				return currentLeafLevel;
			}

			/// <summary>
			/// Puts a new list at the given level and keeps only the levels down to it, plus one
			/// more when leaves are not groups, so that LastGroupLevelIndex points at the new
			/// level.
			/// </summary>
			public void ReplaceLastGroupLevel(int level, IEnumerable<IDataGroup> newLevelItems)
			{
				IList<IDataGroupItem> lastLevel = new List<IDataGroupItem>();
				foreach (var i in newLevelItems)
					lastLevel.Add(i);

				m_levelsLists[level] = lastLevel;
				m_levels[level] = (IIndexableEnumerable)IndexableEnumerable<IDataGroupItem>.FromList(lastLevel);

				//Remove all levels deeper than the new last level.
				IIndexableEnumerable[] newGroupLevels = new IIndexableEnumerable[level + (m_leafsAreGroups ? 1 : 2)];
				// Only the wrapper array is cut; the underlying lists and the parent groups that
				// still point to the old list are not changed.
				Array.Copy(m_levels, newGroupLevels, newGroupLevels.Length);
				m_levels = newGroupLevels;
			}
		}
		#endregion

		#region Performance tracing

		/// <summary>
		/// Debug-only stopwatch timings reported through the trace manager; the Conditional
		/// attribute drops calls to these methods from builds without the DEBUG symbol. Each End
		/// call needs its Start call first, since it stops a watch that Start created.
		/// </summary>
		internal static class DataAnalysisProfiler
		{
			private static Stopwatch m_readData;
			private static Stopwatch m_transformDataFields;
			private static Stopwatch m_transformItems;
			private static Stopwatch m_transformItemRange;

			private static Stopwatch m_sorting;
			private static Stopwatch m_filtering;
			private static Stopwatch m_pivoting;
			private static Stopwatch m_grouping;


			[Conditional("DEBUG")]
			internal static void StartReadData()
			{
				m_readData = Stopwatch.StartNew();
			}

			[Conditional("DEBUG")]
			internal static void EndReadData()
			{
				m_readData.Stop();
				Debug.TraceEvent(TraceEventType.Verbose, "DataConsumer time for ReadData: {0}", m_readData.Elapsed);
			}

			[Conditional("DEBUG")]
			internal static void StartTransformDataFields()
			{
				m_transformDataFields = Stopwatch.StartNew();
			}

			[Conditional("DEBUG")]
			internal static void EndTransformDataFields()
			{
				m_transformDataFields.Stop();
				Debug.TraceEvent(TraceEventType.Verbose, "AnalysisDataTransformer time for TransformDataFields: {0}", m_transformDataFields.Elapsed);
			}

			[Conditional("DEBUG")]
			internal static void StartTransformItems()
			{
				m_transformItems = Stopwatch.StartNew();

			}

			[Conditional("DEBUG")]
			internal static void EndTransformItems()
			{
				m_transformItems.Stop();
				Debug.TraceEvent(TraceEventType.Verbose, "AnalysisDataTransformer time for TransformItems: {0}", m_transformItems.Elapsed);
			}

			[Conditional("DEBUG")]
			internal static void StartTransformItemRange()
			{
				m_transformItemRange = Stopwatch.StartNew();
			}

			[Conditional("DEBUG")]
			internal static void EndTransformItemRange()
			{
				m_transformItemRange.Stop();
				Debug.TraceEvent(TraceEventType.Verbose, "AnalysisDataTransformer time for TransformItemRange: {0}", m_transformItemRange.Elapsed);
			}

			[Conditional("DEBUG")]
			internal static void StartFiltering()
			{
				m_filtering = Stopwatch.StartNew();
			}

			[Conditional("DEBUG")]
			internal static void EndFiltering()
			{
				m_filtering.Stop();
				Debug.TraceEvent(TraceEventType.Verbose, "AnalysisDataTransformer time for in-memory filter: {0}", m_filtering.Elapsed);
			}

			[Conditional("DEBUG")]
			internal static void StartSorting()
			{
				m_sorting = Stopwatch.StartNew();
			}

			[Conditional("DEBUG")]
			internal static void EndSorting()
			{
				m_sorting.Stop();
				Debug.TraceEvent(TraceEventType.Verbose, "AnalysisDataTransformer time for in-memory sort: {0}", m_sorting.Elapsed);
			}

			[Conditional("DEBUG")]
			internal static void StartPivoting()
			{
				m_pivoting = Stopwatch.StartNew();
			}

			[Conditional("DEBUG")]
			internal static void EndPivoting()
			{
				m_pivoting.Stop();
				Debug.TraceEvent(TraceEventType.Verbose, "AnalysisDataTransformer time for in-memory pivoting: {0}", m_pivoting.Elapsed);
			}

			/// <summary>
			/// Restarts the existing watch, so several StartGrouping and StopGrouping spans add up
			/// until EndGrouping reports the total and discards the watch.
			/// </summary>
			[Conditional("DEBUG")]
			internal static void StartGrouping()
			{
				if (m_grouping == null)
					m_grouping = Stopwatch.StartNew();
				else
					m_grouping.Start();
			}

			[Conditional("DEBUG")]
			internal static void EndGrouping()
			{
				m_grouping.Stop();
				Debug.TraceEvent(TraceEventType.Verbose, "AnalysisDataTransformer time for in-memory grouping: {0}", m_grouping.Elapsed);
				m_grouping = null;
			}

			[Conditional("DEBUG")]
			internal static void StopGrouping()
			{
				m_grouping.Stop();
			}
		}

		#endregion

		#region IPropertyManagerContainer Members

		/// <summary>
		/// Lists the nested settings that keep their own property state, each under its property
		/// index; filters and expressions that do not implement IPropertyManagerContainer are added
		/// as null.
		/// </summary>
		private PropertyManager.ContainerCollection GetPropertyManagerContainers()
		{
			PropertyManager.ContainerCollection containers = new PropertyManager.ContainerCollection(7);
			containers.Add(m_pivotingFields, PropertyIndex.Pivoting);
			containers.Add(m_groupingFields, PropertyIndex.Grouping);
			containers.Add(m_sortingFields, PropertyIndex.Sorting);
			containers.Add(m_sortingExpression as IPropertyManagerContainer, PropertyIndex.SortingExpression);
			containers.Add(m_itemsFilter as IPropertyManagerContainer, PropertyIndex.ItemsFilter);
			containers.Add(m_groupsFilter as IPropertyManagerContainer, PropertyIndex.GroupsFilter);
			containers.Add(m_thresholdGroupFilter as IPropertyManagerContainer, PropertyIndex.ThresholdGroupFilter);

			return containers;
		}

		/// <summary>
		/// Saves this object's property state at the given level, then the nested containers one
		/// level deeper starting at index 0; both flags start false and are updated by the nested
		/// pass.
		/// </summary>
		private void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			this.Properties.SaveState(savedPropertyManagers, level, index);
			isAnyPropertyDirty = isAnyPropertySet = false;

			GetPropertyManagerContainers().ResolveNestedProperties(ref Properties, savedPropertyManagers, level + 1, 0, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
		}

		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
		}

		/// <summary>
		/// Restores in the same order as ResolveNestedProperties saves: own state first, then
		/// nested containers at level + 1.
		/// </summary>
		private void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			this.Properties.RestoreFromState(savedPropertyManagers, level, index);

			GetPropertyManagerContainers().RestorePropertyManagers(ref Properties, savedPropertyManagers, level + 1, 0, reverseOperations);
		}

		void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
		}

		private void ResetDirty()
		{
			GetPropertyManagerContainers().ResetDirty(ref Properties);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
			ResetDirty();
		}

		private void MakeSetDirty()
		{
			GetPropertyManagerContainers().MakeSetDirty(ref Properties);
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
			MakeSetDirty();
		}
		#endregion

		#region IPersistable Members

		void IPersistable.Save(IPersistWriter writer)
		{
			Save(writer);
		}

		/// <summary>
		/// Writes each setting only when the property manager says it should be serialized;
		/// EnableUI is always written.
		/// </summary>
		private void Save(IPersistWriter writer)
		{
			Properties.Save(writer);

			if (this.Properties.ShouldSerialize(writer, PropertyIndex.Pivoting))
				writer.WriteCollection("Pivoting", m_pivotingFields, typeof(DataFieldCollection), null);

			if (this.Properties.ShouldSerialize(writer, PropertyIndex.Grouping))
				writer.WriteCollection("Grouping", m_groupingFields, typeof(DataFieldCollection), null);

			if (this.Properties.ShouldSerialize(writer, PropertyIndex.Sorting))
				writer.WriteCollection("Sorting", m_sortingFields, typeof(DataFieldCollection), null);

			if (this.Properties.ShouldSerialize(writer, PropertyIndex.SortingExpression))
				writer.WriteObject("SortingExpression", m_sortingExpression, null);

			if (this.Properties.ShouldSerialize(writer, PropertyIndex.ItemsFilter))
				writer.WriteObject("ItemsFilter", m_itemsFilter, null);

			if (this.Properties.ShouldSerialize(writer, PropertyIndex.GroupsFilter))
				writer.WriteObject("GroupsFilter", m_groupsFilter, null);

			if (this.Properties.ShouldSerialize(writer, PropertyIndex.ThresholdGroupFilter))
				writer.WriteObject("ThresholdGroupFilter", m_thresholdGroupFilter, null);

			if (this.Properties.ShouldSerialize(writer, PropertyIndex.ThresholdGroupTitle))
				writer.Write("ThresholdGroupTitle", m_thresholdGroupTitle);

			if (this.Properties.ShouldSerialize(writer, PropertyIndex.PagingPageSize))
				writer.Write("PagingPageSize", m_pagingPageSize);

			if (this.Properties.ShouldSerialize(writer, PropertyIndex.PagingStartIndex))
				writer.Write("PagingStartIndex", m_pagingStartIndex);

			writer.Write("EnableUI", this.EnableUI);
		}

		void IPersistable.Load(IPersistReader reader)
		{
			Load(reader);
		}

		/// <summary>
		/// Reads the settings in the same order Save writes them. A setting that is absent is reset
		/// to its default unless the reader's style has KeepOldValues: null collections, filters
		/// and expression, a null title, and paging 0/0, which leaves HasPaging false. The values
		/// are assigned directly, so no DataChanged is raised and caches are not cleared here.
		/// </summary>
		private void Load(IPersistReader reader)
		{
			Properties.Load(reader);

			bool setDefaults = (reader.Style & PersistableStyle.KeepOldValues) == 0;
			bool foundProperty = false;

			if (this.Properties.ShouldSerialize(reader, PropertyIndex.Pivoting))
			{
				DataFieldCollection value = (DataFieldCollection)reader.ReadCollection("Pivoting", m_pivotingFields, typeof(DataFieldCollection), null, out foundProperty);
				if (foundProperty)
					m_pivotingFields = Properties.Set(value, PropertyIndex.Pivoting);
			}

			// Collections reset to null are created again by their getters on next use.
			if (setDefaults && !foundProperty)
			{
				// Set the default value.
				m_pivotingFields = Properties.Reset<DataFieldCollection>(PropertyIndex.Pivoting, null);
			}

			foundProperty = false;

			if (this.Properties.ShouldSerialize(reader, PropertyIndex.Grouping))
			{
				DataFieldCollection value = (DataFieldCollection)reader.ReadCollection("Grouping", m_groupingFields, typeof(DataFieldCollection), null, out foundProperty);
				if (foundProperty)
					m_groupingFields = Properties.Set(value, PropertyIndex.Grouping);
			}

			if (setDefaults && !foundProperty)
			{
				// Set the default value.
				m_groupingFields = Properties.Reset<DataFieldCollection>(PropertyIndex.Grouping, null);
			}

			foundProperty = false;

			if (this.Properties.ShouldSerialize(reader, PropertyIndex.Sorting))
			{
				DataFieldCollection value = (DataFieldCollection)reader.ReadCollection("Sorting", m_sortingFields, typeof(DataFieldCollection), null, out foundProperty);
				if (foundProperty)
					m_sortingFields = Properties.Set(value, PropertyIndex.Sorting);
			}

			if (setDefaults && !foundProperty)
			{
				// Set the default value.
				m_sortingFields = Properties.Reset<DataFieldCollection>(PropertyIndex.Sorting, null);
			}

			foundProperty = false;

			if (this.Properties.ShouldSerialize(reader, PropertyIndex.SortingExpression))
			{
				ISortingExpression value = (ISortingExpression)reader.ReadObject("SortingExpression", m_sortingExpression, null, out foundProperty);
				if (foundProperty)
					m_sortingExpression = Properties.Set(value, PropertyIndex.SortingExpression);
			}

			if (setDefaults && !foundProperty)
			{
				// Set the default value.
				m_sortingExpression = Properties.Reset<ISortingExpression>(PropertyIndex.SortingExpression, null);
			}

			foundProperty = false;

			if (this.Properties.ShouldSerialize(reader, PropertyIndex.ItemsFilter))
			{
				IFilteringCondition value = (IFilteringCondition)reader.ReadObject("ItemsFilter", m_itemsFilter, null, out foundProperty);
				if (foundProperty)
					m_itemsFilter = Properties.Set(value, PropertyIndex.ItemsFilter);
			}

			if (setDefaults && !foundProperty)
			{
				// Set the default value.
				m_itemsFilter = Properties.Reset<IFilteringCondition>(PropertyIndex.ItemsFilter, null);
			}

			foundProperty = false;

			if (this.Properties.ShouldSerialize(reader, PropertyIndex.GroupsFilter))
			{
				IFilteringCondition value = (IFilteringCondition)reader.ReadObject("GroupsFilter", m_groupsFilter, null, out foundProperty);
				if (foundProperty)
					m_groupsFilter = Properties.Set(value, PropertyIndex.GroupsFilter);
			}

			if (setDefaults && !foundProperty)
			{
				// Set the default value.
				m_groupsFilter = Properties.Reset<IFilteringCondition>(PropertyIndex.GroupsFilter, null);
			}

			foundProperty = false;

			if (this.Properties.ShouldSerialize(reader, PropertyIndex.ThresholdGroupFilter))
			{
				IFilteringCondition value = (IFilteringCondition)reader.ReadObject("ThresholdGroupFilter", m_thresholdGroupFilter, null, out foundProperty);
				if (foundProperty)
					m_thresholdGroupFilter = Properties.Set(value, PropertyIndex.ThresholdGroupFilter);
			}

			if (setDefaults && !foundProperty)
			{
				// Set the default value.
				m_thresholdGroupFilter = Properties.Reset<IFilteringCondition>(PropertyIndex.ThresholdGroupFilter, null);
			}

			foundProperty = false;

			if (this.Properties.ShouldSerialize(reader, PropertyIndex.ThresholdGroupTitle))
			{
				string value = null;
				foundProperty = reader.Read("ThresholdGroupTitle", ref value);
				if (foundProperty)
					m_thresholdGroupTitle = Properties.Set(value, PropertyIndex.ThresholdGroupTitle);
			}

			if (setDefaults && !foundProperty)
			{
				// Set the default value.
				this.ResetThresholdGroupTitle();
			}

			foundProperty = false;

			if (this.Properties.ShouldSerialize(reader, PropertyIndex.PagingPageSize))
			{
				int value = 0;
				foundProperty = reader.Read("PagingPageSize", ref value);
				if (foundProperty)
					m_pagingPageSize = Properties.Set(value, PropertyIndex.PagingPageSize);
			}

			if (setDefaults && !foundProperty)
			{
				// Set the default value.
				this.ResetPagingPageSize();
			}

			foundProperty = false;

			if (this.Properties.ShouldSerialize(reader, PropertyIndex.PagingStartIndex))
			{
				int value = 0;
				foundProperty = reader.Read("PagingStartIndex", ref value);
				if (foundProperty)
					m_pagingStartIndex = Properties.Set(value, PropertyIndex.PagingStartIndex);
			}

			if (setDefaults && !foundProperty)
			{
				// Set the default value.
				this.ResetPagingStartIndex();
			}

			bool found = false;
			if (Properties.ShouldSerialize(reader, PropertyIndex.EnableUI))
			{
				bool value = false;
				found = reader.Read("EnableUI", ref value);
				if (found)
					this.EnableUI = value;
			}

			if (setDefaults && !found)
				this.EnableUI = true; // default value

			// Hooks the loaded collections to OnDataChanged; this must come after every collection
			// has been assigned.
			AfterLoad(reader);
		}

		/// <summary>
		/// Follows the ShouldSerialize naming pattern that System.ComponentModel looks for on
		/// ThresholdGroupTitle: true only once the title has been set through the property manager.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private bool ShouldSerializeThresholdGroupTitle()
		{
			return Properties.IsSet(PropertyIndex.ThresholdGroupTitle);
		}

		/// <summary>
		/// Clears the title and its set state; a title of null is what a newly created bucket
		/// receives until one is set.
		/// </summary>
		[HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetThresholdGroupTitle()
		{
			m_thresholdGroupTitle = Properties.Reset<string>(PropertyIndex.ThresholdGroupTitle, null);
		}

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializePagingPageSize()
		{
			return Properties.IsSet(PropertyIndex.PagingPageSize);
		}

		/// <summary>
		/// Resets to 0 rather than the -1 used by Top; both leave HasPaging false.
		/// </summary>
		[HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetPagingPageSize()
		{
			m_pagingPageSize = Properties.Reset<int>(PropertyIndex.PagingPageSize, 0);
		}

		[Obfuscation(Exclude = true)]
		private bool ShouldSerializePagingStartIndex()
		{
			return Properties.IsSet(PropertyIndex.PagingStartIndex);
		}

		/// <summary>
		/// Resets the start to 0; paging stays off until the page size is above zero.
		/// </summary>
		[HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetPagingStartIndex()
		{
			m_pagingStartIndex = Properties.Reset<int>(PropertyIndex.PagingStartIndex, 0);
		}

		#endregion

		#region Property Index
		/// <summary>
		/// Position in this array must match the PropertyIndex constant of the same name; adding a
		/// setting needs an entry in both.
		/// </summary>
		private static readonly string[] PropertyNames = new string[] {
			"Pivoting",
			"Grouping",
			"Sorting",
			"SortingExpression",
			"ItemsFilter",
			"GroupsFilter",
			"ThresholdGroupFilter",
			"ThresholdGroupTitle",
			"PagingPageSize",
			"PagingStartIndex",
			"EnableUI"
		};

		/// <summary>
		/// Indexes into PropertyNames and the property manager; the count of seven nested
		/// containers covers the indexes 0 to 6.
		/// </summary>
		private static class PropertyIndex
		{
			public const int Pivoting = 0;
			public const int Grouping = 1;
			public const int Sorting = 2;
			public const int SortingExpression = 3;
			public const int ItemsFilter = 4;
			public const int GroupsFilter = 5;
			public const int ThresholdGroupFilter = 6;
			public const int ThresholdGroupTitle = 7;
			public const int PagingPageSize = 8;
			public const int PagingStartIndex = 9;
			public const int EnableUI = 10;
		}
		#endregion
	}
}
