using Brabefen.DiagnosticManager.Reporting.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using Telerik.Reporting;

namespace Brabefen.DiagnosticManager.Reporting.Operations
{
    /// <summary>
    /// This class sets up the report for execution but filling data and creating parameters
    /// </summary>
    public class ContentDatabaseSummary_Operation : ReportOperation
    {

        /// <summary>
        /// Initial constructor which sets the local report which will hold a content database summary report object
        /// </summary>
        /// <param name="report"></param>
        public ContentDatabaseSummary_Operation(Brabefen.DiagnosticManager.Reporting.Interfaces.Report report) : base(report) { }

        /// <summary>
        /// Calls Remote Control to get the farm content databases by size and sticks them in the report
        /// </summary>
        public override void getReportDataRemote()
        {
            ContentDatabaseSummary_Report report1 = Report as ContentDatabaseSummary_Report;

            // Only the first table of the returned set is used.
            DataSet dataSet = ServerAPI.API.RemoteControl.Report_GetFarmContentDatabasesBySize(report1.FarmID);
            Report.ReportDataSources = new Dictionary<string, DataTable>();
            Report.ReportDataSources.Add(Report.ReportDataSourceName, dataSet.Tables[0]);

        }

        /// <summary>
        /// This is where all the report paremeters are built, these fill the titule section of the report
        /// </summary>
        public override void buildReportParameterList()
        {
            ContentDatabaseSummary_Report report1 = Report as ContentDatabaseSummary_Report;

            // This report has no date range or sort parameters; only the farm and run time go to
            // the title.
            Report.ReportParameters = new List<ReportParameter>(1);
            Report.ReportParameters.Clear();

            Report.ReportParameters.Add(new ReportParameter("executionStart", ReportParameterType.String, DateTime.Now.ToString()));


            Report.ReportParameters.Add(new ReportParameter("FarmName", ReportParameterType.String, report1.FarmName));
            Report.ReportParameters.Add(new ReportParameter("FarmID", ReportParameterType.String, report1.FarmID.ToString()));

            //- Repeat changes for our reports that use .rdl files from ReportViewer (meaning they're forms)

            Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);
            Report.ReportParametersRDL.Clear();

            // The run time is read again here, so the two engines can show times a moment apart.
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart", DateTime.Now.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmID", report1.FarmID.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmName", report1.FarmName));
        }

    }
}
