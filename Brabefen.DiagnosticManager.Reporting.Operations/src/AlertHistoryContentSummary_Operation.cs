/*
 * Fetches the alert history for one farm over the report's start and end range and prepares it for
 * rendering. getReportDataRemote pulls a DataSet from the remote API, sorts the first table's
 * default view newest first, and registers that table as the report's only data source.
 * buildReportParameterList then fills two parallel parameter lists, one of Telerik parameters and
 * one of WinForms RDL parameters, with mostly fixed filter values plus the farm, the date range
 * and the row count. The order matters because the parameter builder reads the data source that
 * the fetch registered. Both methods read and write state on the report object given to the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Brabefen.DiagnosticManager.Reporting.Entities;
using Brabefen.DiagnosticManager.Reporting.Interfaces;
using Brabefen.DiagnosticManager.ServerAPI;

using Telerik.Reporting;
using Report = Brabefen.DiagnosticManager.Reporting.Interfaces.Report;

namespace Brabefen.DiagnosticManager.Reporting.Operations
{
	public class AlertHistoryContentSummary_Operation : ReportOperation
	{
		/// <summary>
		/// Typed view of the report passed to the constructor; every method reads its inputs from
		/// it and writes its results back to it.
		/// </summary>
		AlertHistoryContentSummary_Report AlertHistoryContentSummary_Report { get; set; }

		public AlertHistoryContentSummary_Operation(Report report)
			: base(report)
		{
			// The as cast yields null when the report is of another type, so both later methods
			// would then fail with a NullReferenceException.
			AlertHistoryContentSummary_Report = report as AlertHistoryContentSummary_Report;
		}

		public override void getReportDataRemote()
		{ 
			// The two zero arguments stand where the parameters below pass zero for server and
			// monitored page; only the farm and the date range vary per run.
			DataSet ds = API.RemoteControl.Report_AlertHistoryContentSummary(AlertHistoryContentSummary_Report.FarmID, 0, 0, AlertHistoryContentSummary_Report.Start, AlertHistoryContentSummary_Report.End);
			// Sorting the DefaultView leaves the order of the Rows collection unchanged; only
			// consumers that read through the default view see rows newest first.
			ds.Tables[0].DefaultView.Sort = "UTCOccurrenceDateTime desc";
			// A new dictionary replaces any earlier data sources, so a repeated fetch leaves
			// exactly one entry under ReportDataSourceName.
			AlertHistoryContentSummary_Report.ReportDataSources = new Dictionary<string, DataTable>();
			AlertHistoryContentSummary_Report.ReportDataSources.Add(AlertHistoryContentSummary_Report.ReportDataSourceName, ds.Tables[0]);
		}

		public override void buildReportParameterList()
		{
			AlertHistoryContentSummary_Report.ReportParameters = new List<ReportParameter>(1);

			AlertHistoryContentSummary_Report.ReportParameters.Clear();
			// Stamped with DateTime.Now in the current culture's format, separately from the RDL
			// list below, so the two values can differ slightly.
			AlertHistoryContentSummary_Report.ReportParameters.Add(new ReportParameter("executionStart", ReportParameterType.String,       DateTime.Now.ToString()));
			AlertHistoryContentSummary_Report.ReportParameters.Add(new ReportParameter("ServerName", ReportParameterType.String           , "<All Servers>"));
			AlertHistoryContentSummary_Report.ReportParameters.Add(new ReportParameter("SPFarmID", ReportParameterType.String             , AlertHistoryContentSummary_Report.FarmID.ToString()));
			AlertHistoryContentSummary_Report.ReportParameters.Add(new ReportParameter("FarmName", ReportParameterType.String             , AlertHistoryContentSummary_Report.FarmName));
			AlertHistoryContentSummary_Report.ReportParameters.Add(new ReportParameter("SPServerID", ReportParameterType.String           , "0"));
			AlertHistoryContentSummary_Report.ReportParameters.Add(new ReportParameter("SPMonitoredPageID", ReportParameterType.String    , "0"));
			AlertHistoryContentSummary_Report.ReportParameters.Add(new ReportParameter("Metric", ReportParameterType.String              , "0"));
			AlertHistoryContentSummary_Report.ReportParameters.Add(new ReportParameter("AllPageMetrics", ReportParameterType.String     , "false"));
			AlertHistoryContentSummary_Report.ReportParameters.Add(new ReportParameter("AllServerMetrics", ReportParameterType.String   , "false"));
			AlertHistoryContentSummary_Report.ReportParameters.Add(new ReportParameter("AllContentSummaryMetrics", ReportParameterType.String, "true"));
			AlertHistoryContentSummary_Report.ReportParameters.Add(new ReportParameter("Severity", ReportParameterType.String             , "255"));
			AlertHistoryContentSummary_Report.ReportParameters.Add(new ReportParameter("ShowOnlyActive", ReportParameterType.String      , "false"));
			AlertHistoryContentSummary_Report.ReportParameters.Add(new ReportParameter("Last24Hours", ReportParameterType.String          , "true"));
			// Computed from the current local time minus one day, independent of the report's
			// Start and End.
			AlertHistoryContentSummary_Report.ReportParameters.Add(new ReportParameter("TwentyFourHoursAgo", ReportParameterType.String   , DateTime.Now.AddDays(-1.0).ToString()));
			AlertHistoryContentSummary_Report.ReportParameters.Add(new ReportParameter("UseCustomDateRange", ReportParameterType.String  , "true"));
			// columnSort and asc appear only in this Telerik list; the RDL list below has no
			// counterpart.
			AlertHistoryContentSummary_Report.ReportParameters.Add(new ReportParameter("columnSort", ReportParameterType.Integer          , AlertHistoryContentSummary_Report.ColumnSort));
			AlertHistoryContentSummary_Report.ReportParameters.Add(new ReportParameter("asc", ReportParameterType.Boolean                , AlertHistoryContentSummary_Report.Asc));

			// ToLocalTime leaves Local values unchanged and treats Unspecified values as UTC, so
			// Start and End are shown as local dates either way.
			DateTime start = AlertHistoryContentSummary_Report.Start.ToLocalTime();
			DateTime end = AlertHistoryContentSummary_Report.End.ToLocalTime();
			// The range is built from short date strings joined by " - ", so the times of day of
			// Start and End do not appear in it.
			Report.ReportParameters.Add(new ReportParameter("DateRange", ReportParameterType.String        , start.ToShortDateString() + " - " + end.ToShortDateString()));
			AlertHistoryContentSummary_Report.ReportParameters.Add(new ReportParameter("CustomDateBegin", ReportParameterType.String      , start.ToString()));
			AlertHistoryContentSummary_Report.ReportParameters.Add(new ReportParameter("CustomDateEnd", ReportParameterType.String        , end.ToString()));

			int dataCount = 0;
			// The dictionary indexer throws if getReportDataRemote has not registered this key
			// first; the null check only covers a null table stored under the key.
			DataTable dt = AlertHistoryContentSummary_Report.ReportDataSources[AlertHistoryContentSummary_Report.ReportDataSourceName];
			if (dt != null) { dataCount = dt.Rows.Count; }
			// Counts all rows of the table, which the sort does not filter, so this equals the
			// number of fetched alerts; with a null table it stays "0".
			AlertHistoryContentSummary_Report.ReportParameters.Add(new ReportParameter("AlertCount", ReportParameterType.String            , dataCount.ToString()));
			

			// The RDL list repeats the Telerik names and values, placing DateRange before
			// CustomDateBegin, so a change to one list needs the same change in the other to keep
			// both renderers consistent.
			AlertHistoryContentSummary_Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);
			AlertHistoryContentSummary_Report.ReportParametersRDL.Clear();
			AlertHistoryContentSummary_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart" , DateTime.Now.ToString()));
			AlertHistoryContentSummary_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("ServerName" , "<All Servers>"));
			AlertHistoryContentSummary_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("SPFarmID" , AlertHistoryContentSummary_Report.FarmID.ToString()));
			AlertHistoryContentSummary_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmName" , AlertHistoryContentSummary_Report.FarmName));
			AlertHistoryContentSummary_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("SPServerID" , "0"));
			AlertHistoryContentSummary_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("SPMonitoredPageID" , "0"));
			AlertHistoryContentSummary_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("Metric" , "0"));
			AlertHistoryContentSummary_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("AllPageMetrics" , "false"));
			AlertHistoryContentSummary_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("AllServerMetrics" , "false"));
			AlertHistoryContentSummary_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("AllContentSummaryMetrics" , "true"));
			AlertHistoryContentSummary_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("Severity" , "255"));
			AlertHistoryContentSummary_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("ShowOnlyActive" , "false"));
			AlertHistoryContentSummary_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("Last24Hours" , "true"));
			AlertHistoryContentSummary_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("TwentyFourHoursAgo" , DateTime.Now.AddDays(-1.0).ToString()));
			AlertHistoryContentSummary_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UseCustomDateRange" , "true"));
			AlertHistoryContentSummary_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("DateRange" , start.ToShortDateString() + " - " + end.ToShortDateString()));
			AlertHistoryContentSummary_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("CustomDateBegin" , start.ToString()));
			AlertHistoryContentSummary_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("CustomDateEnd" , end.ToString()));
			// Reuses the dataCount read above, so both lists report the same count.
			AlertHistoryContentSummary_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("AlertCount" , dataCount.ToString()));
		}
	}
}
