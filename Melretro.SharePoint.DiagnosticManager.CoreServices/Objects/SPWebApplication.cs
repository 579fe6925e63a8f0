using System;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>A web application of a monitored farm.</summary>
    [Serializable]
    public class SPWebApplication
    {
        /// <summary>The SharePoint web application's Guid as text.</summary>
        public string WebAppID { get; set; }
        public int SPFarmID { get; set; }
        public string WebAppName { get; set; }
        public string RootURL { get; set; }
        /// <summary>DateTime.MinValue when the farm did not report it.</summary>
        public DateTime Created { get; set; }
    }
}
