using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SysaVo.WinForms.Internal.Vector
{
	/// <summary>
	/// Base of the vector shapes and panels. A parent lays a shape out (Bounds, Measure, the
	/// location, size and margin values) and calls Draw with the shape's natural rectangle
	/// (space) and the rectangle it arranged the shape in (clip); Draw builds the brush and pen
	/// from Fill and Stroke, applies opacity, render transform, clip and effect, and calls Paint.
	/// </summary>
	public abstract class Shape : XamlObject, IDisposable
	{
		[Flags]
		public enum Flags
		{
			None = 0,
			/// <summary>The shape has no interior (a line or polyline).</summary>
			Open = 0x1,
			/// <summary>The shape paints in its own coordinates, so Draw moves it to where it was arranged.</summary>
			NeedsTransform = 0x2,
		}

		internal Flags m_flags;
		internal string m_name;
		/// <summary>Value the parent panel attaches to the shape (dock side, grid cell, switch index).</summary>
		internal object m_parentData;
		internal UnitPosition m_location;
		internal SizeSpec m_size;
		/// <summary>Left, top, right and bottom margins (Width and Height hold right and bottom).</summary>
		internal RectangleF m_margins;
		internal RectangleF m_arrrange;
		internal Transform m_matrixOperations;
		internal PointF m_renderTransformOrigin;
		internal GraphicsPath m_clip;
		internal float m_alpha;
		internal float m_strokeThickness;
		/// <summary>A VectorBrush, or a Brush, Pen or Color set through a binding.</summary>
		internal object m_fill;
		internal object m_stroke;
		internal StrokeAttributes m_strokeAttributes;
		internal DashStyle m_dashStyle;
		internal XamlObject m_effect;
		private bool m_visible;
		private HorizontalAlignment m_horizontalAlignment;
		private VerticalAlignment m_verticalAlignment;

		protected Shape(Flags flags)
		{
			m_flags = flags;
			m_alpha = 1f;
			m_visible = true;
			m_dashStyle = DashStyle.Solid;
		}

		public bool Visible
		{
			get { return m_visible; }
			set { m_visible = value; }
		}

		/// <summary>
		/// The fill when it was set as a GDI+ brush (through a binding); null for other fills.
		/// </summary>
		public Brush Fill
		{
			get { return m_fill as Brush; }
		}

		public RectangleF Margin
		{
			get { return m_margins; }
		}

		public HorizontalAlignment HorizontalAlignment
		{
			get { return m_horizontalAlignment; }
		}

		public VerticalAlignment VerticalAlignment
		{
			get { return m_verticalAlignment; }
		}

		public override RectangleF BoundsArrange
		{
			get { return m_arrrange; }
		}

		/// <summary>
		/// Paints the shape into bounds with the brush and pen Draw built (either may be null).
		/// </summary>
		public virtual void Paint(IGraphicsEx graphics, ref RectangleF bounds, Brush fillBrush, Pen strokePen, ShapePaintInfo paintInfo)
		{
		}

		public virtual void Draw(IGraphicsEx graphics, ref RectangleF space, ref RectangleF clip, float opacity, ShapePaintInfo paintInfo)
		{
			m_arrrange = clip;
			if (!Visible)
				return;

			RectangleF bounds = clip;
			// Without graphics only the layout runs: a border lays out its content in Paint and
			// paints nothing there (see RoundedRectangleShape2); other shapes only take the clip.
			if (graphics == null)
			{
				if (this is RoundedRectangleShape2)
					Paint(null, ref bounds, null, null, paintInfo);
				return;
			}

			// An effect the graphics does not start leaves the shape unpainted.
			bool effect = false;
			if (m_effect != null)
			{
				if (!graphics.StartEffect(m_effect.GetType().Name))
					return;
				effect = true;
			}

			float alpha = opacity * m_alpha;

			Matrix oldTransform = null;
			Matrix renderTransform = Transform.GetMatrix(m_matrixOperations, clip, new PointF(m_renderTransformOrigin.X - 0.5f, m_renderTransformOrigin.Y - 0.5f));
			bool move = (m_flags & Flags.NeedsTransform) != 0 && (clip.X != space.X || clip.Y != space.Y);
			if (renderTransform != null || move)
			{
				oldTransform = graphics.Transform;
				Matrix matrix = new Matrix();
				if (move)
					matrix.Translate(clip.X - space.X, clip.Y - space.Y, MatrixOrder.Append);
				if (renderTransform != null)
					matrix.Multiply(renderTransform, MatrixOrder.Append);
				if (oldTransform != null)
					matrix.Multiply(oldTransform, MatrixOrder.Append);
				graphics.Transform = matrix;
			}

			GraphicsRegion oldClip = null;
			if (m_clip != null)
			{
				oldClip = graphics.Clip;
				graphics.Clip = graphics.CreateRegion(m_clip);
			}

			bool changedItem = false;
			bool disposeFill = false;
			bool disposeStroke = false;
			Brush brush = null;
			Pen pen = null;

			VectorBrush vectorBrush = m_fill as VectorBrush;
			if (vectorBrush != null)
				brush = vectorBrush.CreateObject(graphics, this, alpha, ref bounds, -1f, null, ref changedItem, ref disposeFill) as Brush;
			else if (m_fill is Brush)
			{
				brush = (Brush)m_fill;
				if (alpha != 1f)
				{
					brush = VectorUtils.CloneBrush(brush, alpha);
					disposeFill = true;
				}
			}
			else if (m_fill is Color)
			{
				Color color = (Color)m_fill;
				brush = new SolidBrush(Color.FromArgb((int)(alpha * color.A), color));
				disposeFill = true;
			}

			vectorBrush = m_stroke as VectorBrush;
			if (vectorBrush != null)
				pen = vectorBrush.CreateObject(graphics, this, alpha, ref bounds, m_strokeThickness, m_strokeAttributes, ref changedItem, ref disposeStroke) as Pen;
			else if (m_stroke is Pen)
				pen = (Pen)m_stroke;
			else if (m_stroke is Color)
			{
				Color color = (Color)m_stroke;
				pen = new Pen(Color.FromArgb((int)(alpha * color.A), color), m_strokeThickness);
				disposeStroke = true;
			}

			if (pen != null && m_dashStyle != DashStyle.Solid && pen.DashStyle != m_dashStyle)
			{
				// A cached or bound pen is not changed; the dash goes on a copy.
				if (!disposeStroke)
				{
					pen = (Pen)pen.Clone();
					disposeStroke = true;
				}
				pen.DashStyle = m_dashStyle;
			}

			Paint(graphics, ref bounds, brush, pen, paintInfo);

			if (disposeFill && brush != null)
				brush.Dispose();
			if (disposeStroke && pen != null)
				pen.Dispose();

			if (m_clip != null)
			{
				graphics.Clip.Dispose();
				graphics.Clip = oldClip;
			}

			if (oldTransform != null)
				graphics.Transform = oldTransform;

			if (effect)
				graphics.EndEffect();
		}

		/// <summary>
		/// The rectangle the shape takes at the top-left of rc: its Width and Height, or rc's
		/// where they are not set.
		/// </summary>
		public virtual RectangleF Bounds(ref RectangleF rc)
		{
			SizeF size = m_size.ResolveSize(rc);
			if (m_size.Width.Value == 0)
				size.Width = (m_size.MaxWidth != 0) ? Math.Min(rc.Width, m_size.MaxWidth) : rc.Width;
			if (m_size.Height.Value == 0)
				size.Height = (m_size.MaxHeight != 0) ? Math.Min(rc.Height, m_size.MaxHeight) : rc.Height;
			return new RectangleF(rc.Location, size);
		}

		/// <summary>
		/// The size the shape asks for: its Width and Height (0 where not set) plus its margins.
		/// </summary>
		public virtual SizeF Measure(IGraphicsEx graphics, SizeF available)
		{
			SizeF size = m_size.ResolveSize(new RectangleF(PointF.Empty, available));
			size.Width += m_margins.Left + m_margins.Width;
			size.Height += m_margins.Top + m_margins.Height;
			return size;
		}

		/// <summary>
		/// The outline of the shape in bounds, or null when it has none.
		/// </summary>
		public virtual GraphicsPath GetPath(IGraphicsEx graphics, ref RectangleF bounds)
		{
			return null;
		}

		/// <summary>
		/// The outline of the shape arranged in arrange.
		/// </summary>
		public virtual GraphicsPath GetPath(IGraphicsEx graphics, ref RectangleF rect, ref RectangleF arrange)
		{
			m_arrrange = arrange;
			return GetPath(graphics, ref arrange);
		}

		public virtual object FindChild(string name)
		{
			if (m_name == name)
				return this;
			return null;
		}

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Frees what the brushes cached; they build it again when painted.
		/// </summary>
		public virtual void Dispose(bool disposing)
		{
			VectorBrush brush = m_fill as VectorBrush;
			if (brush != null)
				brush.Dispose();
			brush = m_stroke as VectorBrush;
			if (brush != null)
				brush.Dispose();
		}

		public override bool ParseValue(string name, string value)
		{
			switch (name)
			{
			case "Name":
			case "x:Name":
				m_name = value;
				return true;
			case "F":
			case "Fill":
				m_fill = new SolidColorBrush(VectorUtils.ParseColor(value));
				return true;
			case "S":
			case "Stroke":
				m_stroke = new SolidColorBrush(VectorUtils.ParseColor(value));
				return true;
			case "ST":
			case "StrokeThickness":
				m_strokeThickness = VectorUtils.ParseFloat(value);
				return true;
			case "StrokeLineJoin":
				GetStrokeAttributes().LineJoin = (PenLineJoin)Enum.Parse(typeof(PenLineJoin), value);
				return true;
			case "StrokeMiterLimit":
				GetStrokeAttributes().MiterLimit = VectorUtils.ParseFloat(value);
				return true;
			case "StrokeStartLineCap":
				GetStrokeAttributes().StartLineCap = (PenLineCap)Enum.Parse(typeof(PenLineCap), value);
				return true;
			case "StrokeEndLineCap":
				GetStrokeAttributes().EndLineCap = (PenLineCap)Enum.Parse(typeof(PenLineCap), value);
				return true;
			case "DashStyle":
				m_dashStyle = (DashStyle)Enum.Parse(typeof(DashStyle), value);
				return true;
			case "Opacity":
				m_alpha = VectorUtils.ParseFloat(value);
				return true;
			case "Margin":
				m_margins = VectorUtils.ParseRectangleF(value);
				return true;
			case "W":
			case "Width":
				m_size.Width = Unit.Parse(value);
				return true;
			case "H":
			case "Height":
				m_size.Height = Unit.Parse(value);
				return true;
			case "MaxWidth":
				m_size.MaxWidth = VectorUtils.ParseFloat(value);
				return true;
			case "MaxHeight":
				m_size.MaxHeight = VectorUtils.ParseFloat(value);
				return true;
			case "HorizontalAlignment":
				m_horizontalAlignment = (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), value);
				return true;
			case "VerticalAlignment":
				m_verticalAlignment = (VerticalAlignment)Enum.Parse(typeof(VerticalAlignment), value);
				return true;
			case "Visibility":
				m_visible = (value == "Visible");
				return true;
			case "RenderTransformOrigin":
				m_renderTransformOrigin = VectorUtils.ParseCoordinatePair(value);
				return true;
			case "Clip":
				m_clip = VectorUtils.ParsePath(value);
				return true;
			}
			return false;
		}

		public override bool SetValue(string name, object value)
		{
			switch (name)
			{
			case "Name":
			case "x:Name":
				m_name = (string)value;
				return true;
			case "F":
			case "Fill":
				m_fill = value;
				return true;
			case "S":
			case "Stroke":
				m_stroke = value;
				return true;
			case "ST":
			case "StrokeThickness":
				m_strokeThickness = Convert.ToSingle(value);
				return true;
			case "DashStyle":
				m_dashStyle = (DashStyle)value;
				return true;
			case "Opacity":
				m_alpha = Convert.ToSingle(value);
				return true;
			case "Margin":
				Thickness thickness = value as Thickness;
				m_margins = (thickness != null) ? thickness.Rect : (RectangleF)value;
				return true;
			case "W":
			case "Width":
				m_size.Width = (value is Unit) ? (Unit)value : new Unit(Convert.ToSingle(value), UnitType.Pixel);
				return true;
			case "H":
			case "Height":
				m_size.Height = (value is Unit) ? (Unit)value : new Unit(Convert.ToSingle(value), UnitType.Pixel);
				return true;
			case "Visibility":
				m_visible = (value is bool) ? (bool)value : (Convert.ToString(value) == "Visible");
				return true;
			case "RenderTransform":
				m_matrixOperations = (Transform)value;
				return true;
			case "Clip":
				m_clip = (GraphicsPath)value;
				return true;
			case "BitmapEffect":
				m_effect = (XamlObject)value;
				return true;
			}
			// Attached values set through a binding ("Canvas.Left" ...) belong to the parent.
			IXamlObject parent = Parent;
			if (parent != null && parent != this)
				return parent.HandleChildValue(this, name, value);
			return false;
		}

		private StrokeAttributes GetStrokeAttributes()
		{
			if (m_strokeAttributes == null)
				m_strokeAttributes = new StrokeAttributes();
			return m_strokeAttributes;
		}
	}
}
