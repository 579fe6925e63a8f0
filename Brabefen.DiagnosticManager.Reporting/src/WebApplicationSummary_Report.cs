using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    /// <summary>
    /// Parameter set for the Web Application Summary report; it also carries the web application's
    /// address, its creation value and three section flags.
    /// </summary>
    [Serializable]
    public class WebApplicationSummary_Report : Brabefen.DiagnosticManager.Reporting.Interfaces.Report
    {
        // Constructors
        #region Public Constructor Region

        public WebApplicationSummary_Report()
        {
            // Ids and names start at -1 or empty, meaning no farm or web application is selected.
            this.FarmID = -1;
            this.FarmName = string.Empty;
            this.WebAppID = string.Empty;
            this.WebApplicationName = string.Empty;
            // All three section flags start false, so no optional section is marked checked until
            // the caller sets it.
            this.SiteCollectionDataChecked = false;
            this.SiteCollectionSummaryChecked = false;
            this.SiteContentDatabaseChecked = false;
            // URL and creation values start as empty strings rather than null; the creation value
            // is held as text, not a date.
            this.WebAppURL = string.Empty;
            this.WebAppCreated = string.Empty;
        }
        #endregion

        // Public properties
        #region Public Properties Region

        /// <summary>
        /// Gets the friendly (display) name for the report
        /// </summary>
        public override string ReportFriendlyName
        {
            get { return "Web Application Summary"; }
        }

        /// <summary>
        /// Gets the report title string.
        /// </summary>
        public override string ReportTitle
        {
            get { return "Web Application Summary"; }
        }

        /// <summary>
        /// Gets the path to the Telerik report.
        /// </summary>
        /// <value>The report path.</value>
        public override string ReportPathTelerik
        {
            get { return "WebApplicationSummary.trdx"; }
        }

        /// <summary>
        /// Gets the path to the RDL report.
        /// </summary>
        /// <value>The report path.</value>
        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.WebApplicationSummary.rdl"; }
        }

        /// <summary>
        /// Gets the name of the report data source.
        /// </summary>
        /// <value>The name of the report data source.</value>
        public override string ReportDataSourceName
        {
            // The data source shares the report's name here, unlike most reports in this set.
            get { return "WebApplicationSummary"; }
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
        /// These are serialized with the other parameters but carry no report parameter category.
        /// </summary>
        [DataMember]
        public string WebAppURL { get; set; }

        [DataMember]
        public string WebAppCreated { get; set; }

        /// <summary>
        /// Each flag is serialized with the parameter set, so its checked state travels with the
        /// other values.
        /// </summary>
        [DataMember]
        public bool SiteCollectionDataChecked { get; set; }

        [DataMember]
        public bool SiteCollectionSummaryChecked { get; set; }

        [DataMember]
        public bool SiteContentDatabaseChecked { get; set; }

        #endregion
    }
}
