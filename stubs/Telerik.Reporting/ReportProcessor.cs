// Stand-in for Telerik Reporting's renderer (not served here). The layout engine is not rebuilt:
// this renders the report's data source as CSV (a header of column names, then one line per row,
// in the order of the table's default view; a list of objects gives its item type's properties as
// columns) and answers any other format with an error result.
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace Telerik.Reporting.Processing
{
    public class RenderingResult
    {
        public byte[] DocumentBytes { get; set; }
        public string DocumentName { get; set; }
        public string Extension { get; set; }
        public string MimeType { get; set; }
        public Exception[] Errors { get; set; }
        public bool HasErrors { get { return Errors != null && Errors.Length > 0; } }
    }

    public class ReportProcessor
    {
        public RenderingResult RenderReport(string format, ReportSource reportSource, Hashtable deviceInfo)
        {
            var report = ((InstanceReportSource)reportSource).ReportDocument;
            if (!string.Equals(format, "CSV", StringComparison.OrdinalIgnoreCase))
                return new RenderingResult { DocumentName = report.Name, Errors = new Exception[] { new NotSupportedException("The rendering format '" + format + "' is not available; this renderer writes CSV only.") } };

            DataView view = report.DataSource as DataView ?? (report.DataSource as DataTable)?.DefaultView;
            Type itemType = report.DataSource?.GetType().GetInterface("IEnumerable`1")?.GetGenericArguments()[0];
            if (view == null && itemType != null)
            {
                var table = new DataTable();
                var properties = TypeDescriptor.GetProperties(itemType).Cast<PropertyDescriptor>().ToList();
                foreach (PropertyDescriptor property in properties)
                    table.Columns.Add(property.Name, typeof(object));
                foreach (object item in (IEnumerable)report.DataSource)
                    table.Rows.Add(properties.Select(p => p.GetValue(item)).ToArray());
                view = table.DefaultView;
            }
            var csv = new StringBuilder();
            if (view != null)
            {
                var columns = view.Table.Columns.Cast<DataColumn>().ToList();
                csv.AppendLine(string.Join(",", columns.Select(c => Quote(c.ColumnName))));
                foreach (DataRowView row in view)
                    csv.AppendLine(string.Join(",", columns.Select(c => Quote(Convert.ToString(row[c.ColumnName], System.Globalization.CultureInfo.InvariantCulture)))));
            }
            return new RenderingResult { DocumentBytes = new UTF8Encoding(false).GetBytes(csv.ToString()), DocumentName = report.Name, Extension = "csv", MimeType = "text/csv" };
        }

        private static string Quote(string value)
        {
            return value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
