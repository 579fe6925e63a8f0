/*
 * Prepares a summary report for one site collection: its current summary up to Report.End, and
 * graph data over the Start to End window. getReportDataRemote fetches both datasets and fills in
 * the farm when FarmID is 0, then registers the tables. buildReportParameterList reads FarmID and
 * FarmName afterwards, so it must run after getReportDataRemote to show the resolved farm. Dates
 * reach the layouts as local-time strings in the current culture, and the same values go into both
 * the Telerik and the RDL parameter lists.
 */
using Brabefen.DiagnosticManager.Reporting.Interfaces;
using System;
using System.Data;
using System.Collections.Generic;
using Telerik.Reporting;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Brabefen.DiagnosticManager.ServerAPI;

namespace Brabefen.DiagnosticManager.Reporting.Operations
{
    public class SiteCollectionSummary_Operation : ReportOperation
    {
        #region Class variables

        private DataSet _siteCollectionSummaryDataSet;
        private DataSet _siteCollectionSummaryGraphDataSet;

        #endregion Class variables

        #region Constructure(s)

        public SiteCollectionSummary_Operation(Interfaces.Report report)
            : base(report)
        {
        }

        #endregion Constructure(s)

        #region Abstract Report.IReportOperation implementations

        public override void getReportDataRemote()
        {
            // The as-cast yields null for another report type, and every member read below would
            // then throw.
            var report = Report as Entities.SiteCollectionSummary_Report;

            // Build up the site collection summary information.
            _siteCollectionSummaryDataSet = API.RemoteControl.Report_GetSiteCollectionSummary(report.FarmID, report.SiteCollectionID, Report.End);

            // Build up the site collection summary graph information.
            _siteCollectionSummaryGraphDataSet = API.RemoteControl.Report_GetSiteCollectionSummaryGraph(report.FarmID, report.SiteCollectionID, Report.Start, Report.End);

            // Both remote queries above already ran with FarmID 0; this block only sets the farm
            // identity used by the parameters. It looks up the web application by WebAppID and
            // then that application's farm. If either lookup returns null, the dereference throws.
            if (report.FarmID == 0)
            {
                SPWebApplication webApp = API.RemoteControl.GetSPWebApplication(report.WebAppID);
                SPMonitoredFarm farm = API.RemoteControl.GetFarm(webApp.SPFarmID);
                report.FarmID = farm.SPFarmID;
                report.FarmName = farm.FarmNameFriendly;
            }

            // Each call creates a fresh dictionary, so a repeated call does not trip
            // Dictionary.Add on existing keys.
            Report.ReportDataSources = new Dictionary<string, DataTable>();

            // The summary table is registered twice: under the report's own data source name and
            // under SiteCollectionSummaryData. Both keys refer to the same DataTable instance, so
            // changes through one are visible through the other.
            Report.ReportDataSources.Add(Report.ReportDataSourceName, _siteCollectionSummaryDataSet.Tables[0]);
            Report.ReportDataSources.Add("SiteCollectionSummaryData", _siteCollectionSummaryDataSet.Tables[0]);
            Report.ReportDataSources.Add("SiteCollectionSummaryGraph", _siteCollectionSummaryGraphDataSet.Tables[0]);
        }

        public override void buildReportParameterList()
        {
            var report = Report as Entities.SiteCollectionSummary_Report;

            Report.ReportParameters = new List<ReportParameter>(1);
            Report.ReportParameters.Clear();

            Report.ReportParameters.Add(new ReportParameter("executionStart", ReportParameterType.String, DateTime.Now.ToString()));
            Report.ReportParameters.Add(new ReportParameter("FarmID", ReportParameterType.String, report.FarmID.ToString()));
            Report.ReportParameters.Add(new ReportParameter("FarmName", ReportParameterType.String, report.FarmName));
            Report.ReportParameters.Add(new ReportParameter("WebAppID", ReportParameterType.String, report.WebAppID));
            Report.ReportParameters.Add(new ReportParameter("WebApplicationName", ReportParameterType.String, report.WebApplicationName));
            Report.ReportParameters.Add(new ReportParameter("WebApplicationURL", ReportParameterType.String, report.WebAppURL));
            Report.ReportParameters.Add(new ReportParameter("SiteCollectionName", ReportParameterType.String, report.SiteCollectionName));
            // ToLocalTime treats a DateTime of Unspecified kind as UTC and leaves a Local one
            // unchanged, so the result depends on the Kind of Report.Start and Report.End.
            DateTime localStart = Report.Start.ToLocalTime();
            DateTime localEnd = Report.End.ToLocalTime();
            // CurrentUTCTime, UTCStartTime and UTCEndTime all carry the local-converted values,
            // and CurrentUTCTime keeps only the date part of the end. DateRange joins the two
            // culture-formatted short dates with a spaced hyphen.
            Report.ReportParameters.Add(new ReportParameter("CurrentUTCTime", ReportParameterType.String, localEnd.ToShortDateString()));
            Report.ReportParameters.Add(new ReportParameter("DateRange", ReportParameterType.String, string.Format("{0} - {1}", localStart.ToShortDateString(), localEnd.ToShortDateString())));
            Report.ReportParameters.Add(new ReportParameter("UTCStartTime", ReportParameterType.String, localStart.ToString()));
            Report.ReportParameters.Add(new ReportParameter("UTCEndTime", ReportParameterType.String, localEnd.ToString()));

            Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);
            Report.ReportParametersRDL.Clear();

            // These RDL values match the Telerik list above, except that executionStart is read
            // from the clock again.
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart", DateTime.Now.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmID", report.FarmID.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmName", report.FarmName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("WebAppID", report.WebAppID));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("WebApplicationName", report.WebApplicationName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("WebApplicationURL", report.WebAppURL));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("SiteCollectionName", report.SiteCollectionName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("CurrentUTCTime", localEnd.ToShortDateString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("DateRange", string.Format("{0} - {1}", localStart.ToShortDateString(), localEnd.ToShortDateString())));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UTCStartTime", localStart.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UTCEndTime", localEnd.ToString()));

        }

        #endregion Abstract Report.IReportOperation implementations
    }
}
