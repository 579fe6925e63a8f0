using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;
using Telerik.Reporting;
using Telerik.Reporting.Processing;
using Report = Brabefen.DiagnosticManager.Reporting.Interfaces.Report;

namespace Brabefen.DiagnosticManager.Reporting.Operations
{
    /// <summary>
    /// Base of every report operation: holds the report it fills and does what all of them share:
    /// the y axis parameters of graphs, saving and restoring a report as XML, handing the report to
    /// the Telerik renderer and exporting it.
    /// </summary>
    public abstract class ReportOperation : IReportOperation
    {
        protected ReportOperation(Report report)
        {
            Report = report;
            FocedMaxValues = new Dictionary<int, double>();
        }

        /// <summary>The report this operation fills with data sources and parameters.</summary>
        public Report Report { get; private set; }

        /// <summary>Y axis maximums forced per metric, used instead of the one the data gives.</summary>
        public Dictionary<int, double> FocedMaxValues { get; set; }

        public abstract void getReportDataRemote();

        public abstract void buildReportParameterList();

        /// <summary>The ReportViewer parameters; most operations build them in buildReportParameterList already.</summary>
        public virtual void BuildReportParameterRDL()
        {
        }

        /// <summary>
        /// Adds a graph's y axis maximum (maxName) and number format (formatName). A ceiling above 0
        /// is the maximum; otherwise the largest value of the columns is rounded up to 1, 2 or 5 times
        /// a power of ten (1 with no data). Maximums of 10 and more show whole numbers.
        /// </summary>
        protected void AddYAxisParam(List<ReportParameter> parameters, string maxName, string formatName, DataTable table, double ceilingValue, string[] columns)
        {
            double max = ceilingValue;
            if (max <= 0)
            {
                double dataMax = table.Rows.Cast<DataRow>()
                    .SelectMany(row => columns.Where(column => !row.IsNull(column)).Select(column => Convert.ToDouble(row[column], CultureInfo.InvariantCulture)))
                    .DefaultIfEmpty(0).Max();
                max = RoundUp(dataMax);
            }
            parameters.Add(new ReportParameter(maxName, ReportParameterType.String, max.ToString(CultureInfo.InvariantCulture)));
            parameters.Add(new ReportParameter(formatName, ReportParameterType.String, max >= 10 ? "N0" : "N2"));
        }

        private static double RoundUp(double value)
        {
            if (value <= 0)
                return 1;
            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(value)));
            foreach (double step in new[] { 1.0, 2.0, 5.0 })
            {
                if (step * magnitude >= value)
                    return step * magnitude;
            }
            return 10 * magnitude;
        }

        /// <summary>The report's settings as XML (data sources and parameters are not saved).</summary>
        public string SerializeReport(Report report)
        {
            using (var writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                new XmlSerializer(report.GetType()).Serialize(writer, report);
                return writer.ToString();
            }
        }

        /// <summary>A report of the given type restored from SerializeReport's XML.</summary>
        public Report DeSerializeReport(string XmlString, Type ReportType)
        {
            using (var reader = new StringReader(XmlString))
                return (Report)new XmlSerializer(ReportType).Deserialize(reader);
        }

        /// <summary>
        /// The report for the Telerik renderer: its Telerik parameters and the rows it binds to, the
        /// data source of the report's ReportDataSourceName when fetched, else ReportData.
        /// </summary>
        public InstanceReportSource GetTelerikReportInstance()
        {
            var telerikReport = new Telerik.Reporting.Report { Name = Report.ReportTitle };
            DataTable data;
            if (Report.ReportDataSources != null && Report.ReportDataSources.TryGetValue(Report.ReportDataSourceName, out data))
                telerikReport.DataSource = data;
            else
                telerikReport.DataSource = ReportData();
            if (Report.ReportParameters != null)
                telerikReport.ReportParameters.AddRange(Report.ReportParameters);
            return new InstanceReportSource { ReportDocument = telerikReport };
        }

        /// <summary>The rows of a report with no data source of its name: its first data source (null before the fetch).</summary>
        protected virtual object ReportData()
        {
            return Report.ReportDataSources == null ? null : Report.ReportDataSources.Values.FirstOrDefault();
        }

        /// <summary>
        /// Renders the report in the format and writes it to fileName (a path without extension; the
        /// format gives it), with the local time added to the name when asked. Returns the path.
        /// </summary>
        public string ExportReport(InstanceReportSource reportSource, string fileName, string format, bool includeTimeStampInName)
        {
            RenderingResult result = new ReportProcessor().RenderReport(format, reportSource, null);
            if (result.HasErrors)
                throw result.Errors[0];
            string path = fileName + (includeTimeStampInName ? DateTime.Now.ToString("_yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) : string.Empty) + "." + result.Extension;
            File.WriteAllBytes(path, result.DocumentBytes);
            return path;
        }

        /// <summary>
        /// Writes one file per data source of the report: the report is rendered with each data
        /// table in turn, to fileName followed by "_" and the data source's name. Returns the paths.
        /// </summary>
        public List<string> ExportReportToCsvFormat(InstanceReportSource reportSource, Telerik.Reporting.Report report, string fileName, string format, bool includeTimeStampInName)
        {
            var paths = new List<string>();
            foreach (KeyValuePair<string, DataTable> dataSource in Report.ReportDataSources)
            {
                report.DataSource = dataSource.Value;
                paths.Add(ExportReport(reportSource, fileName + "_" + dataSource.Key, format, includeTimeStampInName));
            }
            return paths;
        }
    }
}
