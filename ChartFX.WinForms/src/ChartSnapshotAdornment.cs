/*
 * Shows a static bitmap snapshot of the chart instead of live chart painting. Attaching exports
 * the chart with legend and data grid hidden, and after attaching every dock bar is moved off the
 * frame and the no-chart paint style is set. Drawing fills the area with the adornment's back
 * color and paints the cached image. Detaching puts the bars back and toggles the style off.
 */
using System.Drawing;
using System.Collections.Generic;

using SysaVo.WinForms.Internal;

using ChartFX.WinForms.Adornments.Internal;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms
{
    internal sealed class ChartSnapshotAdornment : AdornmentBase
    {
        public ChartSnapshotAdornment(Chart chart) : base(chart) { }

        protected override void ReleaseResources() { _bitCache.Dispose(); }

        protected override void OnAttaching()
        {
            bool showLegend = chart.LegendBox.Visible;
            bool showLabels = chart.DataGrid.Visible;
            Size crtSize = chart.Size;
            bool showTB = chart.ToolBar.Visible;

            // Hiding these two before export keeps them out of the snapshot; their earlier
            // visibility is restored right after.
            chart.LegendBox.Visible = false;
            chart.DataGrid.Visible = false;

            _bitCache = chart.ExportBitmap(null);

            chart.LegendBox.Visible = showLegend;
            chart.DataGrid.Visible = showLabels;
        }

        protected override AdornmentFlags DrawItem(AdornmentItem adornment, IGraphicsEx iegx, ref Rectangle rect, ref AdornmentInfo aii, ref PaintInfo pi)
        {
            Point point = new Point(0, 0);
            Color backColor = aii.clrBack;

            SolidBrush brush = new SolidBrush(backColor);

            iegx.CurrentObject = this;
            iegx.PaintRectangle(brush, null, rect);
            iegx.CurrentObject = null;

            brush.Dispose();

            // The image is drawn at the origin at a fixed 120x80 size, whatever the size of rect.
            iegx.DrawImage(_bitCache, new RectangleF(0, 0, 120, 80));

            return AdornmentFlags.Paint;
        }

        protected override void OnAttached(DockableFrame frame)
        {
            base.OnAttached(frame);

            if (DockBars == null)
            {
                DockBars = new List<IDockableBar>();
            }

            // detach all the bars
            foreach (Internal.IDockableBar bar in frame.Bars)
            {
                DockBars.Add(bar);
            }

            // Bars are copied first and removed in a second pass, so frame.Bars is not changed
            // while it is being enumerated.
            foreach (Internal.IDockableBar bar in DockBars)
            {
                // remove bar
                frame.RemoveBar(bar);
            }

            chart.ExtraStyle |= ChartStyles.PaintNoChart;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (DockBars != null)
            {
                // recover all the bars
                foreach (IDockableBar bar in DockBars)
                {
                    frame.AddBar(bar, true);
                }

                // Clearing the list lets a later attach start from an empty list.
                DockBars.Clear();

                // XOR undoes the OR from OnAttached as long as the flag is still set.
                chart.ExtraStyle ^= ChartStyles.PaintNoChart;
            }
        }

        private Bitmap _bitCache;
        private List<IDockableBar> DockBars;
    }
}
