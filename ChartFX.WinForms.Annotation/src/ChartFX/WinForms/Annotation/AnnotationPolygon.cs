/*
 * Draws a filled polygon whose corners are stored as fractions of the annotation's rectangle.
 * Painting maps each fraction to a pixel inside the rectangle passed in. Saving flattens the
 * corners into x,y float pairs, and loading rebuilds them from those pairs.
 */
using System.Drawing;

using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Annotation {
	/// <summary>
	/// A polygon whose corners are given as fractions (0 to 1) of the rectangle, so it stretches,
	/// flips and turns with it; until set it is a diamond.
	/// </summary>
	public sealed class AnnotationPolygon : AnnotationObject {
		private PointF[] points = new PointF[] { new PointF(0.5f, 0), new PointF(1, 0.5f), new PointF(0.5f, 1), new PointF(0, 0.5f) };

		public PointF[] Points {
			get { return points; }
			set {
				points = value;
				RefreshAll();
			}
		}

		protected override void IntPaint(IGraphicsEx gx, Brush brush, Pen pen, bool hitTest, Rectangle r) {
			Point[] corners = new Point[points.Length];
			for (int i = 0; i < points.Length; i++)
				corners[i] = new Point(r.X + (int)(points[i].X * r.Width), r.Y + (int)(points[i].Y * r.Height));
			gx.PaintPolygon(brush, pen, corners);
		}

		[System.CLSCompliant(false)]
		protected override void Save(SysaVo.WinForms.Internal.IPersistWriter writer) {
			base.Save(writer);
			float[] values = new float[points.Length * 2];
			for (int i = 0; i < points.Length; i++) {
				values[2 * i] = points[i].X;
				values[2 * i + 1] = points[i].Y;
			}
			// The default diamond is written as [0.5, 0, 1, 0.5, 0.5, 1, 0, 0.5].
			writer.WriteArray("Points", values, typeof(float[]), typeof(float));
		}

		[System.CLSCompliant(false)]
		protected override void Load(SysaVo.WinForms.Internal.IPersistReader reader) {
			base.Load(reader);
			bool read;
			float[] values = (float[])reader.ReadArray("Points", null, typeof(float[]), typeof(float), out read);
			// When nothing was read, the current corners stay, which is the diamond unless they
			// were set earlier.
			if (!read || values == null)
				return;
			// An odd count drops the last value, because the integer division rounds down.
			points = new PointF[values.Length / 2];
			for (int i = 0; i < points.Length; i++)
				points[i] = new PointF(values[2 * i], values[2 * i + 1]);
		}
	}
}
