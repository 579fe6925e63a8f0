using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    /// <summary>
    /// Parameter set for the Top Sites report, filtered down through farm, web application and site
    /// collection.
    /// </summary>
    [Serializable]
    public class TopSites_Report : Brabefen.DiagnosticManager.Reporting.Interfaces.Report
    {
        // Constructors
        #region Public Constructor Region

        public TopSites_Report()
        {
            // Each id starts at -1, or empty for the string web application id, and each name
            // starts empty, so no level is chosen yet.
            this.FarmID = -1;
            this.FarmName = string.Empty;
            this.WebAppID = string.Empty;
            this.WebApplicationName = string.Empty;
            // The site collection id is an int, while the web application id above it is a string.
            this.SCID = -1;
            this.SiteCollectionName = string.Empty;
            // The record count starts at -1, matching the other Top reports except Top Pages.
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
            get { return "Top Sites"; }
        }

        /// <summary>
        /// Gets the report title string.
        /// </summary>
        public override string ReportTitle
        {
            get { return "Top Sites"; }
        }

        /// <summary>
        /// Gets the path to the Telerik report.
        /// </summary>
        /// <value>The report path.</value>
        public override string ReportPathTelerik
        {
            get { return "TopSites.trdx"; }
        }

        /// <summary>
        /// Gets the path to the RDL report.
        /// </summary>
        /// <value>The report path.</value>
        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.TopSites.rdl"; }
        }

        /// <summary>
        /// Gets the name of the report data source.
        /// </summary>
        /// <value>The name of the report data source.</value>
        public override string ReportDataSourceName
        {
            // The data source name does not follow the report name and must match what the
            // definitions expect.
            get { return "LargestSites"; }
        }

        [DataMember]
        public int FarmID { get; set; }

        [DataMember]
        [Category("Report Parameters")]
        public string FarmName { get; set; }

        [DataMember]
        public string WebAppID { get; set; }

        [DataMember]
        [Category("Report Parameters")]
        public string WebApplicationName { get; set; }

        /// <summary>
        /// Only the name properties are grouped under report parameters; ids such as this one are
        /// not.
        /// </summary>
        [DataMember]
        public int SCID { get; set; }

        [DataMember]
        [Category("Report Parameters")]
        public string SiteCollectionName { get; set; }

        [DataMember]
        public int RecordCount { get; set; }

        #endregion
    }
}
