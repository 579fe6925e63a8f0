/*
 * Lists a data field in the chart's X-axis context menu and lets the user bind it to, or unbind it
 * from, an X axis. Items after the separator are fields not yet on an axis; clicking one sets its
 * usage to Label, binds it to the chart and moves it above the separator. Clicking the right icon
 * of a bound item either clears the only axis's bindings or removes that axis. Every click ends
 * with a layout recalculation and data rebind.
 */
using System;
using System.Windows.Forms;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms;

namespace ChartFX.WinForms.Internal.UI
{
    sealed class AxisMenuItem : ContextMenuItemBase
    {
        /// <summary>
        /// The menu stays open after a click unless the click removes a whole axis.
        /// </summary>
        public AxisMenuItem(DataField dataField, int id, MenuItemContext context)
            : base(dataField, id, context)
        {
            this.SetCloseOnClick(false);
        }
        public override void OnClick(MouseEventArgs e)
        {
            if (!this.AfterSeparator && this.MenuItemPainter.InsideRightIcon(this, e.Location))
            {
                AxisX axis = this.ParentChart.FindAxisXByBinding(this.BoundField.ID);
                if (axis != null)
                {
                    // The last remaining X axis is never removed; only its bindings are cleared.
                    if (this.ParentChart.AxesX.Count <= 1)
                        axis.Bindings.Clear();
                    else
                    {
                        RemoveAxisFromChart(this.ParentChart, axis);
                        this.SetCloseOnClick(true);
                    }
                }
                if (this.AfterSeparator)
                    this.PlaceAtSeparator(false);
            }
            else if (this.AfterSeparator)
            {
                DataFieldChartExtensions.GetChartExtendedSettings(this.BoundField).Usage = DataFieldUsage.Label;
                // The data source settings are reset only when no series carries bindings.
                if (AreSeriesUnbound(this.ParentChart))
                    this.ParentChart.DataSourceSettings.Reset();
                DataFieldChartExtensions.BindDataFieldToChart(this.BoundField, this.ParentChart);
                this.PlaceAtSeparator(false);
            }
            this.ParentChart.Repaint(RepaintFlags.RecalcLayout | RepaintFlags.DataBind);
        }

        /// <summary>
        /// With false, moves this item to the slot just before the first item flagged
        /// AfterSeparator, or to index 0 if that item is first; e.g. a flagged item at index 3
        /// gives MoveToIndex(2). With no flagged item, the item goes last.
        /// </summary>
        private void PlaceAtSeparator(bool atSeparator)
        {
            for (int index = 0; index < this.OwnerMenu.MenuItems.Count; index++)
            {
                ContextMenuItemBase item = (ContextMenuItemBase)this.OwnerMenu.MenuItems[index];
                if (item.AfterSeparator)
                {
                    int selectedItem = atSeparator ? index : Math.Max(0, index - 1);
                    this.MoveToIndex(selectedItem);
                    return;
                }
            }
            this.MoveToIndex(this.OwnerMenu.MenuItems.Count - 1);
        }

        public override string ControlTypeName
        {
            get { return typeof(XAxisContainer).AssemblyQualifiedName; }
        }
        public override bool IsAbsent
        {
            // True when no X axis is bound to this field's ID.
            get { return this.ParentChart.FindAxisXByBinding(this.BoundField.ID) == null; }
        }

        /// <summary>
        /// Removing the first axis promotes the next one to index 0 and repoints series using the
        /// old axis; e.g. [A,B,C] minus A gives [B,A,C] and then [B,C]. Needs at least two axes in
        /// that case.
        /// </summary>
        internal static void RemoveAxisFromChart(Chart chart, AxisX axis)
        {
            int index = chart.AxesX.IndexOf(axis);
            if (index > 0)
            {
                chart.AxesX.Remove(axis);
                return;
            }
            AxisX target = chart.AxesX[index + 1];
            chart.AxesX.Remove(target);
            chart.AxesX.Insert(index, target);
            chart.AxesX.Remove(axis);
            if (axis == chart.AllSeries.Attributes.axisX)
                chart.AllSeries.Attributes.axisX = target;
            foreach (SeriesAttributes attributes in chart.SeriesAttributes)
                if (axis == attributes.AxisX)
                    attributes.AxisX = target;
        }

        internal static bool AreSeriesUnbound(Chart chart)
        {
            // An empty series collection also counts as unbound.
            foreach (SeriesAttributes a in chart.Series)
                if (a.HasBindings == true)
                    return false;
            return true;
        }
    }

}
