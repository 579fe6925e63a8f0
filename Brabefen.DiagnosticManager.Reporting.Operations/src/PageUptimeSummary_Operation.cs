/*
 * Supplies data and parameters for a page health report covering one farm over a date range.
 * getReportDataRemote fetches one data set through the remote API and registers its first table
 * under the report's configured data source name. buildReportParameterList then fills matching
 * Telerik and Microsoft RDL parameter lists from the report settings. It also takes a page count
 * from that table, so it depends on the data having been fetched first.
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
    public class PageUptimeSummary_Operation : ReportOperation
    {
        /// <summary>
        /// Filled by getReportDataRemote and null until then, so building parameters first throws
        /// NullReferenceException when PageCount is read.
        /// </summary>
        private DataSet _pageDataSet;

        public PageUptimeSummary_Operation(Report report)
            : base(report)
        {

        }

        public override void getReportDataRemote()
        {
            // The report must be a PageUptimeSummary_Report; otherwise data is null and reading
            // FarmID throws.
            PageUptimeSummary_Report data = this.Report as PageUptimeSummary_Report; 
            
            // The leading 0 is passed as is; the farm and the start and end come from the report.
            _pageDataSet = API.RemoteControl.Report_GetPageHealthData(0, data.FarmID, data.Start, data.End);

            // Replaces any earlier sources, so repeated calls do not collide on the key.
            this.Report.ReportDataSources = new Dictionary<string, DataTable>();
            this.Report.ReportDataSources.Add(this.Report.ReportDataSourceName, _pageDataSet.Tables[0]); 
        }

        public override void buildReportParameterList()
        {
            var data = this.Report as PageUptimeSummary_Report;

            #region DateRange string
            string endDate;
            // Both ends are compared as local short-date text: a range inside one local day shows
            // a single date, otherwise the text reads "start - end".
            string startDate = data.Start.ToLocalTime().ToShortDateString();
            endDate = data.End.ToLocalTime().ToShortDateString();

            string dateRangeString = startDate;
            if (startDate != endDate)
            {
                dateRangeString += String.Format(" - {0}", endDate);
            }
            #endregion

            #region Telerik
            // The Telerik list is rebuilt on each call, so earlier parameters never linger.
            Report.ReportParameters = new List<Telerik.Reporting.ReportParameter>(1);
            Report.ReportParameters.Clear();
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("executionStart", ReportParameterType.String, DateTime.Now.ToString()));
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("FarmID", ReportParameterType.String, data.FarmID.ToString()));
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("FarmName", ReportParameterType.String, data.FarmName));
            // The row count of the fetched table is passed as text; an empty result gives "0".
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("PageCount", ReportParameterType.String, _pageDataSet.Tables[0].Rows.Count.ToString()));
            Report.ReportParameters.Add(new Telerik.Reporting.ReportParameter("DateRange", ReportParameterType.String, dateRangeString));
            #endregion

            #region Microsoft
            // Same five parameters and values as the Telerik list, given as plain strings for RDL
            // reports.
            Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);
            Report.ReportParametersRDL.Clear();
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart", DateTime.Now.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmID", data.FarmID.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmName", data.FarmName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("PageCount", _pageDataSet.Tables[0].Rows.Count.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("DateRange", dateRangeString));
            #endregion

        }
    }
}
