/*
 * Builds a SQL Server inventory report for one farm. getReportDataRemote queries the remote API
 * once per data kind using report.FarmID. It registers the first table of four of those results in
 * a fresh ReportDataSources dictionary, under fixed names the layouts bind to.
 * buildReportParameterList fills two parallel parameter lists with the same three values: one of
 * Telerik parameters and one of WinForms ReportViewer parameters. Both methods cast Report to
 * SQLServerInventory_Report and depend on it being that type.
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
    public class SQLServerInventory_Operation : ReportOperation
    {
        #region Class variables
        private DataSet _farmInstances;
        private DataSet _farmAliases;
        private DataSet _farmDatabases;
        private DataSet _webAppContentDatabase;
        private DataSet _databaseFiles;
        #endregion Class variables

        #region Constructure(s)

        public SQLServerInventory_Operation(Interfaces.Report report)
            : base(report)
        {
        }

        #endregion Constructure(s)

        #region Abstract Report.IReportOperation implementations

        public override void getReportDataRemote()
        {
            // The as-cast gives null for any other report type, and reading report.FarmID below
            // would then throw NullReferenceException.
            var report = Report as Entities.SQLServerInventory_Report;

            _farmInstances = API.RemoteControl.Report_GetFarmInstances(report.FarmID);
            _farmAliases = API.RemoteControl.Report_GetFarmAliases(report.FarmID);
            _farmDatabases = API.RemoteControl.Report_GetFarmDatabases(report.FarmID);
            _webAppContentDatabase = API.RemoteControl.Report_GetWebAppContentDatabaseByFarmID(report.FarmID);
            _databaseFiles = API.RemoteControl.Report_GetFarmDatabaseDataFiles(report.FarmID);

            // Each call creates a new dictionary, so a repeated call does not hit Dictionary.Add
            // duplicate-key exceptions. Each fetched DataSet must hold at least one table, or
            // Tables[0] throws.
            Report.ReportDataSources = new Dictionary<string, DataTable>();
            Report.ReportDataSources.Add("FarmInstances", _farmInstances.Tables[0]);
            Report.ReportDataSources.Add("FarmDatabases", _farmDatabases.Tables[0]);
            Report.ReportDataSources.Add("WebAppDatabaseContent", _webAppContentDatabase.Tables[0]);
            Report.ReportDataSources.Add("DatabaseFiles", _databaseFiles.Tables[0]);
        }

        public override void buildReportParameterList()
        {
            var report = Report as Entities.SQLServerInventory_Report;
            Report.ReportParameters = new List<ReportParameter>(1);
            Report.ReportParameters.Clear();

            // executionStart is read from the clock at this point and formatted in the current
            // culture. The RDL list reads DateTime.Now again, so the two lists can differ
            // slightly.
            Report.ReportParameters.Add(new ReportParameter("executionStart", ReportParameterType.String, DateTime.Now.ToString()));
            Report.ReportParameters.Add(new ReportParameter("FarmID", ReportParameterType.String, report.FarmID.ToString()));
            Report.ReportParameters.Add(new ReportParameter("FarmName", ReportParameterType.String, report.FarmName));

            Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);
            Report.ReportParametersRDL.Clear();

            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart", DateTime.Now.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmID", report.FarmID.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmName", report.FarmName));
        }

        #endregion Abstract Report.IReportOperation implementations
    }
}
