/*
 * These tests drive the chart's interface parts: the data grid, toolbar, menu bar, commands,
 * gallery items and context menus. Commands are raised through ChartFixture.Click and mouse
 * messages through ChartFixture.Mouse, both by reflection. Context menus open as forms, so the
 * tests look them up in Application.OpenForms after DoEvents lets them show. Each menu is closed
 * before the test ends, because a later lookup with FirstOrDefault would otherwise find a leftover
 * menu.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ChartFX.WinForms;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Galleries;
using SysaVo.WinForms.Internal;
using Xunit;
using ContextMenu = SysaVo.WinForms.Internal.ContextMenu;

namespace Chart.Tests
{
	/// <summary>
	/// The DataGrid shows the chart's data; the toolbar, menu bar and context menus show
	/// their commands, and a command applies.
	/// </summary>
	public class UiTests
	{
		[Fact]
		public void TheDataGridShowsTheValues()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 5))
			{
				chart.DataGrid.Visible = true;
				using (Bitmap b = ChartFixture.Render(chart))
				{
					ChartFixture.Keep(b, "ui-datagrid");
					Rectangle grid = chart.DataGrid.ClientRectangle;
					Assert.False(grid.IsEmpty);
					// More than 100 dark pixels in the grid rectangle means its cell text was
					// painted.
					Assert.True(ChartFixture.CountDark(b, grid) > 100);
				}
				// The grid takes its room from the chart area.
				Rectangle area = chart.ChartAreaRectangle;
				// The grid's rectangle lies outside the chart area, so adding the grid shrinks the
				// area instead of overlapping it.
				Assert.False(area.IntersectsWith(chart.DataGrid.ClientRectangle));
			}
		}

		[Fact]
		public void ToolbarAndMenuBarShowOnScreenButNotInTheExportedPicture()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 4))
			{
				chart.ToolBar.Visible = true;
				chart.MenuBar.Visible = true;
				Assert.True(chart.ToolBar.InnerToolBar.HasItems);
				using (Bitmap screen = ChartFixture.RenderScreen(chart))
				using (Bitmap exported = ChartFixture.Render(chart))
				{
					ChartFixture.Keep(screen, "ui-toolbar-screen");
					Rectangle toolBar = chart.ToolBar.ClientRectangle;
					Rectangle menuBar = chart.MenuBar.ClientRectangle;
					Assert.True(toolBar.Height > 10 && menuBar.Height > 10);
					Assert.True(ChartFixture.CountDark(screen, toolBar) > 50);
					Assert.True(ChartFixture.CountDark(screen, menuBar) > 50);
					// Render exports through Export, which leaves the bars out, so the exported
					// picture has fewer dark pixels in the menu bar's place than the screen
					// picture has.
					Assert.True(ChartFixture.CountDark(exported, menuBar) < ChartFixture.CountDark(screen, menuBar));
				}
			}
		}

		[Fact]
		public void CommandsApplyToTheChart()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 4))
			{
				Assert.False(chart.DataGrid.Visible);
				// Each Click raises the command as the toolbar would. DataGrid and LegendBox
				// toggle their part, so the legend, which starts visible, is hidden by its click.
				ChartFixture.Click(chart, CommandId.DataGrid);
				Assert.True(chart.DataGrid.Visible);
				Assert.True(chart.LegendBox.Visible);
				ChartFixture.Click(chart, CommandId.LegendBox);
				Assert.False(chart.LegendBox.Visible);
				ChartFixture.Click(chart, CommandId.PointLabels);
				Assert.True(chart.AllSeries.PointLabels.Visible);
			}
		}

		[Fact]
		public void AGalleryChosenInTheGalleryMenuApplies()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 4))
			{
				// The BARS category holds both 2D and 3D bar items, so the 2D one is picked by its
				// Is3D flag.
				GalleryItem bars = GalleryItems.GetCategory("BARS").First(i => i.Gallery == Gallery.Bar && !i.Is3D);
				bars.Apply(chart);
				Assert.Equal(Gallery.Bar, chart.AllSeries.Gallery);
				GalleryItem pie = GalleryItems.GetCategory("PIEDOUGHNUT").First(i => i.Gallery == Gallery.Pie);
				pie.Apply(chart);
				Assert.Equal(Gallery.Pie, chart.AllSeries.Gallery);
			}
		}

		[Fact]
		public void ARightClickOnTheLegendOpensItsContextMenu()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 4))
			using (Form form = ChartFixture.Show(chart))
			{
				Rectangle legend = chart.LegendBox.ClientRectangle;
				// A right button down and up, 10 pixels inside the legend's corner, is sent
				// through the control's own OnMouseDown and OnMouseUp handlers.
				ChartFixture.Mouse(chart, "MouseDown", MouseButtons.Right, legend.X + 10, legend.Y + 10);
				ChartFixture.Mouse(chart, "MouseUp", MouseButtons.Right, legend.X + 10, legend.Y + 10);
				// DoEvents lets the menu form show so it appears in OpenForms.
				Application.DoEvents();
				ContextMenu menu = Application.OpenForms.OfType<ContextMenu>().FirstOrDefault();
				Assert.NotNull(menu);
				// The legend box menu hosts the legend box editor.
				Assert.True(menu.Controls.Count > 0);
				menu.Close();
			}
		}

		[Fact]
		public void TheBackgroundContextMenuListsItsCommands()
		{
			using (ChartFX.WinForms.Chart chart = ChartFixture.CreateWithData(2, 4))
			using (Form form = ChartFixture.Show(chart))
			{
				((IDisplayAmbient)chart).ShowContextMenu(new Point(150, 150), chart.MainPane);
				Application.DoEvents();
				ContextMenu menu = Application.OpenForms.OfType<ContextMenu>().FirstOrDefault();
				Assert.NotNull(menu);
				// Items with empty text are left out, so the check needs at least one item with
				// text.
				string[] items = menu.MenuItems.Select(i => i.Text).Where(t => !string.IsNullOrEmpty(t)).ToArray();
				Assert.NotEmpty(items);
				menu.Close();
				// With ContextMenus off, the same call must open no menu form.
				chart.ContextMenus = false;
				((IDisplayAmbient)chart).ShowContextMenu(new Point(150, 150), chart.MainPane);
				Application.DoEvents();
				Assert.Empty(Application.OpenForms.OfType<ContextMenu>());
			}
		}
	}
}
