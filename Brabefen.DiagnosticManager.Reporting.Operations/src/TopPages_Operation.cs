/*
 * Builds the top pages report for a farm over a time window, ranking pages by alerts, load time
 * and downtime. getReportDataRemote makes one remote call that fills three datasets through ref
 * parameters. It merges them with createDataTable into one table tagged by ListID and also
 * registers each source table on its own. createDataTable reads those fields, so it only works
 * after the remote call has filled them. buildReportParameterList writes matching Telerik and RDL
 * parameter lists from the farm, page count and dates.
 */
using Brabefen.DiagnosticManager.Reporting.Interfaces;
using System;
using System.Data;
using System.Collections.Generic;
using Telerik.Reporting;
using Brabefen.DiagnosticManager.ServerAPI;

namespace Brabefen.DiagnosticManager.Reporting.Operations
{
    public class TopPages_Operation : ReportOperation
    {
        #region Class variables
        /// <summary>
        /// Filled through the ref arguments of Report_TopPages; null until getReportDataRemote
        /// runs.
        /// </summary>
        private DataSet _pagesAlertsDataSet;
        private DataSet _pagesLoadDataSet;
        private DataSet _pagesDownTimeDataSet;
        #endregion Class variables

        #region Constructure(s)

        public TopPages_Operation(Interfaces.Report report)
            : base(report)
        {
        }

        #endregion Constructure(s)

        /// <summary>
        /// Rows are appended in three blocks: ListID 1 for alert rows, 2 for load rows and 3 for
        /// downtime rows. Every metric column a block does not carry is set to 0. For example, two
        /// alert rows, three load rows and no downtime rows give five rows tagged 1, 1, 2, 2, 2. A
        /// page ranked in several lists appears once per list, not merged. Each source table must
        /// have the columns its block reads, or the DataRow indexer throws ArgumentException.
        /// </summary>
        private DataTable createDataTable()
        {
            DataTable d = new DataTable();
            d.Columns.Add("SPMonitoredPageID", typeof(int));
            d.Columns.Add("PageTitle", typeof(string));
            d.Columns.Add("PageURL", typeof(string));
            d.Columns.Add("ListID", typeof(int));
            d.Columns.Add("AlertCount", typeof(int));
            d.Columns.Add("WarningCount", typeof(int));
            d.Columns.Add("CriticalCount", typeof(int));
            // The literal 0 values passed to Rows.Add are converted to each column's type, float
            // or int, when the row is stored.
            d.Columns.Add("LoadTime", typeof(float));
            d.Columns.Add("DownTime", typeof(float));
            d.Columns.Add("DownTimePercent", typeof(float));

            int listid = 1;

            foreach (DataRow row in _pagesAlertsDataSet.Tables[0].Rows)
            {
                
                d.Rows.Add(
                    row["SPMonitoredPageID"],        
                    row["PageTitle"],
                    row["PageURL"],     
                    listid,
                    row["AlertCount"],
                    row["WarningCount"],
                    row["CriticalCount"],
                    0,
                    0,
                    0
                    );

            }

            listid = 2;

            foreach (DataRow row in _pagesLoadDataSet.Tables[0].Rows)
            {
                d.Rows.Add(
                    row["SPMonitoredPageID"],
                    row["PageTitle"],
                    row["PageURL"],
                    listid,
                    0,
                    0,
                    0,
                    row["LoadTime"],
                    0,
                    0
                    );

            }

            listid = 3;

            foreach (DataRow row in _pagesDownTimeDataSet.Tables[0].Rows)
            {
                d.Rows.Add(
                    row["SPMonitoredPageID"],
                    row["PageTitle"],
                    row["PageURL"],
                    listid,
                    0,
                    0,
                    0,
                    0,
                    row["DownTime"],
                    row["DownTimePercent"]
                    );

            }

            return d;
        }
        #region Abstract Report.IReportOperation implementations

        public override void getReportDataRemote()
        {
            var report = Report as Entities.TopPages_Report;

            // All three dataset fields are filled by reference in one call, and report.NumPages is
            // passed through unchanged.
            API.RemoteControl.Report_TopPages(report.FarmID, Report.Start, Report.End, report.NumPages, ref _pagesAlertsDataSet, ref _pagesLoadDataSet, ref _pagesDownTimeDataSet);

            

            Report.ReportDataSources = new Dictionary<string, DataTable>();
            // The merged table can only be built after the datasets arrive. The three raw tables
            // are also registered, so layouts can bind either to the merged list or to each
            // ranking separately.
            Report.ReportDataSources.Add(Report.ReportDataSourceName, createDataTable());
            Report.ReportDataSources.Add("PagesAlertsDataSet", _pagesAlertsDataSet.Tables[0]);
            Report.ReportDataSources.Add("PagesLoadDataSet", _pagesLoadDataSet.Tables[0]);
            Report.ReportDataSources.Add("PagesDownTimeDataSet", _pagesDownTimeDataSet.Tables[0]);
        }

        public override void buildReportParameterList()
        {
            var report = Report as Entities.TopPages_Report;

            Report.ReportParameters = new List<ReportParameter>(1);
            Report.ReportParameters.Clear();

            Report.ReportParameters.Add(new ReportParameter("executionStart", ReportParameterType.String, DateTime.Now.ToString()));
            Report.ReportParameters.Add(new ReportParameter("FarmID", ReportParameterType.String, report.FarmID.ToString()));
            Report.ReportParameters.Add(new ReportParameter("FarmName", ReportParameterType.String, report.FarmName));
            Report.ReportParameters.Add(new ReportParameter("NumPages", ReportParameterType.String, report.NumPages.ToString()));
            // DateRange uses local-converted dates, while UTCStart and UTCEnd below format the
            // unconverted Report.Start and Report.End. All three use the current culture.
            DateTime localStart = Report.Start.ToLocalTime();
            DateTime localEnd = Report.End.ToLocalTime();
            Report.ReportParameters.Add(new ReportParameter("DateRange", ReportParameterType.String, string.Format("{0} - {1}", localStart.ToShortDateString(), localEnd.ToShortDateString())));
            Report.ReportParameters.Add(new ReportParameter("UTCStart", ReportParameterType.String, Report.Start.ToString()));
            Report.ReportParameters.Add(new ReportParameter("UTCEnd", ReportParameterType.String, Report.End.ToString()));

            Report.ReportParameters.Add(new ReportParameter("Period", ReportParameterType.String, "1")); // this is the period parameter for reporting services

            Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);
            Report.ReportParametersRDL.Clear();

            // The RDL list repeats the Telerik values, except that executionStart is read from the
            // clock again.
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart", DateTime.Now.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmID", report.FarmID.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmName", report.FarmName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("NumPages", report.NumPages.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("DateRange", string.Format("{0} - {1}", localStart.ToShortDateString(), localEnd.ToShortDateString())));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UTCStart", Report.Start.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UTCEnd", Report.End.ToString()));

            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("Period", "1")); // this is the period parameter for reporting services
        }

        #endregion Abstract Report.IReportOperation implementations
    }
}
