using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    /// <summary>
    /// Active alerts of one farm, every kind of alert; the server is carried for the title.
    /// </summary>
    [Serializable]
    public class ActiveAlerts_Report : Report
    {
        #region Properties

        public override string ReportFriendlyName
        {
            get { return "Active Alerts"; }
        }

        public override string ReportTitle
        {
            get { return "Active Alerts"; }
        }

        public override string ReportPathTelerik
        {
            get { return "ActiveAlerts.trdx"; }
        }

        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.ActiveAlerts.rdl"; }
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
        public ActiveAlerts_Report()
        {
            FarmID = -1;
            FarmName = String.Empty;
            ServerID = -1;
            ServerName = String.Empty;
        }

        #endregion
    }
}
