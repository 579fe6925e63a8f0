/*
 * Sends identical drawing calls through PaintScene to two IGraphicsEx implementations. GraphicsEx
 * paints into a bitmap, and the test samples its pixels. MeasureBoundsGraphics only gathers the
 * union of the areas the calls would cover. Further tests drive GraphicsEx's smoothing flags,
 * effects, opacity mask, clip and image painter, mostly reading pixels back after the GraphicsEx
 * is disposed. A last test covers FormatStringExpander with a macro that nothing expands.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using SysaVo.WinForms.Internal;
using Xunit;

namespace ChartBase.Tests
{
	public class GraphicsTests
	{
		/// <summary>
		/// Shared by drawing and measuring, so the expected text bounds come from the same 20-point
		/// font the scene draws with.
		/// </summary>
		static readonly Font TextFont = new Font(FontFamily.GenericSansSerif, 20f);

		/// <summary>
		/// The calls both surfaces get: a rectangle, a path, text, an image and a gradient.
		/// </summary>
		static void PaintScene(IGraphicsEx g, Bitmap image)
		{
			// Fills x and y from 5 to 24. The pixel test samples (10,10) inside it, and its left
			// edge 5 becomes the left of the measured bounds.
			g.PaintRectangle(Brushes.Red, null, 5, 5, 20, 20);
			using (GraphicsPath path = new GraphicsPath())
			{
				// The slanted edge runs from (60,5) to (40,25), the line x + y = 65. (43,8) sums
				// to 51 and lies inside; (58,22) sums to 80 and stays background.
				path.AddPolygon(new[] { new PointF(40, 5), new PointF(60, 5), new PointF(40, 25) });
				g.PaintPath(Brushes.Blue, null, path);
			}
			// The 10x10 lime square covers x 5 to 14 and y 40 to 49, so (8,43) falls on it.
			g.DrawImage(image, 5, 40);
			// Red at x 40 blends to blue at x 100 across the 60-wide rectangle, whose right edge
			// 100 and bottom 60 feed the expected bounds.
			using (LinearGradientBrush gradient = new LinearGradientBrush(new Point(40, 0), new Point(100, 0), Color.Red, Color.Blue))
				g.PaintRectangle(gradient, null, 40, 40, 60, 20);
			// Drawn at (70,2); its top 2 is the highest point in the scene.
			g.DrawString("W", TextFont, Brushes.Black, 70, 2, StringFormat.GenericDefault);
		}

		static Bitmap Square(Color color)
		{
			Bitmap image = new Bitmap(10, 10);
			using (Graphics g = Graphics.FromImage(image))
				g.Clear(color);
			return image;
		}

		/// <summary>
		/// Scans the area row by row and stops at the first pixel that is nearly opaque (alpha
		/// above 200) and below 80 in every channel. The area must lie inside the bitmap, because
		/// GetPixel throws outside it.
		/// </summary>
		static bool HasDarkPixel(Bitmap bmp, Rectangle area)
		{
			for (int y = area.Top; y < area.Bottom; y++)
				for (int x = area.Left; x < area.Right; x++)
				{
					Color c = bmp.GetPixel(x, y);
					if (c.A > 200 && c.R < 80 && c.G < 80 && c.B < 80)
						return true;
				}
			return false;
		}

		[Fact]
		public void GraphicsExPaintsRectanglesPathsTextImagesAndGradients()
		{
			Bitmap bmp = new Bitmap(120, 80);
			using (Bitmap image = Square(Color.Lime))
			using (GraphicsEx g = GraphicsEx.FromImage(bmp, false))
			{
				// A white background makes unpainted pixels read as white, which the (58,22) check
				// relies on.
				g.PaintRectangle(Brushes.White, null, 0, 0, 120, 80);
				PaintScene(g, image);
			}
			Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(10, 10).ToArgb());
			Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(43, 8).ToArgb());
			Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(58, 22).ToArgb());
			Assert.Equal(Color.Lime.ToArgb(), bmp.GetPixel(8, 43).ToArgb());
			// Samples 2 pixels in from the gradient's red end and 3 in from its blue end, so each
			// is close to a pure colour.
			Color left = bmp.GetPixel(42, 50), right = bmp.GetPixel(97, 50);
			Assert.True(left.R > 200 && left.B < 60, left.ToString());
			Assert.True(right.B > 200 && right.R < 60, right.ToString());
			Assert.True(HasDarkPixel(bmp, new Rectangle(70, 2, 40, 35)));
		}

		[Fact]
		public void MeasureBoundsGraphicsMeasuresTheSameCalls()
		{
			using (Bitmap image = Square(Color.Lime))
			using (MeasureBoundsGraphics m = new MeasureBoundsGraphics())
			{
				PaintScene(m, image);
				// Measured with the same font, point and format as PaintScene. ToSize truncates,
				// matching the integer bounds.
				Size text = m.Graphics.MeasureString("W", TextFont, new PointF(70, 2), StringFormat.GenericDefault).ToSize();
				// Worked bounds: left 5 from the red square, top 2 from the text, right the larger
				// of 100 (gradient) and 70 plus text width, bottom the larger of 60 (gradient) and
				// 2 plus text height.
				Rectangle expected = Rectangle.FromLTRB(5, 2, System.Math.Max(100, 70 + text.Width), System.Math.Max(60, 2 + text.Height));
				Assert.Equal(expected, m.Bounds);

				// After ResetBounds the next call alone defines the bounds, even with a null
				// brush.
				m.ResetBounds();
				m.PaintRectangle(null, null, 10, 10, 5, 5);
				Assert.Equal(new Rectangle(10, 10, 5, 5), m.Bounds);
			}
		}

		[Fact]
		public void MeasuredTextIsAnchoredByItsAlignment()
		{
			using (MeasureBoundsGraphics m = new MeasureBoundsGraphics())
			{
				Size size = m.Graphics.MeasureString("Chart", TextFont).ToSize();
				StringFormat format = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center };
				m.DrawString("Chart", TextFont, Brushes.Black, 100, 50, format);
				// Far alignment puts x at the text's right edge, and Center puts y at its middle,
				// rounding half the height up. For a height of 31 the top would be 50 - 16 = 34.
				Assert.Equal(new Rectangle(100 - size.Width, 50 - (size.Height + 1) / 2, size.Width, size.Height), m.Bounds);
			}
		}

		[Fact]
		public void SmoothFlagsChooseSmoothingAndTextRendering()
		{
			using (GraphicsEx g = GraphicsEx.FromImage(new Bitmap(4, 4), true))
			{
				// The combined flags select AntiAlias smoothing and ClearType grid-fit text. With
				// TextAntiAlias the text hint becomes plain AntiAlias, and None turns both off and
				// reads back as None.
				g.Smooth = SmoothFlags.Antialias | SmoothFlags.Text;
				Assert.Equal(SmoothingMode.AntiAlias, g.Graphics.SmoothingMode);
				Assert.Equal(TextRenderingHint.ClearTypeGridFit, g.Graphics.TextRenderingHint);

				g.Smooth = SmoothFlags.SmoothDefault | SmoothFlags.TextAntiAlias;
				Assert.Equal(TextRenderingHint.AntiAlias, g.Graphics.TextRenderingHint);

				g.Smooth = SmoothFlags.None;
				Assert.Equal(SmoothingMode.None, g.Graphics.SmoothingMode);
				Assert.Equal(TextRenderingHint.SingleBitPerPixelGridFit, g.Graphics.TextRenderingHint);
				Assert.Equal(SmoothFlags.None, g.Smooth);
			}
		}

		[Fact]
		public void BlurBitmapEffectDiscardsWhatIsDrawnInsideIt()
		{
			Bitmap bmp = new Bitmap(30, 30);
			using (GraphicsEx g = GraphicsEx.FromImage(bmp, false))
			{
				IGraphicsEx gx = g;
				// StartEffect returns true for this name. The red fill inside the effect never
				// reaches the bitmap, which a new Bitmap leaves at alpha 0, while the blue fill
				// after EndEffect paints normally.
				Assert.True(gx.StartEffect("BlurBitmapEffect"));
				g.PaintRectangle(Brushes.Red, null, 0, 0, 30, 30);
				gx.EndEffect();
				g.PaintRectangle(Brushes.Blue, null, 0, 0, 10, 10);
			}
			Assert.Equal(0, bmp.GetPixel(20, 20).A);
			Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(5, 5).ToArgb());
		}

		[Fact]
		public void OtherEffectsBufferTheirDrawingAndCompositeIt()
		{
			Bitmap bmp = new Bitmap(30, 30);
			using (GraphicsEx g = GraphicsEx.FromImage(bmp, false))
			{
				IGraphicsEx gx = g;
				gx.StartEffect("DropShadow");
				g.PaintRectangle(Brushes.Red, null, 0, 0, 30, 30);
				// Still transparent mid-effect, so the drawing is held elsewhere until EndEffect.
				// The later check allows the effect to shift the colour slightly.
				Assert.Equal(0, bmp.GetPixel(15, 15).A);
				gx.EndEffect();
			}
			Color c = bmp.GetPixel(15, 15);
			Assert.True(c.A > 200 && c.R > 200, c.ToString());
		}

		[Fact]
		public void OpacityMaskGivesDrawnPixelsTheMaskAlpha()
		{
			Bitmap bmp = new Bitmap(20, 20);
			using (GraphicsEx g = GraphicsEx.FromImage(bmp, false))
			using (SolidBrush mask = new SolidBrush(Color.FromArgb(128, Color.Black)))
			{
				IGraphicsEx gx = g;
				// A half-alpha black mask over the whole bitmap makes the red fill come out at
				// alpha 128. The unpainted (15,5) stays at 0, because the mask scales only what is
				// drawn. Passing null removes the mask before the brush is disposed.
				gx.ChangeItem(GraphicsItem.OpacityMask, new GraphicsEx.OpacityMaskInfo { Bounds = new Rectangle(0, 0, 20, 20), Brush = mask });
				g.PaintRectangle(Brushes.Red, null, 0, 0, 10, 20);
				gx.ChangeItem(GraphicsItem.OpacityMask, null);
			}
			Color drawn = bmp.GetPixel(5, 5);
			Assert.Equal(128, drawn.A);
			Assert.Equal(0, bmp.GetPixel(15, 5).A);
		}

		[Fact]
		public void ClipLimitsPaintingUntilItIsCleared()
		{
			Bitmap bmp = new Bitmap(20, 20);
			using (GraphicsEx g = GraphicsEx.FromImage(bmp, false))
			{
				// The clip limits the red fill to x and y from 0 to 9, so (12,12) stays
				// transparent. The region is disposed before Clip is set to null, and the blue
				// fill after that is not clipped.
				g.Clip = g.CreateRegion(new RectangleF(0, 0, 10, 10));
				g.PaintRectangle(Brushes.Red, null, 0, 0, 20, 20);
				g.Clip.Dispose();
				g.Clip = null;
				g.PaintRectangle(Brushes.Blue, null, 15, 15, 5, 5);
			}
			Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(5, 5).ToArgb());
			Assert.Equal(0, bmp.GetPixel(12, 12).A);
			Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(17, 17).ToArgb());
		}

		[Fact]
		public void PainterBuiltForAnImageSavesIt()
		{
			IGraphicsEx screen = GraphicsEx.CreateMeasuringGraphics();
			MemoryStream png = new MemoryStream();
			// A 12x8 painter is built from a measuring surface and saves a PNG into the stream,
			// which is rewound before Bitmap decodes it.
			using (IGraphicsExImage painter = screen.BuildPainter(new Size(12, 8)))
			{
				painter.PaintRectangle(Brushes.Red, null, 0, 0, 12, 8);
				painter.SaveImage(png, ImageFormat.Png);
			}
			screen.Dispose();
			png.Position = 0;
			using (Bitmap saved = new Bitmap(png))
			{
				Assert.Equal(new Size(12, 8), saved.Size);
				Assert.Equal(Color.Red.ToArgb(), saved.GetPixel(6, 4).ToArgb());
			}
		}

		[Fact]
		public void AMacroWithoutAnExpanderExpandsToNothing()
		{
			FormatStringExpander expander = new FormatStringExpander("Total {Sum} units");
			// The unexpanded macro disappears completely, leaving the two spaces that surrounded
			// it. Measure still gives a positive width for the rest.
			Assert.Equal("Total  units", expander.Expand());
			Assert.True(expander.Measure(TextFont).Width > 0);
		}
	}
}
