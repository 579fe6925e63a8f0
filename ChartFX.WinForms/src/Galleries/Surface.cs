/*
 * Paints all series as one surface whose colour follows the y value. Paint first scans every
 * visible, non-NaN value to find the range. Blend then maps each value onto a colour between the
 * first series' colour and the last series' colour, or red when there is a single series. With 3D
 * off, or with one series only, each series becomes a 2-pixel polyline coloured segment by
 * segment. Otherwise each pair of neighbouring series spans a row of four-cornered cells, drawn by
 * the 3D engine with a darker outline from ControlDark.
 */
using System;
using System.Drawing;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms.Galleries
{
	/// <summary>
	/// The surface and contour galleries: all series together form a grid (series along the
	/// depth, points along X), each cell filled with a colour that goes from the first palette
	/// colour at the lowest value to the second at the highest. Contour shows the same surface
	/// seen from above.
	/// </summary>
	public sealed class Surface : IGalleryType
	{
		public Surface()
		{
		}

		int IGalleryType.GetNumSeries(int gallery)
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int gallery)
		{
			return GalleryProp.Axis | GalleryProp.XY | GalleryProp.Centered | GalleryProp.ConnectedZAxis | GalleryProp.MustCluster | GalleryProp.NoMulti | GalleryProp.OneSeries;
		}

		object IGalleryType.GetAttr(int gallery, GalleryAttribute attribute, object value, PaintMarkBase painter)
		{
			// Every series of the chart is painted in one call.
			if (attribute == GalleryAttribute.NumSeriesPaint)
				return -1;
			return null;
		}

		void IGalleryType.Paint(PaintMarkBase painter, AttributesBase[] attributes, LogicalItem[][] items)
		{
			// Only series that have both attributes and items are painted.
			int seriesCount = Math.Min(attributes.Length, items.Length);
			if (seriesCount == 0)
				return;
			// Starting with min above max keeps the test below true when no usable value is found,
			// and then nothing is painted.
			double min = double.MaxValue, max = double.MinValue;
			for (int s = 0; s < seriesCount; s++)
			{
				foreach (LogicalItem item in items[s])
				{
					// Items after an end marker are not data, so the scan of that series stops
					// there.
					if (item.IsEndMarker)
						break;
					if (item.IsHidden || double.IsNaN(item.yValue))
						continue;
					min = Math.Min(min, item.yValue);
					max = Math.Max(max, item.yValue);
				}
			}
			if (min > max)
				return;
			Color low = attributes[0].color;
			Color high = seriesCount > 1 ? attributes[seriesCount - 1].color : Color.Red;

			bool show3D = painter.IsFlag(AttributesFlags.Show3D);
			if (!show3D || seriesCount == 1)
			{
				// Without depth the series are drawn as coloured lines.
				for (int s = 0; s < seriesCount; s++)
				{
					LogicalItem[] row = items[s];
					// Each segment joins point i to i+1, and the loop stops before a point whose
					// successor is the end marker.
					for (int i = 0; i + 1 < row.Length && !row[i + 1].IsEndMarker; i++)
					{
						if (row[i].IsHidden || row[i + 1].IsHidden)
							continue;
						// The segment's colour comes from the mean of its two endpoint values.
						using (Pen pen = new Pen(Blend(low, high, (row[i].yValue + row[i + 1].yValue) / 2, min, max), 2))
							painter.m_gx.DrawLine(pen, row[i].xValuePixel, row[i].yValuePixel, row[i + 1].xValuePixel, row[i + 1].yValuePixel);
					}
				}
				return;
			}

			Point3D[] cell = new Point3D[4];
			for (int s = 0; s + 1 < seriesCount; s++)
			{
				LogicalItem[] front = items[s];
				LogicalItem[] back = items[s + 1];
				int points = Math.Min(front.Length, back.Length);
				for (int i = 0; i + 1 < points; i++)
				{
					if (front[i].IsEndMarker || front[i + 1].IsEndMarker || back[i + 1].IsEndMarker)
						break;
					if (front[i].IsHidden || front[i + 1].IsHidden || back[i].IsHidden || back[i + 1].IsHidden)
						continue;
					// The corners go round the cell (front left, front right, back right, back
					// left), so the polygon does not cross itself.
					cell[0] = Corner(front[i]);
					cell[1] = Corner(front[i + 1]);
					cell[2] = Corner(back[i + 1]);
					cell[3] = Corner(back[i]);
					// Example: values 10, 20, 30 and 40 average to 25; with min 10 and max 30,
					// Blend gives t = 0.75.
					double average = (front[i].yValue + front[i + 1].yValue + back[i].yValue + back[i + 1].yValue) / 4;
					Color color = Blend(low, high, average, min, max);
					using (Brush brush = new SolidBrush(color))
					using (Pen pen = new Pen(ControlDark(color)))
						painter.m_engine3D.Polygon3D(painter.m_gx, cell, 4, brush, pen);
				}
			}
		}

		private static Point3D Corner(LogicalItem item)
		{
			// The z coordinate is moved by half of slotDepth from zPixel.
			return new Point3D(item.xValuePixel, item.yValuePixel, item.zPixel + item.slotDepth / 2);
		}

		private static Color Blend(Color low, Color high, double value, double min, double max)
		{
			// When all values are equal the range is zero, so the middle colour is used instead of
			// dividing by zero. The clamp keeps values outside min..max at the end colours.
			// Example: low red 0, high red 200 and t 0.75 give red 150, since the casts truncate.
			double t = max > min ? (value - min) / (max - min) : 0.5;
			t = Math.Max(0, Math.Min(1, t));
			return Color.FromArgb(
				(int)(low.A + (high.A - low.A) * t),
				(int)(low.R + (high.R - low.R) * t),
				(int)(low.G + (high.G - low.G) * t),
				(int)(low.B + (high.B - low.B) * t));
		}

		private static Color ControlDark(Color color)
		{
			// Each colour channel is cut to three quarters with integer arithmetic, and alpha is
			// kept: 255 becomes 191 and 200 becomes 150.
			return Color.FromArgb(color.A, color.R * 3 / 4, color.G * 3 / 4, color.B * 3 / 4);
		}

		public override string ToString()
		{
			return "Surface";
		}
	}
}
