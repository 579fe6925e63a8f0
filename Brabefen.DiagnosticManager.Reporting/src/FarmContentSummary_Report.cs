using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    /// <summary>
    /// Farm content summary for one farm, with a switch for showing tables. FarmID -1 means no farm
    /// has been chosen.
    /// </summary>
    [Serializable]
    public class FarmContentSummary_Report : Report
    {
        #region Properties

        public override string ReportFriendlyName
        {
            get { return "Farm Content Summary"; }
        }

        public override string ReportTitle
        {
            get { return "Farm Content Summary"; }
        }

        public override string ReportPathTelerik
        {
            get { return "FarmContentSummary.trdx"; }
        }

        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.FarmContentSummary.rdl"; }
        }

        public override string ReportDataSourceName
        {
            get { return "FarmContentSummary"; }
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
        /// Whether or not the table is shown in the report.
        /// </summary>
        [DataMember]
        public bool ShowTables { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Gives an unselected farm with tables hidden by default. ShowTables would be false
        /// anyway, but it is assigned alongside the other defaults.
        /// </summary>
        public FarmContentSummary_Report()
        {
            FarmID = -1;
            FarmName = String.Empty;
            ShowTables = false;
        }

        #endregion
    }
}
