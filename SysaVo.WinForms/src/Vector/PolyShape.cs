/*
 * Holds a polygon or polyline as either float or integer points and paints it. The shape is closed
 * and filled unless the Open flag is set. Float points take precedence over integer points in both
 * Bounds and Paint when both arrays are set. When neither is set, Bounds is empty and nothing is
 * painted.
 */
using System;

using System.Drawing;
using System.Drawing.Drawing2D;


namespace SysaVo.WinForms.Internal.Vector
{
  internal sealed class PolyShape: Shape
  {
    private PointF[] points;
    private Point[] intPoints;

    /// <summary>
    /// Passing true adds the Open flag, so the points are stroked without being closed or filled.
    /// </summary>
    public PolyShape(bool polyline)
      : base(Flags.NeedsTransform)
    {
      if (polyline)
      {
        m_flags |= Flags.Open;
      }
    }

    public override bool ParseValue(string propName, string propValue)
    {
      switch (propName)
      {
      case "Points":
      case "P":
        points = VectorUtils.ParsePointsF(propValue);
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
      case "Points":
      case "P":
        // Any value that is not a PointF[] is cast to Point[], which throws for other types. A
        // null value clears intPoints and leaves points unchanged.
        PointF[] f = value as PointF[];
        if (f == null)
        {
          intPoints = (Point[])value;
        }
        else
        {
          points = f;
        }
        break;

      default:
        return base.SetValue(name, value);
      }
      return true;
    }

    public override RectangleF Bounds(ref RectangleF rc)
    {
      if (points != null)
      {
        // The stroke thickness is passed along so the bounds can account for the pen width.
        return VectorUtils.Bounds(points, m_strokeThickness);
      }
      if (intPoints != null)
      {
        return VectorUtils.Bounds(intPoints, m_strokeThickness);
      }
      return RectangleF.Empty;
    }

    public override void Paint(IGraphicsEx graphics, ref RectangleF bounds, Brush fillBrush, Pen strokePen, ShapePaintInfo ps)
    {
      bool open = ((m_flags & Shape.Flags.Open) != 0);
      if (points != null)
      {
        if (open)
        {
          // An open float polyline is built as an unclosed path and stroked with a null brush, so
          // it is never filled. The temporary path is disposed after painting.
          using (GraphicsPath path = new GraphicsPath())
          {
            path.AddLines(points);
            graphics.PaintPath(null, strokePen, path);
          }
          return;
        }
        graphics.PaintPolygon(fillBrush, strokePen, points);
        return;
      }
      if (intPoints == null)
      {
        return;
      }
      // The integer point path checks the Open flag here as well.
      if (open)
      {
        graphics.DrawPolyLine(strokePen, intPoints);
        return;
      }
      graphics.PaintPolygon(fillBrush, strokePen, intPoints);
    }
  }
}
