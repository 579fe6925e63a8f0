using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    /// <summary>
    /// Parameter set for the Top Web Applications report, which filters only by farm.
    /// </summary>
    [Serializable]
    public class TopWebApplications_Report : Brabefen.DiagnosticManager.Reporting.Interfaces.Report
    {
        // Constructors
        #region Public Constructor Region

        public TopWebApplications_Report()
        {
            // The farm id -1 and empty name mean no farm is selected; the record count also starts
            // at -1.
            this.FarmID = -1;
            this.FarmName = string.Empty;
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
            get { return "Top Web Applications"; }
        }

        /// <summary>
        /// Gets the report title string.
        /// </summary>
        public override string ReportTitle
        {
            get { return "Top Web Applications"; }
        }

        /// <summary>
        /// Gets the path to the Telerik report.
        /// </summary>
        /// <value>The report path.</value>
        public override string ReportPathTelerik
        {
            get { return "TopWebApplications.trdx"; }
        }

        /// <summary>
        /// Gets the path to the RDL report.
        /// </summary>
        /// <value>The report path.</value>
        public override string ReportPathRDL
        {
            // The embedded RDL resource path and the Telerik file name must both exist for the
            // report to load in either engine.
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.TopWebApplications.rdl"; }
        }

        /// <summary>
        /// Gets the name of the report data source.
        /// </summary>
        /// <value>The name of the report data source.</value>
        public override string ReportDataSourceName
        {
            // The data source name differs from the report name, so it cannot be derived from the
            // report name.
            get { return "LargestWebApplications"; }
        }

        [DataMember]
        public int FarmID { get; set; }

        [DataMember]
        [Category("Report Parameters")]
        public string FarmName { get; set; }

        /// <summary>
        /// The record count starts at -1 from the constructor.
        /// </summary>
        [DataMember]
        public int RecordCount { get; set; }

        #endregion
    }
}
