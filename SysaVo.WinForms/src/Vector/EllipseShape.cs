/*
 * Paints an ellipse filling the given bounds, passing the fill brush and stroke pen straight to
 * the graphics wrapper.
 */
using System;

using System.Drawing;
using System.Drawing.Drawing2D;


namespace SysaVo.WinForms.Internal.Vector
{
  internal sealed class EllipseShape: Shape
  {
    public EllipseShape()
      : base(Flags.None)
    {
    }

    public override void Paint(IGraphicsEx graphics, ref RectangleF bounds, Brush fillBrush, Pen strokePen, ShapePaintInfo ps)
    {
      graphics.PaintEllipse(fillBrush, strokePen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
    }
  }
}
