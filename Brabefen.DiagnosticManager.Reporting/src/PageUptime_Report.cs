using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    /// <summary>
    /// Page uptime for one page in one farm, read from the PageHealthToday data source.
    /// </summary>
    [Serializable]
    public class PageUptime_Report : Report
    {
        #region Properties

        public override string ReportFriendlyName
        {
            get { return "Page Uptime"; }
        }

        public override string ReportTitle
        {
            get { return "Page Uptime"; }
        }

        public override string ReportPathTelerik
        {
            get { return "PageUptime.trdx"; }
        }

        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.PageUptime.rdl"; }
        }

        public override string ReportDataSourceName
        {
            get { return "PageHealthToday"; }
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

        #endregion

        #region Constructors

        /// <summary>
        /// FarmID and PageID -1 mean no farm or page has been chosen yet.
        /// </summary>
        public PageUptime_Report()
        {
            FarmID = -1;
            FarmName = String.Empty;
            PageID = -1;
        }

        #endregion
    }
}
