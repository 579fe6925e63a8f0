/*
 * Builds the series part of the chart legend: whether series appear at all, which ones and in what
 * order, how wide their text is, and what a legend entry highlights. GetItems fills a SeriesFilter
 * from its arguments. With several pivot groups it builds a grouped list itself; otherwise it
 * passes the filter's Matches test to BorderColors.EnumerateItems. HasLegends, true once any
 * series has text, is read by both GetTextExtent and SeriesFilter.Matches.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;

namespace ChartFX.WinForms
{
	partial class SeriesAttributesCollection
	{

		bool ILegendItemCollection.ShowInLegend
		{
			// Series are listed only when the gallery has neither the OneSeries nor the
			// CustomLegend property and the EachBar flag is off.
			get { return (Ambient.GlobalAttributes.typeProp & (GalleryProp.OneSeries | GalleryProp.CustomLegend)) == 0 && !(Ambient.GlobalAttributes.IsFlag(AttributesFlags.EachBar)); }
		}

		IEnumerable<ILegendItem> ILegendItemCollection.GetItems(bool left, bool checkVisibility, bool requireLegendText)
		{
			SeriesFilter filter = new SeriesFilter();
			filter.checkVisibility = checkVisibility;
			filter.requireLegendText = requireLegendText;
			filter.owner = this;

			// When visibility is checked, stacked or horizontal charts flip the requested
			// direction.
			if (filter.checkVisibility && (Ambient.GlobalAttributes.stacked != Stacked.No || Ambient.ScaleInfo.m_horizontalChart))
				left = !left;

			int pivotGroups = Ambient.ScaleInfo.m_pivotGroupCount;
			if (pivotGroups > 1 && filter.checkVisibility)
			{
				List<ILegendItem> items = new List<ILegendItem>(base.Items.Count + pivotGroups);
				int step, firstGroup, lastGroup;
				if (left)
				{
					step = -1;
					firstGroup = pivotGroups - 1;
					lastGroup = 0;
				}
				else
				{
					step = 1;
					firstGroup = 0;
					lastGroup = pivotGroups - 1;
				}

				// Multiplying by step makes one test serve both directions: with step -1 it reads
				// -group <= 0, so the loop runs down to group 0.
				for (int group = firstGroup; step * group <= step * lastGroup; group += step)
				{
					SeriesAttributes item = base.Items[group];
					if (!filter.requireLegendText && !item.Visible)
						continue;

					items.Add(new SeriesLegendItem(item, item.Bindings.Y.DisplayName));

					int fieldCount;
					item.TryGetDataFieldCount(out fieldCount);
					int firstField, lastField;
					if (left)
					{
						firstField = fieldCount - 1;
						lastField = 0;
					}
					else
					{
						firstField = 0;
						lastField = fieldCount - 1;
					}

					for (int field = firstField; step * field <= step * lastField; field += step)
					{
						// Fields of a group sit pivotGroups apart, so with 2 groups and 3 fields,
						// group 1 lists series 1, 3 and 5.
						items.Add(base.Items[group + field * pivotGroups]);
					}
				}
				return items;
			}

			// The filter decides which series pass.
			return BorderColors.EnumerateItems<ILegendItem, SeriesAttributes>(base.Items, left, filter.Matches);
		}

		bool ILegendItemCollection.HasKeyLegends
		{
			get { return false; }
		}

		Size ILegendItemCollection.GetTextExtent(IGraphicsEx gx, Font font, out bool isRef, out Size keyRect)
		{
			keyRect = Size.Empty;
			Size size = Size.Empty;
			isRef = true;
			if (HasLegends)
			{
				size = ((ILabelCollection)this).GetTextExtent(gx, font, true, out isRef);
				// Every series has its own text: nothing shows the default text.
				if (((ILabelCollection)this).CountNotEmpty >= base.Count)
					return size;
			}
			// Series without text show the default "Series n" text, measured from one formatted
			// mask string holding the series count.
			string mask = ((IStringAmbient)Ambient).GetStringFromTable("LegMask.Series");
			string s = string.Format(((IStringAmbient)Ambient).Culture, mask, base.Count);
			// With no text, size stays empty, so the default text's size wins in both dimensions.
			Size maskSize = gx.MeasureString(s, font, 0, false).ToSize();
			return new Size(Math.Max(size.Width, maskSize.Width), Math.Max(size.Height, maskSize.Height));
		}

		bool ILegendItemCollection.GetHighlightArgs(Chart chart, int index, HighlightEventArgs args)
		{
			args.Resolver = new SeriesPointResolver(chart, index, -1);
			return true;
		}

		private bool HasLegends
		{
			get { return ((ILabelCollection)this).CountNotEmpty != 0; }
		}

		private sealed class SeriesFilter
		{
			public SeriesAttributesCollection owner;
			public bool checkVisibility;
			public bool requireLegendText;

			/// <summary>
			/// A hidden series fails only when legend text is not required. If no series has text,
			/// every remaining series passes; otherwise only series with non-empty text pass.
			/// </summary>
			public bool Matches(SeriesAttributes item)
			{
				if (!checkVisibility)
					return true;
				if (!requireLegendText && !item.Visible)
					return false;
				if (!owner.HasLegends)
					return true;
				return !string.IsNullOrEmpty(((ILegendItem)item).LegendText);
			}
		}

	}
}
