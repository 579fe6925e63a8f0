/*
 * Draws shapes whose outline comes from a Geometry object. GeometryShape holds a Geometry set
 * through SetValue and, when painted, passes its brush and pen to that geometry's Render.
 * GeometryGroup renders its children in order with the same brush and pen, and RectangleGeometry
 * paints a rectangle parsed from its Rect value. Thickness keeps a rectangle parsed from its
 * child's text.
 */
using SysaVo.WinForms.Internal.Vector;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using SD = System.Drawing;

// see https://msdn.microsoft.com/en-us/library/system.windows.media.geometry%28v=vs.110%29.aspx for the reference!  

namespace SysaVo.WinForms.Internal.Vector
{
  internal class GeometryShape : Shape
  {
    public GeometryShape()
      : base(Flags.None)
    { }

    /// <summary>
    /// Null until "Geometry" is set; Paint calls Render on it without a check, so it must be set
    /// before drawing.
    /// </summary>
    private Geometry m_geometry;
    public Geometry GetGeometry() { return m_geometry; }

    public void DrawAt(IGraphicsEx g, SD.RectangleF rect)
    {
      var paintInfo = new ShapePaintInfo();
      // The same rectangle serves as both space and clip, at full opacity with fresh paint info.
      Draw(g, ref rect, ref rect, 1.0f, paintInfo);
    }

    public override bool ParseValue(string name, string value)
    {
      return base.ParseValue(name, value);
    }

    public override bool SetValue(string a_name, object a_value)
    {
      switch (a_name)
      {
        case "Brush":
          // "Brush" is treated as another name for "Fill".
          return base.SetValue("Fill", a_value);
        case "Geometry":
          m_geometry = (Geometry)a_value;
          return true;
        default:
          return base.SetValue(a_name, a_value);
      }
    }

    public override void Paint(IGraphicsEx g, ref SD.RectangleF rect, SD.Brush brush, SD.Pen pen, ShapePaintInfo paintInfo)
    {
      // The geometry draws in its own coordinates; rect is not used here.
      m_geometry.Render(g, brush, pen);
    }
  }

  internal abstract class Geometry : XamlObject
  {
    protected Geometry() { }

    internal abstract void Render(IGraphicsEx g, SD.Brush brush, SD.Pen pen);
  }

  internal class GeometryGroup : Geometry, IXamlObject
  {
    public GeometryGroup()
    {
      m_children = new List<Geometry>();
    }

    public override bool AddChild(object child)
    {
      // Children are kept in insertion order for Render; a non-Geometry child throws
      // InvalidCastException.
      m_children.Add((Geometry)child);
      return true;
    }

    bool IXamlObject.AddChild(object child)
    {
      // The cast still dispatches to the virtual override above, so interface callers get the same
      // list behaviour.
      return ((XamlObject)this).AddChild(child);
    }

    internal override void Render(IGraphicsEx g, SD.Brush brush, SD.Pen pen)
    {
      foreach (var child in m_children)
      {
        child.Render(g, brush, pen);
      }
    }

    private List<Geometry> m_children;
  }

  internal class RectangleGeometry : Geometry, IXamlObject
  {
    private SD.RectangleF m_rect;

    internal override void Render(IGraphicsEx g, SD.Brush brush, SD.Pen pen)
    {
      g.PaintRectangle(brush, pen, m_rect);
    }

    public override bool ParseValue(string a_name, string a_value)
    {
      switch (a_name)
      {
        case "Rect":
          // Names other than "Rect" fall through to the base parser.
          m_rect = VectorUtils.ParseRectangleF(a_value);
          return true;
        default:
          return base.ParseValue(a_name, a_value);
      }
    }

    bool IXamlObject.ParseValue(string a_name, string a_value)
    {
      return ((XamlObject)this).ParseValue(a_name, a_value);
    }

  }

  public sealed class Thickness : XamlObject
  {
    public SD.RectangleF Rect { get { return m_rect; } }

    SD.RectangleF m_rect;

    public override bool AddChild(object child)
    {
      // The child's text is parsed as a rectangle, and each call replaces the previous value.
      m_rect = VectorUtils.ParseRectangleF(child.ToString());
      return true;
    }
  }
}
