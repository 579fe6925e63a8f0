/*
 * Loads the active alerts for one page of a farm from the remote server and prepares the values
 * the pages report displays. getReportDataRemote requests the pages tier, filtered by the report's
 * FarmID and PageID, and stores the first returned table under the report's data-source name.
 * buildReportParameterList reads that entry back to count the alerts, so it must run after the
 * fetch. It then fills two lists: typed Telerik parameters, and string-only WinForms parameters
 * for the RDL path.
 */
using Brabefen.DiagnosticManager.Reporting.Entities;
using Brabefen.DiagnosticManager.ServerAPI;
using System;
using System.Collections.Generic;
using System.Data;
using Telerik.Reporting;
using Interfaces = Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Operations
{
    public class ActiveAlertsPages_Operation : ReportOperation
    {
        /// <summary>
        /// Typed view of the same object handed to the base class, kept so FarmID, PageID and the
        /// parameter lists can be reached without casting.
        /// </summary>
        private ActiveAlertsPages_Report ActiveAlertsPages_Report { get; set; }
        public ActiveAlertsPages_Operation(Interfaces.Report activeAlertsPagesReport) : base(activeAlertsPagesReport)
        {
            // An argument of any other report type throws InvalidCastException here.
            this.ActiveAlertsPages_Report = (ActiveAlertsPages_Report)activeAlertsPagesReport;
        }

        public override void getReportDataRemote()
        {
            // Only Tables[0] is read, and indexing an empty Tables collection throws, so the
            // result must contain at least one table.
            DataSet activeAlertsDataSet = API.RemoteControl.Report_ActiveAlerts(ActiveAlertsPages_Report.FarmID, ActiveAlertsPages_Report.PageID, (int)JSON.Report.ActiveAlertsTiers.ActiveAlertsPagesTier);
            // This sorts only the table's default view, newest occurrence first; the Rows
            // collection keeps the order the server returned.
            activeAlertsDataSet.Tables[0].DefaultView.Sort = "UTCOccurrenceDateTime desc";
            // Replacing the dictionary keeps a repeated fetch from hitting a duplicate key in Add.
            ActiveAlertsPages_Report.ReportDataSources = new Dictionary<string, DataTable>();
            ActiveAlertsPages_Report.ReportDataSources.Add(ActiveAlertsPages_Report.ReportDataSourceName, activeAlertsDataSet.Tables[0]);
        }
        public override void buildReportParameterList()
        {

            ActiveAlertsPages_Report.ReportParameters = new List<ReportParameter>(1);
            ActiveAlertsPages_Report.ReportParameters.Clear();

            ActiveAlertsPages_Report.ReportParameters.Add(new ReportParameter("executionStart", ReportParameterType.String, DateTime.Now.ToString()));
            ActiveAlertsPages_Report.ReportParameters.Add(new ReportParameter("FarmID", ReportParameterType.String, ActiveAlertsPages_Report.FarmID.ToString()));
            ActiveAlertsPages_Report.ReportParameters.Add(new ReportParameter("FarmName", ReportParameterType.String, ActiveAlertsPages_Report.FarmName));
            // The page is identified by both its numeric ID, sent as text (42 becomes "42"), and
            // its display name.
            ActiveAlertsPages_Report.ReportParameters.Add(new ReportParameter("PageID", ReportParameterType.String, ActiveAlertsPages_Report.PageID.ToString()));
            ActiveAlertsPages_Report.ReportParameters.Add(new ReportParameter("PageName", ReportParameterType.String, ActiveAlertsPages_Report.PageName));
            // columnSort and asc reach only the Telerik list and keep their integer and boolean
            // types.
            ActiveAlertsPages_Report.ReportParameters.Add(new ReportParameter("columnSort", ReportParameterType.Integer, ActiveAlertsPages_Report.ColumnSort));
            ActiveAlertsPages_Report.ReportParameters.Add(new ReportParameter("asc", ReportParameterType.Boolean, ActiveAlertsPages_Report.Asc));

            int count = 0;
            // The indexer throws KeyNotFoundException if the fetch has not stored this entry; a
            // null table stored under the key yields an AlertCount of "0".
            DataTable table = ActiveAlertsPages_Report.ReportDataSources[ActiveAlertsPages_Report.ReportDataSourceName];
            if (table != null)
            {
                count = table.Rows.Count;
            }
            ActiveAlertsPages_Report.ReportParameters.Add(new ReportParameter("AlertCount", ReportParameterType.String, count.ToString()));
            



            // The RDL list is all strings and omits columnSort and asc. Its executionStart comes
            // from a second read of DateTime.Now, so it may differ slightly from the Telerik
            // value.
            ActiveAlertsPages_Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);
            ActiveAlertsPages_Report.ReportParametersRDL.Clear();

            ActiveAlertsPages_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart", DateTime.Now.ToString()));
            ActiveAlertsPages_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmID", ActiveAlertsPages_Report.FarmID.ToString()));
            ActiveAlertsPages_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmName", ActiveAlertsPages_Report.FarmName));
            ActiveAlertsPages_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("PageID", ActiveAlertsPages_Report.PageID.ToString()));
            ActiveAlertsPages_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("PageName", ActiveAlertsPages_Report.PageName));
            ActiveAlertsPages_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("AlertCount", count.ToString()));
        }

    }
}
