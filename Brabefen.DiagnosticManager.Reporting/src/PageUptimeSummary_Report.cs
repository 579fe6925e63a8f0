/*
 * Describes the page uptime summary report for the shared Report base. Literal overrides supply
 * its names, definition paths and data source. The serialized farm name and farm ID are the only
 * per-instance values, and the constructor gives them defaults.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    [Serializable]
    public class PageUptimeSummary_Report : Report
    {
        #region Properties

        public override string ReportFriendlyName
        {
            get { return "Page Uptime Summary"; }
        }

        public override string ReportTitle
        {
            get { return "Page Uptime Summary"; }
        }

        public override string ReportPathTelerik
        {
            get { return "PageUptimeSummary.trdx"; }
        }

        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.PageUptimeSummary.rdl"; }
        }

        public override string ReportDataSourceName
        {
            // The data source is "PageHealthSummary", which is not named after the report title.
            get { return "PageHealthSummary"; }
        }

        /// <summary>
        /// The Name of the farm at the last refresh.
        /// </summary>
        [DataMember]
        [Category("Report Parameters")]
        public string FarmName { get; set; }

        /// <summary>
        /// The ID of the farm at the last refresh.
        /// </summary>
        [DataMember]
        public int FarmID { get; set; }

        #endregion

        #region Constructors

        public PageUptimeSummary_Report()
        {
            // An empty FarmName and a FarmID of -1 mean no farm has been chosen yet. Without them
            // the defaults would be null and 0.
            FarmName = String.Empty;
            FarmID = -1;
        }

        #endregion
    }
}
