/*
 * Retrieves the active alerts of the servers tier for one farm and server, then prepares the
 * values the servers report displays. getReportDataRemote sends the report's FarmID and ServerID
 * with that tier and keeps only the first table, stored under the report's data-source name.
 * buildReportParameterList depends on that stored entry to count the alerts, so the data must be
 * fetched before the parameters are built. The parameters are produced twice: typed for Telerik,
 * and as plain strings for the WinForms RDL path.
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
    public class ActiveAlertsServers_Operation : ReportOperation
    {
        /// <summary>
        /// Holds the same report object as the base class, cast once so the server fields and
        /// parameter lists can be read directly.
        /// </summary>
        private ActiveAlertsServers_Report ActiveAlertsServers_Report { get; set; }
        public ActiveAlertsServers_Operation(Interfaces.Report activeAlertsServersReport) : base(activeAlertsServersReport)
        {
            // Throws InvalidCastException if the report passed in is not an
            // ActiveAlertsServers_Report.
            this.ActiveAlertsServers_Report = (ActiveAlertsServers_Report)activeAlertsServersReport;
        }

        public override void getReportDataRemote()
        {
            // ActiveAlerts_Operation passes the same FarmID and ServerID with a different tier
            // value, so the tier alone separates the two result sets. Any tables after Tables[0]
            // are ignored.
            DataSet activeAlertsDataSet = API.RemoteControl.Report_ActiveAlerts(ActiveAlertsServers_Report.FarmID, ActiveAlertsServers_Report.ServerID, (int)JSON.Report.ActiveAlertsTiers.ActiveAlertsServersTier);
            // Sorting the default view does not reorder Rows; only readers of the view see rows
            // newest first.
            activeAlertsDataSet.Tables[0].DefaultView.Sort = "UTCOccurrenceDateTime desc";
            // A new dictionary on each call means Add never meets a key left from an earlier
            // fetch.
            ActiveAlertsServers_Report.ReportDataSources = new Dictionary<string, DataTable>();
            ActiveAlertsServers_Report.ReportDataSources.Add(ActiveAlertsServers_Report.ReportDataSourceName, activeAlertsDataSet.Tables[0]);
        }
        public override void buildReportParameterList()
        {

            ActiveAlertsServers_Report.ReportParameters = new List<ReportParameter>(1);
            ActiveAlertsServers_Report.ReportParameters.Clear();

            ActiveAlertsServers_Report.ReportParameters.Add(new ReportParameter("executionStart", ReportParameterType.String, DateTime.Now.ToString()));
            ActiveAlertsServers_Report.ReportParameters.Add(new ReportParameter("FarmID", ReportParameterType.String, ActiveAlertsServers_Report.FarmID.ToString()));
            ActiveAlertsServers_Report.ReportParameters.Add(new ReportParameter("FarmName", ReportParameterType.String, ActiveAlertsServers_Report.FarmName));
            // ServerID travels as its text form alongside ServerName, e.g. 7 becomes "7".
            ActiveAlertsServers_Report.ReportParameters.Add(new ReportParameter("ServerID", ReportParameterType.String, ActiveAlertsServers_Report.ServerID.ToString()));
            ActiveAlertsServers_Report.ReportParameters.Add(new ReportParameter("ServerName", ReportParameterType.String, ActiveAlertsServers_Report.ServerName));
            // Only the Telerik list carries columnSort and asc, typed as integer and boolean.
            ActiveAlertsServers_Report.ReportParameters.Add(new ReportParameter("columnSort", ReportParameterType.Integer, ActiveAlertsServers_Report.ColumnSort));
            ActiveAlertsServers_Report.ReportParameters.Add(new ReportParameter("asc", ReportParameterType.Boolean, ActiveAlertsServers_Report.Asc));

            int count = 0;
            // The indexer throws when getReportDataRemote has not run, because the key is missing;
            // the null check only catches a null table stored under the key. Five rows give
            // AlertCount "5".
            DataTable table = ActiveAlertsServers_Report.ReportDataSources[ActiveAlertsServers_Report.ReportDataSourceName];
            if (table != null)
            {
                count = table.Rows.Count;
            }
            ActiveAlertsServers_Report.ReportParameters.Add(new ReportParameter("AlertCount", ReportParameterType.String, count.ToString()));
            



            // The RDL list repeats the identifying values as strings but has no columnSort or asc.
            // DateTime.Now is read again, so executionStart can differ slightly between the two
            // lists.
            ActiveAlertsServers_Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);
            ActiveAlertsServers_Report.ReportParametersRDL.Clear();

            ActiveAlertsServers_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart", DateTime.Now.ToString()));
            ActiveAlertsServers_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmID", ActiveAlertsServers_Report.FarmID.ToString()));
            ActiveAlertsServers_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmName", ActiveAlertsServers_Report.FarmName));
            ActiveAlertsServers_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("ServerID", ActiveAlertsServers_Report.ServerID.ToString()));
            ActiveAlertsServers_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("ServerName", ActiveAlertsServers_Report.ServerName));
            ActiveAlertsServers_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("AlertCount", count.ToString()));
        }

    }
}
