/*
 * Describes the farm capacity summary report for the shared Report base. The five overrides return
 * fixed literals for the names, definition paths and data source. The farm ID and farm name are
 * the only per-instance values, and they are serialized as data members. The constructor gives
 * them defaults.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    [Serializable]
    public class FarmCapacitySummary_Report : Report
    {
        #region Properties

        public override string ReportFriendlyName
        {
            get { return "Farm Capacity Summary"; }
        }

        public override string ReportTitle
        {
            get { return "Farm Capacity Summary"; }
        }

        public override string ReportPathTelerik
        {
            get { return "FarmCapacitySummary.trdx"; }
        }

        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.FarmCapacitySummary.rdl"; }
        }

        public override string ReportDataSourceName
        {
            get { return "FarmCapacitySummary"; }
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

        public FarmCapacitySummary_Report()
        {
            // Starting FarmID at -1 and FarmName at empty keeps an unset farm apart from ID 0 and
            // from a null name.
            FarmID = -1;
            FarmName = String.Empty;
        }

        #endregion
    }
}
