/*
 * Defines the brush types of a vector drawing layer: linear and radial gradient shaders built on
 * GradientBrushBase, a brush that renders a GeometryShape into a tiled bitmap, an image brush
 * loaded from a file, a multiplying value converter and a solid colour brush. Properties arrive as
 * strings through ParseValue or as objects through SetValue, and most classes pass names they
 * don't handle to the base class. The gradient classes compute a GradientInfo from the shape's
 * bounds in GetGradientInfo, and CreateBrush then turns that info and a ColorBlend into a GDI+
 * brush. The other brushes cache what CreateObject returns and set shouldDispose to false, so the
 * cache is released through their Dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SysaVo.WinForms.Internal.Vector
{
	internal sealed class VectorLinearGradient : GradientBrushBase
	{
		/// <summary>
		/// When true, startPoint and endPoint are used as coordinates rather than fractions of the
		/// bounds; only a MappingMode of exactly "Absolute" sets it, and any other value clears it.
		/// </summary>
		private bool isAbsolute;

		private WrapMode wrapMode;

		/// <summary>
		/// Tells an explicitly parsed WrapMode apart from the enum's default value, so the brush's
		/// wrap mode is left alone unless one was given.
		/// </summary>
		private bool hasWrapMode;

		/// <summary>
		/// In relative mode these defaults run diagonally from the top-left to the bottom-right
		/// corner of the bounds.
		/// </summary>
		public VectorLinearGradient()
		{
			startPoint = new PointF(0f, 0f);
			endPoint = new PointF(1f, 1f);
		}

		public override bool ParseValue(string name, string value)
		{
			switch (name)
			{
			case "S":
			case "StartPoint":
				startPoint = VectorUtils.ParseCoordinatePair(value);
				return true;
			case "E":
			case "EndPoint":
				endPoint = VectorUtils.ParseCoordinatePair(value);
				return true;
			case "M":
			case "MappingMode":
				isAbsolute = value == "Absolute";
				return true;
			case "W":
			case "WrapMode":
				// Enum.Parse matches names case-sensitively and throws on a name WrapMode does not
				// define.
				wrapMode = (WrapMode)Enum.Parse(typeof(WrapMode), value);
				hasWrapMode = true;
				return true;
			default:
				return base.ParseValue(name, value);
			}
		}

		public override bool SetValue(string name, object value)
		{
			return base.SetValue(name, value);
		}

		public override Brush CreateBrush(IGraphicsEx graphics, ColorBlend blend, GradientInfo info, Matrix transform, float opacity)
		{
			PointF start = info.Start;
			PointF end = info.End;
			// A blend with no colours yields null, so callers must handle a null brush, and a
			// single colour can't form a gradient, so it becomes a solid brush.
			if (blend != null)
			{
				Color[] colors = blend.Colors;
				if (colors.Length == 0)
				{
					return null;
				}
				if (colors.Length == 1)
				{
					return new SolidBrush(colors[0]);
				}
			}
			// When FixedLinear is set, a FixedLinearBrush is built from the blend and takes the opacity; the
			// GDI+ path below never applies opacity.
			if (info.FixedLinear)
			{
				GraphicsEx.FixedLinearBrush fixedLinearBrush = new GraphicsEx.FixedLinearBrush(start, end, blend);
				if (transform != null)
				{
					fixedLinearBrush.Transform = transform;
				}
				fixedLinearBrush.Opacity = opacity;
				return fixedLinearBrush;
			}
			// A gradient of zero length has no direction, so the start colour is used as a solid
			// fill.
			if (start == end)
			{
				return new SolidBrush(info.StartColor);
			}
			LinearGradientBrush linearGradientBrush = new LinearGradientBrush(start, end, info.StartColor, info.EndColor);
			if (hasWrapMode)
			{
				linearGradientBrush.WrapMode = wrapMode;
			}
			if (blend != null)
			{
				// The multi-stop blend replaces the two-colour gradient given to the constructor.
				linearGradientBrush.InterpolationColors = blend;
			}
			if (transform != null)
			{
				linearGradientBrush.Transform = transform;
			}
			return linearGradientBrush;
		}

		/// <summary>
		/// Example: bounds (10,20,100,50) with startPoint (0,0) and endPoint (1,1) map to (10,20)
		/// and (110,70); the constructor gets these mapped points in both modes, and only Start and
		/// End switch to the raw points when isAbsolute is set.
		/// </summary>
		protected override GradientInfo GetGradientInfo(IGraphicsEx graphics, Shape shape, ref RectangleF bounds)
		{
			PointF point = new PointF(startPoint.X * bounds.Width + bounds.Left, startPoint.Y * bounds.Height + bounds.Top);
			PointF point2 = new PointF(endPoint.X * bounds.Width + bounds.Left, endPoint.Y * bounds.Height + bounds.Top);
			GradientInfo info = new GradientInfo(this, point, point2);
			if (isAbsolute)
			{
				info.Start = startPoint;
				info.End = endPoint;
			}
			else
			{
				info.Start = point;
				info.End = point2;
			}
			info.Linear = true;
			return info;
		}
	}
	internal sealed class RadialGradient : GradientBrushBase
	{
		/// <summary>
		/// Carries the ellipse's half extents computed from the bounds, which CreateBrush doubles
		/// to size the ellipse; CreateBrush casts its info to this type.
		/// </summary>
		internal class RadialGradientInfo : GradientInfo
		{
			public float HalfWidth;

			public float HalfHeight;

			public RadialGradientInfo(GradientBrushBase owner, float halfWidth, float halfHeight)
				: base(owner)
			{
				HalfWidth = halfWidth;
				HalfHeight = halfHeight;
			}
		}

		public PointF Center;

		public float RadiusX;

		public float RadiusY;

		public RadialGradient()
		{
			Center = new PointF(0.5f, 0.5f);
			RadiusX = 0.5f;
			RadiusY = 0.5f;
			stopsFromCenter = true;
		}

		public override bool ParseValue(string name, string value)
		{
			switch (name)
			{
			// GradientOrigin is accepted and ignored; returning true marks it as handled.
			case "GradientOrigin":
				return true;
			case "Center":
				Center = VectorUtils.ParseCoordinatePair(value);
				return true;
			case "RadiusX":
				RadiusX = VectorUtils.ParseFloat(value);
				return true;
			case "RadiusY":
				RadiusY = VectorUtils.ParseFloat(value);
				return true;
			default:
				return base.ParseValue(name, value);
			}
		}

		public override bool SetValue(string name, object value)
		{
			// Center must be a boxed PointF or the cast throws, while the radii accept any value
			// Convert.ToSingle can convert.
			switch (name)
			{
			case "Center":
				Center = (PointF)value;
				return true;
			case "RadiusX":
				RadiusX = Convert.ToSingle(value);
				return true;
			case "RadiusY":
				RadiusY = Convert.ToSingle(value);
				return true;
			default:
				return base.SetValue(name, value);
			}
		}

		public override Brush CreateBrush(IGraphicsEx graphics, ColorBlend blend, GradientInfo info, Matrix transform, float opacity)
		{
			RadialGradientInfo radialInfo = (RadialGradientInfo)info;
			float width = radialInfo.HalfWidth * 2f;
			float height = radialInfo.HalfHeight * 2f;
			// Only the width is checked; a zero or negative width yields null.
			if (width <= 0f)
			{
				return null;
			}
			GraphicsPath graphicsPath = new GraphicsPath();
			graphicsPath.AddEllipse(info.Start.X, info.Start.Y, width, height);
			// The path is disposed once the brush has been built from it.
			PathGradientBrush pathGradientBrush = new PathGradientBrush(graphicsPath);
			// The centre is set only when Start or End differ from LayoutStart or LayoutEnd; otherwise the brush keeps
			// the centre GDI+ chooses for the ellipse.
			if (info.Start != info.LayoutStart || info.End != info.LayoutEnd)
			{
				PointF center = new PointF(info.Start.X + radialInfo.HalfWidth, info.Start.Y + radialInfo.HalfHeight);
				pathGradientBrush.CenterPoint = center;
			}
			pathGradientBrush.InterpolationColors = blend;
			if (transform != null)
			{
				pathGradientBrush.Transform = transform;
			}
			graphicsPath.Dispose();
			return pathGradientBrush;
		}

		/// <summary>
		/// Example: bounds (0,0,200,100) with Center (0.5,0.5) and radii 0.5 give half extents 100
		/// and 50, centre (100,50), Start (0,0) and End (200,100).
		/// </summary>
		protected override GradientInfo GetGradientInfo(IGraphicsEx graphics, Shape shape, ref RectangleF bounds)
		{
			float halfWidth = bounds.Width * RadiusX;
			float halfHeight = bounds.Height * RadiusY;
			RadialGradientInfo info = new RadialGradientInfo(this, halfWidth, halfHeight);
			float centerX = bounds.Left + bounds.Width * Center.X;
			float centerY = bounds.Top + bounds.Height * Center.Y;
			// Start and End hold the top-left and bottom-right corners of the ellipse's bounding box,
			// which CreateBrush uses as the ellipse origin.
			info.Start = new PointF(centerX - halfWidth, centerY - halfHeight);
			info.End = new PointF(centerX + halfWidth, centerY + halfHeight);
			// Both radii take halfWidth, so RadiusSpan is zero.
			info.FirstRadius = halfWidth;
			info.LastRadius = halfWidth;
			info.RadiusSpan = info.LastRadius - info.FirstRadius;
			return info;
		}
	}
	/// <summary>
	/// Renders the drawing into a bitmap the size of the viewbox and tiles it as a texture.
	/// </summary>
	internal sealed class DrawingBrush : VectorBrush, IXamlObject
	{
		private RectangleF viewbox;
		private GeometryShape drawing;
		private Brush cachedBrush;
		private float cachedAlpha;
		private Brush cachedFill;

		public override object CreateObject(IGraphicsEx gx, Shape shape, float alpha, ref RectangleF bounds, float thickness, StrokeAttributes strokeAttr, ref bool changedItem, ref bool shouldDispose)
		{
			// The cache is rebuilt when alpha changes or when drawing.Fill is a different object
			// by reference, even if it is equal in value.
			if (cachedBrush != null && (cachedAlpha != alpha || (object)cachedFill != (object)drawing.Fill))
			{
				cachedBrush.Dispose();
				cachedBrush = null;
			}
			if (cachedBrush == null)
			{
				cachedAlpha = alpha;
				cachedFill = drawing.Fill;
				// ToSize truncates the viewbox size to whole pixels.
				Size size = viewbox.Size.ToSize();
				Image image = null;
				Bitmap bitmap = new Bitmap(size.Width, size.Height);
				IGraphicsEx graphics = GraphicsEx.FromImage(bitmap);
				if (graphics != null)
				{
					// The bitmap is cleared to transparent first, so areas the drawing doesn't
					// cover stay clear.
					graphics.PaintRectangle(Brushes.Transparent, Pens.Transparent, 0, 0, size.Width, size.Height);
					drawing.DrawAt(graphics, new RectangleF(PointF.Empty, size));
					image = bitmap;
				}
				cachedBrush = new TextureBrush(image, WrapMode.Tile);
				if (graphics != null)
				{
					graphics.Dispose();
				}
				image.Dispose();
			}
			// The cache owns the brush and Dispose frees it, so the caller must not.
			shouldDispose = false;
			return cachedBrush;
		}

		public override void Dispose()
		{
			if (cachedBrush != null)
			{
				cachedBrush.Dispose();
				cachedBrush = null;
			}
		}

		public override bool ParseValue(string name, string value)
		{
			// Only Viewbox is handled; any other name returns false without consulting the base
			// class.
			if (name == "Viewbox")
			{
				viewbox = VectorUtils.ParseRectangleF(value);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The explicit interface members forward to the public overrides.
		/// </summary>
		bool IXamlObject.ParseValue(string name, string value)
		{
			return ParseValue(name, value);
		}

		public override bool SetValue(string name, object value)
		{
			if (name == "Drawing")
			{
				drawing = (GeometryShape)value;
				return true;
			}
			return false;
		}

		bool IXamlObject.SetValue(string name, object value)
		{
			return SetValue(name, value);
		}
	}
	internal sealed class ImageBrush : VectorBrush, IXamlObject
	{
		private TextureBrush brush;
		private string source;

		public override object CreateObject(IGraphicsEx gx, Shape shape, float alpha, ref RectangleF bounds, float thickness, StrokeAttributes strokeAttr, ref bool changedItem, ref bool shouldDispose)
		{
			// The image loads from source on the first call and is reused afterwards, so a later
			// change to source doesn't reload it.
			if (brush == null)
			{
				brush = new TextureBrush(Image.FromFile(source));
			}
			shouldDispose = false;
			return brush;
		}

		public override void Dispose()
		{
			if (brush != null)
			{
				brush.Dispose();
				brush = null;
			}
		}

		public override bool ParseValue(string name, string value)
		{
			if (name == "Source")
			{
				source = value;
				return true;
			}
			return base.ParseValue(name, value);
		}

		bool IXamlObject.ParseValue(string name, string value)
		{
			return ParseValue(name, value);
		}

		public override bool SetValue(string name, object value)
		{
			if (name == "Source")
			{
				string text = value.ToString();
				source = text;
				return true;
			}
			return base.SetValue(name, value);
		}

		bool IXamlObject.SetValue(string name, object value)
		{
			return SetValue(name, value);
		}

		public override int GetPropertyType(string name)
		{
			// Source reports type 1 and every other name reports 0.
			if (name == "Source")
			{
				return 1;
			}
			return 0;
		}

		int IXamlObject.GetPropertyType(string name)
		{
			return GetPropertyType(name);
		}
	}
	internal class MultiplyOperator : XamlObject, ValueConverter
	{
		/// <summary>
		/// left must be a boxed float or the cast throws, and right is parsed from its string form
		/// in the current culture; for example 2f and "1.5" give 3f.
		/// </summary>
		object ValueConverter.a(object left, object right)
		{
			float num = (float)left;
			float num2 = float.Parse(right.ToString());
			return num * num2;
		}
	}
	public sealed class SolidColorBrush : VectorBrush
	{
		private Color color;
		private object cached;
		private float cachedAlpha;
		private float cachedThickness;

		public SolidColorBrush()
		{
			cachedThickness = -2f;
		}

		public SolidColorBrush(Color color)
		{
			this.color = color;
		}

		/// <summary>
		/// A thickness of -1 produces a SolidBrush fill and any other thickness produces a Pen of
		/// that width.
		/// </summary>
		public override object CreateObject(IGraphicsEx gx, Shape shape, float alpha, ref RectangleF bounds, float thickness, StrokeAttributes strokeAttr, ref bool changedItem, ref bool shouldDispose)
		{
			shouldDispose = false;
			if (cached != null)
			{
				// Only alpha and thickness are compared, so a change to strokeAttr alone returns
				// the old pen.
				if (alpha == cachedAlpha && thickness == cachedThickness)
				{
					return cached;
				}
				// The stale brush or pen is freed before a new one replaces it.
				Dispose();
			}
			cachedAlpha = alpha;
			cachedThickness = thickness;
			if (thickness == -1f)
			{
				// Alpha scales the colour's own alpha; for example 0.5 times 255 is 127.5, which
				// truncates to 127.
				cached = new SolidBrush(Color.FromArgb((int)(alpha * color.A), (int)color.R, (int)color.G, (int)color.B));
				return cached;
			}
			Pen pen = new Pen(Color.FromArgb((int)(alpha * color.A), (int)color.R, (int)color.G, (int)color.B), thickness);
			if (strokeAttr != null)
			{
				VectorUtils.ApplyStrokeAttributes(pen, strokeAttr);
			}
			cached = pen;
			return cached;
		}

		public override void Dispose()
		{
			IDisposable disposable = cached as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
			cached = null;
		}
	}
}
