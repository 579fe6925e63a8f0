using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    /// <summary>
    /// Parameter set for the Top Servers report, with the same farm and server filters as Top
    /// Pages.
    /// </summary>
    [Serializable]
    public class TopServers_Report : Brabefen.DiagnosticManager.Reporting.Interfaces.Report
    {
        // Constructors
        #region Public Constructor Region

        public TopServers_Report()
        {
            // Farm and server ids start at -1 and names empty, meaning nothing is selected yet.
            this.FarmID = -1;
            this.FarmName = string.Empty;
            this.ServerID = -1;
            this.ServerName = string.Empty;
            this.Interval = 0;
            // The server count starts at -1 here, while Top Pages starts its page count at zero.
            this.NumServers = -1;
        }
        #endregion

        // Public properties
        #region Public Properties Region

        /// <summary>
        /// Gets the friendly (display) name for the report
        /// </summary>
        public override string ReportFriendlyName
        {
            get { return "Top Servers"; }
        }

        /// <summary>
        /// Gets the report title string.
        /// </summary>
        public override string ReportTitle
        {
            get { return "Top Servers"; }
        }

        /// <summary>
        /// Gets the path to the Telerik report.
        /// </summary>
        /// <value>The report path.</value>
        public override string ReportPathTelerik
        {
            // The file name contains a space, so it must be kept exactly as it appears when
            // renaming definitions.
            get { return "Top Servers.trdx"; }
        }

        /// <summary>
        /// Gets the path to the RDL report.
        /// </summary>
        /// <value>The report path.</value>
        public override string ReportPathRDL
        {
            // The RDL resource path keeps the same space as the Telerik file name.
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.Top Servers.rdl"; }
        }

        /// <summary>
        /// Gets the name of the report data source.
        /// </summary>
        /// <value>The name of the report data source.</value>
        public override string ReportDataSourceName
        {
            // Data source name read by both definitions; renaming it requires changing the
            // definitions as well.
            get { return "spGetTopServers"; }
        }

        [DataMember]
        public int FarmID { get; set; }

        /// <summary>
        /// Names carry the report parameter category, ids do not.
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

        [DataMember]
        public int NumServers { get; set; }

        #endregion
    }
}
