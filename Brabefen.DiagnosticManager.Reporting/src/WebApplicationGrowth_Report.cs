using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    /// <summary>
    /// Parameter set for the Web Application Growth report, filtered by farm and web application
    /// only.
    /// </summary>
    [Serializable]
    public class WebApplicationGrowth_Report : Brabefen.DiagnosticManager.Reporting.Interfaces.Report
    {
        // Constructors
        #region Public Constructor Region

        public WebApplicationGrowth_Report()
        {
            // The farm id starts at -1, and the web application id and both names start empty, so
            // nothing is selected yet.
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
            get { return "Web Application Growth"; }
        }

        /// <summary>
        /// Gets the report title string.
        /// </summary>
        public override string ReportTitle
        {
            get { return "Web Application Growth"; }
        }

        /// <summary>
        /// Gets the path to the Telerik report.
        /// </summary>
        /// <value>The report path.</value>
        public override string ReportPathTelerik
        {
            get { return "WebApplicationGrowth.trdx"; }
        }

        /// <summary>
        /// Gets the path to the RDL report.
        /// </summary>
        /// <value>The report path.</value>
        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.WebApplicationGrowth.rdl"; }
        }

        /// <summary>
        /// Gets the name of the report data source.
        /// </summary>
        /// <value>The name of the report data source.</value>
        public override string ReportDataSourceName
        {
            // The data source name differs from the report name and is the name the report
            // definitions bind to.
            get { return "WebAppStatistics"; }
        }

        [DataMember]
        public int FarmID { get; set; }

        [DataMember]
        [Category("Report Parameters")]
        public string FarmName { get; set; }

        /// <summary>
        /// The web application id is a string id, while the farm id is an int.
        /// </summary>
        [DataMember]
        public string WebAppID { get; set; }

        [DataMember]
        [Category("Report Parameters")]
        public string WebApplicationName { get; set; }

        #endregion
    }
}
