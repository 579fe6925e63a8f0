using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    /// <summary>
    /// Alerts one server of a farm raised between Start and End.
    /// </summary>
    [Serializable]
    public class AlertHistory_Report : Report
    {
        #region Properties

        public override string ReportFriendlyName
        {
            get { return "Alert History"; }
        }

        public override string ReportTitle
        {
            get { return "Alert History"; }
        }

        public override string ReportPathTelerik
        {
            get { return "AlertHistory.trdx"; }
        }

        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.AlertHistory.rdl"; }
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

        /// <summary>
        /// The ID of the server at the last refresh.
        /// </summary>
        [DataMember]
        public int ServerID { get; set; }

        /// <summary>
        /// The Name of the server at the last refresh.
        /// </summary>
        [DataMember]
        [Category("Report Parameters")]
        public string ServerName { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// FarmID and ServerID -1 and empty names mean no farm or server has been chosen yet.
        /// </summary>
        public AlertHistory_Report()
        {
            FarmID = -1;
            FarmName = String.Empty;
            ServerID = -1;
            ServerName = String.Empty;
        }

        #endregion
    }
}
