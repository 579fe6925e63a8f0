/*
 * Paints an axis, or finds what a hit-test point falls on, along one path that branches on
 * painter.m_hitTesting. PaintOrHitTest builds an AxisLayout, then handles the scroll bar, sections
 * and area detection, then draws the grid, scales, sections and axis line. After that it adds the
 * title, hit-testing updates and scale breaks. The LayoutFlags it returns are accumulated in
 * layout.Cache. The one AxisDrawState it creates carries text, font and interlace settings to
 * PaintAxis for every scale and then to PaintAxisLine.
 */
using System;
using System.Drawing;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	public abstract partial class Axis: AxisSectionBase, IRequiresIndex, IDisposable, IPersistable, ILegendItemCollection, IVisualHitTestElement, IScrollBarContainer, IHighlightObject, IChartCommandContext, IUIObjPaint, ITrackableHitTestElement, IPropertyManagerContainer
	{
		/// <summary>
		/// Returns Choice0 when the range is not valid. Otherwise it returns Choice12 for a
		/// scroll-bar hit, Choice10 for a section hit, or layout.Cache. The out section and scale
		/// stay null unless a hit or paint sets them.
		/// </summary>
		internal LayoutFlags PaintOrHitTest(SeriesPainter painter, Rectangle[] rects, ref RepaintFlags repaint, LayoutFlags flags, out AxisSection section, out AxisScale scale) 
        {
            section = null;
            scale = null;
			if (HasValidRange()) 
            {
                freezeView = false;
                ScaleInfoBase scaleInfo = painter.m_scaleInfo;
                SysaVo.WinForms.Internal.IGraphicsEx gx = painter.m_gx;
                bool show3D = painter.IsFlag(AttributesFlags.Show3D);
                AxisLayout layout = this.BuildLayout(scaleInfo, gx, show3D, rects);
                // The scroll bar is painted into rects[4] or hit-tested only for an IsMainAxis2
                // layout. For any other layout the field is cleared.
                if (layout.IsMainAxis2) 
                {
                    if (!painter.m_hitTesting) 
                    {
                        this.PaintScrollBar(painter, rects[4], layout);
                    }
                    else if (scrollBar.IsHit(painter.m_hitTestPoint.X, painter.m_hitTestPoint.Y)) 
                    {
                        return LayoutFlags.Choice12;
                    }
                }
                else 
                {
                    scrollBar = null;
                }
                HighlightState highlight = HighlightState.Normal;
                // Sections are tested before area detection. A hit section wins at once, and its
                // DetectedInAxis is reset before returning.
                if (painter.m_hitTesting && sections != null) 
                {
                    section = this.GetHitSection(painter);
                    if (section != null) 
                    {
                        section.DetectedInAxis = false;
                        return LayoutFlags.Choice10;
                    }
                }
				// Area detection needs hit-testing, a view that is not rotated, and the DetectArea
				// style. Hit-tests that miss any of these fall through to the full layout and
				// paint path below.
				if (painter.m_hitTesting && !scaleInfo.m_rotatedView && (styles & AxisStyles.DetectArea) != 0) 
				{
                    layout.Cache = this.GetHitResult(painter, layout);
                    if (layout.Cache != 0) 
                    {
                        int offset;
                        // The point's X or Y is used, depending on whether the orientation
                        // matches, and OffsetToValue turns it into the hit scale.
                        if (this.IsOrientationMatch(scaleInfo)) 
                        {
                            offset = painter.m_hitTestPoint.X;
                        }
                        else 
                        {
                            offset = painter.m_hitTestPoint.Y;
                        }
                        this.OffsetToValue(scaleInfo, offset, out scale);
                    }
				}
				else 
				{
                    // Bounds are allocated before anything is drawn, since PaintAxisLine and
                    // PaintTitle read them.
                    this.AllocateBounds(rects, layout);
                    if ((flags & (LayoutFlags.Choice2 | LayoutFlags.Choice3)) != 0) 
                    {
                        // Grid lines are drawn here only for a layout that is neither IsMainAxis2
                        // nor titled.
                        if (!layout.IsMainAxis2 && !layout.HasTitle) 
                        {
                            this.DrawGridLines(painter, rects, layout);
                        }
                        System.Drawing.Color textColor;
                        if (painter.IsStyle(ChartStyles.Monochrome)) 
                        {
                            textColor = System.Drawing.Color.Black;
                        }
                        else 
                        {
                            textColor = this.TextColor;
                        }
                        // The text color from before highlighting is kept so the axis line can be
                        // drawn without the highlight tint.
                        System.Drawing.Color originalColor = textColor;
                        System.Drawing.Color interlacedColor = this.Grids.InterlacedColor;
                        highlight = this.GetHighlightState(painter, ref textColor, ref interlacedColor);
                        layout.Highlight = highlight;
                        // The local highlight still holds Highlighted and goes to PaintTitle. The
                        // layout, which PaintAxis and PaintAxisLine use, is downgraded to Normal,
                        // so only the title shows the full highlight.
                        if (layout.Highlight == HighlightState.Highlighted) 
                        {
                            layout.Highlight = HighlightState.Normal;
                        }
                        DrawTextStyles textStyles;
                        int rotation = this.ComputeLabelRotation(painter, rects, layout, out textStyles);
                        // SingleLine wins over WordBreak. A zoomed axis with a grid and no
                        // HasLabels2 gets WordBreak. Any layout that is not zoomed also gets
                        // NoClipping.
                        if ((styles & AxisStyles.SingleLine) != 0 || !layout.ShowGrid || layout.HasLabels2) 
                        {
                            textStyles |= DrawTextStyles.SingleLine;
                        }
                        else if (layout.IsZoomed) 
                        {
                            textStyles |= DrawTextStyles.WordBreak;
                        }
                        if (!layout.IsZoomed) 
                        {
                            textStyles |= DrawTextStyles.NoClipping;
                        }
                        if (layout.ShowGrid && (styles & AxisStyles.FixRightAligned) != 0) 
                        {
                            textStyles |= DrawTextStyles.RightAlignBug;
                        }
                        layout.IsSelected = (flags & LayoutFlags.Choice8) != 0;
                        // A selected axis with GridFront adds Choice2 and Choice9 to the result
                        // before any scale is painted.
                        if (layout.IsSelected && (styles & AxisStyles.GridFront) != 0) 
                        {
                            layout.Cache |= LayoutFlags.Choice2 | LayoutFlags.Choice9;
                        }
                        AxisDrawState state = new AxisDrawState();
                        state.Text = new DrawText(textColor, layout.HorizontalAlign, layout.VerticalAlign, textStyles, rotation);
                        state.Text.Trimming = labelTrimming;
                        state.TextFont = this.Font;
                        state.InterlacedColor = interlacedColor;
                        state.Interlaced = this.Grids.Interlaced;
                        foreach (AxisScale axisScale in scales) 
                        {
                            // Only scales that overlap the visible range are painted. For example,
                            // From 10 To 20 with baseOffset 15 and rangeEnd 30 passes, because 20
                            // >= 15 and 10 <= 30.
                            if (axisScale.To >= baseOffset && axisScale.From <= rangeEnd) 
                            {
                                this.PaintAxis(painter, layout, axisScale, rects, repaint, flags, state);
                                // When hit-testing, the first scale painted while Cache is nonzero
                                // becomes the out scale and the loop stops.
                                if (painter.m_hitTesting && layout.Cache != 0) 
                                {
                                    scale = axisScale;
                                    break;
                                }
                            }
                        }
                        if (sections != null) 
                        {
                            foreach (AxisSection axisSection in sections) 
                            {
                                axisSection.Paint(painter, true);
                            }
                        }
                        section = layout.Section;
                        // The original color is restored before the line is drawn. The shared
                        // DrawText is disposed only after its last use.
                        state.Text.Color = originalColor;
                        this.PaintAxisLine(painter, layout, state);
                        state.Text.Dispose();
                    }
				}
                // A hit-test result carrying Choice10 returns here, skipping the title, the
                // repaint merge, hit-testing updates and scale breaks.
                if (painter.m_hitTesting && (layout.Cache & LayoutFlags.Choice10) != 0) 
                {
                    return layout.Cache;
                }
                // The axis's own repaint flags are merged into the caller's.
                repaint = repaint | repaintFlags;
                if ((flags & LayoutFlags.Choice4) != 0) 
                {
                    this.PaintTitle(painter, bounds, layout, highlight);
                }
                // CurrentObject is cleared so later drawing is not attributed to this axis.
                if (gx != null) 
                {
                    gx.CurrentObject = null;
                }
                this.UpdateHitTesting(painter, flags, layout);
                this.PaintScaleBreaks(painter, flags, layout, rects);
                return layout.Cache;
			}
			return LayoutFlags.Choice0;
		}

		private void PaintScaleBreaks(SeriesPainter painter, LayoutFlags flags, AxisLayout layout, Rectangle[] rects) 
		{
			// Nothing is drawn in 3D.
			if (painter.IsFlag(AttributesFlags.Show3D)) 
			{
				return;
			}
			// Without Choice9 in flags, only Choice6 and Choice9 are added to the result.
			if ((flags & LayoutFlags.Choice9) == 0) 
			{
				layout.Cache |= LayoutFlags.Choice6 | LayoutFlags.Choice9;
				return;
			}
			if (scales == null || scales.Count == 1) 
			{
				return;
			}
			// Each adjacent pair of scales gets interlaced grid lines between them. For example,
			// three scales give the pairs (1,0) and (2,1), which is two calls.
			for (int index = 1; index < scales.Count; index++) 
			{
				this.PaintInterlacedGridlines(scales[index], scales[index - 1], layout.IsVisible, painter, layout, rects);
			}
        }
	
		/// <summary>
		/// Draws the axis line along the edge of the plot area the axis stands at (left or right
		/// for a vertical axis, bottom or top for a horizontal one), in the axis line's pen. 3D
		/// charts draw their axes with the walls, so nothing is drawn there.
		/// </summary>
		private void PaintAxisLine(SeriesPainter painter, AxisLayout layout, AxisDrawState state)
		{
			// Nothing is drawn while hit-testing, or when the line is absent or has zero width.
			if (painter.m_hitTesting || painter.IsFlag(AttributesFlags.Show3D) || this.axisLine == null || this.axisLine.Width <= 0)
				return;
			Rectangle plot = painter.m_plotAreaBounds;
			Color color = this.axisLine.Color;
			// An empty line color falls back to the ambient axes-and-gridlines color. Monochrome
			// then forces black, even over a color that was set.
			if (color.IsEmpty)
				color = ((ChartFX.WinForms.Internal.IDisplayAmbient)this.Ambient).GetElementColor(ChartFX.WinForms.Internal.ElementColor.AxesAndGridlines);
			if (painter.IsStyle(ChartStyles.Monochrome))
				color = Color.Black;
			color = painter.ApplyHighlight2(color, layout.Highlight);
			using (Pen pen = this.axisLine.CreatePen(color))
			{
				// When layout.IsVisible is false the line is vertical; otherwise it is horizontal.
				if (!layout.IsVisible)
				{
					// The left plot edge is used if the axis bounds start left of it. For example,
					// bounds.Left 5 and plot.Left 40 give x = 40.
					int x = bounds.Left < plot.Left ? plot.Left : plot.Right;
					painter.m_gx.DrawLine(pen, x, plot.Top, x, plot.Bottom);
				}
				else
				{
					// The bottom edge is used if the bounds start at or below one pixel above it.
					// For example, plot.Bottom 300 and bounds.Top 299 give y = 300.
					int y = bounds.Top >= plot.Bottom - 1 ? plot.Bottom : plot.Top;
					painter.m_gx.DrawLine(pen, plot.Left, y, plot.Right, y);
				}
			}
		}
	}
}
