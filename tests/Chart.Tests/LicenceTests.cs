using System.ComponentModel;
using System.Drawing;
using ChartFX.WinForms;
using SysaVo.WinForms.Internal;
using Xunit;

namespace Chart.Tests
{
	/// <summary>
	/// The licence check stays in force: no key exists, so a chart is only made behind an unkeyed
	/// licence, and that chart shows its notice instead of the series.
	/// </summary>
	public class LicenceTests
	{
		[Fact]
		public void NewChartWithoutAKeyThrowsLicenseException()
		{
			ChartLicenseProvider.CurrentLicense = null;
			LicenseException e = Assert.Throws<LicenseException>(() => new ChartFX.WinForms.Chart());
			Assert.Equal(typeof(ChartFX.WinForms.Chart), e.LicensedType);
			Assert.False(ChartFX.WinForms.Chart.IsLicensed());
		}

		[Fact]
		public void AKeyStringThatIsNotAKeyLicensesNothing()
		{
			ChartLicenseProvider.CurrentLicense = null;
			ChartFX.WinForms.Chart.SetLicenseString("not a licence key");
			try
			{
				Assert.False(ChartFX.WinForms.Chart.IsLicensed());
			}
			finally
			{
				ChartFX.WinForms.Chart.SetLicenseString(null);
			}
		}

		[Fact]
		public void AnUnkeyedChartPaintsItsNoticeInsteadOfTheSeries()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData())
			{
				chart.AllSeries.Gallery = Gallery.Bar;
				Assert.False(chart.IsValidLicense);
				string notice = chart.License.GetNotice();
				Assert.False(string.IsNullOrEmpty(notice));
				Assert.DoesNotContain("RenderingErrorCode", notice);

				using (Bitmap b = ChartFixture.Render(chart))
				{
					ChartFixture.Keep(b, "licence-notice");
					Rectangle area = chart.ChartAreaRectangle;
					// The notice is one text line at the bottom of the chart area.
					Rectangle noticeStrip = new Rectangle(area.X, area.Bottom - chart.Font.Height - 2, area.Width, chart.Font.Height + 2);
					Assert.True(ChartFixture.CountDark(b, noticeStrip) > 20);
					// No bars: nothing in the series' first colour in the plot area.
					Rectangle plot = ChartFixture.PlotArea(chart);
					Assert.Equal(0, ChartFixture.CountNear(b, plot, chart.Series[0].Color, 10));
				}
			}
		}
	}
}
