using System;
using System.ComponentModel;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// How the legend box shows one group of items (the series, the X axis values, the sections
	/// of an axis, ...) or one item: whether it shows, in which order the groups come, and whether
	/// an item with children is expanded.
	/// </summary>
	public sealed class LegendItemAttributes : PersistableSettings
	{
		private const int VisibleIndex = 0;
		private const int SortingIndex = 1;
		private const int ExpandedIndex = 2;

		private ILegendBoxItemCollection collection;
		private int index = -1;
		private bool hasChildren;

		public LegendItemAttributes()
			: base(new string[] { "Visible", "Sorting", "Expanded" },
				new Type[] { typeof(bool), typeof(int), typeof(bool) },
				new object[] { true, 0, false })
		{
		}

		internal LegendItemAttributes(ILegendBoxItemCollection collection, int index)
			: this()
		{
			this.collection = collection;
			this.index = index;
		}

		/// <summary>Gets or sets whether the group or item shows in the legend box.</summary>
		[DefaultValue(true)]
		public bool Visible
		{
			get { return GetValue<bool>(VisibleIndex); }
			set { SetValue(VisibleIndex, value, RepaintFlags.LegendBox | RepaintFlags.Invalidate); }
		}

		/// <summary>Gets or sets the position of the group among the others (lower first).</summary>
		[DefaultValue(0)]
		public int Sorting
		{
			get { return GetValue<int>(SortingIndex); }
			set { SetValue(SortingIndex, value, RepaintFlags.LegendBox | RepaintFlags.Invalidate); }
		}

		/// <summary>Gets or sets whether an item with children shows them.</summary>
		[DefaultValue(false)]
		public bool Expanded
		{
			get { return GetValue<bool>(ExpandedIndex); }
			set { SetValue(ExpandedIndex, value, RepaintFlags.LegendBox | RepaintFlags.Invalidate); }
		}

		/// <summary>True when the item has child items it can expand to.</summary>
		internal bool HasChildren
		{
			get { return hasChildren; }
			set { hasChildren = value; }
		}

		internal ILegendBoxItemCollection Collection
		{
			get { return collection; }
		}

		internal int Index
		{
			get { return index; }
		}
	}
}
