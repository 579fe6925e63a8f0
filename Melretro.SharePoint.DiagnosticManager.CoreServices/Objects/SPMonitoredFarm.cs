using System;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// A farm the collection service monitors (a row of SPFarm). Crosses the remoting boundary by value.
    /// </summary>
    [Serializable]
    public class SPMonitoredFarm
    {
        public int SPFarmID { get; set; }
        /// <summary>The SharePoint farm's Guid as text.</summary>
        public string SPID { get; set; }
        /// <summary>The farm's configuration database name.</summary>
        public string FarmName { get; set; }
        public string FarmNameFriendly { get; set; }
        public bool Active { get; set; }
    }
}
