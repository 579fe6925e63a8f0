/*
 * Paints a seven-line zigzag band across the axis at the pixel midway between two scales, draws a
 * tick and boxed label for a highlighted axis value, and carves the axis bounds out of a shared
 * layout area. PaintInterlacedGridlines builds the zigzag with BuildZigzagPoints and fills under
 * it with FillBackgroundBand. It then strokes each band color while clipped to the combined axis
 * and plot rectangles, and restores the caller's clip at the end. AllocateBounds writes the shrunk
 * area back into the array, so axes handled later for the same ScrollOffset get only the space
 * that is left.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using ChartFX.WinForms.Internal.Highlight;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	public abstract partial class Axis
	{
		#region Painting of interlaced gridlines

		private void PaintInterlacedGridlines(AxisScale axisScaleFrom, AxisScale axisScaleTo, bool isVertical, SeriesPainter g, AxisLayout layout, Rectangle[] areas)
		{
			// Each zigzag tooth runs 8 pixels along the band and rises 3 pixels across it, as
			// built in BuildZigzagPoints.
			int squarePixSize = 8;
			int lineSpan = 3;
			// The drawing extent covers both the axis bounds and the plot area; the early-exit
			// check and the zigzag length both use it.
			int left = System.Math.Min(bounds.Left, g.m_plotAreaBounds.Left);
			int right = System.Math.Max(bounds.Right, g.m_plotAreaBounds.Right);
			int top = System.Math.Min(bounds.Top, g.m_plotAreaBounds.Top);
			int bottom = System.Math.Max(bounds.Bottom, g.m_plotAreaBounds.Bottom);
			Rectangle rectangle = Rectangle.FromLTRB(left, top, right, bottom);
			IGraphicsEx gx = g.m_gx;
			Color tempcolor = TextColor;
			if (g.IsStyle(ChartStyles.Monochrome))
				tempcolor = Color.Black;
			Color hueBaseColor = tempcolor;
			Color c1 = Color.FromArgb(0x66, Color.White);
			Color c2 = Color.FromArgb(0x80, hueBaseColor);
			Color c3 = Color.FromArgb(38, Color.Black);
			Color c4 = Color.FromArgb(12, Color.Black);
			Color trans = Color.Transparent;
			// Each color gets one one-pixel line. The Transparent entry at index 4 is skipped when
			// stroking, which leaves a gap, while the fill still spans the whole band width.
			Color[] bandingColors = new Color[] { c1, c2, c3, c4, trans, c2, c1 };
			// The band sits at the pixel midway between the two scales; e.g. max at 40 and min at
			// 240 give 40 + 200/2 = 140, and subtracting 6 starts the lines at 134, so the last
			// line lands on 140.
			int offset = ValueToAbsolute(g.m_scaleInfo, axisScaleTo, axisScaleTo.ValidatedMax) + (ValueToAbsolute(g.m_scaleInfo, axisScaleFrom, axisScaleFrom.ValidatedMin) - ValueToAbsolute(g.m_scaleInfo, axisScaleTo, axisScaleTo.ValidatedMax)) / 2;
			offset -= bandingColors.Length - 1;
			Point ptOffset = isVertical ? new Point(offset, rectangle.Top) : new Point(rectangle.Left, offset);
			// If the band's start point lies outside the drawing extent, nothing is drawn and the
			// clip is left as it was.
			if (!rectangle.Contains(ptOffset))
				return;
			Color interlacedColor = Grids.InterlacedColor;
			for (int index = 0; index < bandingColors.Length; ++index)
				GetHighlightState(g, ref bandingColors[index], ref interlacedColor);
			GraphicsRegion clip = gx.Clip;
			GraphicsPath path = new GraphicsPath();
			Rectangle rectangle2 = bounds;
			Rectangle rectangle3 = g.m_plotAreaBounds;
			AxesStyle axesStyle = g.m_axesStyle;
			// For the YAxisOnly, Math and FlatFrame styles, num5 becomes half the pane's Y axis
			// line width and is trimmed from the plot rectangle below; otherwise it stays 0.
			bool flag = g.m_axesStyle == AxesStyle.YAxisOnly || g.m_axesStyle == AxesStyle.Math || g.m_axesStyle == AxesStyle.FlatFrame;
			Pane paneIfPossible = GetPaneIfPossible();
			bool flag4 = false;
			if (paneIfPossible != null)
			{
				// flag4 becomes true when any axis in the pane has Position Far.
				foreach (AxisY ay in paneIfPossible.Axes)
					flag4 |= ay.Position == AxisPosition.Far;
			}
			int num5 = 0;
			if (paneIfPossible != null && flag)
				num5 = paneIfPossible.AxisY.Line.Width / 2;
			int num4 = layout.Spacing / 2;
			if (layout.IsVisible)
			{
				if (layout.IsStaggered)
				{
					rectangle3.Height -= num5;
					rectangle2.Y += num4 + 1;
				}
				else
				{
					if (axesStyle == AxesStyle.FlatFrame)
					{
						rectangle3.Y += num5;
						rectangle3.Height -= num5 + 1;
					}
					else
					{
						rectangle3.Y -= 1;
						rectangle3.Height += 1;
					}
					rectangle2.Y -= num4;
				}
				rectangle3.Y += 1;
				rectangle3.Height -= 1;
			}
			else if (layout.IsStaggered)
			{
				rectangle2.X -= num4;
				rectangle3.X += num5 + 1;
				rectangle3.Width -= num5 + 1;
			}
			else
			{
				rectangle2.X += num4 + 1;
				if ((paneIfPossible != null && paneIfPossible.Axes.Count > 1 && flag4) || (axesStyle != AxesStyle.Math && axesStyle != AxesStyle.YAxisOnly))
					rectangle3.Width -= num5;
			}
			// When the adjusted axis and plot rectangles don't overlap, both go into the clip path
			// as separate figures, with the plot rectangle trimmed by num5 again; otherwise their
			// union is the single clip figure.
			Rectangle rect = Rectangle.Intersect(rectangle2, rectangle3);
			if (rect.IsEmpty)
			{
				path.AddRectangle(rectangle2);
				if (num5 > 0)
				{
					if (layout.IsVisible)
					{
						if (!layout.IsStaggered)
							rectangle3.Height -= num5;
						else if (axesStyle == AxesStyle.FlatFrame)
						{
							rectangle3.Y += num5;
							rectangle3.Height -= num5;
						}
					}
					else if (layout.IsStaggered)
						rectangle3.Width -= num5;
					else
					{
						rectangle3.X += num5 + 1;
						rectangle3.Width -= num5 + 1;
					}
				}
				path.AddRectangle(rectangle3);
			}
			else
			{
				rectangle2 = Rectangle.Union(rectangle2, rectangle3);
				path.AddRectangle(rectangle2);
			}
			List<Point> points = new List<Point>();
			// The tooth count is a double; e.g. a height of 100 gives 12.5, the zigzag loop runs
			// 13 times, and the last tooth overshoots by 4 pixels and is clipped.
			double num = isVertical ? ((double)System.Math.Abs(rectangle.Height)) / ((double)squarePixSize) : ((double)System.Math.Abs(rectangle.Width)) / ((double)squarePixSize);
			BuildZigzagPoints(isVertical, squarePixSize, lineSpan, ptOffset, num, points);
			gx.Clip = gx.CreateRegion(path);
			// The fill is painted before the lines so the lines lie on top of it; 6 is the
			// distance from the first to the last line.
			FillBackgroundBand(g, points, isVertical, bandingColors.Length - 1);
			for (int n = 0; n < bandingColors.Length; n++)
			{
				if (bandingColors[n] == Color.Transparent)
					continue;
				List<Point> line = new List<Point>();
				for (int i = 0; i < points.Count; i++)
				{
					Point pt = points[i];
					// Line n is the zigzag shifted n pixels across the band, so index 6 ends at
					// the fill's far edge.
					line.Add(new Point(isVertical ? pt.X + n : pt.X, isVertical ? pt.Y : pt.Y + n));
				}
				using (Pen pen = new Pen(bandingColors[n]))
					gx.DrawPolyLine(pen, line.ToArray());
			}
			gx.Clip = clip;
		}
		/// <summary>
		/// Each tooth adds three points: base, peak at half the tooth length and lineSpan across,
		/// and the next base. E.g. horizontal from (10,50) gives
		/// (10,50),(14,53),(18,50),(18,50),(22,53),… and each joint point repeats.
		/// </summary>
		private static void BuildZigzagPoints(bool isVertical, int squareSize, int lineSpan, Point ptStart, double scales, List<Point> points)
		{
			int x = ptStart.X;
			int y2 = ptStart.Y;
			for (int ptsPerLine = 0; ptsPerLine < scales; ptsPerLine++)
			{
				if (isVertical)
				{
					points.Add(new Point(x, y2 + ptsPerLine * squareSize));
					points.Add(new Point(x + lineSpan, y2 + ptsPerLine * squareSize + squareSize / 2));
					points.Add(new Point(x, y2 + (ptsPerLine + 1) * squareSize));
				}
				else
				{
					points.Add(new Point(x + ptsPerLine * squareSize, y2));
					points.Add(new Point(x + ptsPerLine * squareSize + squareSize / 2, y2 + lineSpan));
					points.Add(new Point(x + (ptsPerLine + 1) * squareSize, y2));
				}
			}
		}
		/// <summary>
		/// Closes a polygon by appending the zigzag in reverse, shifted by offset, then fills it
		/// without an outline using a brush built by the chart background for the chart area
		/// rectangle. The brush is disposed afterwards.
		/// </summary>
		private void FillBackgroundBand(SeriesPainter g, List<Point> points, bool isVertical, int offset)
		{
			IGraphicsEx gx = g.m_gx;
			GraphicsRegion clip = gx.Clip;
			List<Point> pts = new List<Point>(points);
			// The loop walks backward from the original last index, so points appended during the
			// loop are never read again.
			for (int i = pts.Count - 1; i >= 0; i--)
			{
				Point pt = pts[i];
				pts.Add(new Point(isVertical ? pt.X + offset : pt.X, isVertical ? pt.Y : pt.Y + offset));
			}
			ChartFX.WinForms.Adornments.Internal.IBackgroundAdornmentPainter background = ((Chart)Ambient).Background as ChartFX.WinForms.Adornments.Internal.IBackgroundAdornmentPainter;
			ChartFX.WinForms.Adornments.Internal.IAdornment adornment = (ChartFX.WinForms.Adornments.Internal.IAdornment)background;
			ChartFX.WinForms.Adornments.Internal.AdornmentInfo info = new ChartFX.WinForms.Adornments.Internal.AdornmentInfo();
			info.clrExternal = Color.White;
			info.host = adornment.Host;
			ChartFX.WinForms.Adornments.Internal.PaintInfo pi = new ChartFX.WinForms.Adornments.Internal.PaintInfo();
			pi.paintBar |= ChartFX.WinForms.Adornments.Internal.PaintBar.HighPriority;
			pi.adornment = adornment;
			pi.adornmentInfo = info;
			Brush brush;
			brush = background.BuildBrush(((Chart)Ambient).ChartAreaRectangle, ref info, ref pi, out brush);
			gx.PaintPolygon(brush, null, pts.ToArray());
			brush.Dispose();
			gx.Clip = clip;
		}
		#endregion
		/// <summary>
		/// Reads and writes clipPadding directly, with no validation.
		/// </summary>
		internal int ScaleSeparation 
		{ 
			get { return clipPadding; }
			set { clipPadding = value; }
		}
		private void PaintHighlightedValue(SeriesPainter g, AxisLayout layout, AxisDrawState drawState)
		{
			if ((g.m_modeHighlight & HighlightModes.On) == 0)
				return;
			IGraphicsEx gx = g.m_gx;
			AxisValue av = new AxisValue(this);
			bool flag = false;
			// Drawing goes ahead only when the axis is highlighted and the value is not marked
			// Highlightable.No.
			if (g.m_highlightManager.GetState(HighlightType.Axis, av) == HighlightState.Highlighted)
				flag = !(g.m_highlightManager.CanHighlight(HighlightType.AxisValue, av) == Highlightable.No);
			if (!flag)
				return;
			drawState.PrepareLine(g, Grids.Major, Grids.Major.TickMark, true, HighlightState.Always);
			double d = av.Value;
			int num4 = ValueToPixel2(g.m_scaleInfo, d + layout.Baseline2);
			// Smoothing is switched off only for the tick mark and restored afterwards.
			SmoothFlags flags = gx.Smooth;
			if (drawState.NoSmoothing)
				gx.Smooth = SmoothFlags.None;
			if (layout.IsVisible)
				DrawAngledTickMark(g, layout, drawState, num4, layout.LabelEnd);
			else
				DrawTickMark(g, layout, drawState, num4, layout.LabelEnd);
			if (drawState.NoSmoothing)
				gx.Smooth = flags;
			// A selected layout gets its cache flags set and no label.
			if (layout.IsSelected)
			{
				layout.Cache |= LayoutFlags.Choice2 | LayoutFlags.Choice9;
				return;
			}
			// Label placement, e.g. a 40x14 text at pixel 100 with PointCount 50, IsVisible set
			// and not staggered: X = 106, Y = 50 − 20 = 30.
			double labelValue = d + layout.Offset + layout.LineSpace;
			string str = labelFormatter.FormatValue(labelValue, GetEffectiveFormat());
			Size size = layout.Graphics.MeasureString(str, Font, 0, false).ToSize();
			Point empty = Point.Empty;
			if (layout.IsVisible)
			{
				empty.Y = layout.PointCount;
				empty.X = num4;
				if (layout.IsStaggered)
				{
					empty.X -= size.Width + 6;
					empty.Y += 6;
				}
				else
				{
					empty.X += 6;
					empty.Y -= size.Height + 6;
				}
			}
			else
			{
				empty.X = layout.PointCount;
				empty.Y = num4;
				if (layout.IsStaggered)
					empty.X -= size.Width + 6;
				else
					empty.X += 6;
				empty.Y += 4;
			}
			Rectangle rect = new Rectangle(empty, size);
			// The box is 2 pixels wider on each side and 1 pixel taller at top and bottom than the
			// text; inflating back puts the text at the measured position.
			rect.Inflate(2, 1);
			layout.Graphics.PaintRectangle(SystemBrushes.Info, Pens.Black, rect);
			rect.Inflate(-2, -1);
			layout.Graphics.DrawString(str,
				Font,
				Brushes.Black,
				rect.X,
				rect.Y,
				StringFormat.GenericDefault);
		}
		private void AllocateBounds(Rectangle[] areas, AxisLayout layout)
		{
			// The area at ScrollOffset is consumed and written back, so repeated calls stack axes
			// inward.
			Rectangle rectangle = areas[layout.ScrollOffset];
			int margin = layout.IsMainAxis2 ? 8 : 0;
			if (!layout.IsVisible)
			{
				// E.g. area width 500, Trim 60 and margin 8 give width 52. When not staggered,
				// bounds start at right − 60 and the area shrinks to 448. Width never exceeds the
				// area.
				int width = System.Math.Min(layout.Trim - margin, rectangle.Width);
				if (layout.IsStaggered)
				{
					bounds = new Rectangle(rectangle.Left + margin, rectangle.Top, width, rectangle.Height);
					rectangle.X += width;
				}
				else
					bounds = new Rectangle(rectangle.Right - width - margin, rectangle.Top, width, rectangle.Height);
				rectangle.Width -= width;
				// After the split, the bounds are inset by endInset at the start and by
				// bottomPadding + endInset in total along the axis.
				bounds.Y += endInset;
				bounds.Height -= bottomPadding + endInset;
			}
			else
			{
				int height = System.Math.Min(layout.Trim - margin, rectangle.Height);
				if (layout.IsStaggered)
					bounds = new Rectangle(rectangle.Left, rectangle.Bottom - height - margin, rectangle.Width, height);
				else
				{
					bounds = new Rectangle(rectangle.Left, rectangle.Top + margin, rectangle.Width, height);
					rectangle.Y += height;
				}
				rectangle.Height -= height;
				bounds.X += bottomPadding;
				bounds.Width -= bottomPadding + endInset;
			}
			areas[layout.ScrollOffset] = rectangle;
		}
	}
}
