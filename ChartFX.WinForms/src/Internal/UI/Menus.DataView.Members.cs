using System.Drawing;
using System.Windows.Forms;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal.UI
{
	internal sealed partial class EmptyMenuItem
	{
		/// <summary>The chart and painter the menu's items share.</summary>
		private readonly ContextMenuItemBase.MenuItemContext owner;

		/// <summary>
		/// A caption line of a field menu (for example "Filter by"): text only, placed before or
		/// after the separator.
		/// </summary>
		internal EmptyMenuItem(string text, bool afterSeparator, int id, ContextMenuItemBase.MenuItemContext context)
		{
			owner = context;
			SetText(text);
			SetAfterSeparator(afterSeparator);
			SetId(id);
			((IContextMenuItem)this).Visible = true;
			MenuItemMeasure.Measure(this, owner, PaintFlags);
		}
	}

	internal sealed partial class DataAnalysisViewMenuItem
	{
		private readonly ContextMenuItemBase.MenuItemContext owner;

		/// <summary>
		/// The entry of one data analysis view: clicking makes it the chart's current view.
		/// </summary>
		internal DataAnalysisViewMenuItem(DataAnalysisView view, int index, ContextMenuItemBase.MenuItemContext context)
		{
			owner = context;
			this.view = view;
			SetText(view == null ? string.Empty : view.ToString());
			SetId(index);
			SetAfterSeparator(false);
			((IContextMenuItem)this).Visible = true;
			MenuItemMeasure.Measure(this, owner, PaintFlags);
		}
	}

	/// <summary>Sizes a menu item with the painter of its menu.</summary>
	internal static class MenuItemMeasure
	{
		internal static void Measure(IContextMenuItem item, ContextMenuItemBase.MenuItemContext context, CommandPaintFlags flags)
		{
			using (Bitmap image = new Bitmap(1, 1))
			using (Graphics graphics = Graphics.FromImage(image))
			{
				MeasureItemCmdEventArgs args = new MeasureItemCmdEventArgs(graphics, null, item.ID, item.ID);
				context.Painter.OnMeasureItem(args, flags, item);
				item.Width = args.ItemWidth;
				item.Height = args.ItemHeight;
			}
		}
	}

	/// <summary>
	/// Puts data analysis views on a chart and takes them off.
	/// </summary>
	internal static class ChartViewHelper
	{
		/// <summary>Adds the view to the chart's views (once).</summary>
		internal static void ApplyView(Chart chart, DataAnalysisView view)
		{
			if (chart == null || view == null)
				return;
			if (!chart.DataAnalysisViews.Contains(view))
				chart.DataAnalysisViews.Add(view);
		}

		/// <summary>Takes the view off the chart; the first view becomes current when it was.</summary>
		internal static void RemoveView(Chart chart, DataAnalysisView view)
		{
			if (chart == null || view == null)
				return;
			bool wasCurrent = ReferenceEquals(chart.DataAnalysisViews.Current, view);
			chart.DataAnalysisViews.Remove(view);
			if (wasCurrent && chart.DataAnalysisViews.Count > 0)
				chart.DataAnalysisViews.Current = chart.DataAnalysisViews[0];
		}

		/// <summary>Opens the view for editing: it becomes the chart's current view.</summary>
		internal static void EditView(Chart chart, DataAnalysisView view)
		{
			if (chart == null || view == null)
				return;
			ApplyView(chart, view);
			chart.DataAnalysisViews.Current = view;
		}
	}
}
