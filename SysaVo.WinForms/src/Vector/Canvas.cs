/*
 * Lays out and draws groups of child shapes. ShapePanel.Draw installs the panel's render transform
 * and optional clip on the graphics object, calls the subclass's Arrange to place and draw each
 * child, then restores the previous clip and transform. GetPath does the same transform setup
 * around CreateClipPath. CanvasPanel places children by attached Left/Top values stored in each
 * child's location. DockPanel stacks children against the edges of the space still free, using a
 * Dock value stored in each child's parent data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SysaVo.WinForms.Internal.Vector;
using SD = System.Drawing;
using System.Drawing.Drawing2D;

// see https://msdn.microsoft.com/en-us/library/system.windows.controls.canvas%28v=vs.110%29.aspx for more info on the canvas class.

namespace SysaVo.WinForms.Internal.Vector
{
  internal abstract class ShapePanel : Shape
  {
    /// <summary>
    /// Children in the order they were added, which is both the drawing order and the FindChild
    /// search order.
    /// </summary>
    protected System.Collections.Generic.List<Shape> children;

    protected ShapePanel()
      : base(Flags.None)
    {
      children = new System.Collections.Generic.List<Shape>();
    }

    public abstract void Arrange(IGraphicsEx g, SD.RectangleF arrange, float opacity, bool hasTransform, ShapePaintInfo paintInfo);

    public override bool AddChild(object child)
    {
      base.AddChild(child);
      // A child that is not a Shape throws InvalidCastException here, after base.AddChild has
      // already run.
      children.Add((Shape)child);
      return true;
    }

    public override void Paint(IGraphicsEx g, ref SD.RectangleF rect, SD.Brush brush, SD.Pen pen, ShapePaintInfo paintInfo)
    {
      // do nothing
    }

    public override void Draw(IGraphicsEx g, ref SD.RectangleF space, ref SD.RectangleF clip, float opacity, ShapePaintInfo paintInfo)
    {
      // Recorded before the visibility and empty checks, so hidden or childless panels still
      // remember the last clip rectangle.
      m_arrrange = clip;

      if (!this.Visible)
        return;

      if (children == null || children.Count == 0)
        return;

      GraphicsRegion old_clip = null;
      SD.Drawing2D.Matrix old_transform = null;
      var matrix = m_matrixOperations;
      // The origin passed is the render transform origin minus 0.5 on each axis, so (0.5, 0.5) is
      // passed as (0, 0); a null matrix means no transform and skips all transform handling below.
      SD.Drawing2D.Matrix new_transform = Transform.GetMatrix(matrix, clip, new SD.PointF(m_renderTransformOrigin.X - 0.5f, m_renderTransformOrigin.Y - 0.5f));

      if (new_transform != null)
      {
        old_transform = g.Transform;
        if (old_transform != null)
          new_transform.Multiply(old_transform, MatrixOrder.Append);
        new_transform.Translate(clip.Left, clip.Top, MatrixOrder.Append);
        g.Transform = new_transform;
      }

      if (m_clip != null)
      {
        SD.Drawing2D.GraphicsPath path = m_clip;
        if (new_transform != null)
        {
          path = (SD.Drawing2D.GraphicsPath)path.Clone(); // we don't want to alter the clip
          path.Transform(new_transform);
        }

        old_clip = g.Clip; // save the old clipping region
        g.Clip = g.CreateRegion(path); // create a new clipping region

        // Only the clone is disposed; m_clip is kept by the shape and reused on every draw.
        if (path != m_clip)
          path.Dispose();
      }

      // Opacity compounds down the tree: an outer 0.5 times this panel's alpha of 0.5 gives
      // children 0.25.
      Arrange(g, clip, opacity * m_alpha, new_transform != null, paintInfo);

      // State is restored in the reverse order it was set: the region created above is disposed
      // and the saved clip put back, then the transform.
      if (m_clip != null)
      {
        g.Clip.Dispose();
        g.Clip = old_clip; // recover the clipping region
      }

      if (new_transform != null)
        g.Transform = old_transform;
    }

    /// <summary>
    /// Mirrors Draw's transform setup so CreateClipPath runs under the composed matrix, which is
    /// restored before the path is returned. Returns null for hidden or empty panels.
    /// </summary>
    public override SD.Drawing2D.GraphicsPath GetPath(IGraphicsEx g, ref SD.RectangleF rect, ref SD.RectangleF arrange)
    {
      m_arrrange = arrange;

      if (!this.Visible)
        return null;

      if (children == null || children.Count == 0)
        return null;

      SD.Drawing2D.Matrix old_transform = null;
      var matrix = m_matrixOperations;
      SD.Drawing2D.Matrix new_transform = Transform.GetMatrix(matrix, arrange, new SD.PointF(m_renderTransformOrigin.X - 0.5f, m_renderTransformOrigin.Y - 0.5f));

      if (new_transform != null)
      {
        old_transform = g.Transform;
        if (old_transform != null)
          new_transform.Multiply(old_transform, MatrixOrder.Append);
        new_transform.Translate(arrange.Left, arrange.Top, MatrixOrder.Append);
        g.Transform = new_transform;
      }

      var path = this.CreateClipPath(g, arrange, new_transform != null);

      if (new_transform != null)
        g.Transform = old_transform;

      return path;
    }

    /// <param name="arrange">Arrange rectangle in the view coordinates.</param>
    public virtual SD.Drawing2D.GraphicsPath CreateClipPath(IGraphicsEx g, SD.RectangleF arrange, bool hasTransform)
    {
      // Neither panel in this file overrides this, so GetPath on them yields null.
      return null;
    }

    /// <summary>
    /// Depth-first search that checks the panel itself before its children; the first match in
    /// child order wins, so a later shape with the same name is never returned.
    /// </summary>
    public override object FindChild(string name)
    {
      if (this.m_name == name)
        return this;

      if (children == null)
        return null;

      object result = null;
      foreach (Shape child in children)
      {
        result = child.FindChild(name);

        if (result != null)
          break;
      }

      return result;
    }

    /// <summary>
    /// Children are disposed with the same flag either way, but the list is cleared only when
    /// disposing is true.
    /// </summary>
    public override void Dispose(bool disposing)
    {
      base.Dispose(disposing);

      foreach (Shape child in children)
      {
        child.Dispose(disposing);
      }

      if (disposing)
      {
        children.Clear();
      }
    }
  }

  internal class CanvasPanel : ShapePanel
  {
    public CanvasPanel()
    { }

    /// <summary>
    /// Both prefixes are stripped, so "Canvas.Left" and "C.Left" both become "Left". Unprefixed
    /// names go to the base; a prefixed but unknown name returns false without reaching it.
    /// </summary>
    public override bool HandleChildValue(object o, string a, object v)
    {
      if (a.StartsWith("C."))
        a = a.Substring("C.".Length);
      else if (a.StartsWith("Canvas."))
        a = a.Substring("Canvas.".Length);
      else
        return base.HandleChildValue(o, a, v);

      Shape shape = (Shape)o;

      switch (a)
      {
        case "Left":
          if (v is string)
            shape.m_location.X = Unit.Parse((string)v);
          else
            shape.m_location.X.Value = Convert.ToSingle(v);
          break;
        case "Top":
          if (v is string)
            shape.m_location.Y = Unit.Parse((string)v);
          else
            shape.m_location.Y.Value = Convert.ToSingle(v);
          break;
        default:
          return false;
      }
      return true;
    }

    /// <summary>
    /// With a transform, Draw has already translated to the clip's top-left, so the origin is
    /// zeroed to avoid offsetting twice. Example: if Bounds gives (10,10,20,10), with Left 5, Top 3
    /// and a margin location of (1,1), the clip becomes (16,14,20,10) while the space stays
    /// (10,10,20,10).
    /// </summary>
    public override void Arrange(IGraphicsEx g, SD.RectangleF arrange, float opacity, bool hasTransform, ShapePaintInfo paintInfo)
    {
      if (hasTransform)
        arrange.X = arrange.Y = 0.0f;

      foreach (Shape child in children)
      {
        var child_space = child.Bounds(ref arrange);
        var new_space = child_space;

        var p = child.m_location.Resolve(arrange.Size);
        child_space.Offset(p);

        var child_margin = child.Margin;
        child_space.Offset(child_margin.Location); // offset the layout based on the margin

        child.Draw(g, ref new_space, ref child_space, opacity, paintInfo);
      }
    }
  }

  internal class DockPanel : ShapePanel
  {
    public DockPanel()
    { }

    /// <summary>
    /// Only the exact name "DockPanel.Dock" is handled; strings go through Enum.Parse and other
    /// values are cast straight to Dock.
    /// </summary>
    public override bool HandleChildValue(object o, string a, object v)
    {
      switch (a)
      {
        case "DockPanel.Dock":
          if (v is string)
            ((Shape)o).m_parentData = Enum.Parse(typeof(Dock), (string)v);
          else
            ((Shape)o).m_parentData = (Dock)v;
          break;
        default:
          return false;
      }

      return true;
    }

    public override void Arrange(IGraphicsEx g, SD.RectangleF arrange, float opacity, bool hasTransform, ShapePaintInfo paintInfo)
    {
      for (int i = 0; i < children.Count; ++i)
      {
        Shape child = children[i];
        // Every child needs its Dock value set through HandleChildValue, or this unboxing fails.
        // Fill has neither direction bit, so a Fill child gets the whole remaining area without
        // shrinking it.
        Dock dock = (Dock)child.m_parentData;
        SD.RectangleF child_space = arrange;
        var sizef = child.m_size.ResolveSize(arrange);
        // Example: with arrange (0,0,100,50), a Left child of width 30 gets (0,0,30,50) and leaves
        // (30,0,70,50); a following Right child of width 20 gets (80,0,20,50) and leaves
        // (30,0,50,50).
        if ((dock & Dock.Vertical) != 0)
        {
          float width = sizef.Width;
          if (dock == Dock.Left)
            arrange.X += width;
          else
            child_space.X = arrange.Right - width;

          arrange.Width -= width;
          child_space.Width = width;
        }
        else if ((dock & Dock.Horizontal) != 0)
        {
          float height = sizef.Height;
          if (dock == Dock.Top)
            arrange.Y += height;
          else
            child_space.Y = arrange.Bottom - height;

          arrange.Height -= height;
          child_space.Height = height;
        }

        // Shifts the child right by m_margins.X and shrinks its width by m_margins.X plus
        // m_margins.Width: width 100 with 5 and 5 gives 90.
        if ((dock & Dock.AdjustWidth) != 0)
        {
          if (child.m_margins.X != 0)
          {
            child_space.X += child.m_margins.X;
            child_space.Width -= child.m_margins.X;
          }

          child_space.Width -= child.m_margins.Width;
        }

        if ((dock & Dock.AdjustHeight) != 0)
        {
          if (child.m_margins.Y != 0)
          {
            child_space.Y += child.m_margins.Y;
            child_space.Height -= child.m_margins.Y;
          }

          child_space.Height -= child.m_margins.Height;
        }

        // The space passed is the area left after this child's docking, not the child's own slot.
        child.Draw(g, ref arrange, ref child_space, opacity, paintInfo);
      }
    }

    #region Nested type: Dock

    /// <summary>
    /// Vertical means docked left or right and consumes width; Horizontal means top or bottom and
    /// consumes height; End selects the far edge; the Adjust bits choose which axis gets margins
    /// applied.
    /// </summary>
    private enum Dock
    {
      Fill = AdjustWidth | AdjustHeight,
      Left = AdjustHeight | Vertical,
      Top = AdjustWidth | Horizontal,
      Right = AdjustHeight | Vertical | End,
      Bottom = AdjustWidth | Horizontal | End,

      AdjustWidth = 0x100,
      AdjustHeight = 0x200,
      Horizontal = 0x10,
      Vertical = 0x20,
      End = 1
    }

    #endregion
  }
}
