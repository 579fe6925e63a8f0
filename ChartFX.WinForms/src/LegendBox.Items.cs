using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using ChartFX.WinForms.Adornments.Internal;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// The item list of the legend box: flattening the item collections into the list HitTest and
	/// the layout index, measuring the collections whose items are measured one by one, and
	/// painting the items (key mark and text) in the cells the layout computed.
	/// </summary>
	public sealed partial class LegendBox
	{
		private Collection<TitleDockable> titles;

		/// <summary>
		/// The items of the given collections, in order, as the legend lists them.
		/// </summary>
		private IIndexableEnumerable<ILegendItem> GetFlatItems(IEnumerable<ILegendItemCollection> collections)
		{
			List<ILegendItem> list = new List<ILegendItem>();
			foreach (ILegendItemCollection collection in collections)
			{
				IEnumerable<ILegendItem> collectionItems = collection.GetItems(false, true, false);
				if (collectionItems == null)
					continue;
				foreach (ILegendItem item in collectionItems)
				{
					if (item == null)
						continue;
					if (attributes != null)
					{
						LegendItemAttributes itemAttributes = attributes.FindLegendItemAttributes((ILegendBoxItemCollection)collection, item.Index);
						if (itemAttributes != null && !itemAttributes.Visible)
							continue;
					}
					list.Add(item);
				}
			}
			itemCount = list.Count;
			return IndexableEnumerable<ILegendItem>.FromList(list);
		}

		/// <summary>
		/// True for collections measured item by item (custom items, or items some of which the
		/// item attributes hide) rather than by the collection's own text extent.
		/// </summary>
		private bool ShouldDisplay(ILegendItemCollection collection)
		{
			if (collection is CustomLegendItemCollection)
				return true;
			return attributes != null && attributes.Count > 0;
		}

		/// <summary>The largest text and key text of the collection's items.</summary>
		private Size MeasureLegendItemCollection(ILegendItemCollection collection, IGraphicsEx gx, Font font, out bool isPhysical, out Size keySize)
		{
			isPhysical = true;
			keySize = Size.Empty;
			Size size = Size.Empty;
			IEnumerable<ILegendItem> collectionItems = collection.GetItems(false, true, false);
			if (collectionItems == null)
				return size;
			foreach (ILegendItem item in collectionItems)
			{
				if (item == null)
					continue;
				string text = item.LegendText;
				if (!string.IsNullOrEmpty(text))
				{
					Size s = gx.MeasureString(text, font, 0, false).ToSize();
					size.Width = Math.Max(size.Width, s.Width);
					size.Height = Math.Max(size.Height, s.Height);
				}
				string key = item.KeyText;
				if (!string.IsNullOrEmpty(key))
				{
					Size k = gx.MeasureString(key, font, 0, false).ToSize();
					keySize.Width = Math.Max(keySize.Width, k.Width);
					keySize.Height = Math.Max(keySize.Height, k.Height);
				}
			}
			return size;
		}

		/// <summary>
		/// Paints the items column by column (layoutRows items per column) in r: each with its key
		/// mark (a line with the marker for line galleries, a filled swatch otherwise) followed by
		/// its text. Sets the item area HitTest uses.
		/// </summary>
		private void DrawLegendItems(IGraphicsEx gx, Rectangle r, PaintBar paintBar)
		{
			bounds = Rectangle.Empty;
			if (ambient == null || items == null || layoutRows <= 0 || layoutColumns <= 0 || itemCount == 0)
				return;

			ScaleInfoBase scaleInfo = ambient.ScaleInfo;
			Rectangle area = r;
			area.Inflate(-scaleInfo.LogicalToPhysical(marginX), -scaleInfo.LogicalToPhysical(marginY));
			if (area.Width <= 0 || area.Height <= 0)
				return;

			int cellWidth, cellHeight;
			GetRowColumn(area, out cellWidth, out cellHeight);
			Size block = new Size(Math.Min(area.Width, cellWidth * layoutColumns), Math.Min(area.Height, cellHeight * layoutRows));
			Point origin = area.Location;
			switch (contentLayout)
			{
				case ChartFX.WinForms.ContentLayout.Center:
					origin.X += (area.Width - block.Width) / 2;
					origin.Y += (area.Height - block.Height) / 2;
					break;
				case ChartFX.WinForms.ContentLayout.Far:
					origin.X += area.Width - block.Width;
					origin.Y += area.Height - block.Height;
					break;
			}
			bounds = new Rectangle(origin, block);

			Chart chart = ambient as Chart;
			if (chart == null)
				return;
			SeriesPainter painter = new SeriesPainter(chart, gx, paintBar);
			painter.SetupPaintRange(false);
			GraphicsRegion oldClip = gx.Clip;
			GraphicsRegion clip = gx.CreateRegion(r);
			gx.Clip = clip;
			try
			{
				Font font = Font;
				Color color = TextColor;
				if (scaleInfo.IsStyle(ChartStyles.Monochrome))
					color = Color.Black;
				DrawText text = new DrawText(color, StringAlignment.Near, StringAlignment.Center, DrawTextStyles.SingleLine);
				int index = 0;
				foreach (ILegendItem item in items)
				{
					int column = index / layoutRows;
					int row = index % layoutRows;
					if (column >= layoutColumns)
						break;
					Rectangle cell = new Rectangle(origin.X + column * cellWidth, origin.Y + row * cellHeight, cellWidth, Math.Min(cellHeight, itemHeight));
					DrawItem(painter, gx, font, text, item, cell);
					index++;
				}
				text.Dispose();
			}
			finally
			{
				gx.Clip = oldClip;
				clip.Dispose();
				painter.ReleasePaintResources();
			}
		}

		private void DrawItem(SeriesPainter painter, IGraphicsEx gx, Font font, DrawText text, ILegendItem item, Rectangle cell)
		{
			int markLeft = cell.Left;
			int centerY = cell.Top + cell.Height / 2;
			Rectangle textRect = new Rectangle(cell.Left + markOffset, cell.Top, Math.Max(0, cell.Width - markOffset), cell.Height);

			AttributesBase attributes = item.GetAttributes(painter);
			if (attributes != null)
			{
				if (this.attributes != null)
				{
					LegendItemAttributes itemAttributes = this.attributes.FindLegendItemAttributes((ILegendBoxItemCollection)item.Collection, item.Index);
					if (itemAttributes != null && itemAttributes.HasChildren)
						DrawSwatchMark(gx, new Rectangle(textRect.Left, cell.Top, textRect.Width, cell.Height), TextColor, itemAttributes);
				}

				string key = item.KeyText;
				int markWidth = markOffset - markSize / 2;
				if (!string.IsNullOrEmpty(key) && item.Collection != null && item.Collection.HasKeyLegends)
				{
					Rectangle keyRect = new Rectangle(markLeft, cell.Top, Math.Max(0, markWidth), cell.Height);
					text.DrawString(gx, font, key, ref keyRect);
				}
				else
				{
					int markCenter = markLeft + Math.Max(markWidth, markSize) / 2;
					bool drawLine = item.ShouldDrawLine(attributes);
					short oldSize = attributes.markerSize;
					if (!drawLine || (attributes.typeProp & GalleryProp.Marker) == 0)
						attributes.markerSize = (short)Math.Max(2, Math.Min(itemHeight, markSize) / 2);
					if (drawLine)
					{
						painter.DrawSeriesMarker(markCenter, centerY, 0, true, attributes);
					}
					else
					{
						int half = Math.Max(2, Math.Min(itemHeight, markSize) / 2);
						Rectangle swatch = new Rectangle(markCenter - half, centerY - half, half * 2, half * 2);
						using (Brush brush = new SolidBrush(attributes.color))
						using (Pen pen = new Pen(System.Windows.Forms.ControlPaint.Dark(attributes.color)))
							gx.PaintRectangle(brush, pen, swatch);
					}
					attributes.markerSize = oldSize;
				}
			}

			string label = item.LegendText;
			if (!string.IsNullOrEmpty(label))
				text.DrawString(gx, font, label, ref textRect);
		}

		private string GetId()
		{
			return "LegendBox";
		}

		Color IVisualHitTestElement.BackColor
		{
			get { return ((IDisplayAmbient)ambient).GetElementColor(ElementColor.LegendBackground); }
		}

		/// <summary>Shows or hides the legend box as by default (shown).</summary>
		internal void ResetVisible()
		{
			Visible = DefaultVisible;
		}
	}
}
