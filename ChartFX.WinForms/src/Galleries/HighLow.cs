using System;
using System.Drawing;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms.Galleries
{
	/// <summary>
	/// The financial galleries: high-low-close (series low, close, high), open-high-low-close
	/// and candlestick (series low, open, close, high). Each point is a vertical line from low to
	/// high, with the close marked to the right and the open to the left; a candlestick draws the
	/// open-close range as a body, hollow when the price rose and filled when it fell.
	/// </summary>
	public sealed class HighLow : IGalleryType
	{
		public HighLow()
		{
		}

		int IGalleryType.GetNumSeries(int gallery)
		{
			return (Gallery)gallery == Gallery.HighLowClose ? 3 : 4;
		}

		GalleryProp IGalleryType.GetProperties(int gallery)
		{
			return GalleryProp.NeedPen | GalleryProp.XY | GalleryProp.Centered | GalleryProp.Axis | GalleryProp.NoCluster | GalleryProp.OneSeries;
		}

		object IGalleryType.GetAttr(int gallery, GalleryAttribute attribute, object value, PaintMarkBase painter)
		{
			if (attribute == GalleryAttribute.DesignObject)
				return new OhlcGalleryDesign(gallery, (Gallery)gallery != Gallery.HighLowClose);
			return null;
		}

		void IGalleryType.Paint(PaintMarkBase painter, AttributesBase[] attributes, LogicalItem[][] items)
		{
			int count = Math.Min(attributes.Length, items.Length);
			Gallery gallery = attributes[0].gallery;
			bool withOpen = gallery != Gallery.HighLowClose && count >= 4;
			if (count < 3)
				return;
			// Series come in the painter's order; with a negative sign the group is reversed.
			int[] order = new int[count];
			for (int k = 0; k < count; k++)
				order[k] = painter.m_seriesSign < 0 ? count - 1 - k : k;

			int low = order[0];
			int open = withOpen ? order[1] : -1;
			int close = withOpen ? order[2] : order[1];
			int high = withOpen ? order[3] : order[2];

			LogicalItem[] first = items[low];
			for (int i = 0; i < first.Length; i++)
			{
				if (first[i].IsEndMarker)
					break;
				if (items[low][i].IsHidden || items[high][i].IsHidden)
					continue;
				AttributesBase pointAttributes = painter.GetPointAttributes(attributes[low], first[i].pointIndex);
				int x = first[i].xValuePixel;
				int yLow = items[low][i].yValuePixel;
				int yHigh = items[high][i].yValuePixel;
				int yClose = items[close][i].yValuePixel;
				int yOpen = open >= 0 ? items[open][i].yValuePixel : yClose;
				int tick = Math.Max(2, first[i].slotWidth / 4);
				int width = Math.Max(1, (int)pointAttributes.line.width);

				using (Pen pen = new Pen(pointAttributes.color, width))
				{
					if (gallery == Gallery.Candlestick)
					{
						painter.m_gx.DrawLine(pen, x, yHigh, x, yLow);
						int top = Math.Min(yOpen, yClose);
						int bodyHeight = Math.Max(1, Math.Abs(yOpen - yClose));
						Rectangle body = new Rectangle(x - tick, top, tick * 2, bodyHeight);
						// Screen y grows downward: a close above the open is a rise.
						bool rise = yClose <= yOpen;
						Color fill = rise ? (pointAttributes.alternateColor.IsEmpty ? Color.White : pointAttributes.alternateColor) : pointAttributes.color;
						using (Brush brush = new SolidBrush(fill))
						using (Pen border = new Pen(pointAttributes.color))
							painter.m_gx.PaintRectangle(brush, border, body);
					}
					else
					{
						painter.m_gx.DrawLine(pen, x, yHigh, x, yLow);
						painter.m_gx.DrawLine(pen, x, yClose, x + tick, yClose);
						if (open >= 0)
							painter.m_gx.DrawLine(pen, x - tick, yOpen, x, yOpen);
					}
				}
			}
		}

		public override string ToString()
		{
			return "HighLow";
		}
	}
}
