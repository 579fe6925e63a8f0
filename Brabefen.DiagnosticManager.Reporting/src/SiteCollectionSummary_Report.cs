using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    /// <summary>
    /// Site collection summary with the same farm, web application and site collection scope as the
    /// growth report, plus the web application URL.
    /// </summary>
    [Serializable]
    public class SiteCollectionSummary_Report : Report
    {
        #region Properties

        public override string ReportFriendlyName
        {
            get { return "Site Collection Summary"; }
        }

        public override string ReportTitle
        {
            get { return "Site Collection Summary"; }
        }

        public override string ReportPathTelerik
        {
            get { return "SiteCollectionSummary.trdx"; }
        }

        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.SiteCollectionSummary.rdl"; }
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

        /// <summary>
        /// The URL of the web application at the last refresh.
        /// </summary>
        [DataMember]
        public string WebAppURL { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Gives every scope unselected: integer IDs at -1 and all strings empty, including the
        /// URL.
        /// </summary>
        public SiteCollectionSummary_Report()
        {
            FarmID = -1;
            FarmName = String.Empty;
            WebAppID = String.Empty;
            WebApplicationName = String.Empty;
            SiteCollectionID = -1;
            SiteCollectionName = String.Empty;
            WebAppURL = String.Empty;
        }

        #endregion
    }
}
