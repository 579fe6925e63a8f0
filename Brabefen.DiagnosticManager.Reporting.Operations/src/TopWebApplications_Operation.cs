/*
 * Builds the data and parameters for the top-web-applications report for one farm.
 * getReportDataRemote passes FarmID and RecordCount to the server and gets back two DataSets,
 * largest and fastest-growing web applications. It registers the first table of each.
 * buildReportParameterList fills matching Telerik and RDL lists from the report's farm fields.
 * Unlike the site reports, FarmID is never resolved here, so a 0 passes straight through and sets
 * AllFarms to "1".
 */
using System.Collections.Generic;
using System.Data;
using Brabefen.DiagnosticManager.Reporting.Entities;
using Brabefen.DiagnosticManager.Reporting.Interfaces;
using static Brabefen.DiagnosticManager.ServerAPI.API;
using Telerik.Reporting;
using Report = Brabefen.DiagnosticManager.Reporting.Interfaces.Report;

namespace Brabefen.DiagnosticManager.Reporting.Operations
{
    public class TopWebApplications_Operation : ReportOperation
    {
        /// <summary>
        /// Both are filled by ref in Report_TopWebApplications, and only Tables[0] of each is read.
        /// </summary>
        private DataSet _largestWebApplications, _fastestGrowingWebApplications;

        public TopWebApplications_Operation(Report report) : base(report)
        {
        }

        public override void getReportDataRemote()
        {
            // Report must be a TopWebApplications_Report, or curRep is null and the call below
            // throws.
            TopWebApplications_Report curRep = Report as TopWebApplications_Report;
            RemoteControl.Report_TopWebApplications(curRep.FarmID, curRep.RecordCount, ref _largestWebApplications,
                ref _fastestGrowingWebApplications);
            Report.ReportDataSources = new Dictionary<string, DataTable>();
            // The largest-applications table is keyed by the report's own ReportDataSourceName,
            // not by a fixed string. The second table uses a literal key.
            Report.ReportDataSources.Add(Report.ReportDataSourceName, _largestWebApplications.Tables[0]);
            Report.ReportDataSources.Add("FastestGrowingWebApplications", _fastestGrowingWebApplications.Tables[0]);
        }

        public override void buildReportParameterList()
        {
            TopWebApplications_Report curRep = Report as TopWebApplications_Report;
            // Recreated on each call so parameters never accumulate across calls.
            Report.ReportParameters = new List<ReportParameter>(1);
            Report.ReportParameters.Clear();
            Report.ReportParameters.Add(new ReportParameter("executionStart", ReportParameterType.String,
                System.DateTime.Now.ToString()));
            Report.ReportParameters.Add(new ReportParameter("FarmID", ReportParameterType.String,
                curRep.FarmID.ToString()));
            Report.ReportParameters.Add(new ReportParameter("FarmName", ReportParameterType.String,
                curRep.FarmName));
            // "1" for FarmID 0 or below, "0" for any positive farm. For example, FarmID 0 gives
            // "1" and FarmID 3 gives "0".
            var allFarms = curRep.FarmID < 1 ? 1 : 0;
            Report.ReportParameters.Add(new ReportParameter("AllFarms", ReportParameterType.String, allFarms.ToString()));

            // Mirrors the Telerik list name for name and value, for the RDL viewer.
            Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);
            Report.ReportParametersRDL.Clear();
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart",
                System.DateTime.Now.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmID",
                curRep.FarmID.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmName",
                curRep.FarmName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("AllFarms",
                allFarms.ToString()));
        }
    }
}
