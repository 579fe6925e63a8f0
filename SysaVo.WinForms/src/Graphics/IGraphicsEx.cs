/*
 * Declares the drawing surface the chart paints through, an image-backed variant of it that can be
 * saved, an empty marker for the host control, and a background painter that draws through the
 * surface. The surface combines fill, line, text and image calls with state the caller can change
 * between them: the underlying Graphics, smoothing, clip region and transform. Save returns an
 * opaque object that Restore takes back. BuildPainter hands out an IGraphicsExImage of a given
 * size, and its SaveImage overloads write that image to a stream, either in an ImageFormat or
 * through a codec with encoder parameters.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// Drawing surface the chart paints on: GraphicsEx paints onto a GDI+ Graphics,
	/// MeasureBoundsGraphics only measures the same calls.
	/// </summary>
	public interface IGraphicsEx : IDisposable
	{
		/// <summary>
		/// The Graphics is settable here as well as passed to BeginPaint, so the target can be
		/// swapped without starting a new paint pass.
		/// </summary>
		Graphics Graphics { get; set; }
		SmoothFlags Smooth { get; set; }
		object CurrentObject { get; set; }
		IPaintDCHost CurrentHost { get; set; }
		GraphicsRegion Clip { get; set; }
		Matrix Transform { get; set; }
		GraphicsCapabilities Capabilities { get; }

		/// <summary>
		/// Takes both a raw device context and a Graphics, with separate bounds and clip
		/// rectangles; EndPaint takes no arguments.
		/// </summary>
		void BeginPaint(IntPtr hdc, Graphics graphics, Rectangle bounds, Rectangle clip, GraphicsPaintFlags flags);
		void EndPaint();
		IGraphicsExImage BuildPainter(Size size);
		void ChangeItem(GraphicsItem which, object newItem);
		/// <summary>
		/// StartEffect reports with its bool whether the effect was started, while EndEffect takes
		/// no ID.
		/// </summary>
		bool StartEffect(string effectId);
		void EndEffect();

		/// <summary>
		/// The Paint methods take both a Brush for the fill and a Pen for the outline, while the
		/// Draw methods below take only a Pen.
		/// </summary>
		void PaintRectangle(Brush brush, Pen pen, Rectangle r);
		void PaintRectangle(Brush brush, Pen pen, RectangleF r);
		void PaintRectangle(Brush brush, Pen pen, int x, int y, int w, int h);
		void PaintRectangle(Brush brush, Pen pen, float x, float y, float w, float h);
		void PaintRectangles(Brush brush, Pen pen, Rectangle[] rects);
		void PaintPolygon(Brush brush, Pen pen, Point[] points);
		void PaintPolygon(Brush brush, Pen pen, PointF[] points);
		void PaintEllipse(Brush brush, Pen pen, int x, int y, int w, int h);
		void PaintEllipse(Brush brush, Pen pen, float x, float y, float w, float h);
		/// <summary>
		/// Pie and arc angles are doubles, unlike the float angles of GDI+ itself.
		/// </summary>
		void PaintPie(Brush brush, Pen pen, Rectangle r, double startAngle, double sweepAngle);
		void PaintPath(Brush brush, Pen pen, GraphicsPath path);
		void DrawLine(Pen pen, int x, int y, int x2, int y2);
		void DrawLine(Pen pen, float x, float y, float x2, float y2);
		void DrawPolyLine(Pen pen, Point[] points);
		void DrawPolygonBorder(Pen pen, Point[] points);
		void DrawArc(Pen pen, int x, int y, int w, int h, double startAngle, double sweepAngle);
		void DrawArc(Pen pen, float x, float y, float w, float h, double startAngle, double sweepAngle);
		/// <summary>
		/// start and count select a run of points inside the array rather than the whole array.
		/// </summary>
		void DrawCurve(Pen pen, Point[] points, int start, int count, float tension);

		/// <summary>
		/// maxWidth bounds the width used for wrapping, and useCharacterRanges selects how the size
		/// is measured.
		/// </summary>
		SizeF MeasureString(string s, Font font, int maxWidth, bool useCharacterRanges);
		float GetFontHeight(Font font);
		void DrawString(string s, Font font, Brush brush, RectangleF r, StringFormat format);
		void DrawString(string s, Font font, Brush brush, float x, float y, StringFormat format);
		void DrawString(string s, Font font, Brush brush, int x, int y, StringFormat format);
		/// <summary>
		/// The overloads differ in what the angle turns about: a rectangle, a rectangle with an
		/// explicit centre, or a single point.
		/// </summary>
		void DrawStringAngle(string s, Font font, Brush brush, RectangleF rect, StringFormat format, float angle);
		void DrawStringAngle(string s, Font font, Brush brush, RectangleF rect, StringFormat format, float angle, PointF center);
		void DrawStringAngle(string s, Font font, Brush brush, PointF p, StringFormat format, float angle);

		void DrawImage(Image image, int x, int y);
		void DrawImage(Image image, float x, float y);
		void DrawImage(Image image, RectangleF r);
		void DrawImage(Image image, int x, int y, Rectangle src);
		void DrawImage(Image image, float x, float y, RectangleF src);
		/// <summary>
		/// The target rectangle and the source x, y, w, h are given separately; the source is in
		/// the given unit.
		/// </summary>
		void DrawImage(Image image, Rectangle target, int x, int y, int w, int h, GraphicsUnit unit, ImageAttributes attributes);
		void DrawImage(Image image, RectangleF target, float x, float y, float w, float h, GraphicsUnit unit, ImageAttributes attributes);
		void DrawImage(Image image, RectangleF target, float x, float y, float w, float h, GraphicsUnit unit);

		void RenderToolBarCommand(int commandId, ICommandContext context, Rectangle bounds);

		GraphicsRegion CreateRegion(RectangleF r);
		GraphicsRegion CreateRegion(GraphicsPath path);
		void SetOrigin(int x, int y);
		void MultiplyTransform(Matrix matrix, MatrixOrder order);
		void RotateTransform(float angle, MatrixOrder order);
		void ScaleTransform(float sx, float sy, MatrixOrder order);
		void TranslateTransform(float dx, float dy, MatrixOrder order);
		void ResetTransform();
		/// <summary>
		/// The returned object is opaque to callers; it is only meaningful when passed back to
		/// Restore.
		/// </summary>
		object Save();
		void Restore(object state);
	}

	/// <summary>
	/// A painter over an image of its own (BuildPainter) that can save that image.
	/// </summary>
	public interface IGraphicsExImage : IGraphicsEx
	{
		void SaveImage(Stream stream, ImageFormat format);
		void SaveImage(Stream stream, ImageCodecInfo codecInfo, EncoderParameters encoderParams);
	}

	/// <summary>
	/// The control an IGraphicsEx currently paints for.
	/// </summary>
	public interface IPaintDCHost
	{
	}

	/// <summary>
	/// Paints a background into a rectangle.
	/// </summary>
	public interface IPainter
	{
		void Paint(IGraphicsEx graphics, Rectangle bounds);
	}
}
