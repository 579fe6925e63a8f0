/*
 * Paints an annotation as a rectangle that fills the area ResolveBounds returns for the given
 * bounds, using the supplied brush and pen.
 */
using System.Drawing;
using System.Drawing.Design;

using ChartFX.WinForms.Annotation;

using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Annotation {
	public sealed class AnnotationRectangle : AnnotationObject {
		protected override void IntPaint(IGraphicsEx gx, Brush brush, Pen pen, bool hitTest, Rectangle r) {
			r = ResolveBounds(r);
			gx.PaintRectangle(brush, pen, r.X, r.Y, r.Width, r.Height);
		}
	}
}
