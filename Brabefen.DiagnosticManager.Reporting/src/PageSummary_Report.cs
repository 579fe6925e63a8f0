using System;
using System.Runtime.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    /// <summary>
    /// Page summary for one page. Its title "PageSummary" has no space, unlike its friendly name
    /// "Page Summary".
    /// </summary>
    [Serializable]
    public class PageSummary_Report : Report
    {
        #region Properties

        public override string ReportFriendlyName
        {
            get { return "Page Summary"; }
        }

        public override string ReportTitle
        {
            get { return "PageSummary"; }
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
            get { return "SPPageSummary"; }
        }

        /// <summary>
        /// The ID of the page at the last refresh.
        /// </summary>
        [DataMember]
        public int PageID { get; set; }

        /// <summary>
        /// The offset of the report range.
        /// </summary>
        [DataMember]
        public int Offset { get; set; }

        /// <summary>
        /// The sample size of the report.
        /// </summary>
        [DataMember]
        public int SampleSize { get; set; }

        /// <summary>
        /// Display the table in report.
        /// </summary>
        [DataMember]
        public bool ShowTables { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// PageID -1 means no page chosen. Offset, SampleSize and ShowTables start at their zero or
        /// false values.
        /// </summary>
        public PageSummary_Report()
        {
            PageID = -1;
            Offset = 0;
            SampleSize = 0;
            ShowTables = false;
        }

        #endregion
    }
}
