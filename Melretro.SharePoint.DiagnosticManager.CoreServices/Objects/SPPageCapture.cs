using System;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>One load of a monitored page from one server, as the service collected it.</summary>
    [Serializable]
    public class SPPageCapture
    {
        public int SPMonitoredPageID { get; set; }
        public int SPServerID { get; set; }
        public DateTime UTCCollectionDateTime { get; set; }
        /// <summary>In milliseconds.</summary>
        public int LoadTime { get; set; }
        public bool PageLoadSucceeded { get; set; }
        public int HttpResponseCode { get; set; }
        public string HttpResponseText { get; set; }
    }
}
