using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    /// <summary>
    /// Site collection growth. It reads the SiteCollectionSummary data source, the same one the
    /// site collection summary report uses.
    /// </summary>
    [Serializable]
    public class SiteCollectionGrowth_Report : Report
    {
        #region Properties

        public override string ReportFriendlyName
        {
            get { return "Site Collection Growth"; }
        }

        public override string ReportTitle
        {
            get { return "Site Collection Growth"; }
        }

        public override string ReportPathTelerik
        {
            get { return "SiteCollectionGrowth.trdx"; }
        }

        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.SiteCollectionGrowth.rdl"; }
        }

        public override string ReportDataSourceName
        {
            get { return "SiteCollectionSummary"; }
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
        public int SiteCollectionID { get; set; }

        /// <summary>
        /// The Name of the site collection at the last refresh.
        /// </summary>
        [DataMember]
        [Category("Report Parameters")]
        public string SiteCollectionName { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Gives the unselected defaults for farm, web application and site collection: -1 for the
        /// integer IDs and empty strings for the rest.
        /// </summary>
        public SiteCollectionGrowth_Report()
        {
            FarmID = -1;
            FarmName = String.Empty;
            WebAppID = String.Empty;
            WebApplicationName = String.Empty;
            SiteCollectionID = -1;
            SiteCollectionName = String.Empty;
        }

        #endregion
    }
}
