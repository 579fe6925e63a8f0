using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    /// <summary>
    /// Active alerts of the monitored pages of one farm, or of one page of it.
    /// </summary>
    [Serializable]
    public class ActiveAlertsPages_Report : Report
    {
        #region Properties

        public override string ReportFriendlyName
        {
            get { return "Active Page Alerts"; }
        }

        public override string ReportTitle
        {
            get { return "Active Page Alerts"; }
        }

        public override string ReportPathTelerik
        {
            get { return "ActiveAlertsPages.trdx"; }
        }

        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.ActiveAlertsPages.rdl"; }
        }

        public override string ReportDataSourceName
        {
            get { return "SPActiveAlerts"; }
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
        /// The Name of the page at the last refresh.
        /// </summary>
        [DataMember]
        [Category("Report Parameters")]
        public string PageName { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// FarmID and PageID -1 and empty names mean no farm or page has been chosen yet.
        /// </summary>
        public ActiveAlertsPages_Report()
        {
            FarmID = -1;
            FarmName = String.Empty;
            PageID = -1;
            PageName = String.Empty;
        }

        #endregion
    }
}
