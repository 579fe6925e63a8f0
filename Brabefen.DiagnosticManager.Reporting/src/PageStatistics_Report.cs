using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    /// <summary>
    /// Page statistics report. It uses the PageSummary template files, as PageSummary_Report does,
    /// but reads the spGetPageSummary data source.
    /// </summary>
    [Serializable]
    public class PageStatistics_Report : Report
    {
        #region Properties

        public override string ReportFriendlyName
        {
            get { return "Page Statistics"; }
        }

        public override string ReportTitle
        {
            get { return "Page Statistics"; }
        }

        public override string ReportPathTelerik
        {
            get { return "PageSummary.trdx"; }
        }

        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.PageSummary.rdl"; }
        }

        public override string ReportDataSourceName
        {
            get { return "spGetPageSummary"; }
        }

        /// <summary>
        /// The ID of the farm at the last refresh.
        /// </summary>
        [DataMember]
        public int FarmID { get; set; }

        /// <summary>
        /// The Name of the farm at the last refresh.
        /// </summary>
        [DataMember]
        [Category("Report Parameters")]
        public string FarmName { get; set; }

        /// <summary>
        /// The ID of the page at the last refresh.
        /// </summary>
        [DataMember]
        public int PageID { get; set; }

        /// <summary>
        /// The number of minutes ago to begin the report range.
        /// </summary>
        [DataMember]
        public int Interval { get; set; }

        /// <summary>
        /// The number of periods back from the offset, beginning point.
        /// </summary>
        [DataMember]
        public int Offset { get; set; }

        /// <summary>
        /// Tables are shown in the report when this is true. It starts false.
        /// </summary>
        [DataMember]
        public bool ShowTablesCheckbox { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Gives no farm or page selected, with Interval and Offset at 0 as the unshifted default
        /// range.
        /// </summary>
        public PageStatistics_Report()
        {
            FarmID = -1;
            FarmName = String.Empty;
            PageID = -1;
            Interval = 0;
            Offset = 0;
            ShowTablesCheckbox = false;
        }

        #endregion
    }
}
