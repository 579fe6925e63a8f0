/*
 * Pulls the active-alerts tier for a farm and server from the remote server and turns it into a
 * data source and parameter values for the report. getReportDataRemote keeps the first returned
 * table under the report's data-source name. buildReportParameterList reads that entry back to
 * count the alerts, so it needs the fetch to have run first. It then fills a typed Telerik
 * parameter list and a string-only WinForms list for the RDL path.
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
    public class ActiveAlerts_Operation : ReportOperation
    {
        /// <summary>
        /// The same object the base class holds, cast once so its fields need no casting later.
        /// </summary>
        private ActiveAlerts_Report ActiveAlerts_Report { get; set; }
        public ActiveAlerts_Operation(Interfaces.Report activeAlerts_Report) : base(activeAlerts_Report)
        {
            // Any other report type passed in throws InvalidCastException here.
            this.ActiveAlerts_Report = (ActiveAlerts_Report)activeAlerts_Report;
        }

        public override void getReportDataRemote()
        {
            // Uses the same FarmID and ServerID arguments as the servers operation but the plain
            // active-alerts tier. Only Tables[0] of the result is kept.
            DataSet activeAlertsDataSet = API.RemoteControl.Report_ActiveAlerts(ActiveAlerts_Report.FarmID, ActiveAlerts_Report.ServerID, (int)JSON.Report.ActiveAlertsTiers.ActiveAlertsTier);
            // Only the default view is ordered newest first; the table's Rows keep the server's
            // order.
            activeAlertsDataSet.Tables[0].DefaultView.Sort = "UTCOccurrenceDateTime desc";
            // Replacing the dictionary keeps a repeated fetch from throwing on a duplicate key.
            ActiveAlerts_Report.ReportDataSources = new Dictionary<string, DataTable>();
            ActiveAlerts_Report.ReportDataSources.Add(ActiveAlerts_Report.ReportDataSourceName, activeAlertsDataSet.Tables[0]);
        }
        public override void buildReportParameterList()
        {

            ActiveAlerts_Report.ReportParameters = new List<ReportParameter>(1);
            ActiveAlerts_Report.ReportParameters.Clear();

            ActiveAlerts_Report.ReportParameters.Add(new ReportParameter("executionStart", ReportParameterType.String, DateTime.Now.ToString()));
            ActiveAlerts_Report.ReportParameters.Add(new ReportParameter("FarmID", ReportParameterType.String, ActiveAlerts_Report.FarmID.ToString()));
            ActiveAlerts_Report.ReportParameters.Add(new ReportParameter("FarmName", ReportParameterType.String, ActiveAlerts_Report.FarmName));
            ActiveAlerts_Report.ReportParameters.Add(new ReportParameter("ServerID", ReportParameterType.String, ActiveAlerts_Report.ServerID.ToString()));
            ActiveAlerts_Report.ReportParameters.Add(new ReportParameter("ServerName", ReportParameterType.String, ActiveAlerts_Report.ServerName));
            // columnSort and asc are sent only to Telerik, as integer and boolean.
            ActiveAlerts_Report.ReportParameters.Add(new ReportParameter("columnSort", ReportParameterType.Integer, ActiveAlerts_Report.ColumnSort));
            ActiveAlerts_Report.ReportParameters.Add(new ReportParameter("asc", ReportParameterType.Boolean, ActiveAlerts_Report.Asc));


            int count = 0;
            // A missing key throws here if the fetch has not run; a null table stored under the
            // key gives AlertCount "0", and 3 rows give "3".
            DataTable table = ActiveAlerts_Report.ReportDataSources[ActiveAlerts_Report.ReportDataSourceName];
            if (table != null)
            {
                count = table.Rows.Count;
            }
            ActiveAlerts_Report.ReportParameters.Add(new ReportParameter("AlertCount", ReportParameterType.String, count.ToString()));



            // Strings only, with no columnSort or asc. executionStart is read from the clock again
            // and can differ slightly from the Telerik value.
            ActiveAlerts_Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);
            ActiveAlerts_Report.ReportParametersRDL.Clear();

            ActiveAlerts_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart", DateTime.Now.ToString()));
            ActiveAlerts_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmID", ActiveAlerts_Report.FarmID.ToString()));
            ActiveAlerts_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmName", ActiveAlerts_Report.FarmName));
            ActiveAlerts_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("ServerID", ActiveAlerts_Report.ServerID.ToString()));
            ActiveAlerts_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("ServerName", ActiveAlerts_Report.ServerName));
            ActiveAlerts_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("AlertCount", count.ToString()));
        }

    }
}
