using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    /// <summary>
    /// Active content summary alerts of one farm.
    /// </summary>
    [Serializable]
    public class ActiveAlertsContentSummary_Report : Report
    {
        #region Properties

        public override string ReportFriendlyName
        {
            get { return "Active Content Summary Alerts"; }
        }

        public override string ReportTitle
        {
            get { return "Active Content Summary Alerts"; }
        }

        public override string ReportPathTelerik
        {
            get { return "ActiveAlertsContentSummary.trdx"; }
        }

        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.ActiveAlertsContentSummary.rdl"; }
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

        #endregion

        #region Constructors

        /// <summary>
        /// Gives the unselected defaults: FarmID -1 and an empty FarmName.
        /// </summary>
        public ActiveAlertsContentSummary_Report()
        {
            FarmID = -1;
            FarmName = String.Empty;
        }

        #endregion
    }
}
