/*
 * Draws one open line between two stored points, which are set either by parsing text properties
 * or by assigning float values. The points are offsets from the paint bounds' origin.
 */
using System;

using System.Drawing;
using System.Drawing.Drawing2D;


namespace SysaVo.WinForms.Internal.Vector
{
  internal sealed class LineShape: Shape
  {
    private PointF pt1;
    private PointF pt2;

    public LineShape()
      : base(Shape.Flags.Open)
    {
      // Both endpoints start at (0,0) until X1, Y1, X2 or Y2 is set.
      pt1 = pt2 = PointF.Empty;
    }

    public override bool ParseValue(string propName, string propValue)
    {
      switch (propName)
      {
      case "X1":
        pt1.X = VectorUtils.ParseFloat(propValue);
        break;

      case "Y1":
        pt1.Y = VectorUtils.ParseFloat(propValue);
        break;

      case "X2":
        pt2.X = VectorUtils.ParseFloat(propValue);
        break;

      case "Y2":
        pt2.Y = VectorUtils.ParseFloat(propValue);
        break;

      default:
        return base.ParseValue(propName, propValue);
      }
      return true;
    }

    /// <summary>
    /// Values are unboxed directly as float, so a boxed double or int throws InvalidCastException.
    /// </summary>
    public override bool SetValue(string name, object value)
    {
      switch (name)
      {
      case "X1":
        pt1.X = (float)value;
        break;

      case "Y1":
        pt1.Y = (float)value;
        break;

      case "X2":
        pt2.X = (float)value;
        break;

      case "Y2":
        pt2.Y = (float)value;
        break;

      default:
        return base.SetValue(name, value);
      }
      return true;
    }

    public override void Paint(IGraphicsEx graphics, ref RectangleF bounds, Brush fillBrush, Pen strokePen, ShapePaintInfo ps)
    {
      // The points are relative to the bounds: with bounds at (10,20) and X1=5, the line starts at
      // x=15.
      graphics.DrawLine(strokePen, pt1.X + bounds.X, pt1.Y + bounds.Y, pt2.X + bounds.X, pt2.Y + bounds.Y);
    }
  }
}
