/*
 * Produces the data and parameters for a statistics report on one monitored page.
 * getReportDataRemote makes a single remote call that returns the page's name and address plus two
 * data sets, and registers the first table of each as a report data source under a fixed key.
 * buildReportParameterList then fills two parallel parameter lists, one for Telerik reports and
 * one for Microsoft RDL reports. Both lists draw on the report's settings and on the name and
 * address captured by the remote call. The fields carry that state between the two calls, so data
 * retrieval has to run before the parameters are built.
 */
using Brabefen.DiagnosticManager.Reporting.Entities;
using Brabefen.DiagnosticManager.Reporting.Interfaces;
using Brabefen.DiagnosticManager.ServerAPI;
using System.Collections.Generic;
using System;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using System.Data;
using Telerik.Reporting;
using Microsoft.Reporting.WinForms;
using Report = Brabefen.DiagnosticManager.Reporting.Interfaces.Report;

namespace Brabefen.DiagnosticManager.Reporting.Operations
{
    public class PageStatistics_Operation : ReportOperation
    {
        /// <summary>
        /// Set through out parameters of the remote call; only the first table of each data set is
        /// used.
        /// </summary>
        private DataSet _pageDataSet;
        private DataSet _pageByWfeDataSet;
        /// <summary>
        /// These stay empty until getReportDataRemote fills them, so parameters built before that
        /// carry an empty page name and address.
        /// </summary>
        string _pageName = string.Empty;
        string _pageAddress = string.Empty;

        public PageStatistics_Operation(Report report)
            : base(report)
        {
            
        }

        public override void getReportDataRemote()
        {
            // The report must be a PageStatistics_Report; otherwise data is null and reading
            // PageID throws NullReferenceException.
            PageStatistics_Report data = this.Report as PageStatistics_Report;

            API.RemoteControl.Report_PageStatistics(data.PageID, data.Start, data.End, data.Offset, data.Interval,
                out _pageName, out _pageAddress,
                out _pageDataSet, out _pageByWfeDataSet);

            // A fresh dictionary replaces any earlier sources, so a second call does not fail on a
            // duplicate key in Add.
            this.Report.ReportDataSources = new Dictionary<string, DataTable>();
            this.Report.ReportDataSources.Add("spGetPageSummary", _pageDataSet.Tables[0]);
            this.Report.ReportDataSources.Add("spGetPageSummaryByWfe", _pageByWfeDataSet.Tables[0]);
        }

        public void TelerikParameters()
        {
            var data = Report as PageStatistics_Report;

            // The list is rebuilt on each call, so the parameters always reflect the current
            // report settings and the last fetched page details.
            Report.ReportParameters = new List<Telerik.Reporting.ReportParameter>(1);
            Report.ReportParameters.Clear();
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("PageID", ReportParameterType.String, data.PageID.ToString()));
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("PageName", ReportParameterType.String, _pageName));
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("PageAddress", ReportParameterType.String, _pageAddress));

            // The checkbox state is passed as its text form, so it reaches the report as a string
            // parameter.
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("DisplayTables", ReportParameterType.String, data.ShowTablesCheckbox.ToString()));
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("executionStart", ReportParameterType.String, DateTime.Now.ToString()));
            // DateRange shows local short dates for display, while UTCStart and UTCEnd below keep
            // the unconverted Start and End values; ToLocalTime treats a value of Unspecified kind
            // as UTC and leaves a Local one unchanged.
            DateTime localStart = data.Start.ToLocalTime();
            DateTime localEnd = data.End.ToLocalTime();
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("DateRange", ReportParameterType.String, String.Format("{0} - {1}", localStart.ToShortDateString(), localEnd.ToShortDateString())));
            // The quoted separators are literal, so the text is year-month-day with a 24-hour time
            // whatever the current culture's date and time separators are.
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("UTCStart", ReportParameterType.String, data.Start.ToString("yyyy'-'MM'-'dd HH':'mm':'ss")));
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("UTCEnd", ReportParameterType.String, data.End.ToString("yyyy'-'MM'-'dd HH':'mm':'ss")));
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("UTCOffset", ReportParameterType.String, data.Offset.ToString()));
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("Interval", ReportParameterType.String, data.Interval.ToString()));
            // Only the Telerik list carries the sort column and direction; MicrosoftParameters has
            // no counterpart for these two.
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("columnSort", ReportParameterType.Integer, Report.ColumnSort));
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("asc", ReportParameterType.Boolean, Report.Asc));

        }

        public void MicrosoftParameters()
        {
            var data = Report as PageStatistics_Report;


            // Builds the RDL list with the same names and values as the Telerik list except
            // columnSort and asc, each value given as a plain string.
            Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);
            Report.ReportParametersRDL.Clear();
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("PageID", data.PageID.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("PageName", _pageName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("PageAddress", _pageAddress));

            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("DisplayTables", data.ShowTablesCheckbox.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart", DateTime.Now.ToString()));
            DateTime localStart = data.Start.ToLocalTime();
            DateTime localEnd = data.End.ToLocalTime();
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("DateRange", String.Format("{0} - {1}", localStart.ToShortDateString(), localEnd.ToShortDateString())));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UTCStart", data.Start.ToString("yyyy'-'MM'-'dd HH':'mm':'ss")));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UTCEnd", data.End.ToString("yyyy'-'MM'-'dd HH':'mm':'ss")));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UTCOffset", data.Offset.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("Interval", data.Interval.ToString()));
        }

        public override void buildReportParameterList()
        {
            var data = Report as PageStatistics_Report;
            // Both lists are rebuilt from scratch here, and both read the page name and address
            // left by getReportDataRemote.
            TelerikParameters();
            MicrosoftParameters();
        }
    }
}
