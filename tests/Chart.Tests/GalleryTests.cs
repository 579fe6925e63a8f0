/*
 * Each test fills a chart, chooses a gallery, and renders it to a bitmap through the fixture or
 * just to run a layout. It then inspects pixels, the legend box size or private fields of the
 * chart's scaleInfo object read through ChartFixture.Get. Several tests change one setting between
 * two renders and compare the state each render leaves.
 */
using System.Drawing;
using ChartFX.WinForms;
using Xunit;

namespace Chart.Tests
{
	/// <summary>
	/// A gallery takes the chart's data and renders to a bitmap (behind the unkeyed licence
	/// the chart area shows the notice and no gallery paints; the legend follows the gallery).
	/// </summary>
	public class GalleryTests
	{
		[Fact]
		public void AGalleryRendersWithSeveralSeries()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(3, 6))
			{
				chart.AllSeries.Gallery = Gallery.Bar;
				using (Bitmap b = ChartFixture.Render(chart))
				{
					ChartFixture.Keep(b, "gallery-bar");
					Assert.Equal(chart.Size, b.Size);
					// The legend box is painted (its item texts).
					Assert.True(ChartFixture.CountDark(b, chart.LegendBox.ClientRectangle) > 30);
				}
			}
		}

		[Fact]
		public void AGalleryWithoutARotatedViewStaysUnrotatedOnEveryLayout()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(1, 6))
			{
				// Pareto is set together with a rotated 3D view. Rendering twice checks that
				// m_rotatedView is still false after a second layout, not only after the first.
				chart.AllSeries.Gallery = Gallery.Pareto;
				chart.View3D.Enabled = true;
				chart.View3D.Rotated = true;
				for (int i = 0; i < 2; i++)
				{
					ChartFixture.Render(chart).Dispose();
					Assert.False((bool)ChartFixture.Get(ChartFixture.Get(chart, "scaleInfo"), "m_rotatedView"));
				}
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
		public void ForcedDataDrivenBarsUseTheXValues()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(1, 4))
			{
				chart.AllSeries.Gallery = Gallery.Bar;
				// The X values 0, 1, 4, 9 are unevenly spaced. Plain bars leave m_useXData false,
				// and ForceDataDriven makes the next layout set it.
				for (int p = 0; p < 4; p++)
					chart.Data.X[0, p] = p * p;
				ChartFixture.Render(chart).Dispose();
				Assert.False((bool)ChartFixture.Get(ChartFixture.Get(chart, "scaleInfo"), "m_useXData"));
				chart.ExtraStyle |= ChartStyles.ForceDataDriven;
				ChartFixture.Render(chart).Dispose();
				Assert.True((bool)ChartFixture.Get(ChartFixture.Get(chart, "scaleInfo"), "m_useXData"));
			}
		}

		[Fact]
		public void WithMixedGalleriesASeriesPastTheListMapsToItself()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 4))
			{
				// The Gallery flag in MultiMask lets series take their own galleries. Series index
				// 5, past the two series, maps to first 5 with step 1.
				chart.AllSeries.MultiMask |= ChartFX.WinForms.Internal.MultiFlag.Gallery;
				int first, step;
				chart.MapSeriesIndex(5, out first, out step);
				Assert.Equal(new[] { 5, 1 }, new[] { first, step });
			}
		}
	}
}
