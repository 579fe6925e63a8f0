using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;

namespace SysaVo.WinForms.Data
{
	/// <summary>
	/// Data Provider for IList objects.  Handles both IList (where items are not other lists) and IList of lists.
	/// </summary>
	/// <remarks>The ListProvider will handle arbitrary IList objects using the provided list as the data source.
	/// Each item in the List is then represented as a row in the data grid.</remarks>
	/// <remarks>In this case, each item in teh provided list is represented as a row in the data grid.  Column 0 is the
	/// index of the row in the list, since rows do not have underlying columns.  The remaining "columns" are composed of
	/// the properties exposed by elements in the list, and the rows are populated by values that belong to a 
	/// specific property..</remarks>
	/// <remarks>If the provided list is an array of arrays, such as object[][], then each member of the outer loop is 
	/// treated as a collection of columns within a single row, and an accumulation of all the inner array columns makes up the 
	/// entirety of the row collection.  In this circumstance, column 0 is the index of the inner array, and each inner array then
	/// "transposes" to a row descriptor.  The columns on the row are then the value contained in that inner array.</remarks>
	public sealed class ListProvider : IRandomAccessDataProvider
	{
		/// <summary>
		/// The count of items, or logical row count, in the data source.
		/// </summary>
		private int m_count;

		/// <summary>
		/// Initializes a new instance of the ListProvider class.
		/// </summary>
		public ListProvider()
		{
		}

		/// <summary>
		/// Initializes a new instance of the ListProvider class.
		/// </summary>
		/// <param name="list">Instance of a IList object.</param>
		public ListProvider(IList list)
		{
			List = list;
		}

		#region IDataProvider Members

		ItemProperties IDataProvider.GetItemProperties()
		{
			IList descriptors = null;

			// Only the first element decides the shape; see IsListOfLists.
			if (IsListOfLists)
			{
				// List is IList<IList>, so we create a count descriptor, and one description for each inner IList
				descriptors = new PropertyDescriptor[List.Count];

				int j=0;
				int maxRowCount = 0;

				foreach (object obj in List)
				{
					IList array = obj as IList;
					if (array != null)
					{
						Type arrayType = ObjectProvider.GetItemType(array);

						// Here we pass an index...that index refers to the Nth array of the arrays, not any Nth inner
						// array column.  This is because GetValue will be passed a logical row index...
						descriptors[j++] = new ListSubArrayDescriptor(String.Format(CultureInfo.InvariantCulture, "Field{0}", j), arrayType, array);
						// The row count is the longest inner list, e.g. inner lengths 3 and 5 give
						// 5 rows; shorter lists yield null past their end.
						maxRowCount = Math.Max(maxRowCount, array.Count);
					}
				}

				// Cached here; Count only recomputes while m_count is zero or less.
				m_count = maxRowCount;
			}
			else
			{
				// First we get the type of the object the list contains...
				Type objectTypeInfo = ObjectProvider.GetItemType(List);
				// TypeCode.Object covers classes and structs other than the built-in simple types,
				// so string, DateTime, decimal and primitives get a single column named "Field0".
				if (Type.GetTypeCode(objectTypeInfo) == TypeCode.Object)
				{
					// If it's a complex object, then we use reflection to discover its properties...
					descriptors = TypeDescriptor.GetProperties(objectTypeInfo);
				}
				else
				{
					// ...if it's not a complex object, then it's a value type, and we wrap it in a TypedPropertyDescriptor
					// with the value named it's index in the original list.
					descriptors = new PropertyDescriptor[1];
					descriptors[0] = new TypedPropertyDescriptor(String.Format(CultureInfo.InvariantCulture, "Field{0}", 0), objectTypeInfo);
				}

				// In either case, the count (row count) is equal to the number of items in the list...
				m_count = List.Count;
			}

			return new ItemProperties(descriptors);
		}

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			if (IsListOfLists)
			{
				for (int i = 0; i < Count; i++)
				{
					// In list-of-lists mode a row is its index, which
					// ListSubArrayDescriptor.GetValue unboxes.
					yield return i;
				}
			}
			else
			{
				for (int i = 0; i < Count; i++)
				{
					yield return List[i];
				}
			}
		}

		#endregion

		#endregion

		#region IRandomAccessDataProvider Members

		#region IIndexableEnumerable Members

		/// <summary>
		/// Gets the data item at the specified index in the underlying data collection.
		/// </summary>
		/// <param name="index">Zero-based index of the item to retrieve.</param>
		/// <returns>Instance of Object representing the item at the specified index in the collection.</returns>
		object IIndexableEnumerable.this[int index]
		{
			get
			{
				if (IsListOfLists)
				{
					// we assume the entire thing is regularly shaped, so we just return the index of the array, ignoring "headers" and such
					return index;
				}

				// otherwise we return the item in the provided list at the desired index
				return List[index];
			}
		}

		/// <summary>
		/// Gets the number of items in the underlying collection.
		/// </summary>
		int IIndexableEnumerable.Count
		{
			get
			{
				return this.Count;
			}
		}

		#endregion

		#endregion

		#region Helper Properties

		/// <summary>
		/// Gets a value indicating if this provider is using a list of lists.
		/// </summary>
		/// <value>*true* if underlying data source is a list of lists; otherwise, *false*.</value>
		private bool IsListOfLists
		{
			get
			{
				// Only List[0] is checked: a null or empty list, or a null or non-list first item,
				// is treated as a flat list.
				return ((List != null) && (List.Count != 0) && (List[0] is IList));
			}
		}

		/// <summary>
		/// Gets the count of items in the underlying data collection.
		/// </summary>
		/// <value>Total count of items in the data collection.</value>
		/// <remarks>If the collection being represented by this provider is a list of lists (such as a string[][]),
		/// this method returns the length of the longest inner list.</remarks>
		private int Count
		{
			get
			{
				// A value of zero or less means not yet computed, so an empty source is recounted
				// on every call.
				if (m_count <= 0)
				{
					if (IsListOfLists)
					{
						// List is of lists, so we count the number of items in the largest inner list...
						int maxRowCount = 0;

						foreach (object obj in List)
						{
							IList array = obj as IList;
							if (array != null)
							{
								maxRowCount = Math.Max(maxRowCount, array.Count);
							}
						}

						m_count = maxRowCount;
					}
					else
					{
						// List is a simple array, so we just return the count...
						m_count = List.Count;
					}
				}

				return m_count;
			}
		}

		#endregion

		#region Helper Properties

		/// <summary>
		/// Gets or sets the underlying list data source of this provider.
		/// </summary>
		/// <value>Instance of a generic IList implementation</value>
		public IList List
		{
			get;
			set;
		}

		#endregion
	}
}
