/*
 * Paints an annotation as an ellipse that fills the rectangle ResolveBounds returns for the given
 * area, using the supplied brush and pen.
 */
using System.Drawing;
using System.Drawing.Design;

using ChartFX.WinForms.Annotation;

using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Annotation {
	public sealed class AnnotationCircle : AnnotationObject {
		protected override void IntPaint(IGraphicsEx gx, Brush brush, Pen pen, bool hitTest, Rectangle r) {
			r = ResolveBounds(r);
			gx.PaintEllipse(brush, pen, r.X, r.Y, r.Width, r.Height);
		}
	}
}
