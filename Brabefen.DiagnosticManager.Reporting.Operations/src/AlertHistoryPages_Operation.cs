/*
 * Prepares the page-scoped alert history report for rendering. getReportDataRemote fetches the
 * alert rows for the report's farm, page and time window and stores the first table under the
 * report's data source name. buildReportParameterList then turns the report's fields and that
 * table's row count into two lists: Telerik parameters and ReportViewer parameters. The parameter
 * step reads the table stored by the data step, so getReportDataRemote must run first on the same
 * operation.
 */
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
    public class AlertHistoryPages_Operation : ReportOperation
    {
        /// <summary>
        /// Refers to the same object as the base Report, typed as the page report so that FarmID,
        /// PageID, PageName and the time window can be read.
        /// </summary>
        private AlertHistoryPages_Report AlertHistoryPages_Report { get; set; }

        /// <summary>
        /// Initial constructor which sets the local report which will hold a page object
        /// </summary>
        /// <param name="report"></param>
        public AlertHistoryPages_Operation(Brabefen.DiagnosticManager.Reporting.Interfaces.Report report) : base(report)
        {
            // The as cast yields null instead of throwing when another report type is passed; the
            // members below use this property without a check, so the argument must be an
            // AlertHistoryPages_Report.
            AlertHistoryPages_Report = report as AlertHistoryPages_Report;
        }

        /// <summary>
        /// Calls Remote Control to get the alert history for this page and sticks the data in the report
        /// </summary>
        public override void getReportDataRemote()
        {
            // Passes 0 for the server and true for the flag, the reverse of
            // AlertHistory_Operation, which passes a server ID, 0 for the page and false.
            DataSet dataSet = ServerAPI.API.RemoteControl.Report_AlertHistory(AlertHistoryPages_Report.FarmID, 0, AlertHistoryPages_Report.PageID, true, AlertHistoryPages_Report.Start, AlertHistoryPages_Report.End);
            // Sorting the DefaultView orders what binds to the view, newest occurrence first,
            // without reordering the rows stored in the table.
            dataSet.Tables[0].DefaultView.Sort = "UTCOccurrenceDateTime desc";
            // A new dictionary replaces any sources left from an earlier run, so the Add below
            // cannot meet a duplicate key on a repeated call.
            Report.ReportDataSources = new Dictionary<string, DataTable>();
            Report.ReportDataSources.Add(Report.ReportDataSourceName, dataSet.Tables[0]);
        }

        /// <summary>
        /// This is where all the report paremeters are built, these fill the titule section og the report as well as the controlling report data
        /// </summary>
        public override void buildReportParameterList()
        {
            // Replaced on every call so parameters never pile up across runs; the capacity of 1 is
            // only a starting size and the list grows as entries are added.
            AlertHistoryPages_Report.ReportParameters = new List<ReportParameter>(1);
            AlertHistoryPages_Report.ReportParameters.Clear();

            // The execution time is the local clock rendered with the current culture's default
            // date and time format.
            AlertHistoryPages_Report.ReportParameters.Add(new ReportParameter("executionStart", ReportParameterType.String, DateTime.Now.ToString()));
            AlertHistoryPages_Report.ReportParameters.Add(new ReportParameter("FarmID", ReportParameterType.String, AlertHistoryPages_Report.FarmID.ToString()));
            AlertHistoryPages_Report.ReportParameters.Add(new ReportParameter("FarmName", ReportParameterType.String, AlertHistoryPages_Report.FarmName));
            AlertHistoryPages_Report.ReportParameters.Add(new ReportParameter("PageID", ReportParameterType.String, AlertHistoryPages_Report.PageID.ToString()));
            AlertHistoryPages_Report.ReportParameters.Add(new ReportParameter("PageName", ReportParameterType.String, AlertHistoryPages_Report.PageName));

            // Sort column and direction go in as integer and boolean parameters, unlike the string
            // parameters around them.
            AlertHistoryPages_Report.ReportParameters.Add(new ReportParameter("columnSort", ReportParameterType.Integer, AlertHistoryPages_Report.ColumnSort));
            AlertHistoryPages_Report.ReportParameters.Add(new ReportParameter("asc", ReportParameterType.Boolean, AlertHistoryPages_Report.Asc));

            // Converting to local time before taking the date can shift the shown day: an End of
            // 23:30 UTC shows as the next day where local time is UTC+1.
            DateTime start = AlertHistoryPages_Report.Start.ToLocalTime();
            DateTime end = AlertHistoryPages_Report.End.ToLocalTime();
            AlertHistoryPages_Report.ReportParameters.Add(new ReportParameter("DateRange", ReportParameterType.String, string.Format("{0} - {1}", start.ToShortDateString(), end.ToShortDateString())));

            // The count stays 0 when the stored table is null; otherwise it is the table's full
            // row count.
            int alertCount = 0;
            DataTable dt = Report.ReportDataSources[Report.ReportDataSourceName];
            if (dt != null)
                alertCount = dt.Rows.Count;
            AlertHistoryPages_Report.ReportParameters.Add(new ReportParameter("AlertCount", ReportParameterType.String, alertCount.ToString()));



            //- Repeat changes for our reports that use .rdl files from ReportViewer (meaning they're forms)

            AlertHistoryPages_Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);
            // The ReportViewer list mirrors the Telerik one without columnSort and asc, reusing
            // the same local dates and count, though executionStart is read from the clock again.
            AlertHistoryPages_Report.ReportParametersRDL.Clear();

            AlertHistoryPages_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart", DateTime.Now.ToString()));
            AlertHistoryPages_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("PageName", AlertHistoryPages_Report.PageName));
            AlertHistoryPages_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmID", AlertHistoryPages_Report.FarmID.ToString()));
            AlertHistoryPages_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmName", AlertHistoryPages_Report.FarmName));
            AlertHistoryPages_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("PageID", AlertHistoryPages_Report.PageID.ToString()));
            AlertHistoryPages_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("DateRange", string.Format("{0} - {1}", start.ToShortDateString(), end.ToShortDateString())));
            AlertHistoryPages_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("AlertCount", alertCount.ToString()));
        }

    }
}
