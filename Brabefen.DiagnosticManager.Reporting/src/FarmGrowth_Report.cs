/*
 * Describes the farm growth report for the shared Report base. Literal overrides supply its names,
 * definition paths and data source. A serialized farm ID and farm name hold the per-instance
 * selection, and the constructor resets both to "no farm" values.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    [Serializable]
    public class FarmGrowth_Report : Report
    {
        #region Properties

        public override string ReportFriendlyName
        {
            get { return "Farm Growth"; }
        }

        public override string ReportTitle
        {
            get { return "Farm Growth"; }
        }

        public override string ReportPathTelerik
        {
            get { return "FarmGrowth.trdx"; }
        }

        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.FarmGrowth.rdl"; }
        }

        public override string ReportDataSourceName
        {
            // The data source is "FarmStatistics", not a name matching the report title.
            get { return "FarmStatistics"; }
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

        public FarmGrowth_Report()
        {
            // FarmID -1 and an empty FarmName mean no farm has been chosen. Without this, FarmID
            // would read 0 and FarmName null.
            FarmID = -1;
            FarmName = String.Empty;
        }

        #endregion
    }
}
