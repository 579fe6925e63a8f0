using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Resources;
using System.Windows.Forms;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Small helpers the chart parts share: integer scaling, ordering of pairs, colour variations
	/// for 3D faces and borders, disposing of optional parts, rectangle moves and filtered
	/// enumeration of legend items.
	/// </summary>
	internal static class BorderColors
	{
		/// <summary>
		/// value * numerator / denominator with a 64-bit intermediate; a zero denominator gives 0.
		/// </summary>
		internal static int MulDiv(int value, int numerator, int denominator)
		{
			if (denominator == 0)
				return 0;
			return (int)((long)value * numerator / denominator);
		}

		/// <summary>
		/// Position of the index-th of count equal cells spread over total pixels.
		/// </summary>
		internal static int GetPosition(int index, int total, int count)
		{
			return MulDiv(index, total, count);
		}

		internal static void Swap<T>(ref T first, ref T second)
		{
			T temp = first;
			first = second;
			second = temp;
		}

		/// <summary>
		/// Puts the pair in increasing order.
		/// </summary>
		internal static void Normalize(ref int low, ref int high)
		{
			if (low > high)
				Swap(ref low, ref high);
		}

		internal static void NormalizeAxisRange(ref double lower, ref double upper)
		{
			if (lower > upper)
				Swap(ref lower, ref upper);
		}

		/// <summary>
		/// Keeps value inside [min, max] (the limits may come in either order).
		/// </summary>
		internal static double Clamp(double value, double min, double max)
		{
			if (min > max)
				Swap(ref min, ref max);
			return Math.Max(min, Math.Min(max, value));
		}

		/// <summary>
		/// Grows max to hold size in both directions.
		/// </summary>
		internal static void GrowSize(Size size, ref Size max)
		{
			max = new Size(Math.Max(size.Width, max.Width), Math.Max(size.Height, max.Height));
		}

		/// <summary>
		/// The colour with the given alpha.
		/// </summary>
		internal static Color WithAlpha(Color color, int alpha)
		{
			return Color.FromArgb(Math.Max(0, Math.Min(255, alpha)), color);
		}

		/// <summary>
		/// Multiplies the red, green and blue parts by factor; alpha is kept.
		/// </summary>
		internal static Color ScaleColor(Color color, float factor)
		{
			return Color.FromArgb(color.A, ScalePart(color.R, factor), ScalePart(color.G, factor), ScalePart(color.B, factor));
		}

		private static int ScalePart(int part, float factor)
		{
			return Math.Max(0, Math.Min(255, (int)(part * factor)));
		}

		/// <summary>
		/// Blends color towards target by amount (0 keeps color, 1 gives target); alpha is kept.
		/// </summary>
		private static Color Blend(Color color, Color target, float amount)
		{
			return Color.FromArgb(color.A,
				(int)(color.R + (target.R - color.R) * amount),
				(int)(color.G + (target.G - color.G) * amount),
				(int)(color.B + (target.B - color.B) * amount));
		}

		/// <summary>
		/// The four shades of a 3D face: light and bright go towards white, shade and dark towards
		/// black.
		/// </summary>
		internal static void GetFaceShades(Color color, out Color light, out Color shade, out Color dark, out Color bright)
		{
			light = Blend(color, Color.White, 0.3f);
			bright = Blend(color, Color.White, 0.6f);
			shade = Blend(color, Color.Black, 0.2f);
			dark = Blend(color, Color.Black, 0.45f);
		}

		/// <summary>
		/// Two shades of a colour: the first lighter, the second darker.
		/// </summary>
		internal static void GetLightAndDark(Color color, out Color light, out Color dark)
		{
			light = Blend(color, Color.White, 0.3f);
			dark = Blend(color, Color.Black, 0.3f);
		}

		/// <summary>
		/// The colours a series element paints with: the colour itself, a darker one, a lighter one
		/// and a highlight.
		/// </summary>
		internal static void GetColorVariations(Color color, out Color back, out Color dark, out Color light, out Color highlight)
		{
			back = color;
			dark = Blend(color, Color.Black, 0.3f);
			light = Blend(color, Color.White, 0.3f);
			highlight = Blend(color, Color.White, 0.6f);
		}

		/// <summary>
		/// Centre and radii of the ellipse inside bounds; with square set, bounds is first reduced
		/// to a centred square.
		/// </summary>
		internal static void GetEllipse(ref Rectangle bounds, out int centerX, out int centerY, out int radiusX, out int radiusY, bool square)
		{
			if (square)
			{
				int side = Math.Min(bounds.Width, bounds.Height);
				bounds = new Rectangle(bounds.X + (bounds.Width - side) / 2, bounds.Y + (bounds.Height - side) / 2, side, side);
			}
			radiusX = bounds.Width / 2;
			radiusY = bounds.Height / 2;
			centerX = bounds.X + radiusX;
			centerY = bounds.Y + radiusY;
		}

		internal static void MergeRectangle(out Rectangle target, ref Rectangle source)
		{
			target = source;
		}

		/// <summary>
		/// Exchanges the horizontal and vertical extent of the rectangle.
		/// </summary>
		internal static void Transpose(ref Rectangle rect)
		{
			rect = new Rectangle(rect.Y, rect.X, rect.Height, rect.Width);
		}

		/// <summary>
		/// Turns the rectangle a quarter around center.
		/// </summary>
		internal static void RotateRectangle(ref Rectangle rect, Point center)
		{
			rect = new Rectangle(center.X - rect.Height / 2, center.Y - rect.Width / 2, rect.Height, rect.Width);
		}

		/// <summary>
		/// Places rect inside bounds by the two alignments (near, center, far) and returns it; the
		/// flags place it outside bounds (before or after) instead of inside.
		/// </summary>
		internal static Rectangle AlignRectangle(ref Rectangle rect, ref Rectangle bounds, StringAlignment alignment, StringAlignment lineAlignment, bool outsideHorizontal, bool outsideVertical)
		{
			Rectangle r = rect;
			r.X = Align(bounds.Left, bounds.Width, r.Width, alignment, outsideHorizontal);
			r.Y = Align(bounds.Top, bounds.Height, r.Height, lineAlignment, outsideVertical);
			return r;
		}

		/// <summary>
		/// A rectangle of the given size placed inside container by the two alignments.
		/// </summary>
		internal static Rectangle AlignRectangle(ref Rectangle container, ref Size size, StringAlignment alignment, StringAlignment lineAlignment, bool outsideHorizontal, bool outsideVertical)
		{
			Rectangle r = new Rectangle(Point.Empty, size);
			return AlignRectangle(ref r, ref container, alignment, lineAlignment, outsideHorizontal, outsideVertical);
		}

		private static int Align(int start, int extent, int size, StringAlignment alignment, bool outside)
		{
			switch (alignment)
			{
				case StringAlignment.Center:
					return start + (extent - size) / 2;
				case StringAlignment.Far:
					return outside ? start + extent : start + extent - size;
				default:
					return outside ? start - size : start;
			}
		}

		/// <summary>
		/// Screen dots for a size given in dots of a 96 dpi screen.
		/// </summary>
		internal static int DotsToTwips(int dots)
		{
			using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
				return (int)Math.Round(dots * g.DpiX / 96f);
		}

		/// <summary>
		/// True where the system asks for plain (not antialiased) drawing: a terminal-services
		/// session.
		/// </summary>
		internal static bool UseSimpleSmoothing()
		{
			return SystemInformation.TerminalServerSession;
		}

		internal static void DrawDisabledImage(Graphics graphics, Image image, Rectangle bounds)
		{
			ControlPaint.DrawImageDisabled(graphics, image, bounds.X, bounds.Y, Color.Transparent);
		}

		/// <summary>
		/// Disposes the font and clears the reference when dispose is set; otherwise only clears it.
		/// </summary>
		internal static void DisposeFont(ref Font font, bool dispose)
		{
			if (font != null && dispose)
				font.Dispose();
			font = null;
		}

		/// <summary>
		/// Disposes an optional part (null and non-disposable objects are ignored).
		/// </summary>
		internal static void DisposeObject(object value)
		{
			IDisposable disposable = value as IDisposable;
			if (disposable != null)
				disposable.Dispose();
		}

		/// <summary>
		/// The items (last to first when inverted) that pass the filter, as TItem.
		/// </summary>
		internal static IEnumerable<TItem> EnumerateItems<TItem, T>(IList<T> items, bool inverted, Predicate<T> filter) where T : TItem
		{
			int count = items.Count;
			for (int i = 0; i < count; i++)
			{
				T item = items[inverted ? count - 1 - i : i];
				if (filter == null || filter(item))
					yield return item;
			}
		}
	}
}
