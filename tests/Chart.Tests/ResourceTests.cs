using System.Drawing;
using System.Globalization;
using System.Resources;
using ChartFX.WinForms;
using Xunit;

namespace Chart.Tests
{
	/// <summary>
	/// The chart's strings come from its string table unless the application overrides them; the
	/// hidden image resource holds images only.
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

		[Fact]
		public void TheHiddenResourceHoldsNoText()
		{
			ResourceManager hidden = new ResourceManager("ChartFX.WinForms.Properties.a", typeof(ChartFX.WinForms.Chart).Assembly);
			ResourceSet set = hidden.GetResourceSet(CultureInfo.InvariantCulture, true, true);
			foreach (System.Collections.DictionaryEntry entry in set)
				Assert.IsType<Bitmap>(entry.Value);
			Assert.Null(ChartFX.WinForms.Properties.ImageResources.WizardConfigString);
		}
	}
}
