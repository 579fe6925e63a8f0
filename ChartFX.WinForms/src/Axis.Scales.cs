/*
 * Handles the drawing and hit-testing work for an axis: its highlight colors, its axis line, the
 * placement and painting of its title, section bands and scale areas, and mapping a hit point back
 * to an axis value. Most methods take a SeriesPainter and read its shared state (graphics, 3D
 * engine, scale info, and the hit-testing and measure-only flags), so the same paths serve both
 * painting and hit testing. Hit outcomes are recorded as flags in AxisLayout.Cache or in the
 * hitValue and hitIsAxis fields, which HitTest and LastHitValue read back. Margin offsets and
 * label collections are also adjusted here, and the section and grid-line helpers are disposed and
 * reset to null.
 */
namespace ChartFX.WinForms {
    using ChartFX.WinForms.Internal;
    using ChartFX.WinForms.Internal.Highlight;
    using SysaVo.WinForms.Internal;
    using System;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Drawing;

    public abstract partial class Axis : AxisSectionBase, IRequiresIndex, IDisposable, IPersistable, ILegendItemCollection, IVisualHitTestElement, IScrollBarContainer, IHighlightObject, IChartCommandContext, IUIObjPaint, ITrackableHitTestElement, IPropertyManagerContainer
    {
        /// <summary>
        /// Returns Never at once when the painter's highlight mode is zero, leaving both colors
        /// untouched. Otherwise the state is Normal if the manager says the axis cannot be
        /// highlighted, or the manager's own state if it can. Only a Dimmed state rewrites both ref
        /// colors through DimTextColor, so callers must pass in the colors they are about to draw
        /// with.
        /// </summary>
        private HighlightState GetHighlightState(SeriesPainter painter, ref Color lineColor, ref Color textColor) {
            if (painter.m_modeHighlight == 0)
                return HighlightState.Never;

            bool dimmed = false;
            AxisValue axisValue = new AxisValue(this);
            HighlightState state;
            if (painter.m_highlightManager.CanHighlight(HighlightType.Axis, axisValue) == Highlightable.No) {
                state = HighlightState.Normal;
            } else {
                axisValue.Axis = this;
                state = painter.m_highlightManager.GetState(HighlightType.Axis, axisValue);
                if (state == HighlightState.Dimmed)
                    dimmed = true;
            }

            if (dimmed) {
                textColor = DimColorEffect.DimTextColor(textColor);
                lineColor = DimColorEffect.DimTextColor(lineColor);
            }
            return state;
        }

        /// <summary>
        /// Draws a single line inside rects[layout.ScrollOffset] at depth PageSize. When IsVisible
        /// is set, the line is horizontal at y = PointCount - MaxSizePercent. With Left 10, Right
        /// 200, bottomPadding 2 and endInset 3, it runs from x 12 to x 196. Otherwise it is
        /// vertical at x = PointCount + MaxSizePercent, between the inset top and the padded
        /// bottom.
        /// </summary>
        private void DrawGridLines(SeriesPainter painter, Rectangle[] rects, AxisLayout layout) {
            using (Pen pen = this.axisLine.CreatePen(Color.Empty)) {
                Rectangle rect = rects[layout.ScrollOffset];
                if (layout.IsVisible) {
                    painter.m_engine3D.DrawLine(painter.m_gx, pen,
                        rect.Left + this.bottomPadding, layout.PointCount - layout.MaxSizePercent, layout.PageSize,
                        rect.Right - this.endInset - 1, layout.PointCount - layout.MaxSizePercent, layout.PageSize);
                } else {
                    painter.m_engine3D.DrawLine(painter.m_gx, pen,
                        layout.PointCount + layout.MaxSizePercent, rect.Top + this.endInset + 1, layout.PageSize,
                        layout.PointCount + layout.MaxSizePercent, rect.Bottom - this.bottomPadding, layout.PageSize);
                }
            }
        }

        /// <summary>
        /// Renders custom grid lines only when three conditions hold: the painter is not hit
        /// testing, a grid-line helper exists, and Choice5 is requested. Choice8 is passed on as
        /// the boolean argument, and Choice5 and Choice9 are then recorded in layout.Cache.
        /// </summary>
        private void UpdateHitTesting(SeriesPainter painter, LayoutFlags flags, AxisLayout layout) {
            if (painter.m_hitTesting)
                return;
            if (this.customGridLines == null)
                return;
            if ((flags & LayoutFlags.Choice5) == 0)
                return;

            this.customGridLines.RenderGridLines(painter, this, (flags & LayoutFlags.Choice8) != 0);
            layout.Cache |= LayoutFlags.Choice5 | LayoutFlags.Choice9;
        }

        /// <summary>
        /// Both paths use the same bounds from ComputeLabelBounds. While hit testing, the bounds
        /// are filled black so HitTestCheck can tell whether the point falls on them. On a hit,
        /// Choice11 is set, which HitTest turns into returning the title; with the DetectArea
        /// style, the 0x2000 bit is also cleared.
        /// </summary>
        private void PaintTitle(SeriesPainter painter, Rectangle area, AxisLayout layout, HighlightState state) {
            if (this.title == null)
                return;

            Rectangle rectangle = ComputeLabelBounds(painter, area, layout);
            if (!painter.m_hitTesting) {
                this.title.Paint(painter, (Rectangle[])null, ref rectangle, false, state);
                return;
            }

            painter.m_gx.PaintRectangle(Brushes.Black, (Pen)null, rectangle);
            if (!painter.HitTestCheck())
                return;

            layout.Cache |= LayoutFlags.Choice11;
            if ((this.styles & AxisStyles.DetectArea) != 0)
                layout.Cache &= ~(LayoutFlags)0x2000;
        }

        /// <summary>
        /// The rectangle arrives by value, so the caller's copy is never changed. A staggered
        /// layout first shifts it right and up by the 3D projection waste.
        /// </summary>
        private static Rectangle ComputeLabelBounds(SeriesPainter painter, Rectangle rect, AxisLayout layout) {
            ScaleInfoBase scaleInfo = painter.m_scaleInfo;
            if (layout.IsStaggered)
                rect.Offset(scaleInfo.m_3DProyectionWaste, -scaleInfo.m_3DProyectionWaste);

            // Horizontal case: the strip is Level pixels high. Staggered layouts move it down by
            // Spacing; otherwise it is bottom-aligned. With Bottom 100, Level 20 and Spacing 4, Y
            // becomes 77.
            if (layout.IsVisible) {
                if (layout.IsStaggered)
                    rect.Y += layout.Spacing;
                else
                    rect.Y = rect.Bottom - layout.Level - layout.Spacing + 1;
                rect.Height = layout.Level;
                return rect;
            }

            // In 3D, the top and bottom of the strip's edge are projected at depth PageSize.
            // Screen Y and height come from the projected points, and X is derived from the
            // projected top X, so the strip follows the projected axis rather than the flat
            // rectangle.
            if (painter.IsFlag(AttributesFlags.Show3D)) {
                int width = rect.Width;
                rect.Width = layout.Level;
                Point3D top;
                Point3D bottom;
                Point topPoint;
                Point bottomPoint;
                if (layout.IsStaggered) {
                    rect.X = layout.PointCount;
                    top = new Point3D(rect.X, rect.Y, layout.PageSize);
                    bottom = new Point3D(rect.X, rect.Bottom, layout.PageSize);
                    topPoint = painter.m_engine3D.Project(ref top);
                    bottomPoint = painter.m_engine3D.Project(ref bottom);
                    rect.X = topPoint.X + width - rect.Width;
                } else {
                    rect.X = layout.PointCount - width;
                    top = new Point3D(rect.X + width, rect.Y, layout.PageSize);
                    bottom = new Point3D(rect.X + width, rect.Bottom, layout.PageSize);
                    topPoint = painter.m_engine3D.Project(ref top);
                    bottomPoint = painter.m_engine3D.Project(ref bottom);
                    rect.X = topPoint.X - width;
                }
                rect.Y = topPoint.Y;
                rect.Height = bottomPoint.Y - topPoint.Y;
            }

            // Both the 2D and 3D vertical cases finish here. Staggered layouts put the strip
            // against the right edge, with Right 50, Level 10 and Spacing 2 giving X 39; otherwise
            // the strip moves right by Spacing. Its width is always Level.
            if (layout.IsStaggered)
                rect.X = rect.Right - layout.Level - layout.Spacing + 1;
            else
                rect.X += layout.Spacing;
            rect.Width = layout.Level;
            return rect;
        }

        private void DockTitle(ScaleInfoBase scaleInfo) {
            if (this.title == null)
                return;

            // Option4 is cleared before Dock is changed and set again afterwards. A reversed
            // position docks the title at Top or Right, otherwise at Bottom or Left, with an
            // orientation match picking the first of each pair.
            this.title.Flags &= ~DisplayFlags.Option4;
            if (this.IsPositionReversed(scaleInfo))
                this.title.Dock = this.IsOrientationMatch(scaleInfo) ? DockArea.Top : DockArea.Right;
            else
                this.title.Dock = this.IsOrientationMatch(scaleInfo) ? DockArea.Bottom : DockArea.Left;
            this.title.Flags |= DisplayFlags.Option4;
        }

        /// <summary>
        /// Does nothing when there are no sections or the painter is only measuring. For each
        /// section, only the first highlight state from GetHighlightStates is passed to PaintBand.
        /// </summary>
        internal void ProcessSections(SeriesPainter painter) {
            if (this.sections == null)
                return;
            if (painter.m_measureOnly)
                return;

            foreach (AxisSection section in this.sections) {
                HighlightState state;
                HighlightState labelState;
                section.GetHighlightStates(painter, out state, out labelState);
                section.PaintBand(painter, this, state);
            }
        }

        /// <summary>
        /// The waste at each end is the pixel gap the scale already leaves between the data range
        /// and the axis range, floored at zero. It is subtracted from the requested space, and the
        /// result is also floored at zero. Only margins that are zero or negative are overwritten,
        /// with the negated result. With start 10 and waste 4, a marginFromMin of 0 becomes -6 and
        /// the method returns true. Positive margins are kept as they are.
        /// </summary>
        internal bool UpdateScaleOffsets(ScaleInfoBase scaleInfo, int start, int end) {
            bool changed = false;
            this.GetSign(scaleInfo);
            int startWaste = Math.Max(this.FirstScale.GetOffset(this.dataMin) - this.FirstScale.GetOffset(this.minValue), 0);
            int endWaste = Math.Max(this.LastScale.GetOffset(this.maxValue) - this.LastScale.GetOffset(this.dataMax), 0);
            start = Math.Max(start - startWaste, 0);
            end = Math.Max(end - endWaste, 0);

            if (this.marginFromMin <= 0 && -this.marginFromMin != start) {
                this.marginFromMin = -start;
                changed = true;
            }

            if (this.marginFromMax <= 0 && -this.marginFromMax != end) {
                this.marginFromMax = -end;
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Conditional("SERVER") means calls to this method are compiled only when the SERVER
        /// symbol is defined.
        /// </summary>
        [Conditional("SERVER")]
        private void PaintScales(SeriesPainter painter, Rectangle[] rects, AxisLayout layout) {
            IGraphicsEx gx = painter.m_gx;
            int bottom = this.bounds.Y + this.bounds.Height;

            // Scales are stacked upward from the bottom of bounds, each taking its Proportion of
            // the height, truncated. With Y 0, Height 200 and proportions 0.25 then 0.75, the
            // first area is Y 150 with height 50 and the second is Y 0 with height 150. Each area
            // is filled transparent while CurrentObject is that scale.
            foreach (AxisScale scale in this.Scales) {
                gx.CurrentObject = scale;
                Rectangle rect = this.bounds;
                rect.Height = (int)(this.bounds.Height * scale.Proportion);
                bottom -= rect.Height;
                rect.Y = bottom;
                if (painter.IsFlag(AttributesFlags.Show3D)) {
                    Point3D[] points = new Point3D[4];
                    points[0] = new Point3D(rect.X, rect.Y, layout.PageSize);
                    points[1] = new Point3D(rect.Right, rect.Y, layout.PageSize);
                    points[2] = new Point3D(rect.Right, rect.Bottom, layout.PageSize);
                    points[3] = new Point3D(rect.X, rect.Bottom, layout.PageSize);
                    painter.m_engine3D.Polygon3D(painter.m_gx, points, 4, Brushes.Transparent, null);
                } else {
                    gx.PaintRectangle(Brushes.Transparent, (Pen)null, rect);
                }
            }
            gx.CurrentObject = null;

            if (this.sections != null) {
                foreach (AxisSection section in this.sections)
                    section.Paint(painter, false);
            }

            // The scroll bar is painted into rects[4] only for layouts marked IsMainAxis2.
            if (layout.IsMainAxis2) {
                gx.CurrentObject = this;
                this.PaintScrollBar(painter, rects[4], layout);
                gx.CurrentObject = null;
            }
        }

        /// <summary>
        /// hitIsAxis is reset on every call. gridLinesOnly hands the whole test to the grid-line
        /// helper. Otherwise PaintOrHitTest runs, and its result flags are checked in order:
        /// Choice10 (a value hit), Choice11 (the title), then Choice12 (the axis itself).
        /// </summary>
        internal IHitTestElement HitTest(SeriesPainter painter, int x, int y, Rectangle[] rects, ref RepaintFlags repaintFlags, bool gridLinesOnly) {
            this.hitIsAxis = false;
            if (gridLinesOnly) {
                if (this.customGridLines == null)
                    return null;
                return this.customGridLines.HitTest(painter, this, false);
            }

            AxisSection section;
            AxisScale hitScale;
            LayoutFlags flags = this.PaintOrHitTest(painter, rects, ref repaintFlags,
                LayoutFlags.Choice1 | LayoutFlags.Choice2 | LayoutFlags.Choice3 | LayoutFlags.Choice4 | LayoutFlags.Choice5 | LayoutFlags.Choice8,
                out section, out hitScale);

            if ((flags & LayoutFlags.Choice10) != 0) {
                // The x coordinate is used when the orientation matches, otherwise y. When labels
                // are drawn, the converted value is shifted down by half a unit.
                int offset = this.IsOrientationMatch(painter.m_scaleInfo) ? x : y;
                AxisScale scale;
                double value = this.OffsetToValue(Ambient.ScaleInfo, offset, out scale);
                if (this.ShouldDrawLabels(painter.m_scaleInfo.m_useXData))
                    value -= 0.5;

                // Uses CurrentStep when the minor step is automatic, otherwise CurrentMinorStep.
                double step = scale.IsAutoMinorStep ? scale.CurrentStep : scale.CurrentMinorStep;
                // The value is snapped down to a whole step counted from minValue, and the snap is
                // kept only if it maps back to exactly the hit pixel. With minValue 0, step 10 and
                // value 23.7, the cast gives 2, so the candidate is 20. The int cast truncates
                // toward zero, so values below minValue move up toward it.
                double snapped = (int)((value - this.minValue) / step);
                snapped *= step;
                snapped += this.minValue;
                if (this.ValueToAbsolute(painter.m_scaleInfo, scale, snapped) == offset)
                    value = snapped;

                this.hitValue = value;
                // The axis stands for its scales and sections in hit testing.
                return this;
            }

            if ((flags & LayoutFlags.Choice11) != 0)
                return this.title;

            if ((flags & LayoutFlags.Choice12) != 0) {
                this.hitIsAxis = true;
                return this;
            }
            return null;
        }

        /// <summary>
        /// Holds the value stored by the latest value hit in HitTest; other hit outcomes leave it
        /// unchanged.
        /// </summary>
        internal double LastHitValue {
            get {
                return this.hitValue;
            }
        }

        /// <summary>
        /// Swaps the collections. The caller's collections become this axis's labels, and the
        /// caller gets back the previous Labels and KeyLabels, which are null if they are not a
        /// LabelCollection.
        /// </summary>
        internal void SetLabelCollections(ref LabelCollection labelList, ref LabelCollection keyLabelList) {
            LabelCollection newLabels = labelList;
            LabelCollection newKeyLabels = keyLabelList;
            labelList = this.Labels as LabelCollection;
            keyLabelList = this.KeyLabels as LabelCollection;
            this.labels = newLabels;
            this.keyLabels = newKeyLabels;
        }

        /// <summary>
        /// Nulling after Dispose makes repeated calls do nothing and lets the null checks in
        /// ProcessSections and PaintScales skip sections.
        /// </summary>
        internal void DisposeSections() {
            if (this.sections != null) {
                ((IDisposable)this.sections).Dispose();
                this.sections = null;
            }
        }

        /// <summary>
        /// Nulling the helper makes UpdateHitTesting skip rendering and makes a gridLinesOnly
        /// HitTest return null.
        /// </summary>
        internal void DisposeHitHelper() {
            if (this.customGridLines != null) {
                ((IDisposable)this.customGridLines).Dispose();
                this.customGridLines = null;
            }
        }

        /// <summary>
        /// Both collections are cleared before being dropped. Then a repaint is requested, and the
        /// main X axis also asks for legend box, layout recalculation and command updates.
        /// </summary>
        internal void InvalidateLabels() {
            if (this.labels != null) {
                this.labels.Clear();
                this.labels = null;
            }
            if (this.keyLabels != null) {
                this.keyLabels.Clear();
                this.keyLabels = null;
            }

            RepaintFlags repaintFlags = RepaintFlags.Invalidate;
            if (this.IsMainXAxis)
                repaintFlags |= RepaintFlags.LegendBox | RepaintFlags.RecalcLayout | RepaintFlags.CommandsOther;
            this.Repaint(repaintFlags);
        }

        internal int PickFirst(int first, int second) {
            return first;
        }

        internal ChartFX.WinForms.Internal.AttributesBase GetAttributes(ChartFX.WinForms.Internal.AttributesBase attributes) {
            return null;
        }
    }
}
