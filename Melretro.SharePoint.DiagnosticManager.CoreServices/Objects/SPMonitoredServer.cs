using System;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>A server of a monitored farm (a row of SPServer).</summary>
    [Serializable]
    public class SPMonitoredServer
    {
        public int SPServerID { get; set; }
        public int SPFarmID { get; set; }
        public string ServerName { get; set; }
        /// <summary>The SharePoint server role's name.</summary>
        public string Role { get; set; }
        public bool IsWFE { get; set; }
    }
}
