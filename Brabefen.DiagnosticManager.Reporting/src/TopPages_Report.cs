using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    /// <summary>
    /// Parameter set for the Top Pages report; the constructor fills every parameter so a new
    /// instance is usable before any value is chosen.
    /// </summary>
    [Serializable]
    public class TopPages_Report : Brabefen.DiagnosticManager.Reporting.Interfaces.Report
    {
        // Constructors
        #region Public Constructor Region

        public TopPages_Report()
        {
            // Farm and server ids start at -1 and names start empty, so no farm or server is
            // selected until the caller sets one.
            this.FarmID = -1;
            this.FarmName = string.Empty;
            this.ServerID = -1;
            this.ServerName = string.Empty;
            // Interval and page count start at zero, unlike the -1 record counts used by the other
            // reports in this set.
            this.Interval = 0;
            this.NumPages = 0;
        }
        #endregion

        // Public properties
        #region Public Properties Region

        /// <summary>
        /// Gets the friendly (display) name for the report
        /// </summary>
        public override string ReportFriendlyName
        {
            get { return "Top Pages"; }
        }

        /// <summary>
        /// Gets the report title string.
        /// </summary>
        public override string ReportTitle
        {
            get { return "Top Pages"; }
        }

        /// <summary>
        /// Gets the path to the Telerik report.
        /// </summary>
        /// <value>The report path.</value>
        public override string ReportPathTelerik
        {
            get { return "TopPages.trdx"; }
        }

        /// <summary>
        /// Gets the path to the RDL report.
        /// </summary>
        /// <value>The report path.</value>
        public override string ReportPathRDL
        {
            // The RDL definition is named by an embedded resource path, while the Telerik
            // definition is a bare file name.
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.TopPages.rdl"; }
        }

        /// <summary>
        /// Gets the name of the report data source.
        /// </summary>
        /// <value>The name of the report data source.</value>
        public override string ReportDataSourceName
        {
            // Names the data source the report reads from; it must match the name the report
            // definition expects.
            get { return "spGetTopPage"; }
        }

        [DataMember]
        public int FarmID { get; set; }

        /// <summary>
        /// Only the name properties carry the report parameter category; the matching ids are left
        /// uncategorized.
        /// </summary>
        [DataMember]
        [Category("Report Parameters")]
        public string FarmName { get; set; }

        [DataMember]
        public int ServerID { get; set; }

        [DataMember]
        [Category("Report Parameters")]
        public string ServerName { get; set; }

        [DataMember]
        public int Interval { get; set; }

        /// <summary>
        /// Page count starts at zero from the constructor.
        /// </summary>
        [DataMember]
        public int NumPages { get; set; }

        #endregion
    }
}
