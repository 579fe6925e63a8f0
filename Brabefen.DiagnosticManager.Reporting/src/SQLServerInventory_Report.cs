/*
 * Describes the SQL Server inventory report for the shared Report base. Fixed literals supply its
 * names, Telerik file and RDL resource name. The serialized farm ID and farm name are the
 * per-instance values, and the constructor resets them to "no farm" defaults.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    [Serializable]
    public class SQLServerInventory_Report : Report
    {
        #region Properties

        public override string ReportFriendlyName
        {
            get { return "SQL Server Inventory"; }
        }

        public override string ReportTitle
        {
            get { return "SQL Server Inventory"; }
        }

        public override string ReportPathTelerik
        {
            get { return "SQLServerInventory.trdx"; }
        }

        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.SQLServerInventory.rdl"; }
        }

        public override string ReportDataSourceName
        {
            // The data source name is an empty string, unlike the named data sources of the other
            // report entities.
            get { return ""; }
        }

        /// <summary>
        /// The ID of the farm at the last refresh.
        /// </summary>
        [DataMember]
        public int FarmID { get; set; }

        /// <summary>
        /// The Name of the farm at the last refresh.
        /// </summary>
        [DataMember]
        [Category("Report Parameters")]
        public string FarmName { get; set; }

        #endregion

        #region Constructors

        public SQLServerInventory_Report()
        {
            // FarmID -1 and an empty FarmName keep an unset farm apart from ID 0 and from a null
            // name.
            FarmID = -1;
            FarmName = String.Empty;
        }

        #endregion
    }
}
