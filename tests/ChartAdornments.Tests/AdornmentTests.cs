using System.Drawing;
using ChartFX.WinForms;
using ChartFX.WinForms.Adornments;
using ChartFX.WinForms.Adornments.Internal;
using Xunit;

namespace ChartAdornments.Tests
{
	public class AdornmentTests
	{
		/// <summary>
		/// Every kind is red so the edge checks can look for one colour; "stock" is the rounded
		/// image border.
		/// </summary>
		static IBorderAdornment MakeBorder(string kind)
		{
			switch (kind)
			{
				case "simple":
					return new SimpleBorder(SimpleBorderType.Color, Color.Red);
				case "image":
					return new ImageBorder(ImageBorderType.Embed) { Color = Color.Red };
				case "stock":
					return new ImageBorder(ImageBorderType.Rounded) { Color = Color.Red };
				default:
					return new VectorBorder(VectorBorderType.Basic) { Color = Color.Red };
			}
		}

		[Theory]
		[InlineData("simple")]
		[InlineData("image")]
		[InlineData("stock")]
		[InlineData("vector")]
		public void EachBorderPaintsAroundTheChart(string kind)
		{
			using (Chart chart = ChartFixture.Create())
			{
				chart.Border = MakeBorder(kind);
				using (Bitmap bitmap = ChartFixture.Render(chart))
				{
					// The frame runs along all four edges of the chart.
					Assert.True(ChartFixture.IsNear(bitmap.GetPixel(0, 150), Color.Red), bitmap.GetPixel(0, 150).ToString());
					Assert.True(ChartFixture.IsNear(bitmap.GetPixel(200, 0), Color.Red));
					Assert.True(ChartFixture.IsNear(bitmap.GetPixel(399, 150), Color.Red));
					Assert.True(ChartFixture.IsNear(bitmap.GetPixel(200, 299), Color.Red));
				}
			}
		}

		[Fact]
		public void GradientBackgroundPaintsFromColorToColor()
		{
			using (Chart chart = ChartFixture.Create())
			{
				GradientBackground background = new GradientBackground(GradientType.Horizontal);
				background.ColorFrom = Color.Red;
				background.ColorTo = Color.Blue;
				background.EffectArea = 100;
				chart.Background = background;
				using (Bitmap bitmap = ChartFixture.Render(chart))
				{
					// Samples 8 pixels in from each side at mid-height; the horizontal gradient
					// runs from red on the left to blue on the right.
					Color left = bitmap.GetPixel(8, 150), right = bitmap.GetPixel(391, 150);
					Assert.True(left.R > 200 && left.B < 60, left.ToString());
					Assert.True(right.B > 200 && right.R < 60, right.ToString());
				}
			}
		}

		[Fact]
		public void ImageBackgroundTilesItsImage()
		{
			using (Chart chart = ChartFixture.Create())
			using (Bitmap tile = new Bitmap(10, 10))
			{
				using (Graphics g = Graphics.FromImage(tile))
					g.Clear(Color.Magenta);
				// The 10 x 10 magenta tile, repeated, covers both sample points.
				chart.Background = new ImageBackground(tile) { Mode = ImageMode.Tile };
				using (Bitmap bitmap = ChartFixture.Render(chart))
				{
					Assert.True(ChartFixture.IsNear(bitmap.GetPixel(8, 150), Color.Magenta), bitmap.GetPixel(8, 150).ToString());
					Assert.True(ChartFixture.IsNear(bitmap.GetPixel(391, 150), Color.Magenta));
				}
			}
		}

		[Theory]
		[InlineData(SimpleBorderType.None, 0)]
		[InlineData(SimpleBorderType.Color, 1)]
		[InlineData(SimpleBorderType.Raised, 2)]
		[InlineData(SimpleBorderType.Etched, 2)]
		public void SimpleBorderTakesOnePixelPerRing(SimpleBorderType type, int width)
		{
			IAdornment border = new SimpleBorder(type);
			Rectangle r = new Rectangle(0, 0, 100, 50), back = r;
			// The rectangle shrinks by the border width on each side; Raised on 100 x 50 gives
			// (2,2)-(98,48).
			border.RecalcLayout(AdornmentItem.Border, ref r, ref back, 0);
			Assert.Equal(Rectangle.FromLTRB(width, width, 100 - width, 50 - width), r);
		}

		[Fact]
		public void ImageBorderTypeChangeLoadsTheOtherStyle()
		{
			ImageBorder border = new ImageBorder(ImageBorderType.Embed);
			Adornment embed = border.GetAdornment();
			// The same adornment is returned until Type changes.
			Assert.Same(embed, border.GetAdornment());
			border.Type = ImageBorderType.RoundedShadow;
			Adornment rounded = border.GetAdornment();
			Assert.NotSame(embed, rounded);
			// Rounded styles borrow the stock outline on every side.
			Assert.Equal(PainterFlags.All, rounded.Flags & PainterFlags.All);
			// Embed sets none of the all-sides flags; rounded sets every one.
			Assert.Equal(0, (int)(embed.Flags & PainterFlags.All));
		}

		[Theory]
		[InlineData("", 0, 255, 255, 255)]
		[InlineData("10,20,30", 255, 10, 20, 30)]
		[InlineData("128,10,20,30", 128, 10, 20, 30)]
		public void AdornmentColorsParseThreeOrFourParts(string text, int a, int r, int g, int b)
		{
			Color color = Adornment.ParseColor(text);
			Assert.Equal(Color.FromArgb(a, r, g, b).ToArgb(), color.ToArgb());
		}

		[Fact]
		public void AdornmentColorWithOtherPartCountIsEmpty()
		{
			// Two parts give Color.Empty, while non-numeric parts throw FormatException.
			Assert.True(Adornment.ParseColor("1,2").IsEmpty);
			Assert.Throws<System.FormatException>(() => Adornment.ParseColor("a,b,c"));
		}

		[Fact]
		public void AVectorBorderFindsItsPlotMarginPartInsideAViewbox()
		{
			// The plot margin names a template part; the part sits in a Viewbox 10 in from the frame.
			VectorBorder border = new VectorBorder("<DataTemplate xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'><DataTemplate.Resources><String x:Key='plotMargin'>plot</String></DataTemplate.Resources>"
				+ "<Viewbox><Grid Width='100' Height='50'><Rectangle x:Name='plot' Margin='10'/></Grid></Viewbox></DataTemplate>");
			Rectangle r = new Rectangle(0, 0, 100, 50), back = r;
			((IAdornment)border).RecalcLayout(AdornmentItem.Border, ref r, ref back, 0);
			// A margin of 10 on the 100 x 50 grid gives (10, 10, 80, 30). The grid matches the
			// frame size, so the Viewbox does not scale it.
			Assert.Equal(new Rectangle(10, 10, 80, 30), r);
		}
	}
}
