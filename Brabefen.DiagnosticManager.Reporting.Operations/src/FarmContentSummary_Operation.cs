/*
 * Fetches a farm's content summary, its web applications and a content graph over the report's
 * start-to-end range through API.RemoteControl, and exposes the first table of each as a named
 * report data source. It also builds matching parameter lists for both the Telerik report and the
 * Report Viewer (RDLC) control. Both overrides cast Report to FarmContentSummary_Report with as,
 * so the constructor must receive that report type. Neither override depends on the other having
 * run: one replaces Report.ReportDataSources, the other replaces ReportParameters and
 * ReportParametersRDL.
 */
using Brabefen.DiagnosticManager.Reporting.Entities;
using Brabefen.DiagnosticManager.Reporting.Interfaces;
using Brabefen.DiagnosticManager.ServerAPI;
using System;
using System.Collections.Generic;
using System.Data;
using ReportParameter = Telerik.Reporting.ReportParameter;
using ReportParameterType = Telerik.Reporting.ReportParameterType;

namespace Brabefen.DiagnosticManager.Reporting.Operations
{

	/// <summary>
	/// FarmContentSummary_Operation.cs :  Communication to the Console API to get information and prepare it for a modal
	///                                     using datatables and such
	/// </summary>
	public class FarmContentSummary_Operation : ReportOperation
	{
		/// <summary>
		/// Each field holds the DataSet from the latest getReportDataRemote call. The tables
		/// registered as data sources are taken from these, so the fields and the report share the
		/// same DataTable objects.
		/// </summary>
		private DataSet _farmContentSummary;
		private DataSet _spWebApplications;
		private DataSet _farmContentGraph;

		/// <summary>
		/// Constructor used to call the base constructor with the report being the custom E
		/// </summary>
		/// <param name="report"></param>
		public FarmContentSummary_Operation(Report report)
			: base(report)
		{ }

		public override void getReportDataRemote()
		{
			// With as, a report of any other type gives null, and the next line then throws on
			// r.FarmID.
			FarmContentSummary_Report r = Report as FarmContentSummary_Report;

		    // The summary is taken as of the current UTC moment, while the graph covers r.Start to
		    // r.End. All three calls finish before ReportDataSources is touched, so a failing call
		    // leaves the previous sources in place.
		    this._farmContentSummary = API.RemoteControl.Report_FarmContentSummary(r.FarmID, DateTime.UtcNow);
			this._spWebApplications = API.RemoteControl.Report_WebApplications(r.FarmID);
			this._farmContentGraph = API.RemoteControl.Report_FarmContentGraph(r.FarmID, r.Start, r.End);

			// A fresh dictionary replaces any earlier one. Add throws on a duplicate key, so
			// ReportDataSourceName must differ from the three fixed names below. Only the first
			// table of each DataSet is used, and the summary table is registered twice: under the
			// default name and as FarmContentSummaryData.
			Report.ReportDataSources = new Dictionary<string, DataTable>();
			Report.ReportDataSources.Add(Report.ReportDataSourceName, _farmContentSummary.Tables[0]);
			Report.ReportDataSources.Add("FarmContentSummaryData", _farmContentSummary.Tables[0]);
			Report.ReportDataSources.Add("SPWebApplications", _spWebApplications.Tables[0]);
			Report.ReportDataSources.Add("SPFarmStats", _farmContentGraph.Tables[0]);
        }

		public override void buildReportParameterList()
		{
			FarmContentSummary_Report r = Report as FarmContentSummary_Report;
			// Start and End are converted with ToLocalTime, and every date parameter below carries
			// these local values.
			DateTime startDate = r.Start.ToLocalTime();
			DateTime endDate = r.End.ToLocalTime();

		    #region Telerik Report parameters

            // The capacity of 1 is only an initial size and the list grows as parameters are
            // added. Building a new list on each call keeps repeated calls from duplicating names.
            Report.ReportParameters = new List<ReportParameter>(1);

			Report.ReportParameters.Clear();
			Report.ReportParameters.Add(new ReportParameter("executionStart", ReportParameterType.String, DateTime.Now.ToString()));
			Report.ReportParameters.Add(new ReportParameter("FarmID", ReportParameterType.String, r.FarmID.ToString()));
			Report.ReportParameters.Add(new ReportParameter("FarmName", ReportParameterType.String, r.FarmName));
			// DateRange joins the two short dates with " - ", using the current culture's short
			// date format.
			Report.ReportParameters.Add(new ReportParameter("DateRange", ReportParameterType.String, string.Format("{0} - {1}", startDate.ToShortDateString(), endDate.ToShortDateString())));
			Report.ReportParameters.Add(new ReportParameter("CurrentUTCTime", ReportParameterType.String, DateTime.UtcNow.ToString()));
			Report.ReportParameters.Add(new ReportParameter("UTCStartTime", ReportParameterType.String, startDate.ToString()));
			Report.ReportParameters.Add(new ReportParameter("UTCEndTime", ReportParameterType.String, endDate.ToString()));
			Report.ReportParameters.Add(new ReportParameter("DisplayTables", ReportParameterType.String, r.ShowTables.ToString()));

			#endregion

            #region RDLC report parameters (Report Viewer Control)

            // The Report Viewer list repeats the Telerik names and values one for one, so any
            // parameter added or renamed above must be mirrored here. executionStart and
            // CurrentUTCTime are read from the clock again, so they can differ slightly from the
            // Telerik values.
            Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);

            Report.ReportParametersRDL.Clear();
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart", DateTime.Now.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmID", r.FarmID.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmName", r.FarmName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("DateRange", string.Format("{0} - {1}", startDate.ToShortDateString(), endDate.ToShortDateString())));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("CurrentUTCTime",  DateTime.UtcNow.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UTCStartTime", startDate.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UTCEndTime", endDate.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("DisplayTables", r.ShowTables.ToString()));

            #endregion
        }


	}

}
