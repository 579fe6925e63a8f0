/*
 * Builds the data and parameters for a web application's growth report. getReportDataRemote
 * fetches the application and, when FarmID is 0, takes its farm. It then runs six queries, some
 * bounded by Report.Start and Report.End, and registers the first table of each under its own key.
 * The farm must be resolved before the queries because the file-size query takes FarmID.
 * buildReportParameterList needs the stored _webApp for the URL, so it must run after
 * getReportDataRemote. It also formats the period as a local date range for both parameter lists.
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
    public class WebApplicationGrowth_Operation : ReportOperation
    {
        /// <summary>
        /// One DataSet per query in getReportDataRemote. Only Tables[0] of each is registered.
        /// </summary>
        private DataSet _webAppStatistics, _webappContentSummary, _webAppContentGraph, _webAppContentDatabasesByFileSize, _webAppContentDatabasesByUsage, _webAppContentDatabasesFileSizeGraph;
        /// <summary>
        /// Kept so buildReportParameterList can read RootURL. It stays null until
        /// getReportDataRemote has run.
        /// </summary>
        private SPWebApplication _webApp;
        private SPMonitoredFarm _farm;

        public WebApplicationGrowth_Operation(Report report) : base(report)
        {
        }

        public override void getReportDataRemote()
        {
            // Report must be a WebApplicationGrowth_Report, or curRep is null and the lines below
            // throw.
            WebApplicationGrowth_Report curRep = Report as WebApplicationGrowth_Report;
            _webApp = RemoteControl.GetSPWebApplication(curRep.WebAppID);
            
            // With FarmID 0, the owning farm's ID and name replace the report's values.
            // Report_GetWebAppContentDatabasesByFileSize below then receives the resolved ID, not
            // 0.
            if (curRep.FarmID == 0)
            {
                _farm = RemoteControl.GetFarm(_webApp.SPFarmID);
                curRep.FarmID = _farm.SPFarmID;
                curRep.FarmName = _farm.FarmNameFriendly;
            }
            
            _webAppStatistics = RemoteControl.Report_GetWebAppStatistics(curRep.WebAppID);
            // The content summary is taken at the current UTC time, not at Report.End.
            _webappContentSummary = RemoteControl.Report_WebApplicationContentSummary(curRep.WebAppID, DateTime.UtcNow);
            // The two graph queries cover Report.Start to Report.End. The summary and
            // database-list queries are not bounded by the report period.
            _webAppContentGraph = RemoteControl.Report_GetWebAppContentGraph(curRep.WebAppID, Report.Start, Report.End);
            _webAppContentDatabasesByFileSize = RemoteControl.Report_GetWebAppContentDatabasesByFileSize(curRep.FarmID, curRep.WebAppID);
            // This query takes the application's root URL from the fetched object as well as its
            // ID.
            _webAppContentDatabasesByUsage = RemoteControl.Report_GetWebAppContentDatabasesByUsage(curRep.WebAppID, _webApp.RootURL);
			_webAppContentDatabasesFileSizeGraph = RemoteControl.Report_GetWebAppContentDatabasesFileSizeGraph(curRep.WebAppID, Report.Start, Report.End);
			
            // Six distinct keys, so none of the Add calls can throw for a duplicate within this
            // call.
            Report.ReportDataSources = new Dictionary<string, DataTable>();
            Report.ReportDataSources.Add(Report.ReportDataSourceName, _webAppStatistics.Tables[0]);
            Report.ReportDataSources.Add("WebAppContentSummary", _webappContentSummary.Tables[0]);
            Report.ReportDataSources.Add("WebAppContentGraph", _webAppContentGraph.Tables[0]);
            Report.ReportDataSources.Add("WebAppContentDatabaseByFileSize", _webAppContentDatabasesByFileSize.Tables[0]);
            Report.ReportDataSources.Add("WebAppContentDatabaseByUsage", _webAppContentDatabasesByUsage.Tables[0]);
            Report.ReportDataSources.Add("WebAppContentDatabaseGraph", _webAppContentDatabasesFileSizeGraph.Tables[0]);
        }

        public override void buildReportParameterList()
        {
            WebApplicationGrowth_Report curRep = Report as WebApplicationGrowth_Report;

            // Both ends are converted to local time and cut to the short date. If they fall on the
            // same local day, the range is that single date. Otherwise it becomes "start - end"
            // through the format below.
            string start = Report.Start.ToLocalTime().ToShortDateString();
            string end = Report.End.ToLocalTime().ToShortDateString();
            string range = start;
            if (start != end)
                range += string.Format(" - {0}", end);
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
            Report.ReportParameters.Add(new ReportParameter("DateRange", ReportParameterType.String,
                range));
            // The current UTC time at build time, not the end of the report period.
            Report.ReportParameters.Add(new ReportParameter("CurrentUTCTime", ReportParameterType.String,
                DateTime.UtcNow.ToString()));
            // The start and end values pass through without the local conversion used for
            // DateRange, formatted with the current culture.
            Report.ReportParameters.Add(new ReportParameter("UTCStartTime", ReportParameterType.String,
                Report.Start.ToString()));
            Report.ReportParameters.Add(new ReportParameter("UTCEndTime", ReportParameterType.String,
                Report.End.ToString()));

            // Same names, values and order as the Telerik list, for the RDL viewer. The clock is
            // read again, so executionStart and CurrentUTCTime can differ slightly from the first
            // list.
            Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);
            Report.ReportParametersRDL.Clear();
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart",
                System.DateTime.Now.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmID",
                curRep.FarmID.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmName",
                curRep.FarmName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("WebAppID",
                curRep.WebAppID));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("WebApplicationName",
                curRep.WebApplicationName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("WebAppURL",
                _webApp.RootURL));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("DateRange",
                range));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("CurrentUTCTime",
                DateTime.UtcNow.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UTCStartTime",
                Report.Start.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UTCEndTime",
                Report.End.ToString()));
        }
    }
}
