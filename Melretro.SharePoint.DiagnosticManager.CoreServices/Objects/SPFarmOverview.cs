using System;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>The farm's state from its active alerts: OK with none, else the worst severity among them.</summary>
    public enum SPFarmState
    {
        Unknown = 0,
        OK = 1,
        Warning = 2,
        Critical = 3
    }

    /// <summary>
    /// The head of the farm summary: state, SharePoint product and build, and server counts.
    /// </summary>
    [Serializable]
    public class SPFarmOverview
    {
        public int SPFarmID { get; set; }
        public string FarmNameFriendly { get; set; }
        public SPFarmState farmState { get; set; }
        public string sharePointProduct { get; set; }
        public string sharePointVersion { get; set; }
        public string sharePointBuild { get; set; }
        public int servers_Total { get; set; }
        /// <summary>The servers with the web front end role.</summary>
        public int servers_WFE { get; set; }
    }
}
