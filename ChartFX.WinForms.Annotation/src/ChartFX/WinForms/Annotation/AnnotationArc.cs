using System.Drawing;

using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Annotation {
	/// <summary>
	/// Half of the ellipse inscribed in the rectangle: the upper half, or the lower one once the
	/// rectangle is flipped vertically.
	/// </summary>
	public sealed class AnnotationArc : AnnotationObject {
		protected override void IntPaint(IGraphicsEx gx, Brush brush, Pen pen, bool hitTest, Rectangle r) {
			double start = r.Height < 0 ? 0 : 180;
			r = ResolveBounds(r);
			gx.DrawArc(pen, r.X, r.Y, r.Width, r.Height, start, 180);
		}
	}
}
