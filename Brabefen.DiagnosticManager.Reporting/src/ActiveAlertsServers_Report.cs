using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    /// <summary>
    /// Active alerts of the servers of one farm, or of one server of it.
    /// </summary>
    [Serializable]
    public class ActiveAlertsServers_Report : Report
    {
        #region Properties

        public override string ReportFriendlyName
        {
            get { return "Active Server Alerts"; }
        }

        public override string ReportTitle
        {
            get { return "Active Server Alerts"; }
        }

        public override string ReportPathTelerik
        {
            get { return "ActiveAlertsServers.trdx"; }
        }

        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.ActiveAlertsServers.rdl"; }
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
        public ActiveAlertsServers_Report()
        {
            FarmID = -1;
            FarmName = String.Empty;
            ServerID = -1;
            ServerName = String.Empty;
        }

        #endregion
    }
}
