using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ChartFX.WinForms;
using Xunit;

namespace Chart.Tests
{
	/// <summary>
	/// Job 1: every gallery the Gallery enum offers takes the chart's data and renders to a bitmap
	/// (behind the unkeyed licence the chart area shows the notice; the legend follows the gallery).
	/// </summary>
	public class GalleryTests
	{
		public static IEnumerable<object[]> Galleries()
		{
			return Enum.GetValues(typeof(Gallery)).Cast<Gallery>().Distinct().Select(g => new object[] { g });
		}

		[Theory]
		[MemberData(nameof(Galleries))]
		public void EachGalleryRendersWithSeveralSeries(Gallery gallery)
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(3, 6))
			{
				chart.AllSeries.Gallery = gallery;
				Assert.Equal(gallery, chart.AllSeries.Gallery);
				using (Bitmap b = ChartFixture.Render(chart))
				{
					ChartFixture.Keep(b, "gallery-" + gallery);
					Assert.Equal(chart.Size, b.Size);
					// The legend box is painted (its item texts).
					Assert.True(ChartFixture.CountDark(b, chart.LegendBox.ClientRectangle) > 30);
				}
				Assert.Equal(3, chart.Data.Series);
				Assert.Equal(6, chart.Data.Points);
			}
		}

		[Fact]
		public void PieLikeGalleriesListThePointsInTheLegendOthersTheSeries()
		{
			using (ChartFX.WinForms.Chart lines = ChartFixture.CreateWithData(2, 6))
			using (ChartFX.WinForms.Chart pie = ChartFixture.CreateWithData(2, 6))
			{
				pie.AllSeries.Gallery = Gallery.Pie;
				ChartFixture.Render(lines).Dispose();
				ChartFixture.Render(pie).Dispose();
				// Two series lines against six point lines.
				Assert.True(pie.LegendBox.ClientRectangle.Height > 2 * lines.LegendBox.ClientRectangle.Height);
			}
		}

		[Fact]
		public void EverySeriesCanHaveItsOwnGallery()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(3, 5))
			{
				chart.Series[0].Gallery = Gallery.Bar;
				chart.Series[1].Gallery = Gallery.Lines;
				chart.Series[2].Gallery = Gallery.Area;
				ChartFixture.Render(chart).Dispose();
				Assert.Equal(Gallery.Bar, chart.Series[0].Gallery);
				Assert.Equal(Gallery.Lines, chart.Series[1].Gallery);
				Assert.Equal(Gallery.Area, chart.Series[2].Gallery);
			}
		}

		[Fact]
		public void AChartWithoutDataStillRenders()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.Create())
			{
				chart.Data.Series = 0;
				chart.Data.Points = 0;
				using (Bitmap b = ChartFixture.Render(chart))
					Assert.Equal(chart.Size, b.Size);
			}
		}
	}
}
