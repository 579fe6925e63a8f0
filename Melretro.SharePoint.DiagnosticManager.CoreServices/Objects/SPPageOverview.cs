using System;
using System.Collections.Generic;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>A monitored page with, for each server that loads it, its latest capture there.</summary>
    [Serializable]
    public class SPPageOverview
    {
        public SPMonitoredPage page { get; set; }
        public List<SPServerPageOverview> serversForPage { get; set; }
    }

    /// <summary>One server of a page overview; capture is null while the server has not loaded the page yet.</summary>
    [Serializable]
    public class SPServerPageOverview
    {
        public SPMonitoredServer server { get; set; }
        public SPPageCapture capture { get; set; }
    }
}
