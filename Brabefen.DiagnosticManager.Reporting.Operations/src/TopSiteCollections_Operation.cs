/*
 * Builds the top site collections report, listing the largest and the fastest-growing site
 * collections for a farm or web application. getReportDataRemote makes one remote call that fills
 * both datasets through ref parameters. When no farm was given, it resolves the farm from the web
 * application, then registers the two tables. buildReportParameterList reads the resolved FarmID,
 * so it must run afterwards.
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
    public class TopSiteCollections_Operation : ReportOperation
    {
        #region Class variables

        private DataSet _largestData;
        private DataSet _fastestData;

        #endregion Class variables

        #region Constructure(s)

        public TopSiteCollections_Operation(Interfaces.Report report)
            : base(report)
        {
        }

        #endregion Constructure(s)

        #region Abstract Report.IReportOperation implementations

        public override void getReportDataRemote()
        {
            var report = Report as Entities.TopSiteCollections_Report;

            // report.RecordCount is passed through unchanged. The query uses FarmID as given,
            // before any resolution below.
            API.RemoteControl.Report_TopSiteCollections(report.FarmID, report.WebAppID, report.RecordCount, ref _largestData, ref _fastestData);
            // When FarmID is 0 and WebAppID is not the empty string, the web application and then
            // its farm are fetched. The farm's ID and friendly name are written back into the
            // report. With an empty WebAppID the block is skipped and FarmID stays 0.
            if (report.FarmID == 0 && report.WebAppID != "")
            {
                SPWebApplication webApp = API.RemoteControl.GetSPWebApplication(report.WebAppID);
                SPMonitoredFarm farm = API.RemoteControl.GetFarm(webApp.SPFarmID);
                report.FarmID = farm.SPFarmID;
                report.FarmName = farm.FarmNameFriendly;
            }

            Report.ReportDataSources = new Dictionary<string, DataTable>();
            Report.ReportDataSources.Add("LargestSiteCollections", _largestData.Tables[0]);
            Report.ReportDataSources.Add("FastestGrowingSiteCollections", _fastestData.Tables[0]);
        }

        public override void buildReportParameterList()
        {
            var report = Report as Entities.TopSiteCollections_Report;

            Report.ReportParameters = new List<ReportParameter>(1);
            Report.ReportParameters.Clear();

            Report.ReportParameters.Add(new ReportParameter("executionStart", ReportParameterType.String, DateTime.Now.ToString()));
            Report.ReportParameters.Add(new ReportParameter("FarmID", ReportParameterType.String, report.FarmID.ToString()));
            Report.ReportParameters.Add(new ReportParameter("FarmName", ReportParameterType.String, report.FarmName));
            Report.ReportParameters.Add(new ReportParameter("WebAppID", ReportParameterType.String, report.WebAppID));
            Report.ReportParameters.Add(new ReportParameter("WebAppName", ReportParameterType.String, report.WebApplicationName));
            // AllFarms is "1" whenever FarmID is below 1 and "0" otherwise. For instance, FarmID 0
            // with an empty WebAppID gives "1", while a FarmID resolved to 4 gives "0".
            int isAllFarms = report.FarmID < 1 ? 1 : 0;
            Report.ReportParameters.Add(new ReportParameter("AllFarms", ReportParameterType.String, isAllFarms.ToString()));

            // The RDL list mirrors the Telerik one and reuses isAllFarms, but reads DateTime.Now
            // again for executionStart.
            Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);
            Report.ReportParametersRDL.Clear();

            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart", DateTime.Now.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmID", report.FarmID.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmName", report.FarmName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("WebAppID", report.WebAppID));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("WebAppName", report.WebApplicationName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("AllFarms", isAllFarms.ToString()));
        }

        #endregion Abstract Report.IReportOperation implementations
    }
}
