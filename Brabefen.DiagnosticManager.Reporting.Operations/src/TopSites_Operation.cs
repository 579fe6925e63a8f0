/*
 * Builds the data and parameters for the top-sites report. getReportDataRemote asks the server for
 * two DataSets: largest sites and fastest-growing sites. When no farm is given but a web
 * application is, it fills in that application's farm, then registers the first table of each set
 * under a fixed name. buildReportParameterList reads the farm fields that this step may have
 * changed, so it must run afterwards, or FarmID stays 0 and AllFarms comes out "1". It then fills
 * a Telerik list and an RDL list with the same names and values.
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
    public class TopSites_Operation : ReportOperation
    {
        /// <summary>
        /// Filled by ref in Report_TopSites. Only Tables[0] of each set is used.
        /// </summary>
        private DataSet _largestData, _fastestData;

        public TopSites_Operation(Report report) : base(report)
        {
        }

        public override void getReportDataRemote()
        {
            // Report must be a TopSites_Report. Otherwise the as cast gives null and the next line
            // throws.
            var curRep = Report as TopSites_Report;
            // The query gets FarmID exactly as passed, before the lookup below, so a FarmID of 0
            // reaches the server unchanged.
            RemoteControl.Report_TopSites(curRep.FarmID, curRep.WebAppID, curRep.SCID, curRep.RecordCount,
                ref _largestData, ref _fastestData);
            // Resolves the farm only when none was chosen and a web application was. For example,
            // FarmID 0 with a WebAppID becomes the farm that owns that application. FarmID 0 with
            // no WebAppID stays 0.
            if (curRep.FarmID == 0 && !string.IsNullOrEmpty(curRep.WebAppID))
            {
                var webApplication = RemoteControl.GetSPWebApplication(curRep.WebAppID);
                var farm = RemoteControl.GetFarm(webApplication.SPFarmID);
                curRep.FarmID = farm.SPFarmID;
                curRep.FarmName = farm.FarmNameFriendly;
            }
            // A new dictionary replaces any sources from an earlier call. Add throws on a
            // duplicate key, so each name is added once here.
            Report.ReportDataSources = new Dictionary<string, DataTable>();
            Report.ReportDataSources.Add("LargestSites", _largestData.Tables[0]);
            Report.ReportDataSources.Add("FastestGrowingSites", _fastestData.Tables[0]);
        }

        public override void buildReportParameterList()
        {
            var curRep = Report as TopSites_Report;
            // Both lists are recreated on every call, so calling this method again does not pile
            // up duplicate parameters.
            Report.ReportParameters = new List<ReportParameter>(1);
            Report.ReportParameters.Clear();

            // Local time, formatted with the current culture.
            Report.ReportParameters.Add(new ReportParameter("executionStart", ReportParameterType.String,
                System.DateTime.Now.ToString()));
            Report.ReportParameters.Add(new ReportParameter("FarmID", ReportParameterType.String,
                curRep.FarmID.ToString()));
            Report.ReportParameters.Add(new ReportParameter("FarmName", ReportParameterType.String,
                curRep.FarmName));
            Report.ReportParameters.Add(new ReportParameter("WebAppID", ReportParameterType.String,
                curRep.WebAppID));
            Report.ReportParameters.Add(new ReportParameter("WebAppName", ReportParameterType.String,
                curRep.WebApplicationName));
            Report.ReportParameters.Add(new ReportParameter("SiteCollection", ReportParameterType.String,
                curRep.SiteCollectionName));
            // AllFarms is "1" when FarmID is 0 or negative and "0" otherwise. For example, FarmID
            // 0 with no web application gives "1", and FarmID 7 gives "0".
            var allFarms = curRep.FarmID < 1 ? 1 : 0;
            Report.ReportParameters.Add(new ReportParameter("AllFarms", ReportParameterType.String, allFarms.ToString()));

            // Holds the same names and values in the same order as the Telerik list above, for the
            // RDL viewer. DateTime.Now is read again, so executionStart can differ slightly
            // between the two lists.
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
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("WebAppName",
                curRep.WebApplicationName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("SiteCollection",
                curRep.SiteCollectionName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("AllFarms",
                allFarms.ToString()));
        }
    }
}
