/*
 * Prepares a built-in custom statistics report. getReportDataRemote first loads the report's
 * metric list into a field. It then fetches one data set per metric followed by one more set, and
 * stores them as named data sources. buildReportParameterList reads those metrics and sources back
 * to build title, time-window and chart parameters, including a Y-axis pair for each metric whose
 * source exists. Both steps share the metrics field and the report's data source dictionary, so
 * the data step must run before the parameter step.
 */
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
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
    public class CannedCustomReport_Operation : ReportOperation
    {
        /// <summary>
        /// Filled by loadMetrics; its order decides which returned data set belongs to which
        /// metric, and both list builders and the parameter step read it again.
        /// </summary>
        private List<SPCustomReportMetric> metrics;
        /// <summary>
        /// Indexed by metric position: entry i holds metric i's data and entry metrics.Count holds
        /// the main report data, so it needs at least metrics.Count + 1 sets.
        /// </summary>
        private List<DataSet> _reportDataSets;

        /// <summary>
        /// Initial constructor which sets the local report which will hold a builtin report object
        /// </summary>
        /// <param name="report"></param>
        public CannedCustomReport_Operation(Brabefen.DiagnosticManager.Reporting.Interfaces.Report report) : base(report) { }

        /// <summary>
        /// Calls Remote Control to get the metrics and data for the specific report and sticks them in the report
        /// </summary>
        public override void getReportDataRemote()
        {
            CannedCustomReport_Report report1 = Report as CannedCustomReport_Report;

            // Metrics must be loaded before the statistics call, because the indexes used below
            // depend on their count.
            loadMetrics();
            _reportDataSets = ServerAPI.API.RemoteControl.Report_CustomStats(report1.BuiltinReport, report1.CustomReportID, report1.ServerID, report1.Start, report1.End, report1.Offset, report1.Interval);
            Report.ReportDataSources = new Dictionary<string, DataTable>();

            // The main table is the set just after the metric sets: with three metrics, sets 0 to
            // 2 feed the metric sources and set 3 becomes the main source.
            Report.ReportDataSources.Add(Report.ReportDataSourceName, _reportDataSets[metrics.Count].Tables[0]);

            for (int i = 0; i < metrics.Count; i++)
            {
                // Each key is built from the metric number, so metric 42 gives
                // "metric42DataSource"; two metrics with the same number would make Add throw on
                // the duplicate key.
                string metricDataSourceName = "metric" + metrics[i].Metric.ToString() + "DataSource";
                Report.ReportDataSources.Add(metricDataSourceName, _reportDataSets[i].Tables[0]);
            }
        }

        /// <summary>
        /// This is where all the report paremeters are built, these fill the titule section og the report as well as the graphs
        /// </summary>
        public override void buildReportParameterList()
        {
            CannedCustomReport_Report report1 = Report as CannedCustomReport_Report;

            // The local values are used only for the shown range and the day count; the UTC
            // parameters below are formatted from the original Start and End.
            DateTime start = report1.Start.ToLocalTime();
            DateTime end = report1.End.ToLocalTime();

            Report.ReportParameters = new List<ReportParameter>(1);
            Report.ReportParameters.Clear();

            Report.ReportParameters.Add(new ReportParameter("ReportTitle", ReportParameterType.String, report1.BuiltinReportName));
            // The display list joins metric names with a comma and a space, while MetricList below
            // joins metric numbers with a bare comma.
            Report.ReportParameters.Add(new ReportParameter("MetricNameListGoesHere", ReportParameterType.String, buildMetricNameList()));

            Report.ReportParameters.Add(new ReportParameter("ServerName", ReportParameterType.String, report1.ServerName));
            Report.ReportParameters.Add(new ReportParameter("ServerID", ReportParameterType.String, report1.ServerID.ToString()));
            Report.ReportParameters.Add(new ReportParameter("DisplayTables", ReportParameterType.String, report1.ShowTables.ToString()));

            Report.ReportParameters.Add(new ReportParameter("executionStart", ReportParameterType.String, DateTime.Now.ToString()));

            Report.ReportParameters.Add(new ReportParameter("DateRange", ReportParameterType.String, string.Format("{0} - {1}", start.ToShortDateString(), end.ToShortDateString())));
            // A fixed pattern with the invariant culture gives the same text whatever the
            // machine's regional settings; UTCOffset is sent as the constant "0".
            Report.ReportParameters.Add(new ReportParameter("UTCStart", ReportParameterType.String, report1.Start.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)));
            Report.ReportParameters.Add(new ReportParameter("UTCEnd", ReportParameterType.String, report1.End.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)));
            Report.ReportParameters.Add(new ReportParameter("UTCOffset", ReportParameterType.String, "0"));

            Report.ReportParameters.Add(new ReportParameter("Interval", ReportParameterType.String, report1.Interval.ToString()));
            Report.ReportParameters.Add(new ReportParameter("MetricList", ReportParameterType.String, buildMetricList()));

            // Counts calendar date boundaries, not elapsed time: a window from 23:00 one day to
            // 01:00 the next gives 1, and a window inside one day gives 0.
            Report.ReportParameters.Add(new ReportParameter("Days", ReportParameterType.String, (end.Date - start.Date).Days));

            Report.ReportParameters.Add(new ReportParameter("SampleSize", ReportParameterType.String, report1.SampleSize));

            // Fixed defaults: a maximum of 200 and the N2 format, which shows numbers with two
            // decimals.
            Report.ReportParameters.Add(new ReportParameter("maxTemplate", ReportParameterType.String, "200"));
            Report.ReportParameters.Add(new ReportParameter("fmtTemplate", ReportParameterType.String, "N2"));

            // Here the sort settings come from the base Report rather than report1, which is the
            // same object.
            Report.ReportParameters.Add(new ReportParameter("columnSort", ReportParameterType.Integer, Report.ColumnSort));
            Report.ReportParameters.Add(new ReportParameter("asc", ReportParameterType.Boolean, Report.Asc));

            // Only metrics whose source was stored get axis parameters; TryGetValue replaces the
            // freshly created table with the stored one.
            foreach (SPCustomReportMetric m in metrics)
            {
                string metricDataSourceName = "metric" + m.Metric.ToString() + "DataSource";
                DataTable metricDataSource = new DataTable();
                if (Report.ReportDataSources.TryGetValue(metricDataSourceName, out metricDataSource))
                    AddYAxisParamForCustomReport(Report.ReportParameters, metricDataSource, m.Metric);
            }



            //- Repeat changes for our reports that use .rdl files from ReportViewer (meaning they're forms)

            Report.ReportParametersRDL = new List<Microsoft.Reporting.WinForms.ReportParameter>(1);
            // The ReportViewer list has no title, metric names, day count, sample size, sort or
            // axis entries, and it sends Interval "1" and an empty MetricList instead of the
            // report's values.
            Report.ReportParametersRDL.Clear();

            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("ServerName", report1.ServerName));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("ServerID", report1.ServerID.ToString()));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("DisplayTables", report1.ShowTables.ToString()));

            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("executionStart", DateTime.Now.ToString()));

            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("DateRange", string.Format("{0} - {1}", start.ToShortDateString(), end.ToShortDateString())));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UTCStart", report1.Start.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UTCEnd", report1.End.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("UTCOffset", "0"));

            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("Interval", "1"));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("MetricList", ""));

            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("maxTemplate", "200"));
            Report.ReportParametersRDL.Add(new Microsoft.Reporting.WinForms.ReportParameter("fmtTemplate", "N2"));
        }


        /// <summary>
        /// Asks the server for the metrics of the report's CustomReportID and replaces the field,
        /// so a repeated data step reloads them.
        /// </summary>
        private void loadMetrics()
        {
            CannedCustomReport_Report report1 = Report as CannedCustomReport_Report;
            metrics = ServerAPI.API.RemoteControl.GetBuiltinReportMetrics(report1.CustomReportID);
        }

        /// <summary>
        /// Metrics A, B and C give "A, B, C", and a null or empty list gives an empty string. The
        /// separator is added only once the text is non-empty, so a first metric with an empty name
        /// puts no comma before the second.
        /// </summary>
        private String buildMetricNameList()
        {
            String metricList = string.Empty;
            if (metrics != null && metrics.Count > 0)
            {
                foreach (SPCustomReportMetric met in metrics)
                {
                    if (!string.IsNullOrEmpty(metricList))
                        metricList = metricList + ", ";
                    metricList = metricList + met.Name;
                }
            }
            return metricList;
        }

        /// <summary>
        /// Same join over metric numbers with a bare comma: metrics 3, 7 and 12 give "3,7,12".
        /// </summary>
        private String buildMetricList()
        {
            String metricList = string.Empty;
            if (metrics != null && metrics.Count > 0)
            {
                foreach (SPCustomReportMetric met in metrics)
                {
                    if (!string.IsNullOrEmpty(metricList))
                        metricList = metricList + ",";
                    metricList = metricList + met.Metric;
                }
            }
            return metricList;
        }

        /// <summary>
        /// Uses the metric's entry in FocedMaxValues as the ceiling, or 0 when none is set. It then
        /// calls AddYAxisParam with names built from the metric number, so metric 7 yields max7 and
        /// fmt7, reading the CookedValue column of that metric's table.
        /// </summary>
        private void AddYAxisParamForCustomReport(List<ReportParameter> parameters, DataTable value, int metric)
        {
            double ceilingValue = 0;
            if (!FocedMaxValues.TryGetValue(metric, out ceilingValue))
                ceilingValue = 0;

            AddYAxisParam(parameters, string.Format("max{0}", metric), string.Format("fmt{0}", metric), value, ceilingValue, new string[] { "CookedValue" });
        }
    }
}
