using System.Drawing;
using ChartFX.WinForms;
using Xunit;

namespace Chart.Tests
{
	/// <summary>
	/// Job 6: a print preview of the chart renders its pages without a printer (Printer.RenderPages
	/// draws each page as the preview shows it; Mono's PreviewPrintController needs an installed
	/// printer, which these machines lack).
	/// </summary>
	public class PrinterTests
	{
		[Fact]
		public void ThePreviewPageHoldsTheChartInsideTheMargins()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(3, 5))
			{
				chart.Printer.Margins = 50;
				Image[] pages = chart.Printer.RenderPages(new Size(850, 1100));
				Assert.Single(pages);
				using (Bitmap page = (Bitmap)pages[0])
				{
					ChartFixture.Keep(page, "printer-page");
					Assert.Equal(new Size(850, 1100), page.Size);
					// The margins stay white; the chart (its border, legend and notice) is inside.
					Assert.Equal(0, ChartFixture.CountDark(page, new Rectangle(0, 0, 850, 45)));
					Assert.Equal(0, ChartFixture.CountDark(page, new Rectangle(0, 0, 45, 1100)));
					Assert.True(ChartFixture.CountDark(page, new Rectangle(50, 50, 750, 1000)) > 100);
				}
			}
		}

		[Fact]
		public void LandscapeTurnsThePageAndCompressKeepsTheChartsProportions()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 4))
			{
				chart.Printer.Orientation = PageOrientation.Landscape;
				chart.Printer.Compress = true;
				Image[] pages = chart.Printer.RenderPages(new Size(850, 1100));
				using (Bitmap page = (Bitmap)pages[0])
				{
					ChartFixture.Keep(page, "printer-landscape");
					Assert.True(page.Width > page.Height);
					// 400 x 300 scaled into the page: the bottom part of the page stays empty.
					int m = chart.Printer.Margins;
					int chartHeight = (page.Width - 2 * m) * 300 / 400;
					Assert.Equal(0, ChartFixture.CountDark(page, new Rectangle(m, m + chartHeight + 5, page.Width - 2 * m, page.Height - 2 * m - chartHeight - 10)));
				}
			}
		}

		[Fact]
		public void PrinterSettingsAreSavedWithTheChart()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 4))
			{
				chart.Printer.Orientation = PageOrientation.Landscape;
				chart.Printer.Margins = 75;
				var stream = new System.IO.MemoryStream();
				chart.Export(FileFormat.Binary, stream);
				stream.Position = 0;
				using (ChartFX.WinForms.Chart copy = ChartFixture.Create())
				{
					copy.Import(FileFormat.Binary, stream);
					Assert.Equal(PageOrientation.Landscape, copy.Printer.Orientation);
					Assert.Equal(75, copy.Printer.Margins);
				}
			}
		}
	}
}
