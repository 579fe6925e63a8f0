/*
 * Configured sets one chart's gallery, series texts and colours, axis title and max, a label, a
 * title, the legend dock and one point colour. RoundTrip exports a chart to a memory stream,
 * rewinds it and imports it into a new chart. AssertSameSettings checks every setting Configured
 * made, and AssertSameData compares each value. The tests pass formats through these helpers and
 * also cover culture, template-only import, the text format, the bitmap size and rejected input.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using ChartFX.WinForms;
using Xunit;

namespace Chart.Tests
{
	/// <summary>
	/// Binary, template, XML and text round trips give back the same settings and data; the
	/// bitmap export writes a picture; broken input is refused.
	/// </summary>
	public class ExportImportTests
	{
		/// <summary>
		/// Each setting here has a hard-coded counterpart in AssertSameSettings, so a change to one
		/// must be mirrored in the other.
		/// </summary>
		private static ChartFX.WinForms.Chart Configured()
		{
			ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(3, 5);
			chart.AllSeries.Gallery = Gallery.Bar;
			chart.Series[1].Gallery = Gallery.Lines;
			chart.Series[0].Text = "First";
			chart.Series[2].Color = Color.FromArgb(10, 120, 200);
			chart.AxisY.Title.Text = "Units";
			chart.AxisY.Max = 40;
			chart.AxisX.Labels[2] = "Mid";
			chart.Titles.Add(new TitleDockable("Sales"));
			chart.LegendBox.Dock = DockArea.Left;
			chart.Points[0, 1].Color = Color.Lime;
			return chart;
		}

		/// <summary>
		/// The stream is rewound to 0 before Import, because Export leaves it at the end and Import
		/// would otherwise read nothing. The caller disposes the returned copy.
		/// </summary>
		private static ChartFX.WinForms.Chart RoundTrip(ChartFX.WinForms.Chart chart, FileFormat format)
		{
			MemoryStream stream = new MemoryStream();
			chart.Export(format, stream);
			stream.Position = 0;
			ChartFX.WinForms.Chart copy = ChartFixture.Create();
			copy.Import(format, stream);
			return copy;
		}

		/// <summary>
		/// The counts are asserted equal first, so the loops can use expected's counts to index
		/// both charts.
		/// </summary>
		private static void AssertSameData(ChartFX.WinForms.Chart expected, ChartFX.WinForms.Chart actual)
		{
			Assert.Equal(expected.Data.Series, actual.Data.Series);
			Assert.Equal(expected.Data.Points, actual.Data.Points);
			for (int s = 0; s < expected.Data.Series; s++)
				for (int p = 0; p < expected.Data.Points; p++)
					Assert.Equal((double)expected.Data[s, p], (double)actual.Data[s, p]);
		}

		private static void AssertSameSettings(ChartFX.WinForms.Chart copy)
		{
			Assert.Equal(Gallery.Bar, copy.AllSeries.Gallery);
			Assert.Equal(Gallery.Lines, copy.Series[1].Gallery);
			Assert.Equal("First", copy.Series[0].Text);
			// Colours are compared through ToArgb because Color equality also compares the
			// colour's name, and Color.Lime would not equal the same ARGB made by FromArgb.
			Assert.Equal(Color.FromArgb(10, 120, 200).ToArgb(), copy.Series[2].Color.ToArgb());
			Assert.Equal("Units", copy.AxisY.Title.Text);
			Assert.Equal(40.0, (double)copy.AxisY.Max);
			Assert.Equal("Mid", copy.AxisX.Labels[2]);
			Assert.Single(copy.Titles);
			Assert.Equal("Sales", copy.Titles[0].Text);
			Assert.Equal(DockArea.Left, copy.LegendBox.Dock);
			Assert.Equal(Color.Lime.ToArgb(), copy.Points[0, 1].Color.ToArgb());
		}

		/// <summary>
		/// The same checks run once for the binary format and once for the XML format.
		/// </summary>
		[Theory]
		[InlineData(FileFormat.Binary)]
		[InlineData(FileFormat.Xml)]
		public void SettingsAndDataComeBack(FileFormat format)
		{
			using (ChartFX.WinForms.Chart chart = Configured())
			using (ChartFX.WinForms.Chart copy = RoundTrip(chart, format))
			{
				AssertSameSettings(copy);
				AssertSameData(chart, copy);
				using (Bitmap b = ChartFixture.Render(copy))
					ChartFixture.Keep(b, "import-" + format);
			}
		}

		[Fact]
		public void AGanttChartComesBackFromXml()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(3, 6))
			{
				chart.AllSeries.Gallery = Gallery.Gantt;
				using (ChartFX.WinForms.Chart copy = RoundTrip(chart, FileFormat.Xml))
				{
					Assert.Equal(Gallery.Gantt, copy.AllSeries.Gallery);
					AssertSameData(chart, copy);
				}
			}
		}

		[Fact]
		public void XmlNumbersAreReadInTheCultureTheyWereWrittenIn()
		{
			// The thread culture is saved, set to invariant for the test and restored in finally,
			// so other tests keep their culture even if an assert fails.
			CultureInfo thread = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			try
			{
				using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 5))
				{
					// A German culture writes 12.5 with a decimal comma. Reading it back on an
					// invariant thread must still give 12.5.
					chart.Culture = new CultureInfo("de-DE");
					chart.AxisY.Max = 12.5;
					using (ChartFX.WinForms.Chart copy = RoundTrip(chart, FileFormat.Xml))
						Assert.Equal(12.5, (double)copy.AxisY.Max);
				}
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = thread;
			}
		}

		[Fact]
		public void ATemplateCarriesTheSettingsButNotTheData()
		{
			using (ChartFX.WinForms.Chart chart = Configured())
			using (ChartFX.WinForms.Chart copy = RoundTrip(chart, FileFormat.BinaryTemplate))
			{
				Assert.Equal(Gallery.Bar, copy.AllSeries.Gallery);
				Assert.Equal("Units", copy.AxisY.Title.Text);
				// The template import is expected to bring back the settings while the copy does
				// not hold the original's value at series 2, point 4.
				Assert.NotEqual(ChartFixture.Value(2, 4), (double)copy.Data[2, 4]);
			}
		}

		[Fact]
		public void TheTextFormatCarriesTheDataAndTheSeriesNames()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 5))
			{
				chart.Series[0].Text = "North";
				MemoryStream stream = new MemoryStream();
				chart.Export(FileFormat.Text, stream);
				// The text export is decoded as UTF-16 with a leading byte order mark trimmed. Its
				// first line starts with the tab-separated series names: the set "North" and the
				// default "Series 2".
				string text = Encoding.Unicode.GetString(stream.ToArray()).TrimStart('\uFEFF');
				Assert.StartsWith("North\tSeries 2", text);
				stream.Position = 0;
				using (ChartFX.WinForms.Chart copy = ChartFixture.Create())
				{
					copy.Import(FileFormat.Text, stream);
					AssertSameData(chart, copy);
					Assert.Equal("North", copy.Series[0].Text);
				}
			}
		}

		[Fact]
		public void TheBitmapExportWritesAPictureOfTheChartSize()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData())
			{
				// A GUID keeps the temp file name unique. The finally block deletes the file even
				// when an assert fails.
				string file = Path.Combine(Path.GetTempPath(), "chart-test-" + Guid.NewGuid().ToString("N") + ".bmp");
				try
				{
					chart.Export(FileFormat.Bitmap, file);
					using (Bitmap b = new Bitmap(file))
						Assert.Equal(chart.Size, b.Size);
					// After ExportImageSize is set, the rendered bitmap is 640 by 480 whatever the
					// chart's own size.
					chart.ExportImageSize = new Size(640, 480);
					using (Bitmap b = ChartFixture.Render(chart))
					{
						ChartFixture.Keep(b, "export-640x480");
						Assert.Equal(new Size(640, 480), b.Size);
					}
				}
				finally
				{
					File.Delete(file);
				}
			}
		}

		[Fact]
		public void BrokenInputIsRefusedAndTheChartKeepsItsState()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 5))
			{
				chart.AllSeries.Gallery = Gallery.Area;
				// Garbage binary or XML may throw any exception. Bitmap, which is not an import
				// format, and the undefined value 77 throw InvalidEnumArgumentException. The
				// gallery and data checked afterwards show that none of the attempts changed the
				// chart.
				Assert.ThrowsAny<Exception>(() => chart.Import(FileFormat.Binary, new MemoryStream(Encoding.ASCII.GetBytes("this is not a chart"))));
				Assert.ThrowsAny<Exception>(() => chart.Import(FileFormat.Xml, new MemoryStream(Encoding.UTF8.GetBytes("not xml <<"))));
				Assert.Throws<InvalidEnumArgumentException>(() => chart.Import(FileFormat.Bitmap, new MemoryStream()));
				Assert.Throws<InvalidEnumArgumentException>(() => chart.Export((FileFormat)77, new MemoryStream()));
				Assert.Equal(Gallery.Area, chart.AllSeries.Gallery);
				Assert.Equal(ChartFixture.Value(1, 4), (double)chart.Data[1, 4]);
			}
		}

		[Fact]
		public void AValueWrittenAfterAnImportAsksForTheScaleAgain()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 5))
			using (ChartFX.WinForms.Chart copy = RoundTrip(chart, FileFormat.Binary))
			{
				// The scale is recalculated first, so the write of 1000 is the only thing that can
				// set Flag7 in the data's private flags, read here by reflection.
				copy.Data.RecalculateScale();
				copy.Data[0, 2] = 1000;
				Assert.NotEqual(PaintFlags.None, (PaintFlags)ChartFixture.Get(copy.Data, "flags") & PaintFlags.Flag7);
			}
		}
	}
}
