using System;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>One metric of a builtin or custom report: the metric code (SPMetric.MetricID) and its display name.</summary>
    [Serializable]
    public class SPCustomReportMetric
    {
        public int CustomReportID { get; set; }
        public int Metric { get; set; }
        public string Name { get; set; }
    }
}
