/*
 * Fetches the farm-wide content-summary tier of active alerts from the remote server and prepares
 * the values the report shows. getReportDataRemote stores the first returned table under the
 * report's data-source name. buildReportParameterList reads that same entry back to count the
 * alerts, so the fetch must run first. The parameters are then built twice: once as typed Telerik
 * parameters, and once as string-only WinForms parameters for the RDL path.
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
    public class ActiveAlertsContentSummary_Operation : ReportOperation
    {
        private ActiveAlertsContentSummary_Report ActiveAlertsContentSummary_Report { get; set; }
        public ActiveAlertsContentSummary_Operation(Interfaces.Report activeAlertsContentSummary_Report) : base(activeAlertsContentSummary_Report)
        {
            // The base class has already received the same object; an argument of any other report
            // type throws InvalidCastException here.
            this.ActiveAlertsContentSummary_Report = (ActiveAlertsContentSummary_Report)activeAlertsContentSummary_Report;
        }

        public override void getReportDataRemote()
        {
            // Passes -1 where the page and server operations pass a page or server ID, along with
            // the content-summary tier cast to int. Only Tables[0] of the result is used, so the
            // result needs at least one table.
            DataSet activeAlertsDataSet = API.RemoteControl.Report_ActiveAlerts(ActiveAlertsContentSummary_Report.FarmID, -1, (int)JSON.Report.ActiveAlertsTiers.ActiveAlertsContentSummaryTier);
            // Only the table's default view is sorted; the Rows collection keeps the order the
            // server returned, so only readers going through the default view see the newest
            // occurrences first.
            activeAlertsDataSet.Tables[0].DefaultView.Sort = "UTCOccurrenceDateTime desc";
            // A fresh dictionary replaces any earlier one, so a second call does not fail on a
            // duplicate key in Add.
            ActiveAlertsContentSummary_Report.ReportDataSources = new Dictionary<string, DataTable>();
            ActiveAlertsContentSummary_Report.ReportDataSources.Add(ActiveAlertsContentSummary_Report.ReportDataSourceName, activeAlertsDataSet.Tables[0]);
        }
        public override void buildReportParameterList()
        {

            ActiveAlertsContentSummary_Report.ReportParameters = new List<ReportParameter>(1);
            ActiveAlertsContentSummary_Report.ReportParameters.Clear();

            ActiveAlertsContentSummary_Report.ReportParameters.Add(new ReportParameter("executionStart", ReportParameterType.String, DateTime.Now.ToString()));
            ActiveAlertsContentSummary_Report.ReportParameters.Add(new ReportParameter("FarmID", ReportParameterType.String, ActiveAlertsContentSummary_Report.FarmID.ToString()));
            ActiveAlertsContentSummary_Report.ReportParameters.Add(new ReportParameter("FarmName", ReportParameterType.String, ActiveAlertsContentSummary_Report.FarmName));
            // columnSort and asc go only to the Telerik list and keep their integer and boolean
            // types.
            ActiveAlertsContentSummary_Report.ReportParameters.Add(new ReportParameter("columnSort", ReportParameterType.Integer, ActiveAlertsContentSummary_Report.ColumnSort));
            ActiveAlertsContentSummary_Report.ReportParameters.Add(new ReportParameter("asc", ReportParameterType.Boolean, ActiveAlertsContentSummary_Report.Asc));

            int count = 0;
            // The indexer throws if getReportDataRemote has not stored this entry yet; the null
            // check covers only a null table stored under the key. For example, a 12-row table
            // gives AlertCount "12" and a null table gives "0".
            DataTable table = ActiveAlertsContentSummary_Report.ReportDataSources[ActiveAlertsContentSummary_Report.ReportDataSourceName];
            if (table != null)
            {
                count = table.Rows.Count;
            }
            ActiveAlertsContentSummary_Report.ReportParameters.Add(new ReportParameter("AlertCount", ReportParameterType.String, count.ToString()));



            // The RDL list holds only strings and leaves out columnSort and asc. DateTime.Now is
            // read again here, so this executionStart can differ slightly from the Telerik one.
            ActiveAlertsContentSummary_Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);
            ActiveAlertsContentSummary_Report.ReportParametersRDL.Clear();

            ActiveAlertsContentSummary_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart", DateTime.Now.ToString()));
            ActiveAlertsContentSummary_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmID", ActiveAlertsContentSummary_Report.FarmID.ToString()));
            ActiveAlertsContentSummary_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmName", ActiveAlertsContentSummary_Report.FarmName));
            ActiveAlertsContentSummary_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("AlertCount", count.ToString()));
        }

    }
}
