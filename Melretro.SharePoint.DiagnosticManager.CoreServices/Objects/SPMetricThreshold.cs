using System;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// Warning and critical limits of one metric, for one page or server; with neither set it is the
    /// default for every page or server. A value above a limit reaches that level.
    /// </summary>
    [Serializable]
    public class SPMetricThreshold
    {
        public int SPMetricThresholdID { get; set; }
        public int MetricID { get; set; }
        public int? SPMonitoredPageID { get; set; }
        public int? SPServerID { get; set; }
        public double WarningThreshold { get; set; }
        public double CriticalThreshold { get; set; }
    }
}
