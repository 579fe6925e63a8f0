/*
 * Gathers growth data for one farm, making a separate API.RemoteControl call for each of six
 * results. Three are current snapshots: farm statistics, the content summary and the content
 * database list. The other three are statistics, content and content database graphs over the
 * report's start-to-end range. The first table of each result becomes a named data source, with
 * farm statistics as the default. The parameter builder then supplies the farm identity and local
 * date range to both the Telerik report and the Report Viewer control. Both overrides cast Report
 * to FarmGrowth_Report with as.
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
	/// FarmGrowth_Operation.cs :  Communication to the Console API to get information and prepare it for a modal
    ///                                     using datatables and such
	/// </summary>
	public class FarmGrowth_Operation : ReportOperation
	{
		/// <summary>
		/// Each field keeps the DataSet from the latest fetch. The registered data sources are the
		/// first tables of these same objects.
		/// </summary>
		private DataSet _farmContentSummary;
		private DataSet _farmContentGraph;
		private DataSet _farmStatistics;
		private DataSet _farmStatisticsGraph;
		private DataSet _farmContentDatabase;
		private DataSet _farmContentDatabaseGraph;

		/// <summary>
		/// Constructor used to call the base constructor with the report being the custom E
		/// </summary>
		/// <param name="report"></param>
		public FarmGrowth_Operation(Report report)
			: base(report)
		{ }

		public override void getReportDataRemote()
		{
			FarmGrowth_Report r = Report as FarmGrowth_Report;

			// The calls run one after another. If any of them throws, the fields already assigned
			// keep their new DataSets, but ReportDataSources is left as it was, since it is
			// replaced only after all six calls return.
			this._farmStatistics = API.RemoteControl.Report_GetFarmStatistics(r.FarmID);
            // The summary uses the current UTC moment. The three graph calls take r.Start and
            // r.End as stored on the report, before any local conversion.
            this._farmContentSummary = API.RemoteControl.Report_FarmContentSummary(r.FarmID, DateTime.UtcNow);
            this._farmContentGraph = API.RemoteControl.Report_FarmContentGraph(r.FarmID, r.Start, r.End);
            this._farmStatisticsGraph = API.RemoteControl.Reporting_GetSPFarmStats_byDateRange(r.FarmID, r.Start, r.End);
            this._farmContentDatabase = API.RemoteControl.Report_GetFarmContentDatabases(r.FarmID);
            this._farmContentDatabaseGraph = API.RemoteControl.Reporting_GetFarmContentDatabaseGraph(r.FarmID, r.Start, r.End);

			// Keys must be unique or Add throws, so ReportDataSourceName must not equal any of the
			// five fixed names used here.
			Report.ReportDataSources = new Dictionary<string, DataTable>();
			Report.ReportDataSources.Add(Report.ReportDataSourceName, _farmStatistics.Tables[0]);
			Report.ReportDataSources.Add("FarmContentSummary", _farmContentSummary.Tables[0]);
			Report.ReportDataSources.Add("FarmStatisticsGraph", _farmStatisticsGraph.Tables[0]);
			Report.ReportDataSources.Add("FarmContentGraph", _farmContentGraph.Tables[0]);
			Report.ReportDataSources.Add("FarmContentDatabase", _farmContentDatabase.Tables[0]);
			Report.ReportDataSources.Add("FarmContentDatabaseGraph", _farmContentDatabaseGraph.Tables[0]);
		}


		public override void buildReportParameterList()
		{
			FarmGrowth_Report r = Report as FarmGrowth_Report;
			// The dates are converted to local time for display. DateRange and the two time
			// parameters all use these values.
			DateTime startDate = r.Start.ToLocalTime();
			DateTime endDate = r.End.ToLocalTime();

		    #region Telerik Report Parameters

            // The list is rebuilt on each call so repeated builds don't duplicate names. Unlike
            // the content summary report, there is no DisplayTables parameter here.
            Report.ReportParameters = new List<ReportParameter>(1);

			Report.ReportParameters.Clear();
			Report.ReportParameters.Add(new ReportParameter("executionStart", ReportParameterType.String, DateTime.Now.ToString()));
			Report.ReportParameters.Add(new ReportParameter("FarmID", ReportParameterType.String, r.FarmID.ToString()));
			Report.ReportParameters.Add(new ReportParameter("FarmName", ReportParameterType.String, r.FarmName));
			Report.ReportParameters.Add(new ReportParameter("DateRange", ReportParameterType.String, string.Format("{0} - {1}", startDate.ToShortDateString(), endDate.ToShortDateString())));
			Report.ReportParameters.Add(new ReportParameter("CurrentUTCTime", ReportParameterType.String, DateTime.UtcNow.ToString()));
			Report.ReportParameters.Add(new ReportParameter("UTCStartTime", ReportParameterType.String, startDate.ToString()));
			Report.ReportParameters.Add(new ReportParameter("UTCEndTime", ReportParameterType.String, endDate.ToString()));

            #endregion

            #region RDL Report Parameters (Report Viewer Control)

                // These are the same seven names and values as the Telerik list. executionStart
                // and CurrentUTCTime are read from the clock again and can differ slightly from
                // the Telerik ones.
                Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);

				Report.ReportParametersRDL.Clear();
				Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart", DateTime.Now.ToString()));
				Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmID", r.FarmID.ToString()));
				Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmName", r.FarmName));
				Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("DateRange", string.Format("{0} - {1}", startDate.ToShortDateString(), endDate.ToShortDateString())));
				Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("CurrentUTCTime", DateTime.UtcNow.ToString()));
				Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UTCStartTime", startDate.ToString()));
                Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UTCEndTime", endDate.ToString()));

            #endregion
        }
	}



}
