/*
 * Describes the content database summary report for the shared Report base. Each override returns
 * a fixed literal for the friendly name, title, Telerik file, RDL resource name and data source.
 * The only per-instance state is the farm ID and farm name, which are serialized as data members
 * and set to defaults in the constructor.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    [Serializable]
    public class ContentDatabaseSummary_Report : Report
    {
        #region Properties

        public override string ReportFriendlyName
        {
            get { return "Content Database Summary"; }
        }

        public override string ReportTitle
        {
            get { return "Content Database Summary"; }
        }

        public override string ReportPathTelerik
        {
            get { return "ContentDatabaseSummary.trdx"; }
        }

        public override string ReportPathRDL
        {
            get { return "Melretro.SharePoint.DiagnosticManager.ManagementConsole.Reports.ReportDefinitions.ContentDatabaseSummary.rdl"; }
        }

        public override string ReportDataSourceName
        {
            get { return "ContentDatabases"; }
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

        public ContentDatabaseSummary_Report()
        {
            // A FarmID of -1 and an empty FarmName mark a report whose farm is not yet chosen.
            // Without these lines FarmID would start at 0 and FarmName at null.
            FarmID = -1;
            FarmName = String.Empty;
        }

        #endregion
    }
}
