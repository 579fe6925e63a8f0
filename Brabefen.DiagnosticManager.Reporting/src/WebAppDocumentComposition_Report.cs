using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    /// <summary>
    /// Parameter set for the WebApp Document Composition report, filtered by farm and web
    /// application, with no record count.
    /// </summary>
    [Serializable]
    public class WebAppDocumentComposition_Report : Brabefen.DiagnosticManager.Reporting.Interfaces.Report
    {
        // Constructors
        #region Public Constructor Region

        public WebAppDocumentComposition_Report()
        {
            // Ids start at -1 or empty and names start empty until a selection is made.
            this.FarmID = -1;
            this.FarmName = string.Empty;
            this.WebAppID = string.Empty;
            this.WebApplicationName = string.Empty;
        }
        #endregion

        // Public properties
        #region Public Properties Region

        /// <summary>
        /// Gets the friendly (display) name for the report
        /// </summary>
        public override string ReportFriendlyName
        {
            // The display name abbreviates the name to WebApp, unlike the other web application
            // reports.
            get { return "WebApp Document Composition"; }
        }

        /// <summary>
        /// Gets the report title string.
        /// </summary>
        public override string ReportTitle
        {
            get { return "WebApp Document Composition"; }
        }

        /// <summary>
        /// Gets the path to the Telerik report.
        /// </summary>
        /// <value>The report path.</value>
        public override string ReportPathTelerik
        {
            get { return "WebAppDocumentComposition.trdx"; }
        }

        /// <summary>
        /// Gets the path to the RDL report.
        /// </summary>
        /// <value>The report path.</value>
        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.WebAppDocumentComposition.rdl"; }
        }

        /// <summary>
        /// Gets the name of the report data source.
        /// </summary>
        /// <value>The name of the report data source.</value>
        public override string ReportDataSourceName
        {
            // The data source is named for document growth rather than composition; it must stay
            // as the definitions name it.
            get { return "FarmDocumentGrowth"; }
        }

        [DataMember]
        public int FarmID { get; set; }

        [DataMember]
        [Category("Report Parameters")]
        public string FarmName { get; set; }

        /// <summary>
        /// The web application id is kept as a string, while the farm id is an int.
        /// </summary>
        [DataMember]
        public string WebAppID { get; set; }

        [DataMember]
        [Category("Report Parameters")]
        public string WebApplicationName { get; set; }

        #endregion
    }
}
