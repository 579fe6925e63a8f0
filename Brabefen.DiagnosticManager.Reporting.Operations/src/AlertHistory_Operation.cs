using Brabefen.DiagnosticManager.Reporting.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using Telerik.Reporting;

namespace Brabefen.DiagnosticManager.Reporting.Operations
{
    /// <summary>
    /// This class sets up the report for execution but filling data and creating parameters
    /// </summary>
    public class AlertHistory_Operation : ReportOperation
    {
        /// <summary>
        /// Initial constructor which sets the local report which will hold a server object
        /// </summary>
        /// <param name="report"></param>
        public AlertHistory_Operation(Brabefen.DiagnosticManager.Reporting.Interfaces.Report report) : base(report) { }

        /// <summary>
        /// Calls Remote Control to get the alert history for this server and sticks the data in the report
        /// </summary>
        public override void getReportDataRemote()
        {
            // Cast each time rather than held in a field; a report of another type gives null here
            // and throws on the next line.
            AlertHistory_Report report1 = Report as AlertHistory_Report;

            // The server ID is passed with 0 for the page and false, the opposite of the page
            // report's call.
            DataSet dataSet = ServerAPI.API.RemoteControl.Report_AlertHistory(report1.FarmID, report1.ServerID, 0, false, report1.Start, report1.End);
            dataSet.Tables[0].DefaultView.Sort = "UTCOccurrenceDateTime desc";
            Report.ReportDataSources = new Dictionary<string, DataTable>();
            Report.ReportDataSources.Add(Report.ReportDataSourceName, dataSet.Tables[0]);
        }

        /// <summary>
        /// This is where all the report paremeters are built, these fill the titule section og the report as well as the controlling report data
        /// </summary>
        public override void buildReportParameterList()
        {
            // The same cast as in the fetch; both methods expect the same AlertHistory_Report.
            AlertHistory_Report report1 = Report as AlertHistory_Report;

            Report.ReportParameters = new List<ReportParameter>(1);
            Report.ReportParameters.Clear();

            Report.ReportParameters.Add(new ReportParameter("executionStart", ReportParameterType.String, DateTime.Now.ToString()));
            Report.ReportParameters.Add(new ReportParameter("FarmID", ReportParameterType.String, report1.FarmID.ToString()));
            Report.ReportParameters.Add(new ReportParameter("FarmName", ReportParameterType.String, report1.FarmName));
            Report.ReportParameters.Add(new ReportParameter("ServerID", ReportParameterType.String, report1.ServerID.ToString()));
            Report.ReportParameters.Add(new ReportParameter("ServerName", ReportParameterType.String, report1.ServerName));

            Report.ReportParameters.Add(new ReportParameter("columnSort", ReportParameterType.Integer, report1.ColumnSort));
            Report.ReportParameters.Add(new ReportParameter("asc", ReportParameterType.Boolean, report1.Asc));


            DateTime start = report1.Start.ToLocalTime();
            DateTime end = report1.End.ToLocalTime();
            Report.ReportParameters.Add(new ReportParameter("DateRange", ReportParameterType.String, string.Format("{0} - {1}", start.ToShortDateString(), end.ToShortDateString())));

            // TimePeriod is sent only to the Telerik report; the RDL list below has no matching
            // entry.
            Report.ReportParameters.Add(new ReportParameter("TimePeriod", ReportParameterType.Integer, report1.ReportingPeriod));

            int alertCount = 0;
            // This depends on the fetch having stored the table under ReportDataSourceName; the
            // indexer throws otherwise.
            DataTable dt = Report.ReportDataSources[Report.ReportDataSourceName];
            if (dt != null)
                alertCount = dt.Rows.Count;
            Report.ReportParameters.Add(new ReportParameter("AlertCount", ReportParameterType.String, alertCount.ToString()));



            //- Repeat changes for our reports that use .rdl files from ReportViewer (meaning they're forms)

            Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);
            Report.ReportParametersRDL.Clear();

            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart", DateTime.Now.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmID", report1.FarmID.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmName", report1.FarmName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("ServerID", report1.ServerID.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("ServerName", report1.ServerName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("DateRange", string.Format("{0} - {1}", start.ToShortDateString(), end.ToShortDateString())));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("AlertCount", alertCount.ToString()));
        }

    }
}
