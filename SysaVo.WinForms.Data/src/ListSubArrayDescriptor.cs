using System;
using System.Collections.Generic;
using SysaVo.WinForms.Data.Internal;

using IList = System.Collections.IList;

namespace SysaVo.WinForms.Data
{
	/// <summary>
	/// Class defining a property for items in our ListProvider that are themselves lists.
	/// </summary>
	/// <remarks>Otherwise for an IList of value objects such as List&lt;int&gt;, we would have an issue where our rows
	/// would be composed of plain integers, and then we would have to either cast.  Ugly.  Also, we would not know the
	/// underlying type.</remarks>
	internal sealed class ListSubArrayDescriptor : TypedPropertyDescriptor
	{
		/// <summary>
		/// The Array that this descriptor represents.
		/// </summary>
		private IList List;

		/// <summary>
		/// Initializes a new instance of the ListSubArrayDescriptor class.
		/// </summary>
		/// <param name="sName">Name of the column.</param>
		/// <param name="type">The type of each value in the array.</param>
		/// <param name="list">The underlying array.</param>
		public ListSubArrayDescriptor(string sName, System.Type type, IList list)
			: base(sName, type)
		{
			List = list;
		}

		/// <summary>
		/// Retrieves the value of this property from the given object.
		/// </summary>
		/// <param name="obj">The TRANSPOSED row index from which to retrieve this property's value.</param>
		public override object GetValue(object obj)
		{
			// The underlying Array is indexed TRANSPOSED (up side down in conceptual term) from the row orientation.
			// Rows and columns are reversed between the conceptual and underlying object models, so the logical
			// row index passed in is used directly as the index into the underlying array.

			int index = (int)obj;

			// Ragged inner lists are allowed: a 3-item list asked for row 4 returns null, shown as
			// an empty cell.
			if (index >= List.Count)
			{
				return null;
			}
			else
			{
				return List[index];
			}
		}
	}
}
