/*
 * Handles mouse input, bar events, sizing, hit testing, context menus and painting for the data
 * grid bar. A left press on the bodyTarget or columnCursor scroll bar stores it in scrollBar,
 * which then gets Track on each move and EndTrack on left release or cancel. While nothing is
 * being dragged and columnCursor.CursorIndex is -1, moves, releases, enters and leaves go to
 * highlightAttributes. The layoutDirty flag is shared: several bar events and header painting set
 * it, and sizing and painting recompute the layout while it is set. HitTest stores hitPoint, which
 * later decides HitType, Context, the command menu and how commands are routed.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using SysaVo.WinForms;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Adornments;
using ChartFX.WinForms.Adornments.Internal;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;


namespace ChartFX.WinForms
{
    public sealed partial class DataGrid : DockableBar, IPropertyManagerContainer, 
        IRequiresAmbient, IHitTestElement, IScrollBarContainer, IChartCommandContext, IHighlightSource, IHighlightListener, IDockableBarMouse, IHitTest
    {
        // paint flags that ask for the headers to be drawn
        const PaintBar ClientPaintMask = (PaintBar)0x3000;
        // smoothing bits that are turned off while the grid is painted
        const SmoothFlags TextSmoothMask = (SmoothFlags)3;
        // first of the dock position commands
        const int DockCommandBase = 29517;
        // command shown at the end of the series menu
        const int DataGridCommandId = 29600;

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            // Focus is taken before the readOnly check, so a read-only grid still gets focus on a
            // left double click.
            if (e.Button != MouseButtons.Left) return;
            ambient.SetFocus();
            if (readOnly) return;
            if (isArmed == false) return;
            // HitTestCell writes straight into both cursor indexes through out parameters, so they
            // are overwritten even when the point misses a cell.
            if (HitTestCell(e.Location, out columnCursor.CursorIndex, out bodyTarget.CursorIndex) == false) return;
            // The data area is repainted only when editing actually began.
            if (BeginEdit() == false) return;
            ((IDisplayAmbient)ambient).Repaint(dataBounds);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            ambient.SetFocus();
            if (bodyTarget.ScrollBar != null)
            {
                // The body scroll bar is tested first, and the early return means the column
                // scroll bar is never tested when both are hit.
                if (bodyTarget.ScrollBar.IsHit(e.X, e.Y)) {
                    scrollBar = bodyTarget.ScrollBar;
                    scrollBar.BeginTrack(e.X, e.Y);
                    ((IDisplayAmbient)ambient).Repaint(dataBounds);
                    return;
                }
            }
            // A press that hits neither scroll bar only sets focus.
            if (columnCursor.ScrollBar != null)
            {
                if (columnCursor.ScrollBar.IsHit(e.X, e.Y)) {
                    scrollBar = columnCursor.ScrollBar;
                    scrollBar.BeginTrack(e.X, e.Y);
                    ((IDisplayAmbient)ambient).Repaint(dataBounds);
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs mouseArgs)
        {
            // While a scroll bar is being dragged, every move goes to it and no highlighting
            // happens.
            if (scrollBar != null) {
                scrollBar.Track(mouseArgs.X, mouseArgs.Y);
                ((IDisplayAmbient)ambient).Repaint(dataBounds);
            }
            else
            {
                if (columnCursor.CursorIndex == -1) {
                    highlightAttributes.OnMouseMove(mouseArgs, (IHighlightSource)this);
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs mouseArgs)
        {
            if (mouseArgs.Button == MouseButtons.Left) {
                // scrollBar is cleared before the highlight call so later moves go back to
                // highlighting.
                if (scrollBar != null) {
                    scrollBar.EndTrack();
                    scrollBar = null;
                    ((IDisplayAmbient)ambient).Repaint(dataBounds);
                }
                if (columnCursor.CursorIndex == -1) {
                    highlightAttributes.OnMouseUp(mouseArgs, (IHighlightSource)this);
                }
            }
        }

        protected override void OnMouseLeave()
        {
            // Leaving during a drag leaves the highlight figure as it is.
            if (scrollBar == null)
            {
                if (columnCursor.CursorIndex == -1) {
                    highlightAttributes.UpdateHighlightFigure((IHighlightSource)this);
                }
            }
        }

        protected override void OnMouseEnter()
        {
            if (columnCursor.CursorIndex == -1) {
                highlightAttributes.SetHighlightFigure((IHighlightSource)this);
            }
        }

        protected override void OnCancel()
        {
            // Cancel ends tracking but, unlike mouse up, does not repaint.
            if (scrollBar != null) {
                scrollBar.EndTrack();
                scrollBar = null;
            }
        }

        protected override int OnBarEvent(BarEvent barEvent, object param)
        {
            // Every event returns 0.
            switch (barEvent) {
                case ChartFX.WinForms.Internal.BarEvent.Init:
                    ApplyLayout();
                    break;
                case ChartFX.WinForms.Internal.BarEvent.ChangeClient:
                    // The parameter is a bool here; only true marks the layout dirty.
                    if ((bool)param)
                        layoutDirty = true;
                    break;
                case ChartFX.WinForms.Internal.BarEvent.PrepareGraphics:
                    if (ambient != null)
                        ambient.PrepareGraphics(param as IGraphicsEx);
                    break;
                case ChartFX.WinForms.Internal.BarEvent.BestSize: {
                    BarBestSize bestSize = (BarBestSize)param;
                    bool horizontal = AdornmentUtils.IsHorizontal(bestSize.nDockPos);
                    bool vertical = AdornmentUtils.IsVertical(bestSize.nDockPos);
                    int totalWidth = bestSize.rTotal.Width;
                    int totalHeight = bestSize.rTotal.Height;
                    // The dock rectangle is scaled by maxSizePercent, e.g. 600x400 at 50 gives
                    // 300x200; 0 leaves it unscaled.
                    if (maxSizePercent != 0) {
                        totalWidth = totalWidth * maxSizePercent / 100;
                        totalHeight = totalHeight * maxSizePercent / 100;
                    }
                    Rectangle avail;
                    // Horizontal docking takes the available width and the capped height, vertical
                    // docking the capped width and the available height, and anything else takes
                    // both available sizes.
                    if (horizontal) {
                        avail = new Rectangle(0, 0, bestSize.sizeAvail.Width, totalHeight);
                    } else if (vertical) {
                        avail = new Rectangle(0, 0, totalWidth, bestSize.sizeAvail.Height);
                    } else {
                        avail = new Rectangle(0, 0, bestSize.sizeAvail.Width, bestSize.sizeAvail.Height);
                    }
                    UpdateLayout(bestSize.Graphics, ref avail, bestSize.printing);
                    bestSize.size = CalculateSize();
                    // 8 pixels are added to height when CanAdvanceHorizontal is true and to width
                    // when CanAdvanceVertical is true, the same pairing
                    // GetCompactDisplaySizeAndLayout uses.
                    if (CanAdvanceHorizontal()) {
                        bestSize.size.Height += 8;
                    }
                    if (CanAdvanceVertical()) {
                        bestSize.size.Width += 8;
                    }
                    // Marking the layout dirty makes the next paint or size query recompute it
                    // instead of keeping the one measured for this trial rectangle.
                    layoutDirty = true;
                } break;
                case ChartFX.WinForms.Internal.BarEvent.SizeChanged:
                    layoutDirty = true;
                    // The parameter is an int here; a nonzero value also repaints the grid.
                    if ((int)param != 0)
                        RepaintGrid();
                    break;
                case ChartFX.WinForms.Internal.BarEvent.VisibleChanged:
                    if (highlightAttributes != null)
                        highlightAttributes.SetVisible((bool)param);
                    Repaint2(RepaintFlags.CommandsOther);
                    break;
                default:
                    break;
            }
            return 0;
        }

        protected override Size GetCompactDisplaySizeAndLayout(IGraphicsEx gx, Rectangle r, out ContentLayout layout)
        {
            // The layout is recomputed only when dirty; otherwise the stored contentLayout is
            // returned with a size from the current counts.
            if (layoutDirty)
            {
                UpdateLayout(gx, ref r, false);
            }
            Size size = CalculateSize();
            if (CanAdvanceVertical())
            {
                size.Width += 8;
            }
            if (CanAdvanceHorizontal())
            {
                size.Height += 8;
            }
            layout = contentLayout;
            return size;
        }

        protected override bool PaintClient(PaintBar paint, ref PaintInfo paintInfo)
        {
            // Headers are drawn when any bit of ClientPaintMask is set in the paint flags.
            bool drawHeaders = ((paint & ClientPaintMask) != 0);
            SeriesPainter paintLgd = new SeriesPainter(ambient as Chart, paintInfo.gx, paintInfo.paintBar);
            paintLgd.SetupPaintRange(false);
            // Layout is recalculated before painting only when it is dirty.
            if (layoutDirty) {
                CalculateLayout(paintInfo.gx, ref paintInfo.rClient, drawHeaders, ref paintInfo.rMain);
            }
            PaintContent(paintLgd, paintInfo.rClient, drawHeaders);
            paintLgd.ReleasePaintResources();
            // Always reports that the client area was painted.
            return true;
        }

        Size CalculateSize()
        {
            // Width is the fixed part in columnCursor.Size plus one cellWidth2 per bodyTarget.VisibleCount
            // column and 1 for the closing grid line, e.g. 40 + 30*3 + 1 = 131.
            int width = columnCursor.Size + cellWidth2 * bodyTarget.VisibleCount + 1;
            // One extra row is counted for the header, e.g. rowHeight 18, 4 visible rows and the
            // header shown gives 18*5 = 90, then 91 with the closing line.
            int height = (showHeader) ? (rowHeight * (columnCursor.VisibleCount + 1)) : (rowHeight * columnCursor.VisibleCount);
            return new Size(width, height + 1);
        }

        #region IHitTest Members

        IHitTestElement IHitTest.HitTest(Point point)
        {
            int series, point2;
            // The hit result is ignored; the out values go to ComputeLabelBounds even on a miss.
            HitTestCell(point, out series, out point2);
            int series2, point3;
            ComputeLabelBounds(series, point2, out series2, out point3);
            hitPoint = new SeriesPointIndex(series2, point3);
            // hitPoint becomes null when no series is resolved, which makes HitType report
            // Background.
            if (hitPoint.SeriesInternal == null || hitPoint.series < 0)
            {
                hitPoint = null;
            }
            // The grid always returns itself, so it claims every point it is asked about and
            // HitType tells a cell from background.
            return this;
        }

        #endregion
        #region IHitTestElement Members

        HitType IHitTestElement.HitType
        {
            get
            {
                return hitPoint == null ? HitType.Background : HitType.DataGrid;
            }
        }

        object IHitTestElement.Context
        {
            get
            {
                return hitPoint;
            }
        }

        #endregion
        #region ICommandContext Members

        int ICommandContext.GetCommandMenu(out string name)
        {
            // With a hit point the menu is built for that series.
            if (hitPoint != null)
            {
                return BuildSeriesCommandMenu(hitPoint.series, out name);
            }
            name = Chart.GetResourceString("MenuTitleDataGrid");
            // The dock command id is DockCommandBase plus the numeric Dock value, e.g. a value of
            // 2 gives 29519; that command is checked before the grid menu id is returned.
            CommandId cmdId = (CommandId)(DockCommandBase + (int)Dock);
            ICommand cmd = ambient.GetCommand(cmdId);
            cmd.Checked = true;
            return DataGridCommandId;
        }

        internal int BuildSeriesCommandMenu(int series, out string name)
        {
            Command legendBoxData = (Command)ambient.GetCommand(CommandId.LegendBoxSeries);
            // Sub-commands are removed from the end so removal does not shift the indexes still to
            // be visited.
            for (int i = legendBoxData.SubCommands.Count - 1; i >= 0; i--)
            {
                legendBoxData.SubCommands.RemoveAt(i);
            }
            ICommand seriesCommand = ambient.GetCommand(CommandId.Series);
            ambient.GetCommand(CommandId.LegendBoxEdit).Text = Chart.GetResourceString("MenuTitleDataGrid");
            // The grid command is added first, so it heads the menu before the series entries.
            legendBoxData.SubCommands.Add(DataGridCommandId);
            // Point -1 makes the element stand for the whole series; its GetCommandMenu call
            // supplies the menu name.
            PointHitElement element = new PointHitElement((Chart)ambient, series, -1, false, false);
            ((ICommandContext)element).GetCommandMenu(out name);
            // The series sub-commands are copied after the element's GetCommandMenu call.
            foreach (int id in (IEnumerable)seriesCommand.SubCommands)
            {
                legendBoxData.SubCommands.Add(id);
            }
            // The returned id is that of the LegendBoxSeries command whose sub-commands were just
            // rebuilt.
            return legendBoxData.ID;
        }

        void ICommandContext.OnCommandEvent(object sender, global::SysaVo.WinForms.Internal.CommandsEventArgs args, ref bool bRepeat)
        {
            CommandId id = (CommandId)args.nID;
            // For ToolLeft, nID2 holds the dock area to move the grid to.
            if (id == CommandId.ToolLeft)
            {
                Dock = (DockArea)args.nID2;
                return;
            }
            // Without a hit point, bContinue is set so the command is passed on instead of handled
            // here.
            if (hitPoint == null) {
                args.bContinue = true;
                return;
            }
            SeriesPointIndex idx = hitPoint;
            // Commands for a hit cell are forwarded to a point element built from the stored
            // series and point.
            PointHitElement c = new PointHitElement((Chart)this.Ambient, idx.series, idx.point, false, false);
            ((ICommandContext)c).OnCommandEvent(sender, args, ref bRepeat);
        }

        #endregion
        #region IHotSpot Members

        string IHotSpot.ID
        {
            get
            {
                // ID comes from GetId, while Title and Link are always null.
                return GetId();
            }
        }

        string IHotSpot.Title
        {
            get
            {
                return null;
            }
        }

        ILink IHotSpot.Link
        {
            get
            {
                return null;
            }
        }

        #endregion
        #region Class Methods

        void PaintContent(SeriesPainter paintLgd, Rectangle r, bool drawHeaders)
        {
            // calculate the layout
            EnsureLayout(r);
            // store the graphics
            IGraphicsEx gx = paintLgd.m_gx;
            // get the paint attributes for the grid
            paintLgd.m_flags |= PaintMarkFlags.NoHighlightAttr;
            PaintBackground(paintLgd);
            // setup the paint params
            GridPaintContext paintGrid = new GridPaintContext(this, paintLgd, gx);
            SmoothFlags oldSmooth = gx.Smooth;
            // The TextSmoothMask bits are cleared for all grid drawing and the old value is
            // restored after the data cells, before the context is disposed.
            gx.Smooth = oldSmooth & (~TextSmoothMask);

            // The order layers the drawing: bands first, then legend rows, the optional header,
            // and data cells last on top.
            PaintRowBands(paintLgd.m_gx, ref paintGrid);
            PaintColumnBands(paintLgd.m_gx, ref paintGrid);
            PaintLegendRows(paintLgd, ref paintGrid);

            if (showHeader)
                PaintHeaderCells(paintLgd, ref paintGrid);

            PaintDataCells(ref paintGrid);

            // restore the graphics
            gx.Smooth = oldSmooth;
            // free the paint params
            paintGrid.Dispose2();

            // When headers are requested, the layout is marked dirty and the PaintContent(gx)
            // overload is skipped.
            if (drawHeaders)
            {
                layoutDirty = true;
                return;
            }
            PaintContent(gx);
        }

        void PaintBackground(SeriesPainter paintLgd)
        {
            // In monochrome style only a black line along the top of the data area is drawn, with
            // no fills.
            if (paintLgd.IsStyle(ChartStyles.Monochrome))
            {
                paintLgd.m_gx.DrawLine(Pens.Black, bodyBounds.X, dataBounds.Y, bodyBounds.Right, dataBounds.Y);
                return;
            }
            Brush br;
            // The header band is one rowHeight tall at the top of the data area.
            if (showHeader)
            {
                br = new SolidBrush(BackColorHeader);
                Rectangle rect = new Rectangle(bodyBounds.X, dataBounds.Y, bodyBounds.Width, rowHeight);
                paintLgd.m_gx.PaintRectangle(br, null, rect);
                br.Dispose();
            }
            br = new SolidBrush(BackColorData);
            // The data fill is widened by columnCursor.Size so that it also covers the fixed leading
            // part.
            paintLgd.m_gx.PaintRectangle(br, null, dataBounds.X, bodyBounds.Y, bodyBounds.Width + columnCursor.Size, bodyBounds.Height);
            // Each brush is disposed right after its single fill.
            br.Dispose();
        }


        #endregion
    }
}
