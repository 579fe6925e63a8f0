/*
 * Fetches a farm-wide alert history as a DataSet through the remote API and stores its first table
 * as the report's only data source. It then builds two parallel parameter lists, one of Telerik
 * parameters and one of WinForms ReportViewer parameters, carrying the farm identity, fixed filter
 * settings, the date range and the alert row count. getReportDataRemote must run before
 * buildReportParameterList, because the latter reads the stored table to count alerts. Both
 * methods write to shared state on the report object: ReportDataSources, ReportParameters and
 * ReportParametersRDL.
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
	/// <summary>
	/// Fills the farm-wide alert history report, with all page, server and content-summary metrics
	/// enabled.
	/// </summary>
	public class AlertHistoryFarm_Operation : ReportOperation
	{
		/// <summary>
		/// Typed view of the report, read for FarmID, FarmName, Start, End, ColumnSort and Asc.
		/// </summary>
		AlertHistoryFarm_Report AlertHistoryFarm_Report { get; set; }

		public AlertHistoryFarm_Operation(Report report)
			: base(report)
		{
			// Any report that is not an AlertHistoryFarm_Report leaves this null, and later
			// accesses throw.
			AlertHistoryFarm_Report = report as AlertHistoryFarm_Report;
		}

		/// <summary>
		/// Replaces any earlier data-source dictionary with a new one holding only the first
		/// returned table.
		/// </summary>
		public override void getReportDataRemote()
		{
			// The false argument and the two zeros are passed as they stand; the zeros match the
			// "0" server and page IDs below.
			DataSet ds = API.RemoteControl.Report_AlertHistory(AlertHistoryFarm_Report.FarmID, 0, 0, false, AlertHistoryFarm_Report.Start, AlertHistoryFarm_Report.End);
			// Sorting DefaultView leaves the table's own Rows order unchanged, so only consumers
			// that read through the view see newest-first order.
			ds.Tables[0].DefaultView.Sort = "UTCOccurrenceDateTime desc";
			// Base Report and the cast property refer to the same object, so either name reaches
			// the same data sources.
			Report.ReportDataSources = new Dictionary<string, DataTable>();
			// The dictionary is new, so Add cannot hit a duplicate key; a DataSet with no tables
			// makes Tables[0] throw instead.
			Report.ReportDataSources.Add(Report.ReportDataSourceName, ds.Tables[0]);
		}

		/// <summary>
		/// Needs the data source from getReportDataRemote to be present already, or the dictionary
		/// lookup throws.
		/// </summary>
		public override void buildReportParameterList()
		{
			// Capacity 1 is only the initial size. Assigning a fresh list means repeated calls
			// rebuild the parameters instead of appending to old ones.
			AlertHistoryFarm_Report.ReportParameters = new List<ReportParameter>(1);

			// The list was just created, so Clear has nothing to remove.
			Report.ReportParameters.Clear();
			// DateTime.Now is formatted in the current culture and read again for the WinForms
			// list, so the two executionStart values can differ slightly.
			Report.ReportParameters.Add(new ReportParameter("executionStart", ReportParameterType.String          , DateTime.Now.ToString()));
			AlertHistoryFarm_Report.ReportParameters.Add(new ReportParameter("FarmName", ReportParameterType.String             , AlertHistoryFarm_Report.FarmName));
			AlertHistoryFarm_Report.ReportParameters.Add(new ReportParameter("SPFarmID", ReportParameterType.String             , AlertHistoryFarm_Report.FarmID.ToString()));
			AlertHistoryFarm_Report.ReportParameters.Add(new ReportParameter("SPServerID", ReportParameterType.String           , "0"));
			AlertHistoryFarm_Report.ReportParameters.Add(new ReportParameter("SPMonitoredPageID", ReportParameterType.String    , "0"));
			AlertHistoryFarm_Report.ReportParameters.Add(new ReportParameter("Metric", ReportParameterType.String              , "0"));
			AlertHistoryFarm_Report.ReportParameters.Add(new ReportParameter("AllPageMetrics", ReportParameterType.String     , "true"));
			AlertHistoryFarm_Report.ReportParameters.Add(new ReportParameter("AllServerMetrics", ReportParameterType.String   , "true"));
			AlertHistoryFarm_Report.ReportParameters.Add(new ReportParameter("AllContentSummaryMetrics", ReportParameterType.String, "true"));
			// Passed as the literal string shown, identically in both lists.
			AlertHistoryFarm_Report.ReportParameters.Add(new ReportParameter("Severity", ReportParameterType.String             , "255"));
			AlertHistoryFarm_Report.ReportParameters.Add(new ReportParameter("ShowOnlyActive", ReportParameterType.String      , "false"));
			AlertHistoryFarm_Report.ReportParameters.Add(new ReportParameter("Last24Hours", ReportParameterType.String          , "true"));
			// Computed from local now minus one day, so a run at 10:00 yields 10:00 the previous
			// day; Last24Hours and UseCustomDateRange are both sent as "true".
			AlertHistoryFarm_Report.ReportParameters.Add(new ReportParameter("TwentyFourHoursAgo", ReportParameterType.String   , DateTime.Now.AddDays(-1.0).ToString()));
			AlertHistoryFarm_Report.ReportParameters.Add(new ReportParameter("UseCustomDateRange", ReportParameterType.String  , "true"));
			// Unlike the other entries, these two keep their own types, Integer and Boolean,
			// instead of being converted to strings.
			AlertHistoryFarm_Report.ReportParameters.Add(new ReportParameter("columnSort", ReportParameterType.Integer          , AlertHistoryFarm_Report.ColumnSort));
			AlertHistoryFarm_Report.ReportParameters.Add(new ReportParameter("asc", ReportParameterType.Boolean                , AlertHistoryFarm_Report.Asc));

			// Local time keeps the displayed dates in the viewer's zone; the fetch itself used the
			// unconverted values.
			DateTime start = AlertHistoryFarm_Report.Start.ToLocalTime();
			// ToLocalTime leaves a Local-kind value unchanged but treats an Unspecified-kind value
			// as UTC, so the displayed range depends on the Kind of Start and End.
			DateTime end = AlertHistoryFarm_Report.End.ToLocalTime();
			// Builds "start date - end date" with no time part; a range inside one day shows the
			// same date twice.
			AlertHistoryFarm_Report.ReportParameters.Add(new ReportParameter("DateRange", ReportParameterType.String        , start.ToShortDateString() + " - " + end.ToShortDateString()));
			AlertHistoryFarm_Report.ReportParameters.Add(new ReportParameter("CustomDateBegin", ReportParameterType.String      , start.ToString()));
			AlertHistoryFarm_Report.ReportParameters.Add(new ReportParameter("CustomDateEnd", ReportParameterType.String        , end.ToString()));
			
			int dataCount = 0;
			DataTable dt = Report.ReportDataSources[Report.ReportDataSourceName];
			// A null table yields a count of 0 rather than an exception.
			if (dt != null) { dataCount = dt.Rows.Count; }
			// Counts every row in the table; the view's sort has no effect on the count.
			Report.ReportParameters.Add(new ReportParameter("AlertCount", ReportParameterType.String            , dataCount.ToString()));
			
			// The WinForms list omits columnSort and asc, which only the Telerik list carries.
			Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);
			Report.ReportParametersRDL.Clear();
			// A second DateTime.Now read, separate from the one in the Telerik list.
			Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart", DateTime.Now.ToString()));
			AlertHistoryFarm_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("FarmName", AlertHistoryFarm_Report.FarmName));
			AlertHistoryFarm_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("SPFarmID", AlertHistoryFarm_Report.FarmID.ToString()));
			AlertHistoryFarm_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("SPServerID", "0"));
			AlertHistoryFarm_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("SPMonitoredPageID", "0"));
			AlertHistoryFarm_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("Metric", "0"));
			AlertHistoryFarm_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("AllPageMetrics", "true"));
			AlertHistoryFarm_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("AllServerMetrics", "true"));
			AlertHistoryFarm_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("AllContentSummaryMetrics", "true"));
			AlertHistoryFarm_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("Severity", "255"));
			AlertHistoryFarm_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("ShowOnlyActive", "false"));
			AlertHistoryFarm_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("Last24Hours", "true"));
			// Computed again from a new DateTime.Now, so it may not exactly match the Telerik
			// value.
			AlertHistoryFarm_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("TwentyFourHoursAgo", DateTime.Now.AddDays(-1.0).ToString()));
			AlertHistoryFarm_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UseCustomDateRange", "true"));
			// Reuses the already converted start and end, so the date strings match the Telerik
			// list exactly.
			AlertHistoryFarm_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("DateRange", start.ToShortDateString() + " - " + end.ToShortDateString()));
			AlertHistoryFarm_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("CustomDateBegin", start.ToString()));
			AlertHistoryFarm_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("CustomDateEnd", end.ToString()));
			// Same count as the Telerik AlertCount, taken from the single lookup above.
			AlertHistoryFarm_Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("AlertCount", dataCount.ToString()));
		}
	}
}
