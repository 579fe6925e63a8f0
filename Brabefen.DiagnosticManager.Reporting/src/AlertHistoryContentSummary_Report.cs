using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    /// <summary>
    /// Content summary alerts one farm raised between Start and End.
    /// </summary>
    [Serializable]
    public class AlertHistoryContentSummary_Report : Report
    {
        #region Properties

        public override string ReportFriendlyName
        {
            get { return "Content Summary Alert History"; }
        }

        public override string ReportTitle
        {
            get { return "Content Summary Alert History"; }
        }

        public override string ReportPathTelerik
        {
            get { return "AlertHistoryContentSummary.trdx"; }
        }

        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.AlertHistoryContentSummary.rdl"; }
        }

        public override string ReportDataSourceName
        {
            get { return "SPAlertHistory"; }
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

        #endregion

        #region Constructors

        /// <summary>
        /// Gives the unselected defaults: FarmID -1 and an empty FarmName.
        /// </summary>
        public AlertHistoryContentSummary_Report()
        {
            FarmID = -1;
            FarmName = String.Empty;
        }

        #endregion
    }
}
