using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Runtime.InteropServices;
using SysaVo.WinForms;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// Supports high quality rendering.
	/// </summary>
	public sealed class GraphicsEx : IGraphicsExImage
	{
		/// <summary>
		/// Creates a new instance of the GraphicsEx class.
		/// </summary>
		/// <param name="graphics">Graphics.</param>
		public GraphicsEx( Graphics graphics ) : this(graphics, true) { }

		/// <summary>
		/// Creates a new instance of the GraphicsEx class.
		/// </summary>
		/// <param name="graphics">Graphics.</param>
		/// <param name="owner">True if the Graphics object should be automatically disposed along with this object.</param>
		public GraphicsEx(Graphics graphics, bool owner)
		{
			// The class wraps a Graphics and routes drawing through a stack of effect layers. Most
			// drawing calls are skipped while a discarding effect is open. The one-argument
			// constructor owns the Graphics.
			this.Graphics = graphics;
			m_bCrisp = false;
			m_bOwner = owner;
		}

		/// <summary>
		/// Gets or sets the GDI+ graphics.
		/// </summary>
		public Graphics Graphics
		{
			get
			{
				return m_graphics;
			}

			set
			{
				m_graphics = value;
			}
		}

		/// <summary>
		/// Creates a new instance of the GraphicsEx class for drawing on a bitmap.
		/// </summary>
		/// <param name="img">Bitmap to draw on.</param>
		/// <returns>New object.</returns>
		public static GraphicsEx FromImage(Image img)
		{
			return FromImage(img, true);
		}

		/// <summary>
		/// Creates a new instance of the GraphicsEx class for drawing on a bitmap.
		/// </summary>
		/// <param name="img">Bitmap to draw on.</param>
		/// <param name="ownsImage">True if the Image object should be automatically disposed along with this object.</param>
		/// <returns>New object.</returns>
		public static GraphicsEx FromImage(Image img, bool ownsImage)
		{
			Graphics g1 = Graphics.FromImage(img);
			// The new Graphics is always owned, whatever ownsImage says. ownsImage governs only
			// the image.
			GraphicsEx g2 = new GraphicsEx(g1, true);
			g2.m_img = img;
			// StartEffect uses this size for blur layers.
			g2.m_sizeImage = img.Size;
			g2.m_ownsImage = ownsImage;
			return g2;
		}

		/// <summary>
		/// Creates a new instance of the GraphicsEx class for drawing on a metafile.
		/// </summary>
		/// <param name="metafile">Metafile to draw on.</param>
		/// <param name="ownsImage">True if the Image object should be automatically disposed along with this object.</param>
		/// <returns>New object.</returns>
		public static GraphicsEx FromImage(Metafile metafile, bool ownsImage)
		{
			Graphics g1 = Graphics.FromImage(metafile);
			GraphicsEx g2 = new GraphicsEx(g1, true);
			// No size is recorded for a metafile, so a blur layer on it would have zero size.
			g2.m_img = metafile;
			g2.m_ownsImage = ownsImage;
			return g2;
		}

		/// <summary>
		/// Creates a new instance of the GraphicsEx class for drawing on a bitmap.
		/// </summary>
		/// <param name="size">Size of the bitmap.</param>
		/// <returns>New object.</returns>
		public static GraphicsEx CreateForImage(Size size)
		{
			// The bitmap belongs to the returned object and is disposed with it. A zero width or
			// height throws.
			return FromImage( new Bitmap(size.Width, size.Height), true);
		}

		/// <summary>
		/// Releases the object and does necessary cleanup work.
		/// </summary>
		public void Dispose()
		{
			// This disposes whatever Graphics is current. Close all effects first so that it is
			// the one this object was built with. The fields are cleared, so a second call does
			// nothing.
			if( m_bOwner && Graphics != null )
			{
				Graphics.Dispose();
				Graphics = null;
			}
			if( m_ownsImage && m_img != null )
			{
				m_img.Dispose();
				m_img = null;
			}
		}

		/// <summary>
		/// Creates an object for measuring on the screen using GDI+.
		/// </summary>
		/// <returns>Object.</returns>
		public static GraphicsEx CreateMeasuringGraphics()
		{
			return FromImage( new Bitmap(1, 1), true);
		}

		/// <summary>
		/// Gets the screen logical DPI.
		/// </summary>
		public static int ScreenDpi
		{
			get
			{
				// The DPI is read on first use and cached in a static field, and a Label's window
				// handle is created just to read it. Concurrent first calls each compute and store
				// the same value. Setting g_screenDpi to 0 forces a new read.
				if( g_screenDpi == 0 )
				{
					// No need to lock.
					Label l = new Label();
					Graphics g = l.CreateGraphics();
					if( g != null )
						g_screenDpi = (int) g.DpiX;
					else
						g_screenDpi = 0;
					g.Dispose();
					l.Dispose();
				}
				return g_screenDpi;
			}
		}

		/// <summary>
		/// Converts a logical to screen point.
		/// </summary>
		/// <param name="n">Pixel value to convert.</param>
		/// <returns>Converted value.</returns>
		public static int LogicalToScreen(int n)
		{
			// A DPI of 0 is treated as 96. Multiplying before dividing keeps precision: 10 at 144
			// DPI gives 15, and 5 at 120 DPI gives 600 / 96, truncated to 6.
			if( ScreenDpi == 96 || ScreenDpi == 0 )
				return n;
			// n * ScreenDpi must fit in an int.
			return n * ScreenDpi / 96;
		}

		/// <summary>
		/// Draws a rectangle, filling and outlining it.
		/// </summary>
		/// <param name="brush">Brush to paint with.</param>
		/// <param name="pen">Pen to paint with.</param>
		/// <param name="r">Rectangle to draw.</param>
		public void PaintRectangle(Brush brush, Pen pen, Rectangle r)
		{
			PaintRectangle(brush, pen, r.X, r.Y, r.Width, r.Height);
		}

		/// <summary>
		/// Draws a rectangle, filling and outlining it.
		/// </summary>
		/// <param name="brush">Brush to paint with.</param>
		/// <param name="pen">Pen to paint with.</param>
		/// <param name="r">Rectangle to draw.</param>
		public void PaintRectangle(Brush brush, Pen pen, RectangleF r)
		{
			PaintRectangle(brush, pen, r.X, r.Y, r.Width, r.Height);
		}

		/// <summary>
		/// Measures the string for rendering in a way which provides exact measuring, accounting
		/// for glyps which overhang the rectangle.
		/// </summary>
		/// <param name="s">String to measure.</param>
		/// <param name="font">Font.</param>
		/// <param name="maxWidth">Maximum width.</param>
		/// <param name="useCharacterRanges">True to use character ranges.</param>
		/// <returns>Dimensions.</returns>
		public SizeF MeasureString(string s, Font font, int maxWidth, bool useCharacterRanges)
		{
			if( useCharacterRanges == true )
			{
				// Null or empty text measures as zero without calling GDI+.
				if( string.IsNullOrEmpty(s) == true )
					return SizeF.Empty;

				// Configure.
				StringFormat sf = new StringFormat();
				sf.Trimming = StringTrimming.None;
				// maxWidth is ignored in this branch. The fixed 1000 x 1000 layout box limits
				// wrapping and height instead.
				RectangleF r = new RectangleF(0f, 0f, 1000f, 1000f);

				// Measure.
				CharacterRange[] ranges = new CharacterRange[] { new CharacterRange(0, s.Length) };
				sf.SetMeasurableCharacterRanges(ranges);
				Region[] regions = new Region[1];
				regions = Graphics.MeasureCharacterRanges(s, font, r, sf);
				r = regions[0].GetBounds(Graphics);

				// Right and Bottom are used instead of Width and Height so the glyph offset from
				// the origin is included, plus one pixel. Bounds at X = 2 with width 40 give a
				// width of 43.
				return new SizeF(r.Right + 1, r.Bottom + 1);
			}
			else
			{
				SizeF size;
				// A maxWidth of 0 means no width limit. Any other value wraps the text at
				// maxWidth.
				if( maxWidth == 0 )
					size = Graphics.MeasureString(s, font);
				else
					size = Graphics.MeasureString(s, font, maxWidth);
				return size;
			}
		}

		/// <summary>
		/// Draws a line segment with the pen.
		/// </summary>
		/// <param name="pen">Pen to paint with.</param>
		/// <param name="x">First x-coordinate.</param>
		/// <param name="y">First y-coordinate.</param>
		/// <param name="x2">Second x-coordinate.</param>
		/// <param name="y2">Second y-coordinate.</param>
		public void DrawLine(Pen pen, int x, int y, int x2, int y2)
		{
			// Draw the line.
			if( this.IsBufferedOut == false )
				Graphics.DrawLine(pen, x, y, x2, y2);
		}

		/// <summary>
		/// Draws a line segment with the pen.
		/// </summary>
		/// <param name="pen">Pen to paint with.</param>
		/// <param name="x">First x-coordinate.</param>
		/// <param name="y">First y-coordinate.</param>
		/// <param name="x2">Second x-coordinate.</param>
		/// <param name="y2">Second y-coordinate.</param>
		public void DrawLine(Pen pen, float x, float y, float x2, float y2)
		{
			// Draw the line.
			if( this.IsBufferedOut == false )
				Graphics.DrawLine(pen, x, y, x2, y2);
		}

		/// <summary>
		/// Paints a polyline.
		/// </summary>
		/// <param name="pen">Pen to draw with.</param>
		/// <param name="points">Points of the line.</param>
		public void DrawPolyLine(Pen pen, Point[] points)
		{
			if( this.IsBufferedOut == false )
				Graphics.DrawLines(pen, points);
		}

		/// <summary>
		/// Draws a rectangle, filling and outlining it.
		/// </summary>
		/// <param name="brush">Brush to paint with.</param>
		/// <param name="pen">Pen to paint with.</param>
		/// <param name="x">Left.</param>
		/// <param name="y">Top.</param>
		/// <param name="w">Width.</param>
		/// <param name="h">Height.</param>
		public void PaintRectangle(Brush brush, Pen pen, int x, int y, int w, int h)
		{
			if( this.IsBufferedOut == false )
			{
				// Fill.
				if( brush != null )
				{
					// In crisp mode the fill and the outline are each antialiased, and
					// SmoothingMode is left at None afterwards, not at its earlier value. The
					// other Paint methods repeat this pattern.
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.AntiAlias;
					Graphics.FillRectangle(brush, x, y, w, h);
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.None;
				}

				// Outline.
				if( pen != null )
				{
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.AntiAlias;
					Graphics.DrawRectangle(pen, x, y, w, h);
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.None;
				}
			}
		}

		/// <summary>
		/// Draws a rectangle, filling and outlining it.
		/// </summary>
		/// <param name="brush">Brush to paint with.</param>
		/// <param name="pen">Pen to paint with.</param>
		/// <param name="x">Left.</param>
		/// <param name="y">Top.</param>
		/// <param name="w">Width.</param>
		/// <param name="h">Height.</param>
		public void PaintRectangle(Brush brush, Pen pen, float x, float y, float w, float h)
		{
			if( this.IsBufferedOut == false )
			{
				// Fill.
				if( brush != null )
				{
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.AntiAlias;
					Graphics.FillRectangle(brush, x, y, w, h);
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.None;
				}

				// Outline.
				if( pen != null )
				{
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.AntiAlias;
					Graphics.DrawRectangle(pen, x, y, w, h);
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.None;
				}
			}
		}

		/// <summary>
		/// Draws a set of rectangles, filling and outlining them.
		/// </summary>
		/// <param name="brush">Brush to paint with.</param>
		/// <param name="pen">Pen to paint with.</param>
		/// <param name="rects">Rectangles to draw.</param>
		public void PaintRectangles(Brush brush, Pen pen, Rectangle[] rects)
		{
			if( this.IsBufferedOut == false )
			{
				if( brush != null )
					Graphics.FillRectangles(brush, rects);
				if( pen != null )
					Graphics.DrawRectangles(pen, rects);
			}
		}

		/// <summary>
		/// Draws a string.
		/// </summary>
		/// <param name="s">String.</param>
		/// <param name="font">Font.</param>
		/// <param name="brush">Brush.</param>
		/// <param name="r">Rectangle to draw within.</param>
		/// <param name="format">Format.</param>
		public void DrawString(string s, Font font, Brush brush, RectangleF r, StringFormat format)
		{
			if( this.IsBufferedOut == false )
				Graphics.DrawString(s, font, brush, r, format);
		}

		/// <summary>
		/// Returns the font height.
		/// </summary>
		/// <param name="font">Font.</param>
		/// <returns>Height.</returns>
		public float GetFontHeight(Font font)
		{
			return font.GetHeight(Graphics);
		}
		
		/// <summary>
		/// Draws a string.
		/// </summary>
		/// <param name="s">String.</param>
		/// <param name="font">Font.</param>
		/// <param name="brush">Brush.</param>
		/// <param name="x">Left.</param>
		/// <param name="y">Top.</param>
		/// <param name="format">Format.</param>
		public void DrawString(string s, Font font, Brush brush, float x, float y, StringFormat format)
		{
			if( this.IsBufferedOut == false )
				Graphics.DrawString(s, font, brush, x, y, format);
		}

		/// <summary>
		/// Draws a string.
		/// </summary>
		/// <param name="s">String.</param>
		/// <param name="font">Font.</param>
		/// <param name="brush">Brush.</param>
		/// <param name="x">Left.</param>
		/// <param name="y">Top.</param>
		/// <param name="format">Format.</param>
		public void DrawString(string s, Font font, Brush brush, int x, int y, StringFormat format)
		{
			if( this.IsBufferedOut == false )
				Graphics.DrawString(s, font, brush, x, y, format);
		}


		/// <summary>
		/// Draws a string at an angle.
		/// </summary>
		/// <param name="s">String.</param>
		/// <param name="font">Font.</param>
		/// <param name="brush">Brush.</param>
		/// <param name="rect">Rectangle to draw within.</param>
		/// <param name="format">Format.</param>
		/// <param name="angle">Angle to rotate.</param>
		/// <param name="ptCenter">Center to rotate about.</param>
		public void DrawStringAngle(string s, Font font, Brush brush, RectangleF rect, StringFormat format, float angle, PointF ptCenter)
		{
			if( this.IsBufferedOut == false )
			{
				// Save off.
				System.Drawing.Drawing2D.Matrix mOld = Graphics.Transform;

				// Apply the transformation matrix.
				Graphics.TranslateTransform(ptCenter.X, ptCenter.Y);
				// Translating and then rotating turns the text about ptCenter. The rectangle is
				// shifted by -ptCenter so that, before rotation, it sits where the caller placed
				// it. Graphics.Transform returns a copy, so mOld keeps the prior matrix unchanged
				// by these calls.
				Graphics.RotateTransform(angle);

				// Offset the rectangle.
				rect.Offset(-ptCenter.X, -ptCenter.Y);

				// Write the string normally.
				Graphics.DrawString(s, font, brush, rect, format);

				// Restore the old transformation matrix.
				Graphics.Transform = mOld;
			}
		}

		/// <summary>
		/// Draws a string at an angle.
		/// </summary>
		/// <param name="s">String.</param>
		/// <param name="font">Font.</param>
		/// <param name="brush">Brush.</param>
		/// <param name="p">Point of the parent.</param>
		/// <param name="format">Format.</param>
		/// <param name="angle">Angle to rotate.</param>
		public void DrawStringAngle(string s, Font font, Brush brush, PointF p, StringFormat format, float angle)
		{
			if( this.IsBufferedOut == false )
			{
				// Draw the string normally.
				Point pt = new Point(0, 0);

				// Save off.
				System.Drawing.Drawing2D.Matrix mOld = Graphics.Transform;

				// Apply the transformation matrix.
				Graphics.TranslateTransform(p.X, p.Y);
				// The string is drawn at the new origin, so p is both the anchor and the center of
				// rotation.
				Graphics.RotateTransform(angle);

				// Write the string normally.
				Graphics.DrawString(s, font, brush, pt, format);

				// Restore the old transformation matrix.
				Graphics.Transform = mOld;
			}
		}

		/// <summary>
		/// Draws a polygon, filling and outlining it.
		/// </summary>
		/// <param name="brush">Brush to paint with.</param>
		/// <param name="pen">Pen to paint with.</param>
		/// <param name="p">Polygon to draw.</param>
		public void PaintPolygon(Brush brush, Pen pen, Point[] p)
		{
			if( this.IsBufferedOut == false )
			{
				// Fill.
				if( brush != null )
				{
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.AntiAlias;
					Graphics.FillPolygon(brush, p);
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.None;
				}

				// Outline.
				if( pen != null )
				{
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.AntiAlias;
					Graphics.DrawPolygon(pen, p);
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.None;
				}
			}
		}

		/// <summary>
		/// Draws a polygon, filling and outlining it.
		/// </summary>
		/// <param name="brush">Brush to paint with.</param>
		/// <param name="pen">Pen to paint with.</param>
		/// <param name="p">Polygon to draw.</param>
		public void PaintPolygon(Brush brush, Pen pen, PointF[] p)
		{
			if( this.IsBufferedOut == false )
			{
				// Fill.
				if( brush != null )
				{
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.AntiAlias;
					Graphics.FillPolygon(brush, p);
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.None;
				}

				// Outline.
				if( pen != null )
				{
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.AntiAlias;
					Graphics.DrawPolygon(pen, p);
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.None;
				}
			}
		}
		/// <summary>
		/// Paints an ellipse.
		/// </summary>
		/// <param name="brush">Brush to use.</param>
		/// <param name="pen">Pen to use.</param>
		/// <param name="x">X-coord of bounding box.</param>
		/// <param name="y">Y-coord of bounding box.</param>
		/// <param name="w">Width.</param>
		/// <param name="h">Height.</param>
		public void PaintEllipse( Brush brush, Pen pen, int x, int y, int w, int h )
		{
			if( this.IsBufferedOut == false )
			{
				// Fill.
				if( brush != null )
				{
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.AntiAlias;
					Graphics.FillEllipse(brush, x, y, w, h);
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.None;

				}

				// Outline.
				if( pen != null )
				{
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.AntiAlias;
					Graphics.DrawEllipse(pen, x, y, w, h);
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.None;
				}
			}
		}

		/// <summary>
		/// Paints an ellipse.
		/// </summary>
		/// <param name="brush">Brush to use.</param>
		/// <param name="pen">Pen to use.</param>
		/// <param name="x">X-coord of bounding box.</param>
		/// <param name="y">Y-coord of bounding box.</param>
		/// <param name="w">Width.</param>
		/// <param name="h">Height.</param>
		public void PaintEllipse( Brush brush, Pen pen, float x, float y, float w, float h )
		{
			if( this.IsBufferedOut == false )
			{
				// Fill.
				if( brush != null )
				{
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.AntiAlias;
					Graphics.FillEllipse(brush, x, y, w, h);
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.None;
				}

				// Outline.
				if( pen != null )
				{
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.AntiAlias;
					Graphics.DrawEllipse(pen, x, y, w, h);
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.None;
				}
			}
		}

		/// <summary>
		/// Paints an arc.
		/// </summary>
		/// <param name="pen">Pen to use.</param>
		/// <param name="x">X-coord of bounding box.</param>
		/// <param name="y">Y-coord of bounding box.</param>
		/// <param name="w">Width.</param>
		/// <param name="h">Height.</param>
		/// <param name="dStartAngle">Starting angle in degrees, measured clockwise from the x-axis.</param>
		/// <param name="dSweepAngle">Angle to sweep.</param>
		public void DrawArc( Pen pen, int x, int y, int w, int h, double dStartAngle, double dSweepAngle )
		{
			if( this.IsBufferedOut == false )
				Graphics.DrawArc(pen, x, y, w, h, (float) dStartAngle, (float) dSweepAngle);
		}

		/// <summary>
		/// Paints an arc.
		/// </summary>
		/// <param name="pen">Pen to use.</param>
		/// <param name="x">X-coord of bounding box.</param>
		/// <param name="y">Y-coord of bounding box.</param>
		/// <param name="w">Width.</param>
		/// <param name="h">Height.</param>
		/// <param name="startAngle">Starting angle in degrees, measured clockwise from the x-axis.</param>
		/// <param name="sweepAngle">Angle to sweep.</param>
		public void DrawArc( Pen pen, float x, float y, float w, float h, double startAngle, double sweepAngle )
		{
			if( this.IsBufferedOut == false )
				Graphics.DrawArc(pen, x, y, w, h, (float) startAngle, (float) sweepAngle);
		}

		/// <summary>
		/// Paints a pie.
		/// </summary>
		/// <param name="brush">Brush to fill with.</param>
		/// <param name="pen">Pen to outline with.</param>
		/// <param name="r">The bounding rectangle.</param>
		/// <param name="startAngle">Angle to start pie.</param>
		/// <param name="sweepAngle">Angle to sweep.</param>
		public void PaintPie( Brush brush, Pen pen, Rectangle r, double startAngle, double sweepAngle)
		{
			if( this.IsBufferedOut == false )
			{
				// Fill.
				if( brush != null )
				{
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.AntiAlias;
					Graphics.FillPie(brush, r, (float) startAngle, (float) sweepAngle);
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.None;
				}

				// Outline.
				if( pen != null )
				{
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.AntiAlias;
					Graphics.DrawPie(pen, r, (float) startAngle, (float) sweepAngle);
					if( m_bCrisp == true )
						Graphics.SmoothingMode = SmoothingMode.None;
				}
			}
		}

		/// <summary>
		/// Paints a path.
		/// </summary>
		/// <param name="brush">Brush to fill with.</param>
		/// <param name="pen">Pen to outline with.</param>
		/// <param name="path">The path.</param>
		public void PaintPath(Brush brush, Pen pen, GraphicsPath path )
		{
			if( this.IsBufferedOut == false )
			{
				// Unlike most Paint methods, this one does not switch smoothing in crisp mode; the
				// current SmoothingMode applies. The same holds for PaintRectangles.
				if( brush != null )
				{
					Graphics.FillPath(brush, path);
				}

				if( pen != null )
				{
					Graphics.DrawPath(pen, path);
				}
			}
		}

		/// <summary>
		/// Draws a curve.
		/// </summary>
		/// <param name="pen">Pen to draw with.</param>
		/// <param name="pt">Points.</param>
		/// <param name="nStart">Start index.</param>
		/// <param name="nCount">Number of points.</param>
		/// <param name="fTension">Tension.</param>
		public void DrawCurve(Pen pen, Point[] pt, int nStart, int nCount, float fTension)
		{
			if( this.IsBufferedOut == false )
				Graphics.DrawCurve(pen, pt, nStart, nCount, fTension);
		}

		/// <summary>
		/// Sets the origin.
		/// </summary>
		/// <param name="x">X-coordinate.</param>
		/// <param name="y">Y-coordinate.</param>
		public void SetOrigin(int x, int y)
		{
			// This adds to the current transform instead of replacing it. It is skipped while
			// drawing is suppressed.
			if( this.IsBufferedOut == false )
				Graphics.TranslateTransform(x, y);
		}

		/// <summary>
		/// Draws an image on the graphics.
		/// </summary>
		/// <param name="image">Image.</param>
		/// <param name="x">X-coordinate.</param>
		/// <param name="y">Y-coordinate.</param>
		public void DrawImage(Image image, float x, float y)
		{
			if( this.IsBufferedOut == false )
				Graphics.DrawImage(image, x, y);
		}

		/// <summary>
		/// Draws an image on the graphics.
		/// </summary>
		/// <param name="image">Image.</param>
		/// <param name="r">Rectangle.</param>
		public void DrawImage(Image image, RectangleF r)
		{
			Graphics.DrawImage(image, r, new RectangleF(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
		}
		
		/// <summary>
		/// Draws an image on the graphics.
		/// </summary>
		/// <param name="image">Image.</param>
		/// <param name="x">X-coordinate.</param>
		/// <param name="y">Y-coordinate.</param>
		/// <param name="src">Rectangle in the image to draw from.</param>
		public void DrawImage(Image image, float x, float y, RectangleF src )
		{
			if( this.IsBufferedOut == false )
				Graphics.DrawImage(image, x, y, src, GraphicsUnit.Pixel);
		}

		/// <summary>
		/// Draws an image on the graphics.
		/// </summary>
		/// <param name="image">Image.</param>
		/// <param name="rTarget">Destination rectangle.</param>
		/// <param name="x">X-coordinate.</param>
		/// <param name="y">Y-coordinate.</param>
		/// <param name="w">Width.</param>
		/// <param name="h">Height.</param>
		/// <param name="graphicsUnit">GraphicsUnit.</param>
		/// <param name="imgAttr">Attributes.</param>
		public void DrawImage(Image image, RectangleF rTarget, float x, float y, float w, float h, GraphicsUnit graphicsUnit, ImageAttributes imgAttr)
		{
			// The int casts cut the target to whole pixels, because this Graphics overload takes a
			// Rectangle. X = 10.7 becomes 10.
			if( this.IsBufferedOut == false )
				Graphics.DrawImage(image, new Rectangle((int) rTarget.X, (int) rTarget.Y, (int) rTarget.Width, (int) rTarget.Height), x, y, w, h, graphicsUnit, imgAttr);
		}

		/// <summary>
		/// Draws an image on the graphics.
		/// </summary>
		/// <param name="image">Image.</param>
		/// <param name="rTarget">Destination rectangle.</param>
		/// <param name="x">X-coordinate.</param>
		/// <param name="y">Y-coordinate.</param>
		/// <param name="w">Width.</param>
		/// <param name="h">Height.</param>
		/// <param name="graphicsUnit">GraphicsUnit.</param>
		public void DrawImage(Image image, RectangleF rTarget, float x, float y, float w, float h, GraphicsUnit graphicsUnit)
		{
			if( this.IsBufferedOut == false )
				Graphics.DrawImage(image, rTarget, new RectangleF(x, y, w, h), graphicsUnit);
		}


		/// <summary>
		/// Draws string at an angle.
		/// </summary>
		/// <param name="s">String.</param>
		/// <param name="font">Font.</param>
		/// <param name="brush">Brush.</param>
		/// <param name="rect">Rectangle to draw within.</param>
		/// <param name="format">Format.</param>
		/// <param name="angle">Angle to rotate.</param>
		public void DrawStringAngle(string s, Font font, Brush brush, RectangleF rect, StringFormat format, float angle)
		{
			if( this.IsBufferedOut == false )
			{
				float x, y;
				// The rotation center follows the format. Horizontally it is the near edge (the
				// right edge for right-to-left text), the middle, or the far edge. Vertically it
				// is the top, the middle, or the bottom. The middle is offset by half a pixel: X =
				// 10 with width 99 gives 10 + 50 = 60.
				if( (format.FormatFlags & StringFormatFlags.DirectionRightToLeft) != 0 )
					x = rect.Right;
				else
					x = rect.Left;
				if( format.Alignment == StringAlignment.Center )
					x = rect.X + (rect.Width + 1) / 2f;
				else if( format.Alignment != StringAlignment.Near )
					x = rect.Right;
				if( format.LineAlignment == StringAlignment.Center )
					y = rect.Y + (rect.Height + 1) / 2f;
				else if( format.LineAlignment != StringAlignment.Near )
					y = rect.Bottom;
				else
					y = rect.Y;
				DrawStringAngle(s, font, brush, rect, format, angle, new PointF(x, y));
			}
		}

		/// <summary>
		/// Draws a polygon border.
		/// </summary>
		/// <param name="pen">Pen.</param>
		/// <param name="p">Polygon.</param>
		public void DrawPolygonBorder(Pen pen, Point[] p)
		{
			if( this.IsBufferedOut == false )
			{
				// Each edge is drawn as a separate line, then a final line closes the shape from
				// the last point back to the first. p needs at least one point; a single point
				// yields one zero-length line.
				int n = p.Length;
				int i = 1;
				while( i < n )
				{
					Graphics.DrawLine(pen, p[i-1].X, p[i-1].Y, p[i].X, p[i].Y);
					i++;
				}
				Graphics.DrawLine(pen, p[n-1].X, p[n-1].Y, p[0].X, p[0].Y);
			}
		}

		/// <summary>
		/// Draws an image on the graphics.
		/// </summary>
		/// <param name="image">Image.</param>
		/// <param name="x">X-coordinate.</param>
		/// <param name="y">Y-coordinate.</param>
		public void DrawImage(Image image, int x, int y)
		{
			if( this.IsBufferedOut == false )
				Graphics.DrawImage(image, x, y);
		}
		
		/// <summary>
		/// Draws an image on the graphics.
		/// </summary>
		/// <param name="image">Image.</param>
		/// <param name="x">X-coordinate.</param>
		/// <param name="y">Y-coordinate.</param>
		/// <param name="src">Rectangle in the image to draw from.</param>
		public void DrawImage(Image image, int x, int y, Rectangle src)
		{
			if( this.IsBufferedOut == false )
				Graphics.DrawImage(image, x, y, src, GraphicsUnit.Pixel);
		}

		/// <summary>
		/// Draws an image on the graphics.
		/// </summary>
		/// <param name="image">Image.</param>
		/// <param name="rTarget">Destination rectangle.</param>
		/// <param name="x">X-coordinate.</param>
		/// <param name="y">Y-coordinate.</param>
		/// <param name="w">Width.</param>
		/// <param name="h">Height.</param>
		/// <param name="graphicsUnit">GraphicsUnit.</param>
		/// <param name="imgAttr">Attributes.</param>
		public void DrawImage(Image image, Rectangle rTarget, int x, int y, int w, int h, GraphicsUnit graphicsUnit, ImageAttributes imgAttr)
		{
			if( this.IsBufferedOut == false )
				Graphics.DrawImage(image, rTarget, x, y, w, h, graphicsUnit, imgAttr);
		}

		/// <summary>
		/// Renders a toolbar command.
		/// </summary>
		/// <param name="commandId">Command to render.</param>
		/// <param name="context">Command context.</param>
		/// <param name="bounds">Boundaries to draw within.</param>
		public void RenderToolBarCommand( int commandId, ICommandContext context, Rectangle bounds )
		{
		}

		/// <summary>
		/// Gets/sets the smoothing flags.
		/// </summary>
		public SmoothFlags Smooth
		{
			get
			{
				return m_SmoothFlags;
			}

			set
			{
				// Border turns on antialiasing. Border without Fill enables crisp mode: each Paint
				// method antialiases its own fill and outline, then sets SmoothingMode to None.
				// Fill alone leaves SmoothingMode unchanged. With neither flag, SmoothDefault
				// selects Default, and otherwise None is used. All of this applies only to the
				// current Graphics, so a layer pushed later keeps its own defaults.
				m_SmoothFlags = value;
				m_bCrisp = false;
				if( (m_SmoothFlags & (SmoothFlags.Fill | SmoothFlags.Border)) != 0 )
				{
					if( (m_SmoothFlags & SmoothFlags.Border) != 0 )
					{
						Graphics.SmoothingMode = SmoothingMode.AntiAlias;
						if( (m_SmoothFlags & SmoothFlags.Fill) == 0 )
							m_bCrisp = true;
					}
				}
				else if( (m_SmoothFlags & SmoothFlags.SmoothDefault) != 0 )
					Graphics.SmoothingMode = SmoothingMode.Default;
				else
					Graphics.SmoothingMode = SmoothingMode.None;
				TextRenderingHint tro = TextRenderingHint.SystemDefault;
				// Text flags are checked in priority order: TextSystem, then Text, then
				// TextAntiAlias. With none set, text is drawn aliased and grid-fitted.
				if( (m_SmoothFlags & SmoothFlags.TextSystem) != 0 )
					tro = TextRenderingHint.SystemDefault;
				else if( (m_SmoothFlags & SmoothFlags.Text) != 0 )
					tro = TextRenderingHint.ClearTypeGridFit;
				else if( (m_SmoothFlags & SmoothFlags.TextAntiAlias) != 0 )
					tro = TextRenderingHint.AntiAlias;
				else
					tro = TextRenderingHint.SingleBitPerPixelGridFit;
				Graphics.TextRenderingHint = tro;
			}
		}

		/// <summary>
		/// Gets or sets the current object being painted.
		/// </summary>
		public object CurrentObject
		{
			get
			{
				// This always returns null, and the setter discards the value.
				return null;
			}

			set
			{
			}
		}

		/// <summary>
		/// Gets or sets the current host.
		/// </summary>
		public IPaintDCHost CurrentHost
		{
			get
			{
				return null;
			}

			set
			{
			}
		}

		/// <summary>
		/// Creates a region.
		/// </summary>
		/// <param name="r">Rectangle of the region.</param>
		/// <returns>New region.</returns>
		public GraphicsRegion CreateRegion(RectangleF r)
		{
			return new GraphicsNativeRegion(r);
		}

		/// <summary>
		/// Creates a region.
		/// </summary>
		/// <param name="path">Path.</param>
		/// <returns>New region.</returns>
		public GraphicsRegion CreateRegion(GraphicsPath path)
		{
			return new GraphicsNativeRegion(path);
		}

		/// <summary>
		/// Gets or sets the current clipping region.
		/// </summary>
		public GraphicsRegion Clip
		{
			get
			{
				return m_curRegion;
			}

			set
			{
				// Null removes clipping. A region of any other GraphicsRegion type is stored and
				// returned by the getter but is not applied to the Graphics.
				if( value == null )
				{
					Graphics.ResetClip();
				}
				else
				{
					GraphicsNativeRegion gnr = value as GraphicsNativeRegion;
					if( gnr != null )
						Graphics.Clip = gnr.Region;
				}
				m_curRegion = value;
			}
		}

		/// <summary>
		/// Multiplies the transform.
		/// </summary>
		/// <param name="matrix">Matrix.</param>
		/// <param name="matrixOrder">Order to multiply.</param>
		public void MultiplyTransform(Matrix matrix, MatrixOrder matrixOrder)
		{
			Graphics.MultiplyTransform(matrix, matrixOrder);
		}

		/// <summary>
		///Rotates the transform.
		/// </summary>
		/// <param name="angle">Angle to rotate.</param>
		/// <param name="matrixOrder">Order of rotation.</param>
		public void RotateTransform(float angle, MatrixOrder matrixOrder)
		{
			Graphics.RotateTransform(angle, matrixOrder);
		}

		/// <summary>
		/// Scales the transform.
		/// </summary>
		/// <param name="sx">Slope of x.</param>
		/// <param name="sy">Slope of y.</param>
		/// <param name="matrixOrder">Order to scale.</param>
		public void ScaleTransform(float sx, float sy, MatrixOrder matrixOrder)
		{
			Graphics.ScaleTransform(sx, sy, matrixOrder);
		}

		/// <summary>
		/// Translates the transform.
		/// </summary>
		/// <param name="dx">X to translate.</param>
		/// <param name="dy">Y to translate.</param>
		/// <param name="matrixOrder">Order to translate.</param>
		public void TranslateTransform(float dx, float dy, MatrixOrder matrixOrder)
		{
			Graphics.TranslateTransform(dx, dy, matrixOrder);
		}

		/// <summary>
		/// Resets the transformation.
		/// </summary>
		public void ResetTransform()
		{
			Graphics.ResetTransform();
		}

		/// <summary>
		/// Gets or sets the transformation.
		/// </summary>
		public Matrix Transform
		{
			get
			{
				return Graphics.Transform;
			}
			set
			{
				Graphics.Transform = value;
			}
		}

		/// <summary>
		/// Saves the transformation.
		/// </summary>
		public object Save()
		{
			return Graphics.Save();
		}

		/// <summary>
		/// Restores a saved transformation.
		/// </summary>
		/// <param name="state">Saved transformation.</param>
		public void Restore(object state)
		{
			// The state must come from Save on this same Graphics. Opening or closing effects
			// between the two calls changes the Graphics. Any other object type makes the cast
			// throw.
			Graphics.Restore((GraphicsState) state);
		}

		#region IGraphicsEx Members

		void IGraphicsEx.BeginPaint(IntPtr hdc, Graphics g, Rectangle rBounds, Rectangle rFull, GraphicsPaintFlags paintFlags)
		{
		}

		void IGraphicsEx.EndPaint()
		{
		}

		#endregion

		#region IGraphicsEx Members

		IGraphicsExImage IGraphicsEx.BuildPainter(Size size)
		{
			// The caller disposes the returned painter, and that disposes the bitmap.
			Bitmap bmp = new Bitmap(size.Width, size.Height);
			return GraphicsEx.FromImage(bmp, true);
		}

		GraphicsCapabilities IGraphicsEx.Capabilities
		{
			get
			{
				return GraphicsCapabilities.None;
			}
		}

		void IGraphicsEx.ChangeItem(GraphicsItem which, object newItem)
		{
			switch( which )
			{
				case GraphicsItem.OpacityMask:
					// A non-null mask opens a layer. Null closes the innermost open layer,
					// whatever kind it is. Other item kinds are ignored.
					PushOpacityMask((OpacityMaskInfo) newItem);
					break;
			}
		}

		/// <summary>
		/// Determines whether drawing is currently suppressed by an effect.
		/// </summary>
		private bool IsBufferedOut
		{
			get
			{
				// This counts only the discarding layers started for "BlurBitmapEffect". Blur and
				// opacity-mask layers do not suppress drawing; drawing goes into their bitmaps
				// instead.
				return ( m_cEffectCount > 0 );
			}
		}

		/// <summary>
		/// All later drawing goes to the layer's surface. The outer Graphics is kept in the frame
		/// so PopEffect can restore it. Frames nest, so the most recently pushed layer is always
		/// the one closed first. Smooth settings are not reapplied to the layer's Graphics.
		/// </summary>
		private void PushEffect(EffectLayer eb)
		{
			if( m_graphicsStack == null )
				m_graphicsStack = new Stack<GraphicsFrame>();

			GraphicsFrame gf = new GraphicsFrame(Graphics, eb);
			m_graphicsStack.Push(gf);

			Graphics = eb.Graphics2;
		}

		private void PopEffect()
		{
			// This pops the innermost layer. EndEffect and a null opacity mask both end up here
			// and share one stack, so their starts and ends must nest. Calling it with nothing
			// pushed throws, because the stack is then null or empty.
			GraphicsFrame gf = m_graphicsStack.Pop();
			// Only EmptyLayer frames were counted in StartEffect, so only they lower the
			// suppression count.
			if( gf.Layer is EmptyLayer )
				m_cEffectCount--;

			// Restore.
			Graphics = gf.FrameGraphics;
			// Graphics is restored first, then the layer composites onto that same outer surface.
			// Release comes last because Apply reads the layer bitmap that Release disposes.
			gf.Layer.Apply(gf.FrameGraphics);
			gf.Release();
		}

		private void PushOpacityMask(OpacityMaskInfo maskInfo)
		{
			if( maskInfo != null )
			{
				// Push.
				PushEffect( new OpacityMaskLayer(maskInfo) );
			}
			else
			{
				PopEffect();
			}
		}

		bool IGraphicsEx.StartEffect(string effectId)
		{
			switch( effectId )
			{
				// This id pushes a layer that discards its content and raises the suppression
				// count. Every drawing call guarded by IsBufferedOut is skipped until the matching
				// EndEffect.
				case "BlurBitmapEffect":
					PushEffect( new EmptyLayer() );
					m_cEffectCount++;
					return true;
			}

			// Any other id buffers into a layer covering the whole image. m_sizeImage is set only
			// by FromImage(Image, bool) and the methods that call it. Otherwise it is empty, and
			// the layer's Bitmap constructor throws. The method always returns true.
			PushEffect( new BlurEffectLayer( new Rectangle(Point.Empty, m_sizeImage) ) );
			return true;
		}

		void IGraphicsEx.EndEffect()
		{
			PopEffect();
		}
		#endregion

		#region IGraphicsExImage Members

		void IGraphicsExImage.SaveImage(Stream streamTo, ImageFormat format)
		{
			// Only instances created over an image have m_img. Content drawn inside an open effect
			// reaches the image only after that effect ends.
			m_img.Save(streamTo, format);
		}

		void IGraphicsExImage.SaveImage(Stream stream, ImageCodecInfo codecInfo, EncoderParameters encoderParams)
		{
			m_img.Save(stream, codecInfo, encoderParams);
		}
		#endregion

		/// <summary>
		/// Provides a brush capable of drawing non-rotating linear gradients.
		/// </summary>
		public sealed class FixedLinearBrush : Brush
		{
			/// <summary>
			/// Initializes a new instance of the FixedLinearBrush class.
			/// </summary>
			/// <param name="p1">First point.</param>
			/// <param name="p2">Second point.</param>
			/// <param name="blend">Color blend.</param>
			public FixedLinearBrush(PointF p1, PointF p2, ColorBlend blend)
			{
				m_pt1 = p1;
				m_pt2 = p2;
				m_blend = blend;
				// Opacity starts at 1, and Transform starts null.
				m_fOpacity = 1f;
			}

			/// <summary>
			/// The first point.
			/// </summary>
			public PointF Point1
			{
				get
				{
					return m_pt1;
				}
			}

			/// <summary>
			/// The second point.
			/// </summary>
			public PointF Point2
			{
				get
				{
					return m_pt2;
				}
			}

			/// <summary>
			/// The color blend.
			/// </summary>
			public ColorBlend ColorBlend
			{
				get
				{
					return m_blend;
				}
			}

			/// <summary>
			/// Gets or sets the transform.
			/// </summary>
			public System.Drawing.Drawing2D.Matrix Transform
			{
				get
				{
					return m_mtx;
				}
				set
				{
					m_mtx = value;
				}
			}

			/// <summary>
			/// Gets or sets the opacity.
			/// </summary>
			public float Opacity
			{
				get
				{
					return m_fOpacity;
				}
				set
				{
					m_fOpacity = value;
				}
			}

			/// <summary>
			/// Clones the brush.
			/// </summary>
			/// <returns>Cloned brush.</returns>
			override public object Clone()
			{
				// The clone shares the same ColorBlend and Matrix objects, so changing either
				// object through one brush affects both.
				FixedLinearBrush flb = new FixedLinearBrush(m_pt1, m_pt2, m_blend);
				flb.Transform = m_mtx;
				flb.Opacity = m_fOpacity;
				return flb;
			}

			/// <summary>Point 1.</summary>
			private PointF m_pt1;
			/// <summary>Point 2.</summary>
			private PointF m_pt2;
			/// <summary>Color blend.</summary>
			private ColorBlend m_blend;
			/// <summary>Transform.</summary>
			private System.Drawing.Drawing2D.Matrix m_mtx;
			/// <summary>Opacity.</summary>
			private float m_fOpacity;
		}

		/// <summary>
		/// Temporary storage for GDI+ graphics.
		/// </summary>
		private class GraphicsFrame
		{
			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			/// <param name="g">Graphics to save.</param>
			/// <param name="effect">Effect layer to save.</param>
			public GraphicsFrame( Graphics g, EffectLayer effect)
			{
				// The frame records the surface to return to and the layer drawn over it, for one
				// level of PushEffect.
				m_g = g;
				m_eff = effect;
			}

			/// <summary>
			/// Gets the GDI+ graphics.
			/// </summary>
			public Graphics FrameGraphics
			{
				get
				{
					return m_g;
				}
			}

			/// <summary>
			/// Gets the effect layer.
			/// </summary>
			public EffectLayer Layer
			{
				get
				{
					return m_eff;
				}
			}

			/// <summary>
			/// Releases the effect layer.
			/// </summary>
			public void Release()
			{
				m_eff.Release();
			}

			/// <summary>GDI graphics.</summary>
			private Graphics m_g;
			/// <summary>Temporary effect layer.</summary>
			private EffectLayer m_eff;
		};

		/// <summary>
		/// Temporary effect layer.
		/// </summary>
		private abstract class EffectLayer
		{
			/// <summary>
			/// Initializes a new instance of the EffectLayer class.
			/// </summary>
			/// <param name="r">Buffer size.</param>
			protected EffectLayer( Rectangle r )
			{
				// Create the temporary drawing surface.
				bitmap = new Bitmap(r.Width, r.Height);
				// A layer is a private bitmap the size of r plus a Graphics over it. That Graphics
				// starts with an identity transform, no clip and default quality settings. Nothing
				// from the outer surface carries over except the offset below. A zero width or
				// height makes the Bitmap constructor throw.
				graphics = Graphics.FromImage(bitmap);
				// The offset makes outer coordinate r.Location land on bitmap pixel (0, 0). At
				// location (0, 0) no transform is needed.
				if( r.Location.IsEmpty == false )
					graphics.TranslateTransform(-r.X, -r.Y);
			}

			/// <summary>
			/// Gets the new graphics object.
			/// </summary>
			public Graphics Graphics2
			{
				get
				{
					return graphics;
				}
			}

			/// <summary>
			/// Gets the new bitmap.
			/// </summary>
			public Bitmap Bitmap
			{
				get
				{
					return bitmap;
				}
			}

			/// <summary>
			/// Terminates the effect and draws the image buffer.
			/// </summary>
			/// <param name="to">Graphics object to draw to.</param>
			public abstract void Apply(Graphics to);
		
			/// <summary>
			/// Releases the object.
			/// </summary>
			public virtual void Release()
			{
				graphics.Dispose();
				bitmap.Dispose();
			}

			/// <summary>Temporary surface.</summary>
			protected Bitmap bitmap;
			/// <summary>Temporary graphics.</summary>
			protected Graphics graphics;
		};

		/// <summary>
		/// A blur bitmap effect.
		/// </summary>
		private class BlurEffectLayer : EffectLayer
		{
			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			/// <param name="r">Size.</param>
			public BlurEffectLayer(Rectangle r) : base(r)
			{
				// Do nothing.
			}

			/// <summary>
			/// Finishes the rendering.
			/// </summary>
			/// <param name="g">Graphics to draw to.</param>
			public override void Apply(Graphics g)
			{
				// The blur comes from scaling down to a third and back up with smoothing. A 300 x
				// 150 layer goes through a 100 x 50 bitmap and is stretched back to 300 x 150.
				// Integer division drops remainders. A side under 3 pixels gives a zero size,
				// which Bitmap rejects.
				Size size = bitmap.Size;
				Bitmap middle = new Bitmap(size.Width / 3, bitmap.Size.Height / 3);
				Graphics m = Graphics.FromImage(middle);
				m.InterpolationMode = InterpolationMode.HighQualityBilinear;
				m.DrawImage(bitmap, new RectangleF(0, 0, middle.Width, middle.Height));
				m.Dispose();
				InterpolationMode im = g.InterpolationMode;
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				// The result is drawn at (0, 0) because blur layers are created at Point.Empty
				// with the image size. The target's interpolation mode is restored afterwards.
				g.DrawImage(middle, new RectangleF(0, 0, bitmap.Size.Width, bitmap.Size.Height));
				g.InterpolationMode = im;
				middle.Dispose();
			}
		}

		/// <summary>
		/// Opacity mask information.
		/// </summary>
		public class OpacityMaskInfo
		{
			/// <summary>
			/// Mask bounds.
			/// </summary>
			public Rectangle Bounds;

			/// <summary>
			/// Mask brush.
			/// </summary>
			public Brush Brush;
		}

		/// <summary>
		/// Buffers a painted area through a bitmap mask.
		/// </summary>
		private class OpacityMaskLayer : EffectLayer
		{
			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			/// <param name="info">Mask information.</param>
			public OpacityMaskLayer(OpacityMaskInfo info) : base(info.Bounds)
			{
				// The mask is rendered once, up front, with the brush in outer coordinates. The
				// translation maps the top-left of the bounds to the mask origin, so a gradient
				// brush lines up with what is drawn into the layer. Bounds (10, 20, 100, 50) put
				// outer point (10, 20) at mask pixel (0, 0). Only the alpha of the mask is read
				// later.
				Rectangle r = info.Bounds;
				m_pt = r.Location;
				m_bmpMask = new Bitmap(r.Width, r.Height);
				Graphics g = Graphics.FromImage(m_bmpMask);
				g.TranslateTransform(-r.X, -r.Y);
				g.FillRectangle(info.Brush, new Rectangle(m_pt, info.Bounds.Size));
				g.Dispose();
			}
			
			/// <summary>
			/// Finishes the rendering.
			/// </summary>
			/// <param name="g">Graphics to draw to.</param>
			public override void Apply(Graphics g)
			{
				// This locks the whole layer. The mask was built from the same bounds, so the
				// rectangle is valid for both bitmaps.
				Rectangle r = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
				BitmapData bdMiddle = bitmap.LockBits(r, ImageLockMode.ReadWrite, bitmap.PixelFormat);
				BitmapData bdMask = m_bmpMask.LockBits(r, ImageLockMode.ReadOnly, m_bmpMask.PixelFormat);
				int nMaskOffset = bdMiddle.Stride + 3;
				Marshal.ReadByte(bdMask.Scan0, nMaskOffset);

				for( int y = 0; y < bdMiddle.Height; y++ )
				{
					for( int x = 0; x < bdMiddle.Width; x++ )
					{
						// The layer bitmap and the mask are both made by new Bitmap(w, h) with the
						// same size, so they share the 32-bit ARGB format and stride, and one
						// offset addresses the same pixel in each. Byte 3 of each 4-byte pixel is
						// alpha. For width 100 the stride is 400, so pixel (2, 1) has its alpha at
						// 400 + 8 + 3 = 411.
						int nMiddleOffset = bdMiddle.Stride * y + 4 * x + 3;
						byte bAlpha = Marshal.ReadByte(bdMiddle.Scan0, nMiddleOffset);
						// Pixels that stay fully transparent were never drawn inside the layer,
						// and they remain transparent, so the mask only shapes what was painted.
						if( bAlpha == 0 )
							continue;
						byte bMask = Marshal.ReadByte(bdMask.Scan0, nMiddleOffset);
						// The mask alpha scales the drawn alpha. A pixel drawn at alpha 128 under
						// a mask alpha of 255 keeps alpha 128. The
						// color bytes stay as drawn.
						byte bMergedAlpha = (byte) (bAlpha * bMask / 255);
						Marshal.WriteByte(bdMiddle.Scan0, nMiddleOffset, bMergedAlpha);
					}
				}
				// Both bitmaps are unlocked before the layer is drawn, because GDI+ cannot draw
				// from a locked bitmap. The layer is then drawn back at the mask location, which
				// undoes the offset it was rendered with.
				bitmap.UnlockBits(bdMiddle);
				m_bmpMask.UnlockBits(bdMask);

				// Draw the image on top.
				g.DrawImage(bitmap, m_pt);
			}

			/// <summary>
			/// Releases the object.
			/// </summary>
			public override void Release()
			{
				base.Release();
				m_bmpMask.Dispose();
			}

			/// <summary>Mask.</summary>
			private Bitmap m_bmpMask;
			/// <summary>Point where to draw.</summary>
			private Point m_pt;
		}

		/// <summary>
		/// An effect layer that draws nothing.
		/// </summary>
		private class EmptyLayer : EffectLayer
		{
			/// <summary>
			/// Initializes an instance of the class.
			/// </summary>
			public EmptyLayer() : base(new Rectangle(0, 0, 1, 1))
			{
			}

			/// <summary>
			/// Finishes the rendering.
			/// </summary>
			/// <param name="g">Graphics to draw to.</param>
			public override void Apply(Graphics g)
			{
				// Do nothing.
			}
		}

		/// <summary>
		/// A native region.
		/// </summary>
		public class GraphicsNativeRegion : GraphicsRegion
		{
			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			/// <param name="r">Rectangle.</param>
			public GraphicsNativeRegion(RectangleF r)
			{
				m_rgn = new Region(r);
			}

			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			/// <param name="path">Path.</param>
			public GraphicsNativeRegion(GraphicsPath path)
			{
				m_rgn = new Region(path);
			}

			/// <summary>
			/// Releases the object and does necessary cleanup work.
			/// </summary>
			public override void Dispose()
			{
				m_rgn.Dispose();
			}

			/// <summary>
			/// Gets the native region.
			/// </summary>
			public Region Region
			{
				get
				{
					return m_rgn;
				}
			}

			/// <summary>Native region.</summary>
			private Region m_rgn;
		}


		/// <summary>
		/// Contains the screen logical DPI.
		/// </summary>
		public static int g_screenDpi;

		/// <summary>Size of the image.</summary>
		private Size m_sizeImage;
		/// <summary>Temporary stack of objects.</summary>
		private Stack<GraphicsFrame> m_graphicsStack;
		/// <summary>Count of effects that suppress drawing.</summary>
		private int m_cEffectCount;
		/// <summary>Graphics to which to draw.</summary>
		private Graphics m_graphics;

		/// <summary>Bitmap.</summary>
		private Image m_img;
		/// <summary>True to dispose the image along with this object.</summary>
		private bool m_ownsImage;
		/// <summary>Smoothing flags.</summary>
		private SmoothFlags m_SmoothFlags;
		/// <summary>Crisp drawing.</summary>
		private bool m_bCrisp;
		/// <summary>True to own the object.</summary>
		private bool m_bOwner;
		/// <summary>Current clip region.</summary>
		private GraphicsRegion m_curRegion;
	}
}
