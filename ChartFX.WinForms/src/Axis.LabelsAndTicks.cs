/*
 * Paints one axis's decorations: interlaced bands behind the labels, tick label text with overlap
 * suppression, and tick marks and grid lines in both 2D and 3D. It also picks the label rotation
 * and alignment. ComputeLabelRotation stores alignments on the AxisLayout and returns the angle in
 * tenths of a degree. DrawTickMarks filters ticks near the axis ends, then hands off to
 * DrawTickMark or DrawAngledTickMark depending on layout.IsVisible. In Show3D mode those two hand
 * off to the wall or floor line helpers. The caller carries lastPosition and lastAlternatePosition
 * between DrawTickText calls, so each label is tested against the last label drawn in its own row.
 */
using System;
using System.Drawing;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
    /// Each chart has a set of axes located around the chart border to define the scale of the chart.
    /// Data points are plotted against their values on the axes to produce the chart displayed to the user.
	/// </summary>
	public abstract partial class Axis : AxisSectionBase, IRequiresIndex, IDisposable, IPersistable, ILegendItemCollection, IVisualHitTestElement, IScrollBarContainer, IHighlightObject, IChartCommandContext, IUIObjPaint, ITrackableHitTestElement, IPropertyManagerContainer
	{
        #region Methods (8) 

		// Private Methods (8) 

		void PaintAxisLabels(AxisLayout layout, SeriesPainter painter, bool flag, double size, double position, bool addBaseline, ref AxisDrawState state)
		{
			// Set to a section boundary lying between num and num2, or NaN when there is none.
			double r;
			double v = (position + size);
			double num = position;
			double num2 = v;
			// Baseline2 shifts only the range used to look up sections; the bands themselves are
			// still painted from position to v.
			if (addBaseline)
			{
				num += layout.Baseline2;
				num2 += layout.Baseline2;
			}
			if (sections != null)
			{
				// When a boundary falls inside the range, the band is split so each part uses its
				// own section's interlaced colour. For example, with position 10, size 20 and a
				// boundary at 18, the bands are 10–18 and 18–30.
				r = sections.GetSectionBoundary(num, num2);
				if (!double.IsNaN(r))
				{
					layout.Section = sections.PrepareSectionGrid(painter, this, flag, (int) num, ref state);
					if (state.Interlaced)
					{
						// The brush is disposed in finally, so it is released even if DrawAxisBand
						// throws.
						SolidBrush solidBrush = new SolidBrush(state.InterlacedColor);
						try
						{
							painter.DrawAxisBand(solidBrush, state.InterlacedColor, position, r, this);
						}
						finally
						{
							if (solidBrush != null)
							{
								((IDisposable) solidBrush).Dispose();
							}
						}
					}
					layout.Section = sections.PrepareSectionGrid(painter, this, flag, (int) num2, ref state);
					if (state.Interlaced)
					{
						SolidBrush solidBrush2 = new SolidBrush(state.InterlacedColor);
						try
						{
							painter.DrawAxisBand(solidBrush2, state.InterlacedColor, r, v, this);
						}
						finally
						{
							if (solidBrush2 != null)
							{
								((IDisposable) solidBrush2).Dispose();
							}
						}
					}
					// Returning here skips the single-band path below, which would repaint the
					// whole range.
					return;
				}
				// With no boundary inside, the section at the start position sets the state for
				// the whole band.
				layout.Section = sections.PrepareSectionGrid(painter, this, flag, (int) num, ref state);
			}
			if (state.Interlaced)
			{
				SolidBrush solidBrush3 = new SolidBrush(state.InterlacedColor);
				try
				{
					painter.DrawAxisBand(solidBrush3, state.InterlacedColor, position, v, this);
				}
				finally
				{
					if (solidBrush3 != null)
					{
						((IDisposable) solidBrush3).Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Paint the label of an axis.
		/// </summary>
		void DrawTickText(SeriesPainter painter, string text, ref Rectangle bounds, ref Point point, AxisLayout layout, AxisDrawState state, long index, int position, ref int lastPosition, ref int lastAlternatePosition, bool checkOverlap, bool checkAngledOverlap)
		{
			Point3D point3D = default(Point3D);
			ScaleInfoBase scaleInfo = painter.m_scaleInfo;
			bool flag = false;
			// A highlighted label is projected through the 3D engine at depth PageSize. On the z
			// wall the depth is pushed out by m_zSig times ValueIndex.
			if (layout.IsHighlighted)
			{
				point3D.x = point.X;
				point3D.y = point.Y;
				point3D.z = layout.PageSize;
				if (layout.PageSize == scaleInfo.m_zWall)
				{
					point3D.z += scaleInfo.m_zSig * layout.ValueIndex;
				}
				point = painter.m_engine3D.Project(ref point3D);
			}
			if (layout.HasLabels2)
			{
				// Labels alternate between two rows by index parity relative to Offset. For
				// example, with Offset 0, indexes 0, 2, 4 go to the second row.
				flag = ((index & 1L) == (layout.Offset & 1));
			}
			if (flag)
			{
				// Second-row labels are moved down by MaxSizePercent times the height when
				// IsVisible, otherwise left by MaxSizePercent times the width.
				if (layout.IsVisible)
				{
					point.Y += layout.MaxSizePercent * layout.Size.Height;
				}
				else
				{
					point.X -= layout.MaxSizePercent * layout.Size.Width;
				}
			}
			bool flag2 = checkOverlap || (checkAngledOverlap && (!layout.IsZoomed || labelAngle == 0));
			if (flag2)
			{
				// The distance is measured from the last label drawn in the same row, so the two
				// rows never suppress each other.
				int num = System.Math.Abs(position - (flag ? lastAlternatePosition : lastPosition));
				SizeF sizeF = layout.Graphics.MeasureString(text, state.TextFont, 0, false);
				Size size = sizeF.ToSize();
				if (labelAngle != 0)
				{
					RotateSizeBounds(layout.IsVisible, ref size, labelAngle);
				}
				// Width is compared for IsVisible axes, height otherwise. For example, with the
				// last label at 100 and this one at 130, a 45-pixel-wide label overlaps. Its text
				// is blanked and lastPosition stays 100 for the next label.
				bool overlaps = layout.IsVisible ? size.Width > num : size.Height > num;
				if (overlaps)
				{
					text = string.Empty;
				}
				else if (flag)
				{
					lastAlternatePosition = position;
				}
				else
				{
					lastPosition = position;
				}
			}
			// The measure-only pass fills bounds in black and returns before the label event runs,
			// even when the text was blanked.
			if (painter.m_measureOnly)
			{
				layout.Graphics.PaintRectangle(Brushes.Black, null, bounds);
				return;
			}
			// The label event may replace the text; an empty or null result draws nothing.
			text = painter.GetAxisLabelFromEvent(this, text);
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			state.Text.DrawString(layout.Graphics, state.TextFont, text, point);
		}

		void DrawTickMarks(SeriesPainter painter, AxisLayout layout, AxisDrawState state, Rectangle[] rects, bool includeStart, bool includeEnd, int length, int position)
		{
			// rects is indexed by ScrollOffset, so the current scroll page chooses the bounds that
			// are checked.
			int index = layout.ScrollOffset;
			if (state.TickMark == TickMark.None && !state.HasGrid)
			{
				return;
			}
			Rectangle rectangle = rects[index];
			// On IsVisible axes positions run left to right. Ticks within one pixel of Right or
			// Left are dropped unless includeEnd or includeStart allows them.
			if (layout.IsVisible)
			{
				if (!includeEnd && position >= rectangle.Right - 1)
				{
					return;
				}
				if (!includeStart && position <= rectangle.Left + 1)
				{
					return;
				}
				DrawAngledTickMark(painter, layout, state, position, length);
				return;
			}
			// On the other axes the end sits at the top, inset by endInset, and the start sits at
			// the bottom, less bottomPadding.
			if (!includeEnd && position <= rectangle.Top + endInset + 1)
			{
				return;
			}
			if (!includeStart && position >= rectangle.Bottom - bottomPadding - 1)
			{
				return;
			}
			DrawTickMark(painter, layout, state, position, length);
		}

		static void DrawTickMark(SeriesPainter painter, AxisLayout layout, AxisDrawState state, int position, int length)
		{
			// In 3D the wall line replaces both the tick and the grid drawing below.
			if (painter.IsFlag(AttributesFlags.Show3D))
			{
				DrawAxisWallLine(painter, state.GridLine, position, state.HasGrid, layout, length);
				return;
			}
			if (state.TickMark != TickMark.None)
			{
				// The line is drawn at height position. Inside spans from
				// PointCount+MaxSizePercent to length beyond it, Outside spans from length before
				// it to PointCount, and any other mark spans both sides.
				painter.m_gx.DrawLine(state.GridLine, state.TickMark == TickMark.Inside ? layout.PointCount + layout.MaxSizePercent : layout.PointCount - length + layout.MaxSizePercent, position, state.TickMark != TickMark.Outside ? layout.PointCount + length + layout.MaxSizePercent : layout.PointCount, position);
			}
			if (state.HasGrid)
			{
				painter.DrawDepthGridLines(state.GridLine, position, true);
			}
		}

		static void DrawAngledTickMark(SeriesPainter painter, AxisLayout layout, AxisDrawState state, int position, int length)
		{
			if (painter.IsFlag(AttributesFlags.Show3D))
			{
				DrawAxisFloorLine(painter, state.GridLine, position, state.HasGrid, layout, length);
				return;
			}
			if (state.TickMark != TickMark.None)
			{
				// At 0 or 90 degrees, or when NeedsLayout is false, the tick is straight.
				// Otherwise its first endpoint is shifted by length/tan(angle) to slant with the
				// labels; for example, 45 degrees with length 10 shifts it by 10 pixels.
				if (state.Text.Angle == 0f || state.Text.Angle == 90f || !layout.NeedsLayout)
				{
					painter.m_gx.DrawLine(state.GridLine, position, state.TickMark == TickMark.Inside ? layout.PointCount - layout.MaxSizePercent : layout.PointCount + length - layout.MaxSizePercent, position, state.TickMark != TickMark.Outside ? layout.PointCount - length - layout.MaxSizePercent : layout.PointCount);
				}
				else
				{
					painter.m_gx.DrawLine(state.GridLine, position + (int) (length / System.Math.Tan(GeometryHelper.ToRadians(state.Text.Angle))), state.TickMark == TickMark.Inside ? layout.PointCount - layout.MaxSizePercent : layout.PointCount + length - layout.MaxSizePercent, position, state.TickMark != TickMark.Outside ? layout.PointCount - length - layout.MaxSizePercent : layout.PointCount);
				}
			}
			if (state.HasGrid)
			{
				painter.DrawWidthGridLines(state.GridLine, position, true);
			}
		}

		static void DrawAxisWallLine(SeriesPainter painter, Pen pen, int position, bool drawGrid, AxisLayout layout, int length)
		{
			if (drawGrid)
			{
				painter.DrawDepthGridLines(pen, position, layout.IsSelected);
			}
			ScaleInfoBase scaleInfo = painter.m_scaleInfo;
			// A nonzero ValueIndex overrides the requested length.
			if (layout.ValueIndex != 0)
			{
				length = layout.ValueIndex;
			}
			// On the z wall the tick runs in depth from m_zWall by m_zSig*length at PointCount-1.
			// Otherwise it runs along x by m_x3DSig*(length-1) at depth PageSize.
			if (layout.PageSize == scaleInfo.m_zWall && layout.ValueIndex != 0)
			{
				painter.m_engine3D.DrawLine(painter.m_gx, pen, layout.PointCount - 1, position, scaleInfo.m_zWall, layout.PointCount - 1, position, scaleInfo.m_zWall + scaleInfo.m_zSig * length);
				return;
			}
			painter.m_engine3D.DrawLine(painter.m_gx, pen, layout.PointCount, position, layout.PageSize, layout.PointCount + scaleInfo.m_x3DSig * (length - 1), position, layout.PageSize);
		}

		static void DrawAxisFloorLine(SeriesPainter painter, Pen pen, int position, bool drawGrid, AxisLayout layout, int length)
		{
			ScaleInfoBase scaleInfo = painter.m_scaleInfo;
			if (layout.ValueIndex != 0)
			{
				length = layout.ValueIndex;
			}
			// Without a floor, only a vertical grid line across the plot area at m_zWall is drawn,
			// and no tick.
			if (!scaleInfo.HasFloor)
			{
				if (drawGrid)
				{
					painter.m_engine3D.DrawLine(painter.m_gx, pen, position, scaleInfo.m_plotAreaBounds.Bottom, scaleInfo.m_zWall, position, scaleInfo.m_plotAreaBounds.Top - 1, scaleInfo.m_zWall);
				}
				return;
			}
			if (drawGrid)
			{
				painter.DrawWidthGridLines(pen, position, layout.IsSelected);
			}
			// On the z wall the tick extends in depth at PointCount+1. Otherwise it runs along y
			// from PointCount by length-1 at depth PageSize.
			if (layout.PageSize == scaleInfo.m_zWall && layout.ValueIndex != 0)
			{
				painter.m_engine3D.DrawLine(painter.m_gx, pen, position, layout.PointCount + 1, scaleInfo.m_zWall, position, layout.PointCount + 1, scaleInfo.m_zWall + scaleInfo.m_zSig * length);
				return;
			}
			painter.m_engine3D.DrawLine(painter.m_gx, pen, position, layout.PointCount, layout.PageSize, position, layout.PointCount + length - 1, layout.PageSize);
		}

        /// <summary>
		/// Find a standard set of label positions and set drawing style
		/// according to the label layout of the chart.
		/// </summary>
		int ComputeLabelRotation(SeriesPainter painter, Rectangle[] rects, AxisLayout layout, out DrawTextStyles styles)
		{
			Point3D point3D = default(Point3D);
			bool flag = layout.IsVisible;
			// The result is in tenths of a degree; for example, labelAngle 45 gives 450.
			int num = labelAngle * 10;
			// In a rotated view, the centre of rects[4] and the point at rects[0].Right on the
			// same row are both transformed. The angle of the line between them is added, so the
			// labels follow the projected axis.
			if (painter.m_scaleInfo.m_rotatedView && layout.IsVisible && (Style & AxisStyles.RotateText) != 0)
			{
				point3D = default(Point3D);
				int num2 = (rects[4].Right + rects[4].Left) / 2;
				int num3 = (rects[4].Bottom + rects[4].Top) / 2;
				point3D.x = num2;
				point3D.y = num3;
				point3D.z = 0;
				painter.m_engine3D.Transform(ref point3D);
				Point3D point3D2 = default(Point3D);
				point3D2.x = rects[0].Right;
				point3D2.y = num3;
				point3D2.z = 0;
				painter.m_engine3D.Transform(ref point3D2);
				// When AngleY is strictly between 90 and 270, the difference is taken in the
				// opposite direction before atan2.
				if (painter.m_engine3D.AngleY < 270 && painter.m_engine3D.AngleY > 90)
				{
					num += (int) (GeometryHelper.ToDegrees(System.Math.Atan2((double) point3D2.y - point3D.y, (double) point3D.x - point3D2.x)) * 10.0);
				}
				else
				{
					num += (int) (GeometryHelper.ToDegrees(System.Math.Atan2((double) point3D.y - point3D2.y, (double) point3D2.x - point3D.x)) * 10.0);
				}
			}
			else if (painter.m_scaleInfo.m_rotatedView)
			{
				// Other rotated views turn centring off and keep the second label row only on axes
				// that are not IsVisible.
				flag = false;
				layout.HasLabels2 = layout.HasLabels2 && !layout.IsVisible;
			}
			StringAlignment left = StringAlignment.Near;
			StringAlignment right = StringAlignment.Far;
			StringAlignment near = StringAlignment.Near;
			StringAlignment far = StringAlignment.Far;
			StringAlignment center = StringAlignment.Center;
			if (labelAngle != 0)
			{
				// Any nonzero angle disables centring and sets both vertical choices to Center. At
				// 90 or 270 on an axis that is not IsVisible, the horizontal choices are centred
				// and the vertical one depends on staggering versus angle <= 180.
				bool flag2 = labelAngle <= 180;
				bool flag3 = (labelAngle == 90 || labelAngle == 270);
				flag = false;
				far = (near = StringAlignment.Center);
				if (flag3 && !layout.IsVisible)
				{
					right = (left = StringAlignment.Center);
					center = (layout.IsStaggered == flag2) ? StringAlignment.Near : StringAlignment.Far;
				}
				else if (!flag2 && layout.IsVisible)
				{
					right = StringAlignment.Near;
					left = StringAlignment.Far;
				}
			}
			styles = DrawTextStyles.None;
			if (layout.IsVisible)
			{
				layout.VerticalAlign = (layout.IsStaggered ? far : near);
				if (flag)
				{
					layout.HorizontalAlign = StringAlignment.Center;
				}
				else
				{
					// flag4 is true when the z and x 3D signs agree, and it is inverted when there
					// is no floor. When staggering equals flag4 the right alignment is chosen.
					bool flag4 = painter.m_scaleInfo.m_zSig == painter.m_scaleInfo.m_x3DSig;
					if (!painter.m_scaleInfo.HasFloor)
					{
						flag4 = !flag4;
					}
					layout.HorizontalAlign = (layout.IsStaggered == flag4) ? right : left;
					styles |= DrawTextStyles.SingleLine;
				}
			}
			else
			{
				layout.VerticalAlign = center;
				// Unrotated labels follow the LeftAligned style; rotated ones follow staggering.
				if (labelAngle == 0)
				{
					layout.HorizontalAlign = ((Style & AxisStyles.LeftAligned) != 0) ? left : right;
				}
				else
				{
					layout.HorizontalAlign = (layout.IsStaggered ? left : right);
				}
			}
			return num;
		}

		#endregion Methods 
	}
}
