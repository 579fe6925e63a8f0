// Stand-in for Telerik Reporting (not served here), with only what the reports use: report
// parameters (name, type, value, multi-value), a report instance holding its data source and
// parameters, and the instance report source that hands a report to the renderer.
using System.Collections.Generic;

namespace Telerik.Reporting
{
    public enum ReportParameterType { Boolean, DateTime, Float, Integer, String }

    public class ReportParameter
    {
        public ReportParameter()
        {
        }

        public ReportParameter(string name, ReportParameterType type, object value)
        {
            Name = name;
            Type = type;
            Value = value;
        }

        public string Name { get; set; }
        public ReportParameterType Type { get; set; }
        public object Value { get; set; }
        public bool MultiValue { get; set; }
    }

    /// <summary>A report document: its name, the data it binds to (a DataTable, DataView or list) and its parameters.</summary>
    public class Report
    {
        public Report()
        {
            ReportParameters = new List<ReportParameter>();
        }

        public string Name { get; set; }
        public object DataSource { get; set; }
        public List<ReportParameter> ReportParameters { get; private set; }
    }

    public abstract class ReportSource
    {
    }

    /// <summary>Hands an already built report instance to the renderer.</summary>
    public class InstanceReportSource : ReportSource
    {
        public Report ReportDocument { get; set; }
    }
}
