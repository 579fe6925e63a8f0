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
    public class FarmCapacitySummary_Operation : ReportOperation
    {

        /// <summary>
        /// Initial constructor which sets the local report which will hold a farm capacity summary report object
        /// </summary>
        /// <param name="report"></param>
        public FarmCapacitySummary_Operation(Brabefen.DiagnosticManager.Reporting.Interfaces.Report report) : base(report) { }

        /// <summary>
        /// Calls Remote Control to get the farm capacity summary and sticks it in the report
        /// </summary>
        public override void getReportDataRemote()
        {
            FarmCapacitySummary_Report report1 = Report as FarmCapacitySummary_Report;

            // Only the first table is kept, and its row count is later shown as the server total.
            DataSet dataSet = ServerAPI.API.RemoteControl.Report_FarmCapacitySummary(report1.FarmID);
            Report.ReportDataSources = new Dictionary<string, DataTable>();
            Report.ReportDataSources.Add(Report.ReportDataSourceName, dataSet.Tables[0]);
        }

        /// <summary>
        /// This is where all the report paremeters are built, these fill the titule section of the report
        /// </summary>
        public override void buildReportParameterList()
        {
            FarmCapacitySummary_Report report1 = Report as FarmCapacitySummary_Report;

            // The total is one per row in the fetched table, so it is correct only if the server
            // returns one row per server; it stays 0 if the table is null.
            int totalServers = 0;
            // The lookup throws if the fetch has not stored the table first.
            DataTable dt = Report.ReportDataSources[Report.ReportDataSourceName];
            if (dt != null)
                totalServers = dt.Rows.Count;


            Report.ReportParameters = new List<ReportParameter>(1);
            Report.ReportParameters.Clear();

            Report.ReportParameters.Add(new ReportParameter("executionStart", ReportParameterType.String, DateTime.Now.ToString()));

            Report.ReportParameters.Add(new ReportParameter("FarmID", ReportParameterType.String, report1.FarmID.ToString()));
            Report.ReportParameters.Add(new ReportParameter("FarmName", ReportParameterType.String, report1.FarmName));

            // The count goes to both engines as a string, so either layout shows the same total.
            Report.ReportParameters.Add(new ReportParameter("TotalServers", ReportParameterType.String, totalServers.ToString()));



            //- Repeat changes for our reports that use .rdl files from ReportViewer (meaning they're forms)

            Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);
            Report.ReportParametersRDL.Clear();

            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart", DateTime.Now.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmID", report1.FarmID.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmName", report1.FarmName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("TotalServers", totalServers.ToString()));
        }
    }
}
