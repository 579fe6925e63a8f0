using System.Drawing;
using System.Drawing.Printing;
using ChartFX.WinForms;
using Xunit;

namespace Chart.Tests
{
	/// <summary>
	/// Printing goes through the chart's Printer and its Document to the default printer (build.sh
	/// test adds a cups-pdf one); a PreviewPrintController keeps the page as the print preview shows it.
	/// </summary>
	public class PrinterTests
	{
		[Fact]
		public void ThePrintedChartFillsTheMarginsOfThePage()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(3, 5))
			{
				Rectangle portrait = PrintedExtent(chart, "printer-portrait");
				chart.Printer.Orientation = PageOrientation.Landscape;
				chart.Printer.Margins = 150;
				Rectangle landscape = PrintedExtent(chart, "printer-landscape");
				// A4 in hundredths of an inch (827 x 1169); the chart's border, legend and notice
				// fill the margin bounds, which the landscape page turns.
				Assert.Equal(Rectangle.FromLTRB(50, 50, 777, 1119), portrait);
				Assert.Equal(150, landscape.Top);
				Assert.Equal(827 - 150, landscape.Bottom);
			}
		}

		/// <summary>The bounds of what the printed page shows (its non-white pixels).</summary>
		private static Rectangle PrintedExtent(ChartFX.WinForms.Chart chart, string name)
		{
			PreviewPrintController preview = new PreviewPrintController();
			chart.Printer.Document.PrintController = preview;
			chart.Printer.Document.Print();
			PreviewPageInfo[] pages = preview.GetPreviewPageInfo();
			Assert.Single(pages);
			Bitmap page = (Bitmap)pages[0].Image;
			ChartFixture.Keep(page, name);
			int left = page.Width, top = page.Height, right = 0, bottom = 0;
			for (int y = 0; y < page.Height; y++)
				for (int x = 0; x < page.Width; x++)
					if (page.GetPixel(x, y).ToArgb() != Color.White.ToArgb())
					{
						left = System.Math.Min(left, x);
						top = System.Math.Min(top, y);
						right = System.Math.Max(right, x + 1);
						bottom = System.Math.Max(bottom, y + 1);
					}
			return Rectangle.FromLTRB(left, top, right, bottom);
		}
	}
}
