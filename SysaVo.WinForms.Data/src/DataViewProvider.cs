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
	/// Data Provider for DataView object
	/// </summary>
	public sealed class DataViewProvider : IRandomAccessDataProvider, IObservableDataProvider
	{
		/// <summary>
		/// Handler for DataView.ListChanged events.
		/// </summary>
		private ListChangedEventHandler m_listChangedHandler;

		/// <summary>
		/// The DataView instance this provider is using.
		/// </summary>
		private DataView m_dataView;

		/// <summary>
		/// Initializes a new instance of the DataViewProvider class.
		/// </summary>
		public DataViewProvider()
		{
			// Initialize our handlers...
			m_listChangedHandler = new ListChangedEventHandler(OnListChanged);
		}

		/// <summary>
		/// Initializes a new instance of the DataViewProvider class.
		/// </summary>
		/// <param name="dataView">Instance of a DataView object</param>
		public DataViewProvider(DataView dataView) : this()
		{
			DataView = dataView;
		}

		/// <summary>
		/// Wires up our event handlers based on the supplied DataView.
		/// </summary>
		/// <param name="dataView">Instance of a DataView to attach event handlers to.</param>
		private void WireViewChanges(DataView dataView)
		{
			// This reads m_dataView as the old view, so it must run before the field is
			// overwritten.
			if (m_dataView != null)
			{
				m_dataView.ListChanged -= m_listChangedHandler;
			}

			if (dataView != null)
			{
				dataView.ListChanged += m_listChangedHandler;
			}
		}

		/// <summary>
		/// Event handler for DataView.ListChanged events.
		/// </summary>
		private void OnListChanged(object sender, ListChangedEventArgs e)
		{
			// The view's own change details are discarded and a Reset is forwarded, so listeners
			// reload every row after any change, including filter or sort changes.
			OnDataChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		/// <summary>
		/// Gets or sets the DataView instance this instance is using.
		/// </summary>
		public DataView DataView
		{
			get
			{
				return m_dataView;
			}
			set
			{
				// Unhooking uses the old m_dataView, so this must precede the assignment. The
				// Reset is raised after the field is set so listeners that read back see the new
				// view; in the constructor there are no subscribers yet, so nothing is raised.
				WireViewChanges(value);
				m_dataView = value;

				// Tell others to refresh their cache.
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
		/// <param name="e">Instance of ListChangedEventArgs describing what changed in the DataView</param>
		private void OnDataChanged(ListChangedEventArgs e)
		{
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
			return m_dataView.GetEnumerator();
		}

		#endregion

		#region IDataProvider Members

		ItemProperties IDataProvider.GetItemProperties()
		{
			int i, columnCount;

			// Columns come from the underlying table; the view's filter and sort change which rows
			// appear, not which columns exist.
			DataColumnCollection columns = m_dataView.Table.Columns;
			IList<DataColumn> primaryKeys = m_dataView.Table.PrimaryKey;
			
			columnCount = columns.Count;

			PropertyDescriptor[] descriptors = new PropertyDescriptor[columnCount];
			for (i = 0; i < columnCount; i++)
			{
				// Ordinals match Table.Columns, which is also how DataRowView indexes by position.
				descriptors[i] = new DataRowViewDescriptor(columns[i], i, primaryKeys.Contains(columns[i]));
			}

			return new ItemProperties(descriptors);
		}

		#endregion

		#endregion

		#region IRandomAccessDataProvider Members

		#region IIndexableEnumerable Members

		/// <summary>
		/// Gets the data item (DataRowView) at the specified index in the underlying data collection.
		/// </summary>
		/// <param name="index">Zero-based index of the item to retrieve.</param>
		/// <returns>Instance of DataRowView representing the item at the specified index in the collection.</returns>
		object IIndexableEnumerable.this[int index]
		{
			get
			{
				// The index is into the view in its current filter and sort order, not into the
				// table.
				return m_dataView[index];
			}
		}

		/// <summary>
		/// Gets the number of items in the underlying collection.
		/// </summary>
		int IIndexableEnumerable.Count
		{
			get
			{
				return m_dataView.Count;
			}
		}

		#endregion

		#region IRandomAccessDataProvider Members

		/// <summary>
		/// Gets the DataRowView at the specified row index; the column index is ignored.
		/// </summary>
		public object this[int rowIndex, int columnIndex]
		{
			get
			{
				// The column index is not used; the whole DataRowView is returned.
				return m_dataView[rowIndex];
			}
		}

		#endregion

		#endregion

		/// <summary>
		/// A facade (wrapper class) around PropertyDescriptor internally used to represent a DataColumn.
		/// </summary>
		private sealed class DataRowViewDescriptor : TypedPropertyDescriptor, IDataBoundPropertyDescriptor
		{
			private DataColumn m_dataColumn;
			private int m_columnIndex;
			private bool m_isPrimaryKey;

			/// <summary>
			/// Initializes a new instance of the DataRowViewDescriptor class.
			/// </summary>
			public DataRowViewDescriptor(DataColumn dataColumn, int columnIndex, bool isPrimaryKey)
				: base(dataColumn.ColumnName, dataColumn.DataType)
			{
				m_dataColumn = dataColumn;
				m_columnIndex = columnIndex;
				m_isPrimaryKey = isPrimaryKey;
			}

			/// <summary>
			/// Retrieves the value of this property from the given object.
			/// </summary>
			/// <param name="obj">Instance of DataRowView to retrieve value from.</param>
			/// <returns>Thre retrieved data field value.</returns>
			public override object GetValue(object obj)
			{
				// Unlike the table descriptor, anything other than a DataRowView throws an
				// InvalidCastException here.
				DataRowView view = (DataRowView)obj;

				return view[m_columnIndex];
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
		}
	}
}
