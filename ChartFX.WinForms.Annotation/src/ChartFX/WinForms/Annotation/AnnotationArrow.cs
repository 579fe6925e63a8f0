using System;
using System.Drawing;

using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Annotation {
	/// <summary>
	/// A line across the rectangle from its start corner to its end corner, with the head at the
	/// end; a flip turns the arrow round.
	/// </summary>
	public sealed class AnnotationArrow : AnnotationObject {
		private const int HeadSize = 10;

		protected override void IntPaint(IGraphicsEx gx, Brush brush, Pen pen, bool hitTest, Rectangle r) {
			Point start = r.Location;
			Point end = new Point(r.Right, r.Bottom);
			gx.DrawLine(pen, start.X, start.Y, end.X, end.Y);
			double length = Math.Sqrt((double)r.Width * r.Width + (double)r.Height * r.Height);
			if (length == 0)
				return;
			// Unit vector back along the line and its normal span the head.
			double ux = (start.X - end.X) / length, uy = (start.Y - end.Y) / length;
			Point[] head = new Point[] {
				end,
				new Point((int)(end.X + HeadSize * ux - HeadSize / 2 * uy), (int)(end.Y + HeadSize * uy + HeadSize / 2 * ux)),
				new Point((int)(end.X + HeadSize * ux + HeadSize / 2 * uy), (int)(end.Y + HeadSize * uy - HeadSize / 2 * ux))
			};
			SolidBrush headBrush = new SolidBrush(pen.Color);
			gx.PaintPolygon(headBrush, pen, head);
			headBrush.Dispose();
		}
	}
}
