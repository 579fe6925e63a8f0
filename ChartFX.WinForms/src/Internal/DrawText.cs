using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal
{
	/// <summary>
	/// Paints text anchored at a point: the alignments say which side of the text the anchor is
	/// on, the rotation (tenths of a degree) turns the text around the anchor.
	/// </summary>
	internal sealed class DrawText : IDisposable
	{
		private Color color;
		private readonly StringAlignment alignment;
		private readonly StringAlignment lineAlignment;
		private readonly DrawTextStyles styles;
		private readonly int rotation;
		private StringTrimming trimming = StringTrimming.None;
		private Brush brush;

		public DrawText(Color color, StringAlignment alignment, StringAlignment lineAlignment)
			: this(color, alignment, lineAlignment, DrawTextStyles.None, 0)
		{
		}

		public DrawText(Color color, StringAlignment alignment, StringAlignment lineAlignment, DrawTextStyles styles)
			: this(color, alignment, lineAlignment, styles, 0)
		{
		}

		public DrawText(Color color, StringAlignment alignment, StringAlignment lineAlignment, DrawTextStyles styles, int rotation)
		{
			this.color = color;
			this.alignment = alignment;
			this.lineAlignment = lineAlignment;
			this.styles = styles;
			this.rotation = rotation;
		}

		/// <summary>
		/// The same text settings in another colour.
		/// </summary>
		public DrawText(DrawText source, Color color)
			: this(color, source.alignment, source.lineAlignment, source.styles, source.rotation)
		{
			this.trimming = source.trimming;
		}

		public Color Color
		{
			get { return color; }
			set
			{
				color = value;
				DisposeBrush();
			}
		}

		public StringTrimming Trimming
		{
			get { return trimming; }
			set { trimming = value; }
		}

		/// <summary>
		/// The rotation in degrees.
		/// </summary>
		public float Angle
		{
			get { return rotation / 10f; }
		}

		private Brush Brush
		{
			get
			{
				if (brush == null)
					brush = new SolidBrush(color);
				return brush;
			}
		}

		private StringFormat CreateFormat()
		{
			StringFormat format = new StringFormat();
			format.Alignment = alignment;
			format.LineAlignment = lineAlignment;
			format.Trimming = trimming;
			if ((styles & DrawTextStyles.NoClipping) != 0)
				format.FormatFlags |= StringFormatFlags.NoClip;
			if ((styles & DrawTextStyles.SingleLine) != 0)
				format.FormatFlags |= StringFormatFlags.NoWrap;
			return format;
		}

		/// <summary>
		/// Paints the text at anchor.
		/// </summary>
		public void DrawString(IGraphicsEx graphics, Font font, string text, Point anchor)
		{
			if (string.IsNullOrEmpty(text) || font == null)
				return;
			using (StringFormat format = CreateFormat())
			{
				if (rotation == 0)
					graphics.DrawString(text, font, Brush, anchor.X, anchor.Y, format);
				else
					graphics.DrawStringAngle(text, font, Brush, new PointF(anchor.X, anchor.Y), format, -Angle);
			}
		}

		/// <summary>
		/// Paints the text inside rect.
		/// </summary>
		public void DrawString(IGraphicsEx graphics, Font font, string text, ref Rectangle rect)
		{
			DrawString(graphics, font, text, ref rect, color);
		}

		/// <summary>
		/// Paints the text inside rect in the given colour (the own colour when it is empty).
		/// </summary>
		public void DrawString(IGraphicsEx graphics, Font font, string text, ref Rectangle rect, Color textColor)
		{
			if (string.IsNullOrEmpty(text) || font == null)
				return;
			using (StringFormat format = CreateFormat())
			using (Brush textBrush = new SolidBrush(textColor.IsEmpty ? color : textColor))
				graphics.DrawString(text, font, textBrush, rect, format);
		}

		/// <summary>
		/// The box the text takes when painted at anchor; for turned text the four corners are
		/// returned as well (null otherwise).
		/// </summary>
		public Point[] GetTextBounds(IGraphicsEx graphics, Font font, string text, Point anchor, out Rectangle bounds)
		{
			Size size = Size.Ceiling(graphics.MeasureString(text ?? string.Empty, font, 0, false));
			int x = anchor.X - Offset(size.Width, alignment);
			int y = anchor.Y - Offset(size.Height, lineAlignment);
			bounds = new Rectangle(x, y, size.Width, size.Height);
			if (rotation == 0)
				return null;
			Point[] corners = new Point[] { new Point(x, y), new Point(x + size.Width, y), new Point(x + size.Width, y + size.Height), new Point(x, y + size.Height) };
			using (Matrix matrix = new Matrix())
			{
				matrix.RotateAt(-Angle, anchor);
				matrix.TransformPoints(corners);
			}
			int left = int.MaxValue, top = int.MaxValue, right = int.MinValue, bottom = int.MinValue;
			foreach (Point p in corners)
			{
				left = Math.Min(left, p.X);
				top = Math.Min(top, p.Y);
				right = Math.Max(right, p.X);
				bottom = Math.Max(bottom, p.Y);
			}
			bounds = Rectangle.FromLTRB(left, top, right, bottom);
			return corners;
		}

		private static int Offset(int extent, StringAlignment alignment)
		{
			switch (alignment)
			{
				case StringAlignment.Center:
					return extent / 2;
				case StringAlignment.Far:
					return extent;
				default:
					return 0;
			}
		}

		private void DisposeBrush()
		{
			if (brush != null)
			{
				brush.Dispose();
				brush = null;
			}
		}

		public void Dispose()
		{
			DisposeBrush();
		}
	}
}
