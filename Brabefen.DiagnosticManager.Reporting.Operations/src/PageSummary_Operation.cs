/*
 * Fetches one page's statistics for a time range through a remote call, keeps the page name,
 * address and two data sets in fields, and exposes the first table of each data set as report data
 * sources. buildReportParameterList then fills matching Telerik and Microsoft parameter lists from
 * the report's settings and those stored values, so the fields are state shared between the two
 * methods. Unlike the page statistics operation, neither list carries sort parameters.
 */
using Brabefen.DiagnosticManager.Reporting.Entities;
using Brabefen.DiagnosticManager.Reporting.Interfaces;
using Brabefen.DiagnosticManager.ServerAPI;
using System.Collections.Generic;
using System;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Telerik.Reporting;
using Microsoft.Reporting.WinForms;
using System.Data;
using Report = Brabefen.DiagnosticManager.Reporting.Interfaces.Report;

namespace Brabefen.DiagnosticManager.Reporting.Operations
{
    /// <summary>
    /// Report operation for a page summary; uses the same statistics call as the page statistics
    /// report, with the sample size as the interval.
    /// </summary>
    public class PageSummary_Operation : ReportOperation
    {
        #region Private Variables
        /// <summary>
        /// Set only through the out parameters of getReportDataRemote; until then these are null,
        /// and the PageName and PageAddress parameters go out as null.
        /// </summary>
        private string _pageName;
        private string _pageAddress;
        /// <summary>
        /// Only the first table of each data set is read.
        /// </summary>
        private DataSet _pageDataSet;
        private DataSet _pageByWfeDataSet;
        #endregion

        public PageSummary_Operation(Report report)
            : base(report)
        {
        }

        /// <summary>
        /// Must run before buildReportParameterList, which reads the page name and address set
        /// here.
        /// </summary>
        public override void getReportDataRemote()
        {
            // The as cast yields null for any other report type, so the first member access below
            // then throws a NullReferenceException.
            PageSummary_Report data = this.Report as PageSummary_Report;

            // Sample size is passed in the interval position of the call.
            API.RemoteControl.Report_PageStatistics(data.PageID, data.Start, data.End, data.Offset, data.SampleSize,
                out _pageName, out _pageAddress, 
                out _pageDataSet, out _pageByWfeDataSet);

            // A fresh dictionary each time keeps a repeated call from adding duplicate keys.
            this.Report.ReportDataSources = new Dictionary<string, DataTable>();
            // If a returned data set has no tables, Tables[0] throws here, before either source is
            // added.
            this.Report.ReportDataSources.Add("spGetPageSummary", _pageDataSet.Tables[0]);
            this.Report.ReportDataSources.Add("spGetPageSummaryByWfe", _pageByWfeDataSet.Tables[0]);
        }

        /// <summary>
        /// Both lists are built from the same locals and fields, so the two engines get the same
        /// date strings.
        /// </summary>
        public override void buildReportParameterList()
        {
            var data = this.Report as PageSummary_Report;

            // Local dates are used only for the displayed range; the UTC parameters keep the raw
            // start and end.
            DateTime localStart = data.Start.ToLocalTime();
            // ToLocalTime treats an Unspecified-kind value as UTC and returns a Local-kind value
            // unchanged, so the displayed dates depend on how Start and End were created.
            DateTime localEnd = data.End.ToLocalTime();

            #region TELERIK
            // Lists are recreated on every call, so earlier parameters never remain.
            Report.ReportParameters = new List<Telerik.Reporting.ReportParameter>(1);
            Report.ReportParameters.Clear();
            // Read separately for each list, so the Telerik and Microsoft values can differ by the
            // time between the two reads; the string uses the current culture's default format.
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("executionStart", ReportParameterType.String, DateTime.Now.ToString()));
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("PageID", ReportParameterType.String, data.PageID.ToString()));
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("PageName", ReportParameterType.String, _pageName));
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("PageAddress", ReportParameterType.String, _pageAddress));

            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("DisplayTables", ReportParameterType.String, data.ShowTables.ToString()));
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("DateRange", ReportParameterType.String, String.Format("{0} - {1}", localStart.ToShortDateString(), localEnd.ToShortDateString())));
            // The quoted separators keep - and : literal, so the text does not follow the
            // culture's date or time separators; Start is formatted as stored, with no conversion.
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("UTCStart", ReportParameterType.String, data.Start.ToString("yyyy'-'MM'-'dd HH':'mm':'ss")));
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("UTCEnd", ReportParameterType.String, data.End.ToString("yyyy'-'MM'-'dd HH':'mm':'ss")));
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("UTCOffset", ReportParameterType.String, data.Offset.ToString()));
            // The sample size goes out under the name "Interval", the name the report layout
            // expects.
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("Interval", ReportParameterType.String, data.SampleSize.ToString()));
            #endregion //Telerik Parameters


            #region Microsoft

            // Mirrors the Telerik list name for name and in the same order, but Microsoft
            // parameters carry no type, so every value is plain text.
            Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);
            Report.ReportParametersRDL.Clear();
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart", DateTime.Now.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("PageID", data.PageID.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("PageName", _pageName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("PageAddress", _pageAddress));

            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("DisplayTables", data.ShowTables.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("DateRange", String.Format("{0} - {1}", localStart.ToShortDateString(), localEnd.ToShortDateString())));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UTCStart", data.Start.ToString("yyyy'-'MM'-'dd HH':'mm':'ss")));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UTCEnd", data.End.ToString("yyyy'-'MM'-'dd HH':'mm':'ss")));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UTCOffset", data.Offset.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("Interval", data.SampleSize.ToString()));
            #endregion //Microsoft Parameters
 
        }
    }
}
