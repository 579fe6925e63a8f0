using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    /// <summary>
    /// Server summary for one server, with an hourly period described by a duration and a matching
    /// label.
    /// </summary>
    [Serializable]
    public class ServerSummary_Report : Report
    {
        #region Properties

        public override string ReportFriendlyName
        {
            get { return "Server Summary"; }
        }

        public override string ReportTitle
        {
            get { return "Server Summary"; }
        }

        public override string ReportPathTelerik
        {
            get { return "ServerSummary.trdx"; }
        }

        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.ServerSummary.rdl"; }
        }

        public override string ReportDataSourceName
        {
            get { return "spGetServerSummary"; }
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

        /// <summary>
        /// The duration and HourlyPeriodDescription are separate members, so a caller that changes
        /// one must update the other to keep them consistent.
        /// </summary>
        [DataMember]
        public double HourlyPeriodDuration { get; set; }

        /// <summary>
        /// The number of periods back from the offset, beginning point.
        /// </summary>
        [DataMember]
        public int Offset { get; set; }

        [DataMember]
        public string HourlyPeriodDescription { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Offset is not assigned here and starts at 0. The IDs are -1 and the name and description
        /// strings are empty.
        /// </summary>
        public ServerSummary_Report()
        {
            FarmID = -1;
            ServerID = -1;
            FarmName = String.Empty;
            ServerName = String.Empty;

            HourlyPeriodDuration = 0;
            HourlyPeriodDescription = String.Empty;
        }

        #endregion
    }
}
