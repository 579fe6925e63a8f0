using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    /// <summary>
    /// Site collection document composition, scoped by farm, web application and site collection.
    /// It shares the FarmDocumentGrowth data source with the farm-level composition report.
    /// </summary>
    [Serializable]
    public class SiteCollectionDocumentComposition_Report : Report
    {
        #region Properties

        public override string ReportFriendlyName
        {
            get { return "Site Collection Document Composition"; }
        }

        public override string ReportTitle
        {
            get { return "Site Collection Document Composition"; }
        }

        public override string ReportPathTelerik
        {
            get { return "SiteCollectionDocumentComposition.trdx"; }
        }

        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.SiteCollectionDocumentComposition.rdl"; }
        }

        public override string ReportDataSourceName
        {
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

        /// <summary>
        /// The ID of the web application at the last refresh.
        /// </summary>
        [DataMember]
        public string WebAppID { get; set; }

        /// <summary>
        /// The Name of the web application at the last refresh.
        /// </summary>
        [DataMember]
        [Category("Report Parameters")]
        public string WebApplicationName { get; set; }

        /// <summary>
        /// The ID of the site collection at the last refresh.
        /// </summary>
        [DataMember]
        public int SCID { get; set; }

        /// <summary>
        /// The Name of the site collection at the last refresh.
        /// </summary>
        [DataMember]
        [Category("Report Parameters")]
        public string SiteCollectionName { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Gives every scope as unselected: -1 for the integer IDs and empty strings for the names
        /// and the web application ID.
        /// </summary>
        public SiteCollectionDocumentComposition_Report()
        {
            FarmID = -1;
            FarmName = String.Empty;
            WebAppID = String.Empty;
            WebApplicationName = String.Empty;
            SCID = -1;
            SiteCollectionName = String.Empty;
        }

        #endregion
    }
}
