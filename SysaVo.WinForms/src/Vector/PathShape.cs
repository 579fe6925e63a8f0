/*
 * Holds a GraphicsPath, parsed from text or assigned directly, and paints it with the given brush
 * and pen. It reports the path's own bounds when no stored bounds are set, and it disposes the
 * path along with the shape.
 */
using System;

using System.Drawing;
using System.Drawing.Drawing2D;


namespace SysaVo.WinForms.Internal.Vector
{
  internal sealed class PathShape: Shape
  {
    private GraphicsPath pathData;
    private RectangleF lastBounds;

    public PathShape()
      : base(Flags.NeedsTransform)
    {
    }

    public override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      if (disposing && pathData != null)
      {
        pathData.Dispose();
      }
    }

    public override bool ParseValue(string propName, string propValue)
    {
      switch (propName)
      {
      // This can only turn Open on, so "false" leaves an existing Open flag in place. bool.Parse
      // throws on any text other than true or false, ignoring case.
      case "O":
      case "Open":
        if (bool.Parse(propValue))
        {
          m_flags |= Shape.Flags.Open;
        }
        break;

      case "D":
      case "Data":
        pathData = VectorUtils.ParsePath(propValue);
        break;

      default:
        return base.ParseValue(propName, propValue);
      }
      return true;
    }

    public override bool SetValue(string name, object value)
    {
      switch(name)
      {
      case "D":
      case "Data":
        pathData = (GraphicsPath)value;
        break;

      default:
        return base.SetValue(name, value);
      }
      return true;
    }

    public override void Paint(IGraphicsEx graphics, ref RectangleF bounds, Brush fillBrush, Pen strokePen, ShapePaintInfo ps)
    {
      // The path is painted in its own coordinates, and the bounds argument is not applied to it.
      GraphicsPath dataPath = pathData;

      graphics.PaintPath(fillBrush, strokePen, dataPath);
    }

    /// <summary>
    /// With path data present, an empty lastBounds falls back to the path's computed bounds.
    /// Without path data, the base shape's bounds are used.
    /// </summary>
    public override RectangleF Bounds(ref RectangleF rc)
    {
      if (pathData != null)
      {
        if (lastBounds.IsEmpty)
        {
          return pathData.GetBounds();
        }
        return lastBounds;
      }
      return base.Bounds(ref rc);
    }
  }
}
