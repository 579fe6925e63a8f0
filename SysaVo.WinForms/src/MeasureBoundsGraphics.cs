/*
 * Computes the pixel extent a sequence of drawing calls would cover, without painting anything.
 * Each draw or paint call turns its coordinates into points or rectangles and passes them to
 * AppendPoint, which grows the shared bounds rectangle; callers read Bounds afterwards and call
 * ResetBounds before measuring the next batch. Text calls measure strings on a measuring Graphics
 * that is created lazily on first use and released in Dispose. Brushes, pens, clip and transform
 * do not change the recorded bounds.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace SysaVo.WinForms.Internal {
	public sealed class MeasureBoundsGraphics : IGraphicsEx {
		/// <summary>
		/// Running union of every point recorded since the last reset; Rectangle.Empty (all four
		/// fields zero) marks that nothing has been recorded yet.
		/// </summary>
		private Rectangle					bounds = Rectangle.Empty;
		/// <summary>
		/// Created on the first read of Graphics and used only for text measurement and forwarded
		/// state such as clip and transform.
		/// </summary>
		private IGraphicsEx					layout;
		/// <summary>
		/// Holds whatever was last assigned to Clip, including region types the setter cannot apply
		/// to the Graphics.
		/// </summary>
		private GraphicsRegion				clipRegion = null;
		private Point						origin = new Point(0, 0);

		public MeasureBoundsGraphics() {}

		/// <summary>
		/// Records the top-left and bottom-right corners; a negative width or height still works
		/// because AppendPoint grows the box in either direction.
		/// </summary>
		private void AppendRectangle(int left, int top, int width, int height) {
			AppendPoint(left, top);
			AppendPoint(left + width, top + height);
		}

		/// <summary>
		/// The far corner is summed in float before truncation, so left 0.6 and width 0.6 record x
		/// 0 and x 1.
		/// </summary>
		private void AppendRectangle(float left, float top, float width, float height) {
			AppendPoint(left, top);
			AppendPoint(left + width, top + height);
		}

		private void AppendRectangle(Rectangle r) {
			AppendPoint(r.X, r.Y);
			AppendPoint(r.Right, r.Bottom);
		}

		private void AppendRectangle(RectangleF rf) {
			AppendPoint(rf.X, rf.Y);
			AppendPoint(rf.Right, rf.Bottom);
		}

		private void AppendPoint(Point pt) {
			AppendPoint(pt.X, pt.Y);
		}

		private void AppendPoint(PointF pt) {
			AppendPoint(pt.X, pt.Y);
		}

		/// <summary>
		/// Casting truncates toward zero, so 3.9 becomes 3 and -0.5 becomes 0.
		/// </summary>
		private void AppendPoint(float x, float y) {
			AppendPoint((int)x, (int)y);
		}

		/// <summary>
		/// Example: from empty, point (10,20) gives (10,20,1,1); then (5,30) widens left to X 5,
		/// Width 6, and extends Bottom to 30, Height 10, giving (5,20,6,10).
		/// </summary>
		private void AppendPoint(int x, int y) {
			// The first point seeds a 1x1 box that is never all-zero again, so this branch runs
			// only once after each reset.
			if (bounds.IsEmpty) {
				bounds = new Rectangle(x, y, 1, 1);
				return;
			}

			if (x < bounds.X) {
				bounds.Width += bounds.X - x;
				bounds.X = x;
			}

			if (y < bounds.Y) {
				bounds.Height += bounds.Y - y;
				bounds.Y = y;
			}

			// Later points land exactly on Right or Bottom, while the first point contributes one
			// extra pixel beyond itself.
			if (x > bounds.Right)
				bounds.Width += x - bounds.Right;

			if (y > bounds.Bottom)
				bounds.Height += y - bounds.Bottom;
		}

		public Rectangle Bounds {
			get {
				return bounds;
			}
		}

		/// <summary>
		/// Call this between measurements; otherwise new points merge into the previous union.
		/// </summary>
		public void ResetBounds() {
			bounds = Rectangle.Empty;
		}

		/// <summary>
		/// Reading this creates the measuring Graphics if needed.
		/// </summary>
		public Graphics Graphics {
			get {
				if (layout == null)
					layout = GraphicsEx.CreateMeasuringGraphics();
				return layout.Graphics;
			}
			set {
				layout.Graphics = value;
			}
		}

		/// <summary>
		/// Only the lazily created measuring Graphics is released; nothing is disposed if it was
		/// never read.
		/// </summary>
		public void Dispose() {
			if (layout != null)
				layout.Dispose();
		}

		/// <summary>
		/// Only the geometry counts; the pen's width is not added to the box.
		/// </summary>
		public void PaintRectangle(Brush brush, Pen pen, Rectangle r) {
			AppendRectangle(r);
		}

		public void PaintRectangle(Brush brush, Pen pen, RectangleF r) {
			AppendRectangle(r);
		}

		/// <summary>
		/// A maxWidth of 0 means no wrapping limit; any other value wraps the text at that width.
		/// </summary>
		public SizeF MeasureString(string s, Font font, int maxWidth, bool useCharacterRanges) {
			if (maxWidth == 0)
				return Graphics.MeasureString(s, font);
			return Graphics.MeasureString(s, font, maxWidth);
		}

		public void DrawLine(Pen pen, int x, int y, int x2, int y2) {
			AppendPoint(x, y);
			AppendPoint(x2, y2);
		}

		public void DrawLine(Pen pen, float x, float y, float x2, float y2) {
			AppendPoint(x, y);
			AppendPoint(x2, y2);
		}

		/// <summary>
		/// Only the vertices are recorded, so pen width and line joins do not enlarge the box.
		/// </summary>
		public void DrawPolyLine(Pen pen, Point[] points) {
			foreach (Point pt in points)
				AppendPoint(pt);
		}

		public void PaintRectangle(Brush brush, Pen pen, int x, int y, int w, int h) {
			AppendRectangle(x, y, w, h);
		}

		public void PaintRectangle(Brush brush, Pen pen, float x, float y, float w, float h) {
			AppendRectangle(x, y, w, h);
		}

		public void PaintRectangles(Brush brush, Pen pen, Rectangle[] rects) {
			foreach (Rectangle r in rects)
				AppendRectangle(r);
		}

		public float GetFontHeight(Font font) {
			return font.GetHeight(Graphics);
		}

		/// <summary>
		/// The string is laid out within r.Size, and the measured size is placed relative to r's
		/// top-left corner using the format's alignments.
		/// </summary>
		public void DrawString(string s, Font font, Brush brush, RectangleF r, StringFormat format) {
			SizeF sz = Graphics.MeasureString(s, font, r.Size, format);
			AppendRectangle(r.X, r.Y, sz, format.Alignment, format.LineAlignment);
		}

		/// <summary>
		/// The point is the alignment anchor: with Far alignment, the text box ends at x rather
		/// than starting there.
		/// </summary>
		public void DrawString(string s, Font font, Brush brush, float x, float y, StringFormat format) {
			SizeF sz = Graphics.MeasureString(s, font, new PointF(x, y), format);
			AppendRectangle(x, y, sz, format.Alignment, format.LineAlignment);
		}

		public void DrawString(string s, Font font, Brush brush, int x, int y, StringFormat format) {
			SizeF sz = Graphics.MeasureString(s, font, new PointF(x, y), format);
			AppendRectangle((float)x, (float)y, sz, format.Alignment, format.LineAlignment);
		}

		private void AppendRectangle(float x, float y, SizeF sz, StringAlignment alignment, StringAlignment lineAlignment) {
			AppendRectangle((int)x, (int)y, sz.ToSize(), alignment, lineAlignment);
		}

		/// <summary>
		/// Example: x 100, width 41, Center gives X = 100 - 21 = 79 (the half is rounded up), and
		/// Far gives X = 59; enum values not matched leave the anchor as the top-left corner.
		/// </summary>
		private void AppendRectangle(int x, int y, Size sz, StringAlignment alignment, StringAlignment lineAlignment) {
			Rectangle r = new Rectangle(x, y, sz.Width, sz.Height);

			switch (alignment) {
			case StringAlignment.Near:
				r.X = x;
				break;
			case StringAlignment.Center:
				r.X = x - (sz.Width + 1) / 2;
				break;
			case StringAlignment.Far:
				r.X = x - sz.Width;
				break;
			}

			switch (lineAlignment) {
			case StringAlignment.Near:
				r.Y = y;
				break;
			case StringAlignment.Center:
				r.Y = y - (sz.Height + 1) / 2;
				break;
			case StringAlignment.Far:
				r.Y = y - sz.Height;
				break;
			}

			AppendRectangle(r);
		}

		/// <summary>
		/// Measures with wrapping at rect.Width when that width is nonzero, aligns the box at
		/// rect's corner, and rotates it about ptCenter.
		/// </summary>
		public void DrawStringAngle(string s, Font font, Brush brush, RectangleF rect, StringFormat format, float angle, PointF ptCenter) {
			Point pt = new Point((int)rect.X, (int)rect.Y);
			Size sz;
			if (rect.Width != 0) {
				SizeF szF = Graphics.MeasureString(s, font, (int)rect.Width);
				sz = szF.ToSize();
			}
			else {
				SizeF szF = Graphics.MeasureString(s, font);
				sz = szF.ToSize();
			}

			Rectangle rWadBounds;
			GetTextBoundingRectangle(pt, sz, format.Alignment, format.LineAlignment, out rWadBounds);
			// Matrix operations prepend by default, so points are rotated first and then moved by
			// ptCenter; together with the offset below, this rotates the box about ptCenter.
			Matrix mx = new Matrix();
			mx.Translate(ptCenter.X, ptCenter.Y);
			mx.Rotate(angle);
			rWadBounds.Offset((int)-ptCenter.X, (int)-ptCenter.Y);
			// All four corners are recorded because the extremes of a rotated rectangle lie at its
			// corners.
			Point[] pts = new Point[]{
				rWadBounds.Location,
				new Point(rWadBounds.X+rWadBounds.Width, rWadBounds.Y),
				new Point(rWadBounds.X, rWadBounds.Y + rWadBounds.Height),
				new Point(rWadBounds.X+rWadBounds.Width, rWadBounds.Y+rWadBounds.Height)
			};
			mx.TransformPoints(pts);
			for (int i = 0; i < pts.Length; i++) {
				Point pt1 = pts[i];
				AppendPoint(pt1);
			}
		}

		/// <summary>
		/// The box is aligned around (0,0), rotated there, and then moved to p, so p is both the
		/// alignment anchor and the rotation pivot.
		/// </summary>
		public void DrawStringAngle(string s, Font font, Brush brush, PointF p, StringFormat format, float angle) {
			Point pt = new Point(0, 0);
			SizeF szF = Graphics.MeasureString(s, font);
			Size sz = szF.ToSize();
			Rectangle rWadBounds;
			GetTextBoundingRectangle(pt, sz, format.Alignment, format.LineAlignment, out rWadBounds);
			Point[] pts = new Point[]{
				rWadBounds.Location,
				new Point(rWadBounds.X+rWadBounds.Width, rWadBounds.Y),
				new Point(rWadBounds.X, rWadBounds.Y + rWadBounds.Height),
				new Point(rWadBounds.X+rWadBounds.Width, rWadBounds.Y+rWadBounds.Height)
			};
			Matrix mx = new Matrix();
			mx.Translate(p.X, p.Y);
			mx.Rotate(angle);
			mx.TransformPoints(pts);
			for (int i = 0; i < pts.Length; i++) {
				Point pt1 = pts[i];
				AppendPoint(pt1);
			}
		}

		/// <summary>
		/// Same offset rules as the private alignment helper; an unmatched enum value leaves that
		/// coordinate at 0 rather than at the anchor.
		/// </summary>
		public static void GetTextBoundingRectangle(Point pt, Size sz, StringAlignment alignment, StringAlignment lineAlignment, out Rectangle boundingRectangle) {
			boundingRectangle = new Rectangle(0, 0, sz.Width, sz.Height);

			switch (alignment) {
			case StringAlignment.Near:
				boundingRectangle.X = pt.X;
				break;
			case StringAlignment.Center:
				boundingRectangle.X = pt.X - (sz.Width + 1) / 2;
				break;
			case StringAlignment.Far:
				boundingRectangle.X = pt.X - sz.Width;
				break;
			}

			switch (lineAlignment) {
			case StringAlignment.Near:
				boundingRectangle.Y = pt.Y;
				break;
			case StringAlignment.Center:
				boundingRectangle.Y = pt.Y - (sz.Height + 1) / 2;
				break;
			case StringAlignment.Far:
				boundingRectangle.Y = pt.Y - sz.Height;
				break;
			}
		}

		public void PaintPolygon(Brush brush, Pen pen, Point[] points) {
			foreach (Point pt in points)
				AppendPoint(pt);
		}

		public void PaintPolygon(Brush brush, Pen pen, PointF[] points) {
			foreach (PointF pt in points)
				AppendPoint(pt);
		}

		/// <summary>
		/// The full bounding rectangle is recorded, which covers the ellipse without tracing its
		/// outline.
		/// </summary>
		public void PaintEllipse(Brush brush, Pen pen, int x, int y, int w, int h) {
			AppendRectangle(x, y, w, h);
		}

		public void PaintEllipse(Brush brush, Pen pen, float x, float y, float w, float h) {
			AppendRectangle(x, y, w, h);
		}

		/// <summary>
		/// The angles are ignored and the whole ellipse's rectangle is recorded, so a short arc can
		/// yield a larger box than it draws.
		/// </summary>
		public void DrawArc(Pen pen, int x, int y, int w, int h, double startAngle, double sweepAngle) {
			AppendRectangle(x, y, w, h);
		}

		public void DrawArc(Pen pen, float x, float y, float w, float h, double startAngle, double sweepAngle) {
			AppendRectangle(x, y, w, h);
		}

		public void PaintPie(Brush brush, Pen pen, Rectangle r, double startAngle, double sweepAngle) {
			throw new NotImplementedException();
		}

		/// <summary>
		/// GetBounds is called without a pen, so stroke width is not included.
		/// </summary>
		public void PaintPath(Brush brush, Pen pen, GraphicsPath path) {
			AppendRectangle(path.GetBounds());
		}

		/// <summary>
		/// Only the control points from nStart through nStart + nCount - 1 are recorded; a spline
		/// drawn with tension can bend past them.
		/// </summary>
		public void DrawCurve(Pen pen, Point[] pt, int nStart, int nCount, float fTension) {
			for (int i = 0; i < nCount; i++)
				AppendPoint(pt[i+nStart]);
		}

		public void SetOrigin(int x, int y) {
			origin = new Point(x, y);
		}

		public void DrawImage(Image image, float x, float y) {
			AppendRectangle(x, y, (float)image.Width, (float)image.Height);
		}

		public void DrawImage(Image image, RectangleF r) {
			AppendRectangle(r);
		}

		/// <summary>
		/// Only the source rectangle's size is used, placed at (x,y).
		/// </summary>
		public void DrawImage(Image image, float x, float y, RectangleF src) {
			AppendRectangle(x, y, src.Width, src.Height);
		}

		public void DrawImage(Image image, RectangleF rTarget, float x, float y, float w, float h, GraphicsUnit graphicsUnit, ImageAttributes imgAttr) {
			AppendRectangle(rTarget);
		}

		public void DrawImage(Image image, RectangleF rTarget, float x, float y, float w, float h, GraphicsUnit graphicsUnit) {
			AppendRectangle(rTarget);
		}

		/// <summary>
		/// Painting sessions, effects and item changes do nothing here, and Capabilities reports
		/// None.
		/// </summary>
		void IGraphicsEx.BeginPaint(nint hdc, Graphics graphics, Rectangle rBounds, Rectangle rClip, GraphicsPaintFlags nFlags) {}

		void IGraphicsEx.EndPaint() {}

		IGraphicsExImage IGraphicsEx.BuildPainter(Size sz) {
			return null;
		}

		GraphicsCapabilities IGraphicsEx.Capabilities {
			get {
				return GraphicsCapabilities.None;
			}
		}

		void IGraphicsEx.ChangeItem(GraphicsItem it, object state) {
		}

		bool IGraphicsEx.StartEffect(string s) {
			return false;
		}

		void IGraphicsEx.EndEffect() {
		}

		public void DrawStringAngle(string s, Font font, Brush brush, RectangleF rect, StringFormat format, float angle) {
			throw new NotImplementedException();
		}

		public void DrawPolygonBorder(Pen pen, Point[] points) {
			foreach (Point pt in points)
				AppendPoint(pt);
		}

		public void DrawImage(Image image, int x, int y) {
			AppendRectangle(x, y, image.Width, image.Height);
		}

		public void DrawImage(Image image, int x, int y, Rectangle src) {
			AppendRectangle(x, y, src.Width, src.Height);
		}

		public void DrawImage(Image image, Rectangle rTarget, int x, int y, int w, int h, GraphicsUnit graphicsUnit, ImageAttributes imgAttr) {
			AppendRectangle(rTarget);
		}

		#region IGraphicsEx members
		public void RenderToolBarCommand(int commandId, ICommandContext context, Rectangle bounds) {
		}

		public SmoothFlags Smooth {
			get {
				return SmoothFlags.None;
			}
			set {
			}
		}

		public object CurrentObject {
			get {
				return null;
			}
			set {
			}
		}

		public IPaintDCHost CurrentHost {
			get {
				return null;
			}
			set {
			}
		}

		/// <summary>
		/// Returns the native region type that the Clip setter knows how to apply.
		/// </summary>
		public GraphicsRegion CreateRegion(RectangleF r) {
			return new GraphicsEx.GraphicsNativeRegion(r);
		}

		public GraphicsRegion CreateRegion(GraphicsPath path) {
			return new GraphicsEx.GraphicsNativeRegion(path);
		}

		/// <summary>
		/// A null value resets the measuring Graphics' clip, a native region is applied directly,
		/// and any other region type is only stored; none of these cases trims the recorded bounds.
		/// </summary>
		public GraphicsRegion Clip {
			get {
				return clipRegion;
			}
			set {
				if (value == null) {
					Graphics.ResetClip();
				}
				else {
					GraphicsEx.GraphicsNativeRegion r = value as GraphicsEx.GraphicsNativeRegion;
					if (r != null)
						Graphics.Clip = r.Region;
				}
				clipRegion = value;
			}
		}

		public void MultiplyTransform(Matrix matrix, MatrixOrder matrixOrder) {
			throw new NotImplementedException();
		}

		public void RotateTransform(float angle, MatrixOrder matrixOrder) {
			throw new NotImplementedException();
		}

		public void ScaleTransform(float sx, float sy, MatrixOrder matrixOrder) {
			throw new NotImplementedException();
		}

		/// <summary>
		/// This changes only the measuring Graphics; recorded coordinates are stored untransformed.
		/// </summary>
		public void TranslateTransform(float dx, float dy, MatrixOrder matrixOrder) {
			Graphics.TranslateTransform(dx, dy, matrixOrder);
		}

		public void ResetTransform() {
			throw new NotImplementedException();
		}

		public Matrix Transform {
			get {
				return Graphics.Transform;
			}
			set {
				Graphics.Transform = value;
			}
		}

		/// <summary>
		/// The returned object is a GraphicsState, and Restore casts it back, so Restore must only
		/// receive values that came from Save.
		/// </summary>
		public object Save() {
			return Graphics.Save();
		}

		public void Restore(object state) {
			Graphics.Restore((GraphicsState)state);
		}
		#endregion
	}
}
