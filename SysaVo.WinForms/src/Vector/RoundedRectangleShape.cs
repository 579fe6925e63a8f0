/*
 * Paints a rectangle with elliptical corners whose radii come from RadiusX and RadiusY, clamped so
 * the corners fit the bounds. When either clamped radius is zero or less, it falls back to plain
 * rectangle or line drawing. That fallback path is chosen by which of the fill brush and stroke
 * pen are present and by degenerate widths or heights.
 */
using System;

using System.Drawing;
using System.Drawing.Drawing2D;


namespace SysaVo.WinForms.Internal.Vector
{
  internal sealed class RoundedRectangleShape: Shape
  {
    private SizeF radius;

    public RoundedRectangleShape()
      : base(Flags.None)
    {
      radius = SizeF.Empty;
    }

    /// <summary>
    /// Each radius is clamped to half the matching side. For example, a radius of 10 in bounds 16
    /// wide becomes 8, so the two opposite arcs meet without overlapping.
    /// </summary>
    private SizeF GetMaxRcR(RectangleF bounds)
    {
      SizeF r = radius;
      if (r.Width * 2 > bounds.Width)
      {
        r.Width = bounds.Width / 2;
      }
      if (r.Height * 2 > bounds.Height)
      {
        r.Height = bounds.Height / 2;
      }
      return r;
    }

    public override void Paint(IGraphicsEx g, ref RectangleF bounds, Brush fillBrush, Pen strokePen, ShapePaintInfo ps)
    {
      SizeF r = GetMaxRcR(bounds);

      bool zeroR = (r.Width <= 0) || (r.Height <= 0);
      if (!zeroR)
      {
        RectangleF rect = bounds;
        // rect is bounds shrunk by the radii on every side, and its edges mark where each straight
        // side starts and ends between arcs.
        rect.Inflate(-r.Width, -r.Height);

        RectangleF rc = new RectangleF(bounds.Location, new SizeF(r.Width * 2, r.Height * 2));
        GraphicsPath p = new GraphicsPath();
        // Arcs go clockwise from the top-left corner at 180 degrees, each followed by the straight
        // edge to the next corner. CloseFigure then adds the final left edge.
        p.AddArc(rc, 180, 90);
        p.AddLine(rect.X, bounds.Y, rect.Right, bounds.Y);

        rc.X = bounds.Right - rc.Width;
        p.AddArc(rc, 270, 90);
        p.AddLine(bounds.Right, rect.Y, bounds.Right, rect.Bottom);

        rc.Y = bounds.Bottom - rc.Height;
        p.AddArc(rc, 0, 90);
        p.AddLine(rect.Right, bounds.Bottom, rect.X, bounds.Bottom);

        rc.X = bounds.X;
        p.AddArc(rc, 90, 90);
        p.CloseFigure();

        g.PaintPath(fillBrush, strokePen, p);
        p.Dispose();
        return;
      }
      if (fillBrush != null)
      {
        if (strokePen == null)
        {
          // With a fill and no pen, smoothing is switched off for the fill and the previous
          // setting is restored afterwards.
          SmoothFlags sf = g.Smooth;
          g.Smooth = SmoothFlags.None;

          g.PaintRectangle(fillBrush, (Pen)null, bounds.X, bounds.Y, bounds.Width, bounds.Height);
          g.Smooth = sf;
          return;
        }
        // With both a brush and a pen, bounds exactly 1 unit tall or wide paint nothing and return
        // before the stroke steps below.
        if (bounds.Height == 1)
        {
          return;
        }
        if (bounds.Width == 1)
        {
          return;
        }
        g.PaintRectangle(fillBrush, strokePen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
      }
      if (strokePen == null)
      {
        return;
      }
      // Bounds with zero height or width are stroked as a single horizontal or vertical line from
      // the top-left corner.
      if (bounds.Height == 0)
      {
        g.DrawLine(strokePen, bounds.X, bounds.Y, bounds.Right, bounds.Y);
        return;
      }
      if (bounds.Width == 0)
      {
        g.DrawLine(strokePen, bounds.X, bounds.Y, bounds.X, bounds.Bottom);
        return;
      }
      // When a fill brush was present, the outline was already painted together with the fill
      // above, so here it is drawn alone only when there is no fill.
      if (fillBrush == null)
      {
        g.PaintRectangle((Brush)null, strokePen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
      }
    }

    public override bool ParseValue(string propName, string propValue)
    {
      switch (propName)
      {
      case "RadiusX":
        radius.Width = VectorUtils.ParseFloat(propValue);
        break;

      case "RadiusY":
        radius.Height = VectorUtils.ParseFloat(propValue);
        break;

      default:
        return base.ParseValue(propName, propValue);
      }
      return true;
    }

    public override bool SetValue(string name, object value)
    {
      switch (name)
      {
      case "RadiusX":
        // The value must be a boxed float. Any other boxed type throws InvalidCastException.
        radius.Width = (float)value;
        break;

      case "RadiusY":
        radius.Height = (float)value;
        break;

      default:
        return base.SetValue(name, value);
      }
      return true;
    }
  }
}
