/*
 * Describes the farm summary report for the shared Report base. Fixed literals give its names,
 * definition paths and data source. The serialized per-instance state is the farm ID, the farm
 * name and an offset into the report range. The constructor sets all three to defaults.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    [Serializable]
    public class FarmSummary_Report : Report
    {
        #region Properties

        public override string ReportFriendlyName
        {
            get { return "Farm Summary"; }
        }

        public override string ReportTitle
        {
            get { return "Farm Summary"; }
        }

        public override string ReportPathTelerik
        {
            get { return "FarmSummary.trdx"; }
        }

        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.FarmSummary.rdl"; }
        }

        public override string ReportDataSourceName
        {
            // The data source is "spGetFarmSummary".
            get { return "spGetFarmSummary"; }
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
        /// The offset of the report range.
        /// </summary>
        [DataMember]
        public int OffSet { get; set; }

        #endregion

        #region Constructors

        public FarmSummary_Report()
        {
            FarmID = -1;
            FarmName = String.Empty;
            // This member is spelled OffSet, so its serialized member name differs from the
            // "Offset" used by other report entities. Setting it to 0 here only restates the int
            // default.
            OffSet = 0;
        }

        #endregion
    }
}
