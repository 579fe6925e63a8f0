using System;
using System.Collections.Generic;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// A page the collection service monitors in a farm, as AddPage stores it. Crosses the remoting
    /// boundary by value.
    /// </summary>
    [Serializable]
    public class SPMonitoredPage
    {
        public int SPMonitoredPageID { get; set; }
        public int SPFarmID { get; set; }
        public string PageURL { get; set; }
        public string PageTitle { get; set; }
        public bool Active { get; set; }
        public bool MonitorLoadTime { get; set; }
        public bool MonitorAvailability { get; set; }
        public bool MonitorComponents { get; set; }
        public bool UseAlternateCredentials { get; set; }
        public int CollectionIntervalMinutes { get; set; }
        public int RetryCount { get; set; }
        /// <summary>The servers that load the page; null when every server of the farm does.</summary>
        public List<int> ServerIDs { get; set; }
        public DateTime DateAdded { get; set; }
    }
}
