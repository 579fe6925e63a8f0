using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    /// <summary>
    /// Parameter set for the Top Site Collections report, filtered by farm and web application.
    /// </summary>
    [Serializable]
    public class TopSiteCollections_Report : Brabefen.DiagnosticManager.Reporting.Interfaces.Report
    {
        // Constructors
        #region Public Constructor Region

        public TopSiteCollections_Report()
        {
            // The farm id is an int starting at -1, but the web application id is a string
            // starting empty.
            this.FarmID = -1;
            this.FarmName = string.Empty;
            this.WebAppID = string.Empty;
            this.WebApplicationName = string.Empty;
            // The record count starts at -1, the same starting value used for unselected ids.
            this.RecordCount = -1;
        }
        #endregion

        // Public properties
        #region Public Properties Region

        /// <summary>
        /// Gets the friendly (display) name for the report
        /// </summary>
        public override string ReportFriendlyName
        {
            get { return "Top Site Collections"; }
        }

        /// <summary>
        /// Gets the report title string.
        /// </summary>
        public override string ReportTitle
        {
            get { return "Top Site Collections"; }
        }

        /// <summary>
        /// Gets the path to the Telerik report.
        /// </summary>
        /// <value>The report path.</value>
        public override string ReportPathTelerik
        {
            get { return "TopSiteCollections.trdx"; }
        }

        /// <summary>
        /// Gets the path to the RDL report.
        /// </summary>
        /// <value>The report path.</value>
        public override string ReportPathRDL
        {
            // The RDL is addressed as an embedded resource path; the Telerik definition uses a
            // plain file name.
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.TopSiteCollections.rdl"; }
        }

        /// <summary>
        /// Gets the name of the report data source.
        /// </summary>
        /// <value>The name of the report data source.</value>
        public override string ReportDataSourceName
        {
            // The data source name differs from the report name, so the two cannot be derived from
            // each other.
            get { return "LargestSiteCollections"; }
        }

        [DataMember]
        public int FarmID { get; set; }

        [DataMember]
        [Category("Report Parameters")]
        public string FarmName { get; set; }

        /// <summary>
        /// The web application id is held as a string, unlike the integer farm id.
        /// </summary>
        [DataMember]
        public string WebAppID { get; set; }

        [DataMember]
        [Category("Report Parameters")]
        public string WebApplicationName { get; set; }

        [DataMember]
        public int RecordCount { get; set; }

        #endregion
    }
}
