using System.Drawing;
using System.Drawing.Drawing2D;

using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Annotation {
	/// <summary>
	/// A text in a speech balloon: the upper part of the rectangle is the rounded balloon, the
	/// lower part holds its tail, which points to the lower left corner.
	/// </summary>
	public sealed class AnnotationBalloon : AnnotationText {
		internal override void PaintFrame(IGraphicsEx gx, Brush brush, Pen pen, Rectangle r) {
			int tail = r.Height / 4;
			int radius = System.Math.Max(1, System.Math.Min(r.Width, r.Height - tail) / 4);
			Rectangle body = new Rectangle(r.X, r.Y, r.Width, r.Height - tail);
			GraphicsPath path = new GraphicsPath();
			path.AddArc(body.X, body.Y, 2 * radius, 2 * radius, 180, 90);
			path.AddArc(body.Right - 2 * radius, body.Y, 2 * radius, 2 * radius, 270, 90);
			path.AddArc(body.Right - 2 * radius, body.Bottom - 2 * radius, 2 * radius, 2 * radius, 0, 90);
			path.AddLine(body.X + body.Width / 3, body.Bottom, r.X, r.Bottom);
			path.AddLine(r.X, r.Bottom, body.X + body.Width / 6, body.Bottom);
			path.AddArc(body.X, body.Bottom - 2 * radius, 2 * radius, 2 * radius, 90, 90);
			path.CloseFigure();
			gx.PaintPath(brush, pen, path);
			path.Dispose();
		}
	}
}
