/*
 * These tests check series and point attributes, AllSeries, Points and ConditionalAttributes,
 * either through property values read back or through pixels counted in the exported bitmap. Each
 * test builds a chart with ChartFixture.CreateWithData, so every value is known from
 * ChartFixture.Value. Where the legend size matters, a test renders once before the change,
 * because the legend box rectangle is only set by a layout.
 */
using System.Drawing;
using ChartFX.WinForms;
using ChartFX.WinForms.Internal;
using Xunit;

namespace Chart.Tests
{
	/// <summary>
	/// Series and point attributes, AllSeries, Points and ConditionalAttributes. The legend
	/// box shows what the series look like (its marks take the series colours).
	/// </summary>
	public class AttributeTests
	{
		[Fact]
		public void ASeriesColourShowsInItsLegendMark()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 5))
			{
				chart.Series[0].Color = Color.FromArgb(255, 0, 0);
				chart.Series[1].Color = Color.FromArgb(0, 170, 0);
				using (Bitmap b = ChartFixture.Render(chart))
				{
					ChartFixture.Keep(b, "attributes-colours");
					Rectangle legend = chart.LegendBox.ClientRectangle;
					// CountNear with tolerance 30 counts pixels whose red, green and blue each
					// differ by less than 30 from the series colour. More than 3 such pixels means
					// the legend mark was painted in that colour.
					Assert.True(ChartFixture.CountNear(b, legend, Color.FromArgb(255, 0, 0), 30) > 3);
					Assert.True(ChartFixture.CountNear(b, legend, Color.FromArgb(0, 170, 0), 30) > 3);
				}
			}
		}

		[Fact]
		public void AllSeriesSetsEverySeriesUntilOneSeriesOverridesIt()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(3, 4))
			{
				// AllSeries is set first and series 2 is set after it. If the order were reversed,
				// the AllSeries assignment would come last.
				chart.AllSeries.MarkerShape = MarkerShape.Triangle;
				chart.Series[2].MarkerShape = MarkerShape.Rect;
				Assert.Equal(MarkerShape.Triangle, chart.Series[0].MarkerShape);
				Assert.Equal(MarkerShape.Triangle, chart.Series[1].MarkerShape);
				Assert.Equal(MarkerShape.Rect, chart.Series[2].MarkerShape);
			}
		}

		[Fact]
		public void SeriesTextAndVisibilityShapeTheLegend()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(3, 4))
			{
				// This render only runs a layout so the legend box has a height for three items,
				// and the bitmap is dropped at once.
				ChartFixture.Render(chart).Dispose();
				int threeItems = chart.LegendBox.ClientRectangle.Height;
				chart.Series[1].Visible = false;
				chart.Series[2].Text = "A much longer series name";
				using (Bitmap b = ChartFixture.Render(chart))
					ChartFixture.Keep(b, "attributes-legend");
				// Hiding series 1 removes its legend item, so the box is shorter even though
				// series 2 now has a longer name.
				Assert.True(chart.LegendBox.ClientRectangle.Height < threeItems);
				// Wide enough for the long text (more than the default "Series n").
				Assert.True(chart.LegendBox.ClientRectangle.Width > 120);
				// Macro "%s" for series 2 expands to that series' text.
				Assert.Equal("A much longer series name", chart.ExpandMacros("%s", 2, 0, true));
			}
		}

		[Fact]
		public void PointAttributesBelongToOnePointOrToAPointOfEverySeries()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 5))
			{
				chart.AllSeries.Gallery = Gallery.Pie;
				// Points[1, 2] sets only point 2 of series 1. Points[3] sets point 3 of every
				// series, which GetAttributes reads back with series -1. Point (0, 0) was never
				// set, so it has no attributes and gives null.
				chart.Points[1, 2].Color = Color.Lime;
				chart.Points[3].Color = Color.Blue;
				PointAttributes one = chart.PointAttributes.GetAttributes(1, 2);
				PointAttributes all = chart.PointAttributes.GetAttributes(-1, 3);
				Assert.NotNull(one);
				Assert.NotNull(all);
				Assert.Null(chart.PointAttributes.GetAttributes(0, 0));
				// A pie lists the points in its legend; the mark of point 3 takes its colour.
				using (Bitmap b = ChartFixture.Render(chart))
					Assert.True(ChartFixture.CountNear(b, chart.LegendBox.ClientRectangle, Color.Blue, 30) > 3);
			}
		}

		[Fact]
		public void ConditionalAttributesApplyToThePointsThatMeetTheCondition()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 5))
			{
				ChartFixture.Render(chart).Dispose();
				int before = chart.LegendBox.ClientRectangle.Height;
				ConditionalAttributes high = new ConditionalAttributes(8, 100, Color.Orange);
				high.Text = "Eight or more";
				chart.ConditionalAttributes.Add(high);
				chart.ConditionalAttributes.ShowInLegend = true;

				// GetConditionalAttributes takes the data as IData, so chart.Data is cast once
				// here.
				IData data = (IData)chart.Data;
				for (int s = 0; s < 2; s++)
					for (int p = 0; p < 5; p++)
					{
						PointAttributes found = chart.ConditionalAttributesCollection.GetConditionalAttributes(data, s, p);
						// With Value(s, p) = (s + 1)(p + 1) + p % 3, series 1 holds 2, 5, 8, 8 and
						// 11 and series 0 stays below 8, so only points 2, 3 and 4 of series 1
						// match the 8 to 100 range.
						Assert.Equal(ChartFixture.Value(s, p) >= 8, found == high);
					}

				using (Bitmap b = ChartFixture.Render(chart))
					ChartFixture.Keep(b, "attributes-conditional");
				// The condition is listed in the legend below the series.
				Assert.True(chart.LegendBox.ClientRectangle.Height > before);
			}
		}
	}
}
