using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// The chart's conditional attributes: each item applies its attributes to every point whose
	/// value meets its condition (the painter asks GetConditionalAttributes per point). Items with
	/// text show in the legend.
	/// </summary>
	internal sealed class ConditionalAttributesCollection : LabelAwareCollection<ConditionalAttributes>, IConditionalAttributesCollection, ILegendItemCollection
	{
		private readonly PointAttributesCollection points;
		private int suspended;
		private bool showInLegend = true;

		public ConditionalAttributesCollection(Chart chart, PointAttributesCollection points)
			: base(chart, false, RepaintFlags.Invalidate | RepaintFlags.LegendBox)
		{
			this.points = points;
		}

		/// <summary>
		/// The first item whose condition the point meets, or null.
		/// </summary>
		internal PointAttributes GetConditionalAttributes(IData data, int series, int point)
		{
			foreach (ConditionalAttributes item in Items)
			{
				if (item != null && item.Matches(data, series, point))
					return item;
			}
			return null;
		}

		/// <summary>Stops recalculating while many items change (loading).</summary>
		public void SuspendUpdate()
		{
			suspended++;
		}

		public void ResumeUpdate()
		{
			if (suspended > 0)
				suspended--;
		}

		/// <summary>Applies the conditions again after the data or the items changed.</summary>
		public void Recalculate()
		{
			if (suspended != 0 || Ambient == null)
				return;
			Ambient.ReloadLegendBox();
			Ambient.Repaint(RepaintFlags.Invalidate | RepaintFlags.LegendBox);
		}

		protected override void InsertItem(int index, ConditionalAttributes item)
		{
			base.InsertItem(index, item);
			Recalculate();
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			Recalculate();
		}

		#region IConditionalAttributesCollection

		public bool ShowInLegend
		{
			get { return showInLegend; }
			set
			{
				showInLegend = value;
				if (Ambient != null)
					Ambient.Repaint(RepaintFlags.LegendBox | RepaintFlags.Invalidate);
			}
		}

		#endregion

		#region ILegendItemCollection

		bool ILegendItemCollection.ShowInLegend
		{
			get { return showInLegend; }
		}

		bool ILegendItemCollection.HasKeyLegends
		{
			get { return false; }
		}

		bool ILegendItemCollection.GetHighlightArgs(Chart chart, int item, HighlightEventArgs args)
		{
			if (item < 0 || item >= Count)
				return false;
			args.Resolver = new PointAttributesResolver(chart, this[item]);
			return true;
		}

		Size ILegendItemCollection.GetTextExtent(IGraphicsEx gx, Font font, out bool freshSize, out Size sizeKey)
		{
			sizeKey = Size.Empty;
			return ((ILabelCollection)this).GetTextExtent(gx, font, true, out freshSize);
		}

		IEnumerable<ILegendItem> ILegendItemCollection.GetItems(bool inverted, bool currentViewOnly, bool includeHidden)
		{
			List<ILegendItem> items = new List<ILegendItem>();
			foreach (ConditionalAttributes item in Items)
			{
				if (item == null)
					continue;
				if (!includeHidden && string.IsNullOrEmpty(item.Text))
					continue;
				items.Add(item);
			}
			if (inverted)
				items.Reverse();
			return items;
		}

		#endregion
	}
}
