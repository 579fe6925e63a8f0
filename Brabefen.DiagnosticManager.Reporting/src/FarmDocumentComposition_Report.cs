/*
 * Describes the farm document composition report for the shared Report base. Fixed literals supply
 * its names, Telerik file, RDL resource name and data source. The serialized farm ID and farm name
 * are the only state that varies between instances. The constructor sets both to "no farm"
 * defaults.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    [Serializable]
    public class FarmDocumentComposition_Report : Report
    {
        #region Properties

        public override string ReportFriendlyName
        {
            get { return "Farm Document Composition"; }
        }

        public override string ReportTitle
        {
            get { return "Farm Document Composition"; }
        }

        public override string ReportPathTelerik
        {
            get { return "FarmDocumentComposition.trdx"; }
        }

        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.FarmDocumentComposition.rdl"; }
        }

        public override string ReportDataSourceName
        {
            // The data source name differs from the report name and is the same one the site
            // collection document composition report returns.
            get { return "FarmDocumentGrowth"; }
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

        public FarmDocumentComposition_Report()
        {
            // -1 and an empty string stand in for an unselected farm, instead of the default 0 and
            // null.
            FarmID = -1;
            FarmName = String.Empty;
        }

        #endregion
    }
}
