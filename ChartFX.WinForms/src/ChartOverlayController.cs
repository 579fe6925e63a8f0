/*
 * Draws two mouse-driven overlays on a chart: a zoom box that follows a drag and, on release,
 * zooms the axes to that box, and a crosshair that follows the pointer and can show axis values in
 * a tooltip. Each constructor reads bounds, a grid-line color and style flags from the controller
 * once. The tracking methods update the rectangle or the current point and request an overlay
 * repaint, and Paint draws from that state. Both items report DrawingAsOverlay as true and ignore
 * writes to it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
  internal sealed partial class ChartOverlayController : IHitTest, IHighlightSource, IVisualHitTestElement, IDockableBarMouse, IDisposable, IMacroExpander
  {
    private sealed partial class ZoomOverlayItem : OverlayItemBase, IOverlayItem
    {
      public ZoomOverlayItem(ChartOverlayController ca) : base()
      {
        // With the centered zoom style, the box grows evenly around the press point instead of
        // from one corner.
        this.centered = ca.chart.HasStyle(ChartStyles.CenteredZoom);
        this.plotArea = ca.scaleInfo.m_plotAreaBounds;
        this.color = ((IDisplayAmbient)ca.ambient).GetElementColor(ElementColor.CustomGridLines);
        this.controller = ca;
      }

      [global::System.Runtime.CompilerServices.SpecialName]
      public override HitType GetHitType()
      {
        return HitType.Zoom;
      }

      public override UITrackDirection StartTrack(int dj, int dk)
      {
        base.BeginMouseTrack(dj, dk);
        // The box starts empty at the press point, and no resize direction is returned.
        this.zoomRectangle = new Rectangle(dj, dk, 0, 0);
        return UITrackDirection.None;
      }

      public override void ResizeTrack(int dh, int di)
      {
        base.MouseTracking(dh, di);
        this.controller.StopTooltipTracking();
        // The pointer position becomes an offset from the press point.
        dh = dh - base.GetStartPoint().X;
        di = di - base.GetStartPoint().Y;
        // Holding Shift gives both offsets the value, sign included, of the one with the smaller
        // magnitude. For example, dh=30 and di=-10 both become -10.
        if ((Control.ModifierKeys & Keys.Shift) != 0)
        {
          if (Math.Abs(dh) >= Math.Abs(di))
          {
            dh = di;
          }
          else
          {
            di = dh;
          }
        }

        if (this.centered)
        {
          dh = Math.Abs(dh);
          di = Math.Abs(di);
          // Start (100,100) with offsets (-20,15) gives (80,85,40,30).
          this.zoomRectangle = new Rectangle(base.GetStartPoint().X - dh, base.GetStartPoint().Y - di, dh * 2, di * 2);
        }
        else
        {
          // A drag up or left moves the origin back so the width and height stay positive. Start
          // (100,100) with offsets (-20,15) gives (80,100,20,15).
          this.zoomRectangle = new Rectangle(dh < 0 ? base.GetStartPoint().X + dh : base.GetStartPoint().X, di < 0 ? base.GetStartPoint().Y + di : base.GetStartPoint().Y, Math.Abs(dh), Math.Abs(di));
        }

        // The box is clipped to the plot area. If they do not overlap, the box becomes empty.
        this.zoomRectangle.Intersect(this.plotArea);
        this.controller.chart.Repaint(RepaintFlags.OverlayItems);
      }

      public override void EndTrack(int dh, int di)
      {
        base.EndMouseTrack(dh, di);
        // A click with no movement leaves the zoom unchanged.
        if (!base.GetStartPoint().Equals(base.GetCurrentPoint()))
        {
          // The zoom receives the corner coordinates (left, top, right, bottom), not a width and
          // height.
          this.controller.chart.ZoomAxes(this.zoomRectangle.X, this.zoomRectangle.Y, this.zoomRectangle.Right, this.zoomRectangle.Bottom);
        }
      }

      public void Paint(IGraphicsEx edr)
      {
        Pen pen = new Pen(this.color);
        try
        {
          edr.PaintRectangle(null, pen, this.zoomRectangle);
        }
        finally
        {
          if (pen != null)
          {
            ((IDisposable)pen).Dispose();
          }
        }
      }

      bool IOverlayItem.DrawingAsOverlay
      {
        get
        {
          return true;
        }

        set
        {
        }
      }
    }

    private sealed partial class CrosshairOverlayItem : OverlayItemBase, IOverlayItem
    {
      public CrosshairOverlayItem(ChartOverlayController ca) : base()
      {
        this.controller = ca;
        this.color = ((IDisplayAmbient)ca.ambient).GetElementColor(ElementColor.CustomGridLines);
        this.chartArea = ca.scaleInfo.m_chartAreaBounds;
        this.showValues = ca.chart.ToolTips;
      }

      [global::System.Runtime.CompilerServices.SpecialName]
      public override HitType GetHitType()
      {
        return HitType.Crosshair;
      }

      public override void UpdateToolTip(int x, int y)
      {
        base.MouseTracking(x, y);
        // showValues is fixed at construction from the chart's ToolTips setting.
        if (this.showValues)
        {
          if (this.controller.scaleInfo.m_horizontalChart)
          {
            // On horizontal charts the pixel axes are exchanged before conversion. The swapped
            // values are also used in the chart-area check below.
            BorderColors.Swap(ref x, ref y);
          }

          string s = string.Format(this.controller.chart.Culture, "{0}, {1}", this.controller.chart.AxisX.GetEffectiveFormat().FormatNumber(this.controller.chart.AxisX.PixelToValue(x)), this.controller.chart.AxisY.GetEffectiveFormat().FormatNumber(this.controller.chart.AxisY.PixelToValue(y)));
          // With the GetTipDrag style, an OnGetTip handler can replace the formatted text.
          if (this.controller.chart.HasStyle(ChartStyles.GetTipDrag))
          {
            GetTipEventArgs gtea = new GetTipEventArgs(this, s);
            this.controller.chart.OnGetTip(gtea);
            s = gtea.Text;
          }

          // The tooltip appears only inside the chart area, but the overlay is repainted on every
          // move.
          if (this.chartArea.Contains(x, y))
          {
            this.controller.ShowTooltip(s);
          }
        }

        this.controller.chart.Repaint(RepaintFlags.OverlayItems);
      }

      public override void EndTrack(int x, int y)
      {
        base.EndMouseTrack(x, y);
        if (this.showValues)
        {
          this.controller.HideTooltip();
        }

        this.controller.chart.Repaint(RepaintFlags.OverlayItems);
      }

      public void Paint(IGraphicsEx edr)
      {
        Brush brush = new SolidBrush(this.color);
        try
        {
          Point point = base.GetCurrentPoint();
          // Each one-pixel line is drawn only while the pointer lies within the chart area along
          // that axis.
          if (point.Y >= this.chartArea.Y && point.Y <= this.chartArea.Bottom)
          {
            edr.PaintRectangle(brush, null, this.chartArea.Left, point.Y, this.chartArea.Width, 1);
          }

          if (point.X >= this.chartArea.X && point.X <= this.chartArea.Right)
          {
            edr.PaintRectangle(brush, null, point.X, this.chartArea.Top, 1, this.chartArea.Height);
          }
        }
        finally
        {
          if (brush != null)
          {
            ((IDisposable)brush).Dispose();
          }
        }
      }

      bool IOverlayItem.DrawingAsOverlay
      {
        get
        {
          return true;
        }

        set
        {
        }
      }
    }
  }
}
