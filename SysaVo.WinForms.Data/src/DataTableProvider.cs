using System;
using System.Data;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;

namespace SysaVo.WinForms.Data
{
	/// <summary>
	/// Data Provider for System.Data.DataTable objects
	/// </summary>
	public sealed class DataTableProvider : IRandomAccessDataProvider, IObservableDataProvider
	{
		/// <summary>
		/// Handler for DataTable.RowDeleted events.
		/// </summary>
		private DataRowChangeEventHandler m_rowDeletedHandler;

		/// <summary>
		/// Handler for DataTable.ColumnChanged events.
		/// </summary>
		private DataColumnChangeEventHandler m_columnChangedHandler;

		/// <summary>
		/// Handler for DataTable.RowChanged events.
		/// </summary>
		private DataRowChangeEventHandler m_rowChangedHandler;

		/// <summary>
		/// The DataTable instance this providder ia using.
		/// </summary>
		private DataTable m_dataTable;

		/// <summary>
		/// Initializes a new instance of the DataTableProvider class.
		/// </summary>
		public DataTableProvider()
		{
			// Initialize our handlers...
			m_rowDeletedHandler = new DataRowChangeEventHandler(OnRowDeleted);
			// Each handler is created once and kept, so WireTableChanges removes the very delegate
			// it added earlier when the table is replaced or cleared.
			m_columnChangedHandler = new DataColumnChangeEventHandler(OnColumnChanged);
			m_rowChangedHandler = new DataRowChangeEventHandler(OnRowChanged);
		}

		/// <summary>
		/// Initializes a new instance of the DataTableProvider class.
		/// </summary>
		/// <param name="dt">Instance of a DataTable object</param>
		public DataTableProvider(DataTable dt) : this()
		{
			DataTable = dt;
		}

		/// <summary>
		/// Event handler for DataTable.RowDeleted events.
		/// </summary>
		private void OnRowDeleted(object sender, DataRowChangeEventArgs e)
		{
			// Every table event is reported as a Reset with index -1, so listeners reload all rows
			// rather than patching the one that changed.
			OnDataChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		/// <summary>
		/// Event handler for DataTable.RowChanged events.
		/// </summary>
		private void OnRowChanged(object sender, DataRowChangeEventArgs e)
		{
			OnDataChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		/// <summary>
		/// Event handler for DataTable.ColumnChanged events
		/// </summary>
		private void OnColumnChanged(object sender, DataColumnChangeEventArgs e)
		{
			OnDataChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		/// <summary>
		/// Wires up our event handlers based on the supplied DataTable.
		/// </summary>
		private void WireTableChanges(DataTable dataTable)
		{
			// This reads m_dataTable as the old table, so it only works while the field still
			// holds the previous value.
			if (m_dataTable != null)
			{
				m_dataTable.RowDeleted -= m_rowDeletedHandler;
				m_dataTable.ColumnChanged -= m_columnChangedHandler;
				m_dataTable.RowChanged -= m_rowChangedHandler;
			}

			if (dataTable != null)
			{
				dataTable.RowDeleted += m_rowDeletedHandler;
				dataTable.ColumnChanged += m_columnChangedHandler;
				dataTable.RowChanged += m_rowChangedHandler;
			}
		}

		/// <summary>
		/// Gets or sets the DataTable instance this instance is using.
		/// </summary>
		public DataTable DataTable
		{
			get
			{
				return m_dataTable;
			}
			set
			{
				// Order matters: unhooking uses the old m_dataTable, so assigning the field first
				// would leave the old table's handlers attached. Setting the same table again
				// unhooks and rehooks it, so handlers are never doubled. Null only unhooks.
				WireTableChanges(value);
				m_dataTable = value;
				OnDataChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
			}
		}

		#region IObservableDataProvider Members

		/// <summary>
		/// Occurs when the underlying data source is changed.
		/// </summary>
		public event ListChangedEventHandler DataChanged;

		/// <summary>
		/// Raises the DataChanged event.
		/// </summary>
		/// <param name="e">Instance of ListChangedEventArgs describing what changed in the DataTable</param>
		private void OnDataChanged(ListChangedEventArgs e)
		{
			// Nothing is raised when no one has subscribed.
			if (DataChanged != null)
				DataChanged(this, e);
		}

		#endregion

		#region IDataProvider Members

		#region IEnumerable Members

		/// <summary>
		/// Gets an enumerator that iterates through the data set.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			// Yields DataRow objects and requires a table to be set.
			return m_dataTable.Rows.GetEnumerator();
		}

		#endregion

		#region IDataProvider Members

		ItemProperties IDataProvider.GetItemProperties()
		{
			DataColumnCollection columns = m_dataTable.Columns;
			// PrimaryKey is a DataColumn array, empty when no key is defined, in which case every
			// column is reported as not a key.
			IList<DataColumn> primaryKeys = m_dataTable.PrimaryKey;

			int columnCount = columns.Count;

			PropertyDescriptor[] descriptors = new PropertyDescriptor[columnCount];
			for (int i = 0; i < columnCount; i++)
			{
				// The ordinal is stored so GetValue reads by position. The descriptors are a
				// snapshot, so columns added or removed later are not reflected until this is
				// called again.
				descriptors[i] = new DataColumnDescriptor(columns[i], i, primaryKeys.Contains(columns[i]));
			}

			return new ItemProperties(descriptors);
		}

		#endregion

		#endregion

		#region IRandomAccessDataProvider Members

		#region IIndexableEnumerable Members

		/// <summary>
		/// Gets the data item at the specified index in the underlying data collection.
		/// </summary>
		/// <param name="index">Zero-based index of the item to retrieve.</param>
		/// <returns>Instance of DataRow representing the item at the specified index in the collection.</returns>
		object IIndexableEnumerable.this[int index]
		{
			get
			{
				// Returns a DataRow, which DataColumnDescriptor.GetValue reads directly.
				return m_dataTable.Rows[index];
			}
		}

		/// <summary>
		/// Gets the number of items in the underlying collection.
		/// </summary>
		int IIndexableEnumerable.Count
		{
			get
			{
				return m_dataTable.Rows.Count;
			}
		}

		#endregion

		#endregion

		/// <summary>
		/// A facade (wrapper class) around PropertyDescriptor internally used to represent a DataColumn.
		/// </summary>
		private sealed class DataColumnDescriptor : TypedPropertyDescriptor, IDataBoundPropertyDescriptor
		{
			private DataColumn m_dataColumn;
			private int m_columnIndex;
			private bool m_isPrimaryKey;

			/// <summary>
			/// Initializes a new instance of the DataColumnDescriptor class.
			/// </summary>
			public DataColumnDescriptor(DataColumn dataColumn, int columnIndex, bool isPrimaryKey)
				: base(dataColumn.ColumnName, dataColumn.DataType)
			{
				m_dataColumn = dataColumn;
				m_columnIndex = columnIndex;
				m_isPrimaryKey = isPrimaryKey;
			}

			/// <summary>
			/// Retrieves the value of this property from the given object.
			/// </summary>
			/// <param name="obj">Instance of DataRow or DataRowView to retrieve value from.</param>
			/// <returns>Thre retrieved data field value.</returns>
			public override object GetValue(object obj)
			{
				// Both DataRow and DataRowView are accepted; any other object yields null instead
				// of throwing.
				DataRow row = obj as DataRow;

				if (row != null)
					return row[m_columnIndex];

				DataRowView view = obj as DataRowView;

				if (view != null)
					return view[m_columnIndex];

				return null;
			}

			/// <summary>
			/// Gets a value indicating whether this property is read-only.
			/// </summary>
			/// <value>*true* if this property is read-only; otherwise, *false*.</value>
			public override bool IsReadOnly
			{
				get
				{
					return m_dataColumn.ReadOnly;
				}
			}

			#region IDataBoundPropertyDescriptor Members

			/// <summary>
			/// Gets a value indicating whether the data bound property this descriptor describes is a primary key.
			/// </summary>
			/// <value>*true* is the underlying descriptor represents a primary key; otherwise, *false*.</value>
			public bool IsPrimaryKey
			{
				get
				{
					return m_isPrimaryKey;
				}
			}

			/// <summary>
			/// Gets a value indicating whether this property descriptor allows null data source values.
			/// </summary>
			/// <value>*true* if underlying descriptor allows null data source values; otherwise *false*.</value>
			public bool AllowNull
			{
				get
				{
					return m_dataColumn.AllowDBNull;
				}
			}

			/// <summary>
			/// Gets the underlying object that this descriptor represents.
			/// </summary>
			/// <value>The underlying object represented by this descriptor</value>
			/// <remarks>This value will be an instance of DataColumn.</remarks>
			object IDataBoundPropertyDescriptor.UnderlyingObject
			{
				get
				{
					return m_dataColumn;
				}
			}

			#endregion

			/// <summary>
			/// Gets a user customized display name for this property.
			/// </summary>
			/// <value>Display name for this property.</value>
			public override string DisplayName
			{
				get
				{
					// An empty caption falls back to the column name given to the base
					// constructor.
					if (m_dataColumn != null && !String.IsNullOrEmpty(m_dataColumn.Caption))
						return m_dataColumn.Caption;

					return base.DisplayName;
				}
			}
		}
	}
}
