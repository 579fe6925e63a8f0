/*
 * The tests drive the chart through its API and through mouse events sent by ChartFixture.Mouse.
 * They read results from public properties, from rendered bitmaps, or from private fields through
 * ChartFixture.Get. Tests that need a window show the chart on a form first. MouseWatcher records
 * the order in which an extension receives mouse calls, and its Handle flag decides the value
 * those calls return.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using ChartFX.WinForms;
using ChartFX.WinForms.Internal;
using Xunit;

namespace Chart.Tests
{
	/// <summary>
	/// Zoom, crosshairs, tooltips, highlight, selection, undo/redo, and the mouse reaching
	/// the chart's extensions.
	/// </summary>
	public class InteractionTests
	{
		[Fact]
		public void ZoomingAnAxisShowsPartOfItsRangeUntilZoomedOff()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 10))
			{
				chart.UpdateSizeNow();
				// Zoom sets the scroll view to exactly 2 to 6. After ZoomOff, a pixel rectangle
				// inside the plot area is expected to narrow the view below the full axis range.
				chart.AxisY.Zoom(2, 6);
				DataUnit min, max;
				chart.AxisY.GetScrollView(out min, out max);
				Assert.Equal(2.0, (double)min);
				Assert.Equal(6.0, (double)max);
				chart.AxisY.ZoomOff();
				Rectangle plot = ChartFixture.PlotArea(chart);
				chart.ZoomToWindow(plot.Left + 10, plot.Top + 10, plot.Left + plot.Width / 2, plot.Bottom - 10);
				chart.AxisY.GetScrollView(out min, out max);
				Assert.True((double)max - (double)min < (double)chart.AxisY.Max - (double)chart.AxisY.Min);
			}
		}

		[Fact]
		public void AHorizontalChartZoomsItsValuesAcrossAndItsPointsDown()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 10))
			{
				// The tall size and horizontal bars put values across and points down. The left
				// half of the plot should cover about half the Y range (40 to 60 percent), while
				// its full height keeps more than 8 of the X range.
				chart.Size = new Size(300, 600);
				chart.AllSeries.Gallery = Gallery.Bar;
				chart.AllSeries.Horizontal = true;
				Rectangle plot = ChartFixture.PlotArea(chart);
				double range = (double)chart.AxisY.Max - (double)chart.AxisY.Min;
				// The left half of the plot, top to bottom.
				chart.ZoomToWindow(plot.Left, plot.Top, plot.Left + plot.Width / 2, plot.Bottom);
				DataUnit min, max;
				chart.AxisY.GetScrollView(out min, out max);
				Assert.InRange((double)max - (double)min, range * 0.4, range * 0.6);
				chart.AxisX.GetScrollView(out min, out max);
				Assert.True((double)max - (double)min > 8);
			}
		}

		[Fact]
		public void CrosshairsFollowTheMouseInsideThePlotArea()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 5))
			using (Form form = ChartFixture.Show(chart))
			{
				chart.Crosshairs = true;
				Rectangle plot = ChartFixture.PlotArea(chart);
				Point p = new Point(plot.Left + plot.Width / 2, plot.Top + plot.Height / 2);
				// A drag with crosshairs on adds entries to the private overlayItems collection,
				// and releasing the button empties it.
				ChartFixture.Mouse(chart, "MouseDown", MouseButtons.Left, p.X, p.Y);
				ChartFixture.Mouse(chart, "MouseMove", MouseButtons.Left, p.X + 5, p.Y + 5);
				object overlays = ChartFixture.Get(chart, "overlayItems");
				Assert.NotNull(overlays);
				Assert.True(((System.Collections.ICollection)overlays).Count > 0);
				ChartFixture.Mouse(chart, "MouseUp", MouseButtons.Left, p.X + 5, p.Y + 5);
				Assert.Equal(0, ((System.Collections.ICollection)ChartFixture.Get(chart, "overlayItems")).Count);
			}
		}

		[Fact]
		public void TooltipTextsExpandTheirMacros()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 5))
			{
				chart.Series[1].Text = "Costs";
				chart.AxisX.Labels[2] = "March";
				// %s expands to the series text, %l to the point's label and %v to its value,
				// which is 8 at series 1, point 2. With a null format, ToolTipFormat is used
				// instead.
				Assert.Equal("Costs: March = 8", chart.ExpandMacros("%s: %l = %v", 1, 2, true));
				chart.ToolTipFormat = "%v of %s";
				Assert.Equal("8 of Costs", chart.ExpandMacros(null, 1, 2, true));
				// The default text of a point names its series, label and value.
				chart.ResetToolTipFormat();
				string tip = chart.ExpandMacros(null, 1, 2, true);
				Assert.Contains("Costs", tip);
				Assert.Contains("March", tip);
				Assert.Contains("8", tip);
			}
		}

		[Fact]
		public void HighlightAndSelectionSettingsApply()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 5))
			using (Form form = ChartFixture.Show(chart))
			{
				chart.Highlight.Enabled = true;
				chart.Highlight.Dimmed = true;
				Rectangle legend = chart.LegendBox.ClientRectangle;
				// Series 1 gets a distinct green, so its marks in the legend can be counted by
				// colour before and after hovering.
				Color second = Color.FromArgb(0, 170, 0);
				chart.Series[1].Color = second;
				using (Bitmap b = ChartFixture.RenderScreen(chart))
					Assert.True(ChartFixture.CountNear(b, legend, second, 30) > 3);
				// Over the first legend item the other series are dimmed (their marks fade).
				ChartFixture.Mouse(chart, "MouseMove", MouseButtons.None, legend.X + 20, legend.Y + 15);
				using (Bitmap b = ChartFixture.RenderScreen(chart))
					Assert.Equal(0, ChartFixture.CountNear(b, legend, second, 30));

				int changes = 0;
				// The handler counts SelectionChanged. Select(1, 3) raises it exactly once, and
				// ClearSelection leaves SelectedPoint at -1.
				chart.Selection.SelectionChanged += delegate { changes++; };
				chart.Selection.Enabled = true;
				Assert.True(chart.Selection.Select(1, 3));
				Assert.Equal(1, chart.Selection.SelectedSeries);
				Assert.Equal(3, chart.Selection.SelectedPoint);
				Assert.Equal(1, changes);
				chart.Selection.ClearSelection();
				Assert.Equal(-1, chart.Selection.SelectedPoint);
			}
		}

		[Fact]
		public void UndoAndRedoGoBackAndForthOverAnOperation()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 5))
			{
				Assert.False(chart.UndoRedo.CanUndo);
				// The two changes between BeginOperation and EndOperation are undone together.
				// Undo restores Lines and the old colour, and Redo applies both again.
				Assert.True(chart.UndoRedo.BeginOperation());
				chart.AllSeries.Gallery = Gallery.Bar;
				chart.Series[0].Color = Color.Red;
				chart.UndoRedo.EndOperation("Bars");
				Assert.True(chart.UndoRedo.CanUndo);
				chart.UndoRedo.Undo();
				Assert.Equal(Gallery.Lines, chart.AllSeries.Gallery);
				Assert.NotEqual(Color.Red.ToArgb(), chart.Series[0].Color.ToArgb());
				Assert.True(chart.UndoRedo.CanRedo);
				chart.UndoRedo.Redo();
				Assert.Equal(Gallery.Bar, chart.AllSeries.Gallery);
				Assert.Equal(Color.Red.ToArgb(), chart.Series[0].Color.ToArgb());

				// A command is recorded as one operation too.
				ChartFixture.Click(chart, CommandId.DataGrid);
				Assert.True(chart.DataGrid.Visible);
				// The commands' state (Undo enabled) is brought up to date with the next layout.
				ChartFixture.Render(chart).Dispose();
				Assert.True(chart.Commands[(int)CommandId.Undo].Enabled);
				ChartFixture.Click(chart, CommandId.Undo);
				Assert.False(chart.DataGrid.Visible);
			}
		}

		/// <summary>
		/// The chart sets Chart when the extension is added. Each mouse call is logged in order and
		/// returns Handle to tell the chart whether the event was consumed.
		/// </summary>
		private sealed class MouseWatcher : IExtension, IMouseX, ILinkedExtension
		{
			public readonly List<string> Calls = new List<string>();
			public bool Handle;

			public ChartFX.WinForms.Chart Chart { get; set; }

			public bool MouseDown(MouseEventArgs e) { Calls.Add("down"); return Handle; }
			public bool MouseUp(MouseEventArgs e) { Calls.Add("up"); return Handle; }
			public bool MouseMove(MouseEventArgs e) { Calls.Add("move"); return Handle; }
		}

		[Fact]
		public void ExtensionsGetTheMouseFirstAndCanKeepIt()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 5))
			using (Form form = ChartFixture.Show(chart))
			{
				MouseWatcher watcher = new MouseWatcher();
				chart.Extensions.Add(watcher);
				Assert.Same(chart, watcher.Chart);
				ChartFixture.Mouse(chart, "MouseMove", MouseButtons.None, 100, 100);
				ChartFixture.Mouse(chart, "MouseDown", MouseButtons.Left, 100, 100);
				ChartFixture.Mouse(chart, "MouseUp", MouseButtons.Left, 100, 100);
				// The log order matches the order in which the events were sent.
				Assert.Equal(new[] { "move", "down", "up" }, watcher.Calls);

				// A handled right click opens no context menu.
				watcher.Handle = true;
				Rectangle legend = chart.LegendBox.ClientRectangle;
				ChartFixture.Mouse(chart, "MouseUp", MouseButtons.Right, legend.X + 10, legend.Y + 10);
				// DoEvents lets a context menu that had been queued open before the open forms are
				// searched for one.
				Application.DoEvents();
				Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is SysaVo.WinForms.Internal.ContextMenu);
			}
		}

		[Fact]
		public void APressOutsideEveryBarLeavesNoBarHoldingTheMouse()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 5))
			using (Form form = ChartFixture.Show(chart))
			{
				Rectangle plot = ChartFixture.PlotArea(chart);
				Rectangle legend = chart.LegendBox.ClientRectangle;
				// The private frame field is read so that hit testing and hoverBar can be checked
				// directly. The point two pixels inside the bottom-right corner lies on no bar.
				DockableFrame frame = (DockableFrame)ChartFixture.Get(chart, "frame");
				Rectangle bar;
				Point outside = new Point(chart.Width - 2, chart.Height - 2);
				Assert.Null(frame.GetBarFromPoint(outside, out bar));

				ChartFixture.Mouse(chart, "MouseDown", MouseButtons.Left, outside.X, outside.Y);
				ChartFixture.Mouse(chart, "MouseUp", MouseButtons.Left, outside.X, outside.Y);
				ChartFixture.Mouse(chart, "MouseMove", MouseButtons.None, legend.X + 20, legend.Y + 15);
				ChartFixture.Mouse(chart, "MouseMove", MouseButtons.None, plot.X + plot.Width / 2, plot.Y + plot.Height / 2);
				// After a press and release outside every bar, moves over the legend and then the
				// plot must not leave the legend box as the hovered bar.
				Assert.NotSame(chart.LegendBox, ChartFixture.Get(frame, "hoverBar"));
			}
		}
	}
}
