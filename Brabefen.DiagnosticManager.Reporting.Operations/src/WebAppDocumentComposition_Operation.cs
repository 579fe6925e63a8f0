/*
 * Builds the data and parameters for a web application's document-composition report.
 * getReportDataRemote fetches the web application and keeps it in a field. If no farm was chosen,
 * it takes that application's farm. It then loads the composition DataSet and registers its first
 * table. buildReportParameterList reads _webapp.RootURL, so it needs getReportDataRemote to have
 * run first; otherwise _webapp is null. It writes the same six parameters to the Telerik and RDL
 * lists.
 */
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using System.Collections.Generic;
using System.Data;
using Brabefen.DiagnosticManager.Reporting.Entities;
using Brabefen.DiagnosticManager.Reporting.Interfaces;
using static Brabefen.DiagnosticManager.ServerAPI.API;
using Telerik.Reporting;
using Report = Brabefen.DiagnosticManager.Reporting.Interfaces.Report;

namespace Brabefen.DiagnosticManager.Reporting.Operations
{
    public class WebAppDocumentComposition_Operation : ReportOperation
    {
        /// <summary>
        /// Only Tables[0] of this set is exposed to the report.
        /// </summary>
        private DataSet _serverDataSet;
        /// <summary>
        /// Set by getReportDataRemote and read by buildReportParameterList for the URL parameter.
        /// </summary>
        private SPWebApplication _webapp;
        /// <summary>
        /// Assigned only when FarmID was 0. Otherwise it stays null, and nothing below reads it.
        /// </summary>
        private SPMonitoredFarm _farm;

        public WebAppDocumentComposition_Operation(Report report) : base(report)
        {
        }

        public override void getReportDataRemote()
        {
            WebAppDocumentComposition_Report curRep = Report as WebAppDocumentComposition_Report;
            
            // Fetched on every call, because both the farm lookup and the URL parameter need it.
            // WebAppID must name a known application.
            _webapp = RemoteControl.GetSPWebApplication(curRep.WebAppID);
            // Only FarmID 0 triggers the lookup. The owning farm's ID and friendly name replace
            // the report's values, so the parameters show a real farm.
            if (curRep.FarmID == 0)
            {
                _farm = RemoteControl.GetFarm(_webapp.SPFarmID);
                curRep.FarmID = _farm.SPFarmID;
                curRep.FarmName = _farm.FarmNameFriendly;
            }

            // The composition query takes only WebAppID, so the farm fields do not affect the
            // data.
            _serverDataSet = RemoteControl.Report_GetDocumentCompositionWebApplication(curRep.WebAppID);
            Report.ReportDataSources = new Dictionary<string, DataTable>();
            // Keyed by the report's own ReportDataSourceName.
            Report.ReportDataSources.Add(Report.ReportDataSourceName, _serverDataSet.Tables[0]);
        }

        public override void buildReportParameterList()
        {
            WebAppDocumentComposition_Report curRep = Report as WebAppDocumentComposition_Report;

            // Recreated on each call so repeated builds start empty.
            Report.ReportParameters = new List<ReportParameter>(1);
            Report.ReportParameters.Clear();
            Report.ReportParameters.Add(new ReportParameter("executionStart", ReportParameterType.String,
                System.DateTime.Now.ToString()));
            Report.ReportParameters.Add(new ReportParameter("FarmName", ReportParameterType.String,
                curRep.FarmName));
            Report.ReportParameters.Add(new ReportParameter("FarmID", ReportParameterType.String,
                curRep.FarmID.ToString()));
            Report.ReportParameters.Add(new ReportParameter("WebAppID", ReportParameterType.String,
                curRep.WebAppID));
            Report.ReportParameters.Add(new ReportParameter("WebApplicationName", ReportParameterType.String,
                curRep.WebApplicationName));
            // Comes from the application fetched in getReportDataRemote, not from the report
            // object.
            Report.ReportParameters.Add(new ReportParameter("WebApplicationUrl", ReportParameterType.String,
                _webapp.RootURL));

            // The RDL list repeats the Telerik list's names, values and order.
            Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);
            Report.ReportParametersRDL.Clear();
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart",
                System.DateTime.Now.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmName",
                curRep.FarmName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmID",
                curRep.FarmID.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("WebAppID",
                curRep.WebAppID));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("WebApplicationName",
                curRep.WebApplicationName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("WebApplicationUrl",
                _webapp.RootURL));
        }
    }
}
