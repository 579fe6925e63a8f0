/*
 * Defines a report entity on the shared Report base for a custom metric summary. Private constants
 * supply the Telerik file, the RDL resource name, the data source and the title. Settable
 * properties carry the server, farm, interval, offset and custom-report choices, and all of them
 * are serialized as data members. The friendly name is not a constant: it reads BuiltinReportName,
 * so it follows whatever the caller stores there.
 */
using System;
using Brabefen.DiagnosticManager.Reporting.Interfaces;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    [Serializable]
    public class CannedCustomReport_Report : Report
    {
        #region Contracts
        private const string REPORT_PATH_TELERIK = "MetricSummaryCustomReport.trdx";
        private const string REPORT_PATH_RDL = "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.MetricSummaryCustomReport.rdl";
        private const string REPORT_DATASOURCE = "spCPUSummary";
        private const string REPORT_TITLE = "Farm Summary";
        private const string FRIENDLY_NAME = "CannedCustomReport";

        public override string ReportDataSourceName
        {
            get { return REPORT_DATASOURCE; }
        }

        /// <summary>
        /// Nothing in this class assigns BuiltinReportName, so this returns null until a caller
        /// sets that property.
        /// </summary>
        public override string ReportFriendlyName
        {
            get { return BuiltinReportName; }
        }

        public override string ReportPathRDL
        {
            get { return REPORT_PATH_RDL; }
        }

        public override string ReportPathTelerik
        {
            get { return REPORT_PATH_TELERIK; }
        }

        public override string ReportTitle
        {
            get { return REPORT_TITLE; }
        }
        #endregion

        [DataMember]
        public int Interval { get; set; }

        #region Required Parameters
        /// <summary>
        /// Only the two name properties carry the "Report Parameters" category, which groups them
        /// in a property grid. The matching ServerID and FarmID are serialized but not grouped
        /// there.
        /// </summary>
        [DataMember]
        [Category("Report Parameters")]
        public string ServerName { get; set; }

        [DataMember]
        public int ServerID { get; set; }

        [DataMember]
        [Category("Report Parameters")]
        public string FarmName { get; set; }

        [DataMember]
        public int FarmID { get; set; }

        [DataMember]
        public int Offset { get; set; }
        #endregion

        #region Custom Report Parameters
        [DataMember]
        public bool ShowTables { get; set; }
        [DataMember]
        public string BuiltinReportName { get; set; }
        /// <summary>
        /// SampleSize is kept as text, and nothing in this class parses it.
        /// </summary>
        [DataMember]
        public string SampleSize { get; set; }
        [DataMember]
        public bool BuiltinReport { get; set; }
        [DataMember]
        public int CustomReportID { get; set; }
        #endregion
    }
}
