/*
 * Describes the page status report, which has a Telerik definition but no RDL path. Its only
 * per-instance state is a list of page IDs. XmlArray and XmlArrayItem make XmlSerializer write
 * that list as a PageIDs element holding one PageID element per ID. No constructor creates the
 * list, so it stays null until assigned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Brabefen.DiagnosticManager.Reporting.Interfaces;

namespace Brabefen.DiagnosticManager.Reporting.Entities
{
    [Serializable]
    public class PageStatus_Report : Report
    {
        #region implement Report Entity

        public override string ReportDataSourceName
        {
            get { return "PageStatusDataSource"; }
        }

        public override string ReportFriendlyName
        {
            get { return "Page Status"; }
        }

        /// <summary>
        /// Unlike the metric status report, this returns an empty string instead of throwing, so
        /// reading it is harmless but gives no resource name.
        /// </summary>
        public override string ReportPathRDL
        {
            // No RDL for this report
            get { return string.Empty; }
        }

        public override string ReportPathTelerik
        {
            get { return "PageStatus.trdx"; }
        }

        public override string ReportTitle
        {
            get { return "Page Status"; }
        }

        #endregion

        #region contract for Page Status

        /// <summary>
        /// The IDs of the pages in the report.
        /// </summary>
        [DataMember]
        [XmlArray("PageIDs")]
        [XmlArrayItem("PageID")]
        public List<int> PageIDs { get; set; }

        #endregion
    }
}
