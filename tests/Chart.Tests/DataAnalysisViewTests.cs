/*
 * These tests bind a five-row sales table to a chart, add a data analysis view that sums Sales
 * grouped on one text column, and check the grouped points, their labels and sums. A second test
 * exports the views in binary and XML format and imports them into a new chart bound to the same
 * table. The imported view must keep its name and its single grouping field.
 */
using System.Data;
using System.IO;
using System.Linq;
using ChartFX.WinForms;
using SysaVo.WinForms.Data;
using Xunit;

namespace Chart.Tests
{
	/// <summary>
	/// Data analysis views group (pivot, sort ...) the bound data; they are saved and read
	/// back.
	/// </summary>
	public class DataAnalysisViewTests
	{
		private static DataTable Sales()
		{
			DataTable t = new DataTable();
			t.Columns.Add("Region", typeof(string));
			t.Columns.Add("Product", typeof(string));
			t.Columns.Add("Sales", typeof(double));
			t.Rows.Add("North", "A", 10.0);
			t.Rows.Add("North", "B", 20.0);
			t.Rows.Add("South", "A", 5.0);
			t.Rows.Add("South", "B", 7.0);
			t.Rows.Add("East", "A", 1.0);
			return t;
		}

		/// <summary>
		/// The view is added to the chart before its fields are looked up by name. Sales is summed,
		/// so each group's value is the total of its rows.
		/// </summary>
		private static DataAnalysisView GroupedOn(ChartFX.WinForms.Chart chart, string field)
		{
			DataAnalysisView view = new DataAnalysisView();
			view.Name = "By " + field.ToLowerInvariant();
			chart.DataAnalysisViews.Add(view);
			((NumericDataField)view.DataFields.Find("Sales")).AggregationMethod = NumericDataField.AggregationMethods.Sum;
			view.Transformer.Grouping.Add(view.DataFields.Find(field));
			return view;
		}

		[Fact]
		public void AViewGroupsTheBoundRows()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.Create())
			{
				chart.DataSource = Sales();
				// UpdateSizeNow runs the layout so that Data reflects the binding: there is one
				// point per row, 5 in all.
				chart.UpdateSizeNow();
				Assert.Equal(5, chart.Data.Points);

				chart.DataAnalysisViews.Current = GroupedOn(chart, "Region");
				chart.UpdateSizeNow();
				Assert.Equal(1, chart.Data.Series);
				// Grouping by Region gives 3 groups sorted by name: East 1, North 10 + 20 = 30,
				// South 5 + 7 = 12.
				Assert.Equal(3, chart.Data.Points);
				Assert.Equal(new[] { "East", "North", "South" }, chart.AxisX.Labels.Take(3).ToArray());
				Assert.Equal(new[] { 1.0, 30.0, 12.0 }, Enumerable.Range(0, 3).Select(p => (double)chart.Data[0, p]).ToArray());
				using (var b = ChartFixture.Render(chart))
					ChartFixture.Keep(b, "analysis-by-region");

				// Grouped on a text field that is not the first: the points are labelled by it.
				chart.DataAnalysisViews.Current = GroupedOn(chart, "Product");
				chart.UpdateSizeNow();
				Assert.Equal(new[] { "A", "B" }, chart.AxisX.Labels.Take(2).ToArray());
				// Grouping by Product gives A 10 + 5 + 1 = 16 and B 20 + 7 = 27.
				Assert.Equal(new[] { 16.0, 27.0 }, Enumerable.Range(0, 2).Select(p => (double)chart.Data[0, p]).ToArray());
			}
		}

		[Theory]
		[InlineData(FileFormat.Binary)]
		[InlineData(FileFormat.Xml)]
		public void ViewsAreSavedAndReadBack(FileFormat format)
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.Create())
			{
				chart.DataSource = Sales();
				GroupedOn(chart, "Region");
				MemoryStream stream = new MemoryStream();
				chart.DataAnalysisViews.Export(format, stream);
				// The stream is rewound so Import reads from the start of what Export wrote.
				stream.Position = 0;
				using (ChartFX.WinForms.Chart copy = ChartFixture.Create())
				{
					copy.DataSource = Sales();
					copy.DataAnalysisViews.Import(format, stream);
					Assert.Single(copy.DataAnalysisViews);
					DataAnalysisView view = copy.DataAnalysisViews[0];
					Assert.Equal("By region", view.Name);
					Assert.Single(view.Transformer.Grouping);
					// The imported view is checked through its name and grouping field, which are
					// the parts GroupedOn set.
					Assert.Equal("Region", view.Transformer.Grouping[0].ID);
				}
			}
		}
	}
}
