/*
 * Exposes whether a chart's action bar is enabled, passing reads and writes straight through to
 * that bar's WinForms Control.Enabled property.
 */
using System.Windows.Forms;

namespace ChartFX.WinForms
{
    public class ActionBarSettings
    {
        private Chart chart;

        internal ActionBarSettings(Chart chart)
        {
            this.chart = chart;
        }

        public bool Enabled
        {

            get
            {
                // The cast needs ActionBar to be a Control at runtime, or it throws
                // InvalidCastException.
                return ((Control)this.chart.ActionBar).Enabled;
            }

            set
            {
                ((Control)this.chart.ActionBar).Enabled = value;
            }

        }
    }
}
