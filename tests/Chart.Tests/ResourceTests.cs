using ChartFX.WinForms;
using Xunit;

namespace Chart.Tests
{
	/// <summary>
	/// The chart's strings come from its string table unless the application overrides them.
	/// </summary>
	public class ResourceTests
	{
		[Fact]
		public void TheStringTableAnswersTheChartsKeys()
		{
			Assert.Equal("No data to display", ChartFX.WinForms.Chart.GetResourceString("NoData"));
			Assert.Equal("Series {0}", ChartFX.WinForms.Chart.GetResourceString("LegMask.Series"));
			Assert.False(string.IsNullOrEmpty(ChartFX.WinForms.Chart.GetResourceString("Mask.Default")));
			using (ChartFX.WinForms.Chart chart = ChartFixture.Create())
			{
				chart.SetMessageText("NoData", "Nothing here");
				Assert.Equal("Nothing here", chart.GetMessageText("NoData"));
			}
		}
	}
}
