using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    /// <summary>
    /// Server capacity summary scoped by both farm and server. Each scope has an ID and a display
    /// name.
    /// </summary>
    [Serializable]
    public class ServerCapacitySummary_Report : Report
    {
        #region Properties

        public override string ReportFriendlyName
        {
            get { return "Server Capacity Summary"; }
        }

        public override string ReportTitle
        {
            get { return "Server Capacity Summary"; }
        }

        public override string ReportPathTelerik
        {
            get { return "ServerCapacitySummary.trdx"; }
        }

        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.ServerCapacitySummary.rdl"; }
        }

        public override string ReportDataSourceName
        {
            get { return "CapacitySummary"; }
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
        /// The -1 IDs and empty names mark both farm and server as unselected, so a new instance
        /// serialises with a known state rather than 0 and null.
        /// </summary>
        public ServerCapacitySummary_Report()
        {
            FarmID = -1;
            FarmName = String.Empty;
            ServerID = -1;
            ServerName = String.Empty;
        }

        #endregion
    }
}
