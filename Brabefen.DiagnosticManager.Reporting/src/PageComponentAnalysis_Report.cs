/*
 * Describes the page component analysis report for the shared Report base. Private constants feed
 * all five overrides. The farm ID and name, the page ID and the number of entries to display are
 * serialized per instance, and the constructor sets their defaults.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    [Serializable]
    public class PageComponentAnalysis_Report : Report
    {
        #region Contracts

        /// <summary>
        /// The friendly name has no spaces, while REPORT_TITLE below is spaced, so the two strings
        /// differ.
        /// </summary>
        private const string FRIENDLY_NAME = "PageComponentAnalysis";
        private const string REPORT_PATH_TELERIK = "PageComponentAnalysis.trdx";
        private const string REPORT_PATH_RDL = "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.PageComponentAnalysis.rdl";
        /// <summary>
        /// The data source is "SPActiveAlerts", which is not named after the report.
        /// </summary>
        private const string REPORT_DATASOURCE = "SPActiveAlerts";
        private const string REPORT_TITLE = "Page Component Analysis";

        #endregion

        #region Properties

        public override string ReportFriendlyName
        {
            get { return FRIENDLY_NAME; }
        }

        public override string ReportTitle
        {
            get { return REPORT_TITLE; }
        }

        public override string ReportPathTelerik
        {
            get { return REPORT_PATH_TELERIK; }
        }

        public override string ReportPathRDL
        {
            get { return REPORT_PATH_RDL; }
        }

        public override string ReportDataSourceName
        {
            get { return REPORT_DATASOURCE; }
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
        /// The ID of the page at the last refresh.
        /// </summary>
        [DataMember]
        public int PageID { get; set; }

        /// <summary>
        /// The number of entries to display.
        /// </summary>
        [DataMember]
        public int NumOfDisplay { get; set; }

        #endregion

        #region Constructors

        public PageComponentAnalysis_Report()
        {
            // The farm and page IDs start at -1 and the farm name starts empty, so unset
            // selections differ from 0 and null. NumOfDisplay starts at 50 instead of the int
            // default of 0.
            FarmID = -1;
            FarmName = String.Empty;
            PageID = -1;
            NumOfDisplay = 50;
        }

        #endregion
    }
}
