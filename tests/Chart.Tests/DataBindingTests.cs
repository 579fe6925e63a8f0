/*
 * Each test makes a chart through ChartFixture, gives it data in one way (a bound DataTable, a
 * bound list, a field map, random data, real-time appends or direct writes to Data) and then
 * checks the series and point counts, single values, X labels or series texts. Where the data come
 * from a source, the checks follow UpdateSizeNow. Table() is the shared source, and the expected
 * numbers in the tests are read from its rows. Each chart is disposed by its using block.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ChartFX.WinForms;
using Xunit;

namespace Chart.Tests
{
	/// <summary>
	/// DataSource with a DataTable and a list, the DataSourceSettings field map, RandomData
	/// and real-time points.
	/// </summary>
	public class DataBindingTests
	{
		/// <summary>
		/// Bound as a list, the public properties act as the fields: the text property ends up as
		/// the X labels and the two double properties become series 0 and 1.
		/// </summary>
		public sealed class Sale
		{
			public string Name { get; set; }
			public double Sales { get; set; }
			public double Cost { get; set; }
		}

		/// <summary>
		/// Three rows in a fixed order. Data[series, point] maps the double columns to series and
		/// the rows to points, so Data[1, 2] is row C's Cost, 9.
		/// </summary>
		private static DataTable Table()
		{
			DataTable t = new DataTable();
			t.Columns.Add("Name", typeof(string));
			t.Columns.Add("Sales", typeof(double));
			t.Columns.Add("Cost", typeof(double));
			t.Rows.Add("A", 10.0, 4.0);
			t.Rows.Add("B", 20.0, 8.0);
			t.Rows.Add("C", 15.0, 9.0);
			return t;
		}

		[Fact]
		public void ADataTableGivesOneSeriesPerNumberColumnAndLabelsFromTheText()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.Create())
			{
				chart.DataSource = Table();
				chart.UpdateSizeNow();
				Assert.Equal(2, chart.Data.Series);
				Assert.Equal(3, chart.Data.Points);
				// Series 0 is the Sales column and point 1 is row B, which gives 20.
				Assert.Equal(20.0, (double)chart.Data[0, 1]);
				Assert.Equal(9.0, (double)chart.Data[1, 2]);
				// The text column yields no series. Its values become the X labels in row order.
				Assert.Equal(new[] { "A", "B", "C" }, chart.AxisX.Labels.Take(3).ToArray());
				Assert.Equal("Sales", chart.Series[0].Text);
				Assert.Equal("Cost", chart.Series[1].Text);
				using (var b = ChartFixture.Render(chart))
					ChartFixture.Keep(b, "binding-table");
			}
		}

		[Fact]
		public void ARowAddedToTheBoundTableIsReadAgainOnAForm()
		{
			// On a form the chart reads its source through the form's binding manager, which
			// reports the table's changes.
			using (ChartFX.WinForms.Chart chart = ChartFixture.Create())
			using (System.Windows.Forms.Form form = ChartFixture.Show(chart))
			{
				DataTable t = Table();
				chart.DataSource = t;
				chart.UpdateSizeNow();
				Assert.Equal(3, chart.Data.Points);
				// The row is added after binding. After the next UpdateSizeNow it shows up as
				// point 3, with Sales 30 in series 0 and label D.
				t.Rows.Add("D", 30.0, 1.0);
				chart.UpdateSizeNow();
				Assert.Equal(4, chart.Data.Points);
				Assert.Equal(30.0, (double)chart.Data[0, 3]);
				Assert.Equal("D", chart.AxisX.Labels[3]);
			}
		}

		[Fact]
		public void AListOfObjectsBindsByItsProperties()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.Create())
			{
				// Two items give two points. Data[1, 1] is item y's Cost, 4.
				chart.DataSource = new List<Sale>
				{
					new Sale { Name = "x", Sales = 1, Cost = 2 },
					new Sale { Name = "y", Sales = 3, Cost = 4 },
				};
				chart.UpdateSizeNow();
				Assert.Equal(2, chart.Data.Series);
				Assert.Equal(2, chart.Data.Points);
				Assert.Equal(3.0, (double)chart.Data[0, 1]);
				Assert.Equal(4.0, (double)chart.Data[1, 1]);
				Assert.Equal("y", chart.AxisX.Labels[1]);
			}
		}

		[Fact]
		public void TheFieldMapChoosesTheFieldsAndTheirUse()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.Create())
			{
#pragma warning disable 612, 618
				chart.DataSourceSettings.Fields.Add(new FieldMap("Cost", FieldUsage.Value));
				chart.DataSourceSettings.Fields.Add(new FieldMap("Name", FieldUsage.Label));
#pragma warning restore 612, 618
				chart.DataSource = Table();
				chart.UpdateSizeNow();
				Assert.Equal(1, chart.Data.Series);
				Assert.Equal(8.0, (double)chart.Data[0, 1]);
				Assert.Equal("B", chart.AxisX.Labels[1]);
			}
		}

		[Fact]
		public void RandomDataFillsTheChartUntilRealDataComes()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.Create())
			{
				// With no data given, RandomData's counts size the chart to 4 by 7. After Fill,
				// the counts are 2 by 3.
				chart.RandomData.Series = 4;
				chart.RandomData.Points = 7;
				chart.UpdateSizeNow();
				Assert.Equal(4, chart.Data.Series);
				Assert.Equal(7, chart.Data.Points);
				ChartFixture.Fill(chart, 2, 3);
				chart.UpdateSizeNow();
				Assert.Equal(2, chart.Data.Series);
				Assert.Equal(3, chart.Data.Points);
			}
		}

		[Fact]
		public void RealTimePointsScrollThroughTheBuffer()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.Create())
			{
				// The buffer holds five points. The eight appends write 0, 10, ..., 70, so only
				// the last five, 30 to 70, remain in order.
				chart.Data.Series = 1;
				chart.Data.Points = 0;
				chart.RealTime.BufferSize = 5;
				for (int i = 0; i < 8; i++)
				{
					chart.RealTime.BeginAddData(1, RealTimeAction.Append);
					// Inside BeginAddData/EndAddData the index counts the points being added.
					chart.Data[0, 0] = i * 10;
					chart.RealTime.EndAddData(false, true);
				}
				Assert.True(chart.RealTime.IsBufferFull);
				Assert.Equal(5, chart.Data.Points);
				Assert.Equal(new[] { 30.0, 40.0, 50.0, 60.0, 70.0 }, Enumerable.Range(0, 5).Select(p => (double)chart.Data[0, p]).ToArray());
				// An EndAddData with no matching BeginAddData is expected to throw
				// InvalidOperationException.
				Assert.Throws<System.InvalidOperationException>(() => chart.RealTime.EndAddData(false, false));
			}
		}

		[Fact]
		public void HiddenPointsStayOutOfTheScale()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(1, 4))
			{
				// A value of 1000 lifts AxisY.Max to at least 1000. Once the same point is Hidden,
				// the check expects the max back under 100, and the %v macro for that point
				// expands to blank text.
				chart.Data[0, 2] = 1000;
				chart.UpdateSizeNow();
				Assert.True((double)chart.AxisY.Max >= 1000);
				chart.Data[0, 2] = ChartFX.WinForms.Chart.Hidden;
				chart.UpdateSizeNow();
				Assert.True((double)chart.AxisY.Max < 100);
				Assert.Equal(string.Empty, chart.ExpandMacros("%v", 0, 2, true).Trim());
			}
		}

		[Fact]
		public void AggressiveAllocationMakesRoomForEveryPoint()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.Create())
			{
				// When the write goes past the last point, Points grows to the index plus one:
				// writing point 299 makes 300 points.
				chart.Data.AggressiveAllocation = true;
				chart.Data.Series = 1;
				chart.Data.Points = 10;
				chart.Data[0, 0] = 1;
				// A write past the last point grows the data to hold it.
				chart.Data[0, 299] = 7;
				Assert.Equal(300, chart.Data.Points);
				Assert.Equal(7.0, (double)chart.Data[0, 299]);
			}
		}

		[Fact]
		public void ClearingSharedKeepsEachSeriesXValues()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(3, 4))
			{
				// The X value is written while X is shared. The check expects it to stay at series
				// 2, point 1 after Shared is turned off.
				chart.Data.X[2, 1] = 5;
				chart.Data.X.Shared = false;
				Assert.Equal(5.0, (double)chart.Data.X[2, 1]);
			}
		}

		[Fact]
		public void ExtremesFollowTheValuesWhenTheyAreShiftedOrWrittenAfterAllWereHidden()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.Create())
			{
				chart.Data.Series = 1;
				chart.Data.Points = 5;
				// The initial max is 5 and the min is 1. After the shift, the trailing 4 is
				// dropped, but the max and min are still 5 and 1.
				double[] values = { 5, 1, 2, 3, 4 };
				for (int p = 0; p < 5; p++)
					chart.Data[0, p] = values[p];
				Assert.Equal(5.0, (double)chart.Series[0].DataMax);
				Assert.Equal(1.0, (double)chart.Series[0].DataMin);
				// Each value moves up one slot and the first stays: 5 5 1 2 3.
				((ChartFX.WinForms.Internal.IDataEx)chart.Data).ShiftData(1);
				Assert.Equal(5.0, (double)chart.Series[0].DataMax);
				Assert.Equal(1.0, (double)chart.Series[0].DataMin);

				for (int p = 0; p < 5; p++)
					chart.Data[0, p] = ChartFX.WinForms.Chart.Hidden;
				// Once every point is Hidden, DataMax is NaN. A single written 9 then becomes the
				// max.
				Assert.True(double.IsNaN((double)chart.Series[0].DataMax));
				chart.Data[0, 3] = 9;
				Assert.Equal(9.0, (double)chart.Series[0].DataMax);
			}
		}
	}
}
