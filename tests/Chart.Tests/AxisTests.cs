/*
 * Tests of the chart's Y and X axis scales, log and date axes, axis titles, panes, titles and the
 * legend, run through ChartFixture. Most build a 400 by 300 chart filled by ChartFixture.Value,
 * call UpdateSizeNow or render so a layout runs, then read the axis limits or the plot area that
 * ChartFixture reads by reflection. Pictures go to disk only when CHART_TEST_IMAGES is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ChartFX.WinForms;
using Xunit;

namespace Chart.Tests
{
	/// <summary>
	/// Axes (automatic min/max/step, log and date scales, axis titles, panes), the legend
	/// box and titles.
	/// </summary>
	public class AxisTests
	{
		[Fact]
		public void TheXAxisMenuOffersTheMoveWithoutADataSource()
		{
			// The data is set point by point, so the chart has no data source; the X axis commands
			// must still list MoveUpDown.
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 5))
				Assert.Contains((int)CommandId.MoveUpDown, ((IChartCommandContext)chart.AxisX).CommandIds);
		}

		[Fact]
		public void TheScaleFollowsTheDataUpAndDown()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 5))
			{
				chart.UpdateSizeNow();
				// Values 1 .. 11, the Y axis starts at zero: 0 .. 12 in steps of 2 at most.
				Assert.Equal(0.0, (double)chart.AxisY.Min);
				Assert.True((double)chart.AxisY.Max >= 11 && (double)chart.AxisY.Max <= 15);
				Assert.True((double)chart.AxisY.Step > 0);

				// Pushing one value below zero and one far above the old maximum must widen the
				// scale at both ends.
				chart.Data[0, 0] = -20;
				chart.Data[1, 4] = 250;
				chart.UpdateSizeNow();
				Assert.True((double)chart.AxisY.Min <= -20);
				Assert.True((double)chart.AxisY.Max >= 250);

				// Smaller data again: the scale shrinks back.
				ChartFixture.Fill(chart, 2, 5);
				chart.UpdateSizeNow();
				Assert.True((double)chart.AxisY.Max < 20);
			}
		}

		[Fact]
		public void AFixedMinAndMaxStayAndResetGoesBackToTheData()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 5))
			{
				// Min, Max and Step set by hand must survive a layout unchanged.
				chart.AxisY.Min = -5;
				chart.AxisY.Max = 50;
				chart.AxisY.Step = 5;
				chart.UpdateSizeNow();
				Assert.Equal(-5.0, (double)chart.AxisY.Min);
				Assert.Equal(50.0, (double)chart.AxisY.Max);
				Assert.Equal(5.0, (double)chart.AxisY.Step);
				// Setting NaN clears the fixed limits; after RecalculateScale the scale follows
				// the data again, whose largest value is 11.
				chart.AxisY.Min = double.NaN;
				chart.AxisY.Max = double.NaN;
				chart.RecalculateScale();
				Assert.True((double)chart.AxisY.Max < 20);
			}
		}

		[Fact]
		public void ALogarithmicAxisSpansWholePowersOfItsBase()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.Create())
			{
				chart.Data.Series = 1;
				chart.Data.Points = 3;
				// With base 10, the data 3, 40 and 700 lies between 10^0 and 10^3, so the axis
				// runs from 1 to 1000.
				chart.Data[0, 0] = 3;
				chart.Data[0, 1] = 40;
				chart.Data[0, 2] = 700;
#pragma warning disable 618
				chart.AxisY.LogBase = 10;
#pragma warning restore 618
				chart.UpdateSizeNow();
				Assert.Equal(1.0, (double)chart.AxisY.Min);
				Assert.Equal(1000.0, (double)chart.AxisY.Max);
			}
		}

		[Fact]
		public void ADateAxisCoversTheDates()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.Create())
			{
				chart.Data.Series = 1;
				chart.Data.Points = 5;
				DateTime first = new DateTime(2020, 1, 1);
				for (int p = 0; p < 5; p++)
				{
					// Weekly dates: the fifth point falls 4 * 7 = 28 days after the first.
					chart.Data.X[0, p] = first.AddDays(7 * p);
					chart.Data.Y[0, p] = p * 3 + 1;
				}
				chart.AxisX.LabelsFormat.Format = AxisFormat.Date;
				chart.UpdateSizeNow();
				Assert.True((DateTime)chart.AxisX.Min <= first);
				Assert.True((DateTime)chart.AxisX.Max >= first.AddDays(28));
				using (Bitmap b = ChartFixture.Render(chart))
					ChartFixture.Keep(b, "axis-dates");
			}
		}

		[Fact]
		public void AxisTitlesTakeRoomBesideTheirAxesAndAShownChartLaysOutOnce()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(3, 6))
			using (Form form = ChartFixture.Show(chart))
			{
				// PlotArea runs a layout and reads the private plot bounds; this is the area
				// before any axis title.
				Rectangle before = ChartFixture.PlotArea(chart);
				chart.AxisY.Title.Text = "Units";
				chart.AxisX.Title.Text = "Month";
				ChartFixture.RenderScreen(chart).Dispose();
				// A layout re-docks the titles; that must not ask for the next paint (it did, for ever).
				int invalidated = 0;
				// The handler is attached only after the first render, so only the second layout
				// is counted.
				chart.Invalidated += delegate { invalidated++; };
				ChartFixture.RenderScreen(chart).Dispose();
				Assert.Equal(0, invalidated);
				Rectangle after = ChartFixture.PlotArea(chart);
				// The Y title sits on the left and the X title at the bottom, so the plot area
				// must move right and end higher.
				Assert.True(after.Left > before.Left);
				Assert.True(after.Bottom < before.Bottom);
			}
		}

		[Fact]
		public void ASecondPaneHasItsOwnYAxisAndRoom()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.Create())
			{
				chart.Data.Series = 2;
				chart.Data.Points = 4;
				for (int p = 0; p < 4; p++)
				{
					chart.Data[0, p] = p + 1;
					// Series 1 runs from 100 to 400 and series 0 from 1 to 4, so each pane's Y
					// axis scales only to its own series.
					chart.Data[1, p] = 100 * (p + 1);
				}
				Pane pane = new Pane();
				chart.Panes.Add(pane);
				chart.Series[1].Pane = pane;
				chart.UpdateSizeNow();
				Assert.Equal(2, chart.Panes.Count);
				Assert.NotSame(chart.Panes[0].AxisY, pane.AxisY);
				Assert.True((double)chart.Panes[0].AxisY.Max < 10);
				Assert.True((double)pane.AxisY.Max >= 400);
				using (Bitmap b = ChartFixture.Render(chart))
					ChartFixture.Keep(b, "axis-panes");
			}
		}

		[Fact]
		public void TitlesTakeTheirRoomAndTheLegendDocksWhereItIsTold()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 4))
			{
				Rectangle before = ChartFixture.PlotArea(chart);
				// A title takes room from the margin of its side; a big one needs more than the
				// default top margin.
				chart.Titles.Add(new TitleDockable("Main title"));
				chart.Titles[0].Dock = DockArea.Top;
				chart.Titles[0].Font = new Font(FontFamily.GenericSansSerif, 28);
				Rectangle after = ChartFixture.PlotArea(chart);
				Assert.True(after.Top > before.Top);

				chart.LegendBox.Dock = DockArea.Bottom;
				using (Bitmap b = ChartFixture.Render(chart))
				{
					ChartFixture.Keep(b, "axis-titles-legend");
					Rectangle legend = chart.LegendBox.ClientRectangle;
					// With a 300-pixel chart, the legend must end within the bottom 20 pixels and
					// be wider than tall once docked at the bottom.
					Assert.True(legend.Bottom > chart.Height - 20);
					Assert.True(legend.Width > legend.Height);
					// More than 30 pixels with R + G + B under 200 inside the legend show that its
					// text was painted.
					Assert.True(ChartFixture.CountDark(b, legend) > 30);
				}
			}
		}
	}
}
