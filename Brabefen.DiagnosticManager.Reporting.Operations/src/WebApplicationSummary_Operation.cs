/*
 * Builds the data and parameters for a web application summary report. getReportDataRemote fetches
 * the application and takes its farm when FarmID is 0. It then runs four queries, three of which
 * take the resolved FarmID, and registers the first table of each, one of them under two keys.
 * buildReportParameterList reads the stored _webApp for the URL, creation date, ID and name, so
 * getReportDataRemote must run first. It turns the report period into local dates and passes the
 * report's three include flags through as strings.
 */
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using System.Collections.Generic;
using System.Data;
using Brabefen.DiagnosticManager.Reporting.Entities;
using Brabefen.DiagnosticManager.Reporting.Interfaces;
using static Brabefen.DiagnosticManager.ServerAPI.API;
using Telerik.Reporting;
using System;
using Report = Brabefen.DiagnosticManager.Reporting.Interfaces.Report;

namespace Brabefen.DiagnosticManager.Reporting.Operations
{
    public class WebApplicationSummary_Operation : ReportOperation
    {
        /// <summary>
        /// One DataSet per query. Only Tables[0] of each is read.
        /// </summary>
        private DataSet _webApplicationSummaryDataSet, _webApplicationSummaryGraphDataSet, _webAppSiteCollectionSummaryDataSet, _webAppCDBSummaryDataSet;
        private SPWebApplication _webApp;
        /// <summary>
        /// Assigned only when FarmID was 0, and not read anywhere else.
        /// </summary>
        private SPMonitoredFarm _farm;

        public WebApplicationSummary_Operation(Report report) : base(report)
        {
        }

        public override void getReportDataRemote()
        {
            // Report must be a WebApplicationSummary_Report, or curRep is null and the next lines
            // throw.
            WebApplicationSummary_Report curRep = Report as WebApplicationSummary_Report;
             
            // Used both for the farm lookup and for the parameter values.
            _webApp = RemoteControl.GetSPWebApplication(curRep.WebAppID);
            // A FarmID of 0 takes the farm of the web application, before the queries below.
            if (curRep.FarmID == 0)
            {
                _farm = RemoteControl.GetFarm(_webApp.SPFarmID);
                curRep.FarmID = _farm.SPFarmID;
                curRep.FarmName = _farm.FarmNameFriendly;
            }

            // The summary and site-collection queries take only Report.End. The graph takes the
            // whole period, and the content-database summary takes no time at all.
            _webApplicationSummaryDataSet = RemoteControl.Report_WebApplicationSummary(curRep.FarmID, curRep.WebAppID, Report.End);
            _webApplicationSummaryGraphDataSet = RemoteControl.Report_WebApplicationSummaryGraph(curRep.WebAppID, Report.Start, Report.End);
            _webAppSiteCollectionSummaryDataSet = RemoteControl.Report_WebAppSiteCollectionSummary(curRep.FarmID, curRep.WebAppID, Report.End);
            _webAppCDBSummaryDataSet = RemoteControl.Report_WebAppCDBSummary(curRep.FarmID, curRep.WebAppID);

            Report.ReportDataSources = new Dictionary<string, DataTable>();
            // The same summary table is registered twice, under ReportDataSourceName and under a
            // fixed key. Add throws if ReportDataSourceName equals any of the literal keys that
            // follow.
            Report.ReportDataSources.Add(Report.ReportDataSourceName, _webApplicationSummaryDataSet.Tables[0]);
            Report.ReportDataSources.Add("WebApplicationSummaryData", _webApplicationSummaryDataSet.Tables[0]);
            Report.ReportDataSources.Add("WebApplicationSummaryGraph", _webApplicationSummaryGraphDataSet.Tables[0]);
            Report.ReportDataSources.Add("SiteCollectionSummary", _webAppSiteCollectionSummaryDataSet.Tables[0]);
            Report.ReportDataSources.Add("CDBSummary", _webAppCDBSummaryDataSet.Tables[0]);
        }

        public override void buildReportParameterList()
        {
            WebApplicationSummary_Report curRep = Report as WebApplicationSummary_Report;
            // Stays "N/A" when the local creation year is 1900 or earlier, such as an unset
            // DateTime with year 1. Otherwise it is the culture's short date and short time ("g").
            string created = "N/A";
            if (_webApp.Created.ToLocalTime().Year > 1900)
            {
                created = _webApp.Created.ToLocalTime().ToString("g");
            }
            // Despite their names, both variables hold the period converted to local time.
            var utcStart = Report.Start.ToLocalTime();
            var utcEnd = Report.End.ToLocalTime();

            Report.ReportParameters = new List<ReportParameter>(1);
            Report.ReportParameters.Clear();
            Report.ReportParameters.Add(new ReportParameter("executionStart", ReportParameterType.String,
                System.DateTime.Now.ToString()));
            Report.ReportParameters.Add(new ReportParameter("FarmID", ReportParameterType.String,
                curRep.FarmID.ToString()));
            Report.ReportParameters.Add(new ReportParameter("FarmName", ReportParameterType.String,
                curRep.FarmName));
            Report.ReportParameters.Add(new ReportParameter("WebAppID", ReportParameterType.String,
                curRep.WebAppID));
            Report.ReportParameters.Add(new ReportParameter("WebApplicationName", ReportParameterType.String,
                curRep.WebApplicationName));
            Report.ReportParameters.Add(new ReportParameter("WebAppURL", ReportParameterType.String,
                _webApp.RootURL));
            Report.ReportParameters.Add(new ReportParameter("WebAppCreated", ReportParameterType.String,
                created));
            // Each flag is passed as bool.ToString(), so the report receives "True" or "False".
            Report.ReportParameters.Add(new ReportParameter("IncludeSiteCollectionData", ReportParameterType.String,
                curRep.SiteCollectionDataChecked.ToString()));
            Report.ReportParameters.Add(new ReportParameter("IncludeSiteCollectionSummary", ReportParameterType.String,
                curRep.SiteCollectionSummaryChecked.ToString()));
            Report.ReportParameters.Add(new ReportParameter("IncludeContentDBData", ReportParameterType.String,
                curRep.SiteContentDatabaseChecked.ToString()));
            // Set to the local end date of the period, not the current time.
            Report.ReportParameters.Add(new ReportParameter("CurrentUTCTime", ReportParameterType.String,
                utcEnd.ToShortDateString()));
            // Always gives "start - end", even when both dates are the same day.
            Report.ReportParameters.Add(new ReportParameter("DateRange", ReportParameterType.String,
                string.Format("{0} - {1}", utcStart.ToShortDateString(), utcEnd.ToShortDateString())));
            Report.ReportParameters.Add(new ReportParameter("UTCStartTime", ReportParameterType.String,
                utcStart.ToString()));
            Report.ReportParameters.Add(new ReportParameter("UTCEndTime", ReportParameterType.String,
                utcEnd.ToString()));

            // Mirrors the Telerik list, but WebAppID and WebApplicationName come from the fetched
            // _webApp rather than from curRep. The two lists can therefore carry different values
            // for those two names.
            Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);
            Report.ReportParametersRDL.Clear();
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart",
                System.DateTime.Now.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmID",
                curRep.FarmID.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmName",
                curRep.FarmName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("WebAppID",
                _webApp.WebAppID));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("WebApplicationName",
                _webApp.WebAppName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("WebAppURL",
                _webApp.RootURL));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("WebAppCreated",
                created));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter(
                "IncludeSiteCollectionData", curRep.SiteCollectionDataChecked.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter(
                "IncludeSiteCollectionSummary", curRep.SiteCollectionSummaryChecked.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("IncludeContentDBData",
                curRep.SiteContentDatabaseChecked.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("CurrentUTCTime",
                utcEnd.ToShortDateString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("DateRange",
                string.Format("{0} - {1}", utcStart.ToShortDateString(), utcEnd.ToShortDateString())));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UTCStartTime",
                utcStart.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UTCEndTime",
                utcEnd.ToString()));
        }
    }
}
