/*
 * Fills a background area either by letting an adornment draw it or by painting a plain color, and
 * sorts dock areas into horizontal or vertical. The first PaintBackground overload wraps a bare
 * graphics object in a fresh PaintInfo, taking the host from the adornment, and forwards to the
 * second. The second tries the adornment and falls back to a solid fill.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Adornments.Internal {
  /// <summary>
  /// Common implementations for adornments.
  /// </summary>
  public static class AdornmentUtils {

    public static void PaintBackground(IGraphicsEx gx, ref Rectangle r, IAdornment adornmentBack, Color clr) {
      PaintInfo paintInfo = new PaintInfo();
      paintInfo.gx = gx;
      // A null adornment leaves the host null; the second overload then skips the adornment and
      // fills with the color.
      paintInfo.adornmentInfo.host = (adornmentBack==null)?null:adornmentBack.Host;
      PaintBackground(ref paintInfo, ref r, adornmentBack, clr);
    }

    public static void PaintBackground(ref PaintInfo paintInfo, ref Rectangle r, IAdornment adornmentBack, Color clr) {
      Brush brush;
      // The solid fill runs when there is no adornment or when its Draw result lacks the Paint
      // flag; if that flag is set, the adornment has already painted and nothing more is drawn.
      if (adornmentBack != null && (adornmentBack.Draw(AdornmentItem.Background, paintInfo.gx, ref r, ref paintInfo.adornmentInfo, ref paintInfo) & AdornmentFlags.Paint) != 0) {       
      } else {
        brush = new SolidBrush(clr);

        // With a clipping path, only the path's shape is filled, antialiased; the previous
        // smoothing mode is restored afterwards so later drawing is unaffected.
        if (paintInfo.clippingPath != null) {
          SmoothingMode saveSmooth = paintInfo.gx.Graphics.SmoothingMode;
          paintInfo.gx.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
          paintInfo.gx.PaintPath(brush, null, paintInfo.clippingPath);
          paintInfo.gx.Graphics.SmoothingMode = saveSmooth;
        } else {
          paintInfo.gx.PaintRectangle(brush, null, r);
        }

        // The brush is created per call, so it is disposed here on both fill branches.
        brush.Dispose();
      }
    }

    public static bool IsHorizontal(DockArea area) {
      return (area == DockArea.Top || area==DockArea.Bottom);
    }

    public static bool IsVertical(DockArea area) {
      return (area == DockArea.Left || area==DockArea.Right);
    }

  }

}
