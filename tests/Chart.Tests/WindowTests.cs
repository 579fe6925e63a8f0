using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ChartFX.WinForms;
using ChartFX.WinForms.Internal.UI;
using SysaVo.WinForms.Internal;
using Xunit;
using ContextMenu = SysaVo.WinForms.Internal.ContextMenu;

namespace Chart.Tests
{
	/// <summary>
	/// The chart as a window on a form: its WM_PAINT paints and the message loop settles; its
	/// menus build their drop-down pages for it.
	/// </summary>
	public class WindowTests
	{
		[Fact]
		public void AChartOnAFormPaintsAndSettles()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 5))
			{
				// Time limit: a paint that keeps asking for another paint holds DoEvents for ever;
				// after 10 s the handler hides the chart, which ends that loop and fails the test.
				Stopwatch clock = Stopwatch.StartNew();
				int paints = 0;
				((Control)chart).Paint += (s, e) => { paints++; if (clock.ElapsedMilliseconds > 10000) chart.Visible = false; };
				using (Form form = ChartFixture.Show(chart))
				{
					Assert.True(chart.Visible, "the chart kept repainting itself");
					Assert.InRange(paints, 1, 3);
					// What the window shows on the (Xvfb) screen.
					using (Bitmap b = new Bitmap(chart.Width, chart.Height))
					{
						using (Graphics g = Graphics.FromImage(b))
							g.CopyFromScreen(chart.PointToScreen(Point.Empty), Point.Empty, chart.Size);
						ChartFixture.Keep(b, "window-screen");
						Assert.True(ChartFixture.CountDark(b, new Rectangle(Point.Empty, b.Size)) > 100);
					}
				}
			}
		}

		[Fact]
		public void TheGalleryMenuBuildsItsPagesWithTheChart()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 5))
			using (Form form = ChartFixture.Show(chart))
			{
				((ICommandCollection)chart.Commands).ShowCommandMenu(null, (int)CommandId.Gallery - (int)CommandId.FirstPredefined, chart, new Point(10, 10), null, 0, null, null, null, null);
				Application.DoEvents();
				ContextMenu menu = Application.OpenForms.OfType<ContextMenu>().First();
				// Listing the items builds each item's page; the bar gallery page, built with its
				// chart and command, holds the bar galleries before any item is chosen.
				GalleryBarContainer bars = ((Dictionary<string, IMenuControl>)ChartFixture.Get(menu, "_MenuControls")).Values.OfType<GalleryBarContainer>().Single();
				Assert.Equal((int)CommandId.GalleryBars, bars.CommandId);
				Assert.NotEmpty((IList<ImageListItem>)ChartFixture.Get(ChartFixture.Get(bars.SubControls[0], "m_imageList2D"), "Items"));
				menu.Close();
			}
		}
	}
}
