using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System;

namespace SysaVo.WinForms.Internal.Vector
{
  /// <summary>
  /// Lays out child shapes in cells sized from the row and column definitions. The definitions
  /// arrive through SetValue and each child's cell through HandleChildValue. Track sizes are
  /// recomputed on every Arrange or CreateClipPath call.
  /// </summary>
  internal class GridLayout : ShapePanel
  {
    /// <summary>
    /// Null until the first RowDefinition arrives. With null or a single row, children keep the
    /// grid's full height.
    /// </summary>
    private List<LengthDefinition> m_rows;
    private List<LengthDefinition> m_columns;

    public GridLayout()
    {
    }

    /// <summary>
    /// Each ColumnDefinitions or RowDefinitions value appends one track in arrival order, so track
    /// indexes follow that order. Values of any other type are dropped but still return true.
    /// </summary>
    public override bool SetValue(string name, object value)
    {
      switch (name)
      {
        case "ColumnDefinitions":
        case "CD":
          var cd = value as ColumnDefinition;

          if (cd != null)
          {
            if (m_columns == null)
              m_columns = new List<LengthDefinition>();

            m_columns.Add(cd);
          }

          return true;

        case "RowDefinitions":
        case "RD":
          var rd = value as RowDefinition;

          if (rd != null)
          {
            if (m_rows == null)
              m_rows = new List<LengthDefinition>();

            m_rows.Add(rd);
          }

          return true;

        default:
          return base.SetValue(name, value);
      }
    }

    /// <summary>
    /// Handles a child's attached grid values, such as Grid.Row or g.R, by stripping the prefix and
    /// storing the value in a CellInfo kept on the child's m_parentData. Names without either
    /// prefix go to the base class. A non-Shape child returns false. Any unknown grid name still
    /// returns true, so it counts as handled.
    /// </summary>
    public override bool HandleChildValue(object child, string name, object value)
    {
      int offset;
      Shape child2;
      CellInfo data;

      // Example: "Grid.Row" gives offset 5, leaving "Row"; "g.C" gives offset 2, leaving "C".
      if (name.StartsWith("Grid."))
        offset = 5;
      else if (name.StartsWith("g."))
        offset = 2;
      else
        return base.HandleChildValue(child, name, value);

      name = name.Substring(offset);

      child2 = child as Shape;

      if (child2 == null)
        return false;

      // The CellInfo is created lazily, so a child whose Row is set keeps the default span of 1
      // until a span is given.
      data = child2.m_parentData as CellInfo;

      if (data == null)
      {
        data = new CellInfo();
        child2.m_parentData = data;
      }

      switch (name)
      {
        case "RowSpan":
          // Convert.ToInt32 accepts both numeric strings and boxed numbers, so "2" and 2 both give
          // 2.
          data.RowSpan = Convert.ToInt32(value);

          return true;

        case "Row":
        case "R":
          data.Row = Convert.ToInt32(value);

          return true;

        case "ColumnSpan":
          data.ColumnSpan = Convert.ToInt32(value);

          return true;

        case "Column":
        case "C":
          data.Column = Convert.ToInt32(value);

          return true;

        default:
          return true;
      }
    }

    /// <summary>
    /// The first pass fixes pixel and Auto tracks and sums star weights. The second pass gives each
    /// star track its weighted share of the space left over and assigns cumulative offsets.
    /// Example: 100 available with tracks 20px, 1*, 3*: used 20, remainder 80, stars 4, so sizes
    /// are 20, 20, 60 and offsets are 0, 20, 40.
    /// </summary>
    private void CalculateFixedSpace(IGraphicsEx graph, List<LengthDefinition> definitions, SizeF size, bool isColumn)
    {
      float available = isColumn ? size.Width : size.Height;

      if (definitions == null || definitions.Count == 0)
        return;

      float stars = 0.0f;
      float used = 0.0f;
      int index = 0;
      bool hasAuto = false;

      foreach (LengthDefinition definition in definitions)
      {
        float extent = definition.GetUnit().Value;

        switch (definition.GetUnit().UnitType)
        {
          case UnitType.Star:
            stars += extent;
            break;

          case UnitType.Pixel:
            used += extent;
            definition.SetSize(extent);
            break;

          case UnitType.Auto:
            extent = 0.0f;

            // An Auto track takes the largest measured extent of the children whose start index is
            // this track. Spans are ignored here, so a spanning child counts fully toward its
            // first track. MinSize applies only when at least one child matches; otherwise the
            // extent stays 0.
            foreach (Shape child in children)
            {
              CellInfo data = child.m_parentData as CellInfo;

              if (data == null)
                data = new CellInfo();

              int target = isColumn ? data.Column : data.Row;

              if (target == index)
              {
                SizeF result = child.Measure(graph, size);

                extent = Math.Max(extent, isColumn ? result.Width : result.Height);
                extent = Math.Max(definition.GetMinSize(), extent);
              }
            }

            used += extent;
            definition.SetSize(extent);
            hasAuto = true;
            break;
        }

        index++;
      }

      // With only pixel tracks, the loop below is skipped, so offsets are assigned here instead.
      if (stars == 0.0f && !hasAuto)
      {
        float offset = 0.0f;

        foreach (LengthDefinition definition in definitions)
        {
          definition.SetOffset(offset);
          offset += definition.GetSize();
        }

        return;
      }

      float remainder = available - used;
      float position = 0.0f;

      foreach (LengthDefinition definition in definitions)
      {
        Unit unit = definition.GetUnit();

        if (unit.UnitType == UnitType.Star)
          definition.SetSize(remainder * (unit.Value / stars));

        definition.SetOffset(position);
        position += definition.GetSize();
      }
    }

    /// <summary>
    /// Moves position from the grid origin to the start track's offset and returns the summed size
    /// of the spanned tracks. With offsets 0, 20, 40, sizes 20, 20, 60, start 1 and length 2,
    /// position grows by 20 and 80 is returned. start + length must not exceed the track count, or
    /// the List indexer throws.
    /// </summary>
    private float CalculateStars(List<LengthDefinition> definitions, int start, int length, ref float position)
    {
      position += definitions[start].GetOffset();

      float extent = 0.0f;

      for (int i = start; i < start + length; i++)
      {
        LengthDefinition definition = definitions[i];

        extent += definition.GetSize();
      }

      return extent;
    }

    /// <summary>
    /// Sizes the tracks, then gives each child a cell rectangle. The child's Bounds, location
    /// offset and margins are applied to that rectangle before it draws.
    /// </summary>
    public override void Arrange(IGraphicsEx graph, RectangleF def, float extent, bool resetOrigin, ShapePaintInfo info)
    {
      if (resetOrigin)
      {
        def.X = def.Y = 0.0f;
      }

      this.CalculateFixedSpace(graph, m_rows, def.Size, isColumn: false);
      this.CalculateFixedSpace(graph, m_columns, def.Size, isColumn: true);

      // Keeps the grid's original origin, because def is overwritten with each child's cell.
      RectangleF parent = def;

      // One shared default (row 0, column 0, spans 1) for children with no attached grid values.
      CellInfo parentData = new CellInfo();

      foreach (Shape child in children)
      {
        CellInfo data = child.m_parentData as CellInfo;

        if (data == null)
          data = parentData;

        // With one row or none, Y and Height are never changed, so every child gets the whole
        // height. Columns work the same way for X and Width.
        if (m_rows != null && m_rows.Count > 1)
        {
          float position = parent.Y;

          def.Height = this.CalculateStars(m_rows, data.Row, data.RowSpan, ref position);
          def.Y = position;
        }

        if (m_columns != null && m_columns.Count > 1)
        {
          float position = parent.X;

          def.Width = this.CalculateStars(m_columns, data.Column, data.ColumnSpan, ref position);
          def.X = position;
        }

        RectangleF rect = child.Bounds(ref def);
        // Holds the bounds before the location offset and margins, and is passed to Draw next to
        // the adjusted rectangle.
        RectangleF calcbounds = rect;

        PointF point = child.m_location.Resolve(def.Size);
        rect.Offset(point);

        rect = VectorUtils.ApplyMargin(rect, child.m_margins);

        child.Draw(graph, ref calcbounds, ref rect, extent, info);
      }
    }

    /// <summary>
    /// Uses the same cell layout as Arrange but only looks at RoundedRectangleShape2 children. It
    /// returns the path of the last such child, or null when there is none.
    /// </summary>
    public override GraphicsPath CreateClipPath(IGraphicsEx graph, RectangleF def, bool resetOrigin)
    {
      GraphicsPath result = null;

      if (resetOrigin)
      {
        def.X = def.Y = 0.0f;
      }

      this.CalculateFixedSpace(graph, m_rows, def.Size, isColumn: false);
      this.CalculateFixedSpace(graph, m_columns, def.Size, isColumn: true);

      RectangleF parent = def;

      CellInfo parentData = new CellInfo();

      foreach (Shape child in children)
      {
        // Other child types are skipped before any layout work.
        if (!(child is RoundedRectangleShape2))
          continue;

        CellInfo data = child.m_parentData as CellInfo;

        if (data == null)
          data = parentData;

        if (m_rows != null && m_rows.Count > 1)
        {
          float position = parent.Y;

          def.Height = this.CalculateStars(m_rows, data.Row, data.RowSpan, ref position);
          def.Y = position;
        }

        if (m_columns != null && m_columns.Count > 1)
        {
          float position = parent.X;

          def.Width = this.CalculateStars(m_columns, data.Column, data.ColumnSpan, ref position);
          def.X = position;
        }

        RectangleF rect = child.Bounds(ref def);
        RectangleF calcbounds = rect;

        PointF point = child.m_location.Resolve(def.Size);
        rect.Offset(point);

        rect = VectorUtils.ApplyMargin(rect, child.m_margins);

        result = child.GetPath(graph, ref calcbounds, ref rect);
      }

      return result;
    }

    /// <summary>
    /// Spans default to 1, so a child covers exactly one cell unless a span is set.
    /// </summary>
    private class CellInfo
    {
      public int Row;
      public int Column;

      public int RowSpan;
      public int ColumnSpan;

      public CellInfo()
      {
        this.RowSpan = 1;
        this.ColumnSpan = 1;
      }
    }
  }

  /// <summary>
  /// Holds a track's parsed unit and minimum size, plus the size and offset that
  /// CalculateFixedSpace writes as layout results.
  /// </summary>
  internal class LengthDefinition : XamlObject
  {
    protected Unit length;

    /// <summary>
    /// Overwritten on each layout pass; it is read back by the star pass and by CalculateStars.
    /// </summary>
    private float size;

    private float offset;

    /// <summary>
    /// Read only for Auto tracks, where it sets a lower limit on the measured extent.
    /// </summary>
    protected float minSize;

    public Unit GetUnit()
    {
      return length;
    }

    public float GetSize()
    {
      return size;
    }

    public void SetSize(float value)
    {
      size = value;
    }

    public float GetOffset()
    {
      return offset;
    }

    public void SetOffset(float value)
    {
      offset = value;
    }

    public float GetMinSize()
    {
      return minSize;
    }
  }

  internal class RowDefinition : LengthDefinition, IXamlObject
  {
    public override bool ParseValue(string name, string value)
    {
      switch (name)
      {
        case "Height":
        case "H":
          // Height or H sets the track's unit, which decides whether it is pixel, Auto or star
          // sized.
          length = Unit.Parse(value);
          return true;

        case "MinHeight":
          minSize = VectorUtils.ParseFloat(value);
          return true;

        default:
          return base.ParseValue(name, value);
      }
    }
  }

  internal class ColumnDefinition : LengthDefinition, IXamlObject
  {
    public override bool ParseValue(string name, string value)
    {
      switch (name)
      {
        case "Width":
        case "W":
          // Width or W sets the column's unit, which CalculateFixedSpace reads as pixel, Auto or
          // star.
          length = Unit.Parse(value);
          return true;

        case "MinWidth":
          // MinWidth is the smallest width an Auto column takes when a child sits in it.
          minSize = VectorUtils.ParseFloat(value);
          return true;

        default:
          return base.ParseValue(name, value);
      }
    }
  }
}
