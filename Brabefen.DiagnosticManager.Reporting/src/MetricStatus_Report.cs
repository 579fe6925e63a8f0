/*
 * Describes a metric status report whose title, friendly name, Telerik file and data source are
 * passed to the constructor instead of being constants. It has no RDL form. The farm and server
 * name properties are computed on each read from the wizard parameters in DmParameters. Each
 * lookup takes the first parameter with the requested name and falls back to empty or false on any
 * failure. Reading FarmNames also updates ReportingPeriod from the "Period" parameter, so that
 * getter changes state as a side effect.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    [Serializable]
    public class MetricStatus_Report : Report
    {
        #region building blocks

        /// <summary>
        /// The default instance uses "Metric Status" as both title and friendly name, and has an
        /// empty Telerik path and data source.
        /// </summary>
        public MetricStatus_Report()
            : this(String.Empty, "Metric Status", "Metric Status", String.Empty)
        {
        }

        public MetricStatus_Report(string pathTelerik, string title, string friendlyName, string dataSourceName)
        {
            ReportFileName = pathTelerik;
            _title = title;
            _friendlyName = friendlyName;
            _dataSourceName = dataSourceName;
        }

        #endregion

        #region Miembros de Report

        public override string ReportDataSourceName
        {
            get { return _dataSourceName; }
        }

        public override string ReportFriendlyName
        {
            get { return _friendlyName; }
        }

        public override string ReportPathTelerik
        {
            get { return ReportFileName; }
        }

        public override string ReportTitle
        {
            get { return _title; }
        }

        /// <summary>
        /// This report has no RDL definition.
        /// </summary>
        public override string ReportPathRDL
        {
            // Any read throws NotSupportedException, so code that lists report paths must not read
            // this on a metric status report.
            get { throw new NotSupportedException(); }
        }

        #endregion

        #region Parameters

        public int Metric { get; set; }

        /// <summary>
        /// This is the backing value of ReportPathTelerik, so setting it changes the Telerik path
        /// that is reported.
        /// </summary>
        public string ReportFileName { get; set; }

        private string _title;

        private string _friendlyName;

        private string _dataSourceName;

        /// <summary>
        /// Returned instead of a name list when the matching "all" checkbox parameter is on.
        /// </summary>
        private const string All = "< All >";

        public DmReportParameterList DmParameters { get; set; }
        #endregion

        #region Wizard Parameters

        [Category("Report Parameters")]
        public string FarmNames
        {
            get
            {
                string period = GetTextValueSelected("Period");
                if (!string.IsNullOrEmpty(period))
                {
                    // An empty or missing "Period" text leaves ReportingPeriod as it was.
                    // Otherwise the text is converted through GetEnumFromDescription.
                    ReportingPeriod = GetEnumFromDescription<ReportingPeriod>(period);
                }

                // A true "FarmAll" parameter wins over any "FarmNames" text. For example, with
                // FarmAll on and FarmNames "A", the getter still returns "< All >".
                if (GetBoolValueSelected("FarmAll")) return All;

                return GetTextValueSelected("FarmNames");
            }
            // Assignments are ignored, so the value always comes from DmParameters.
            set {}
        }

        [Category("Report Parameters")]
        public string ServerNames
        {
            get
            {
                if (GetBoolValueSelected("ServerAll")) return All;

                return GetTextValueSelected("ServerNames");
            }
            set {}
        }


        #endregion

        #region Helper methods

        /// <summary>
        /// Returns the Text of the first parameter named key when that parameter is a
        /// TextParameter. The result is empty in three cases: no parameter has that name, the first
        /// match is some other type, or a null DmParameters throws inside the swallowed try.
        /// </summary>
        private string GetTextValueSelected(string key)
        {
            string res = string.Empty;

            try
            {
                var p =
                    DmParameters.Parameters.Where(s => { return s.Name == key; }).FirstOrDefault() as TextParameter;

                if (p != null)
                {
                    res = p.Text;
                }
            } catch
            {}

            return res;
        }

        /// <summary>
        /// Mirrors GetTextValueSelected for BooleanParameter and returns State. A missing
        /// parameter, a type mismatch or any exception yields false.
        /// </summary>
        private bool GetBoolValueSelected(string key)
        {
            bool res = false;

            try
            {
                var p =
                    DmParameters.Parameters.Where(s => { return s.Name == key; }).FirstOrDefault() as BooleanParameter;

                if (p != null)
                {
                    res = p.State;
                }
            } catch
            {}

            return res;
        }

        #endregion
    }
}
