/*
 * Builds the rows of a page status report, one per server of each requested monitored page.
 * GetPageStatus fetches a page overview and a load-time threshold per page ID through the remote
 * API. It then combines each server's latest capture with the page's threshold into display
 * strings, using the status constants as labels. The Array overload, marked as the Select data
 * object method, converts its IDs and delegates to it, and ReportData feeds the same method from
 * the report's PageIDs. getReportDataRemote only makes sure the data source dictionary exists,
 * since the rows come from ReportData rather than from tables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;
using Brabefen.DiagnosticManager.Reporting.Entities;
using Brabefen.DiagnosticManager.ServerAPI;
using System.Collections;
using Telerik.Reporting;
using Microsoft.Reporting.WinForms;
using Melretro.SharePoint.DiagnosticManager.CoreServices;

namespace Brabefen.DiagnosticManager.Reporting.Operations
{
    /// <summary>
    /// One report row for a page on one server; every field is preformatted text, with N/A in most
    /// fields when data is absent.
    /// </summary>
    public class PageStatus_DTO
    {
        public string PageName { get; set; }
        public string PageURL { get; set; }
        public string FarmName { get; set; }
        public string ServerName { get; set; }
        public string ServerStatus { get; set; }
        public string LoadTime { get; set; }
        public string LastCollected { get; set; }
        public string Summary { get; set; }
        public string ThresholdStatus { get; set; }
        public string ThresholdCritical { get; set; }
        public string ThresholdWarning { get; set; }
    }

    [DataObject]
    public class PageStatus_Operation : ReportOperation
    {
        #region Constant Strings
        /// <summary>
        /// Labels written into the status fields of each row.
        /// </summary>
        public const string Status_NA = "N/A";
        public const string Status_OK = "OK";
        public const string Status_Critical = "CRITICAL";
        public const string Status_Warning = "WARNING";
        public const string Status_Failure = "FAIL";

        #endregion

        /// <summary>
        /// Starts from a new PageStatus_Report, so the object can be built without arguments.
        /// </summary>
        public PageStatus_Operation()
            : base(new PageStatus_Report())
        {
        }

        public PageStatus_Operation(PageStatus_Report report)
            : base(report)
        {

        }

        public override void buildReportParameterList()
        {
            var data = this.Report as PageStatus_Report;

            // A single multi-value integer parameter carries all selected page IDs; any earlier
            // parameter list is replaced.
            this.Report.ReportParameters = new List<Telerik.Reporting.ReportParameter>()
            {
                new Telerik.Reporting.ReportParameter()
                {
                    Name = "PageIDs",
                    MultiValue = true,
                    Type = ReportParameterType.Integer,
                    Value = data.PageIDs
                }
            };
        }

        public override void getReportDataRemote()
        {
            // Only creates the dictionary when missing; no tables are added, since the rows are
            // supplied through ReportData.
            if (Report.ReportDataSources == null)
            {
                Report.ReportDataSources = new Dictionary<string, DataTable>();
            }
        }

        /// <summary>
        /// The report's rows: GetPageStatus for its PageIDs.
        /// </summary>
        protected override object ReportData()
        {
            // Throws InvalidCastException if the report is not a PageStatus_Report.
            return GetPageStatus(((PageStatus_Report)this.Report).PageIDs);
        }

        public IEnumerable<PageStatus_DTO> GetPageStatus(IEnumerable<int> pageIDs)
        {
            List<SPPageOverview> reportData = new List<SPPageOverview>();
            // A page whose overview call throws or returns null is left out of the report without
            // an error.
            foreach (int pageID in pageIDs)
            {
                try
                {
                    SPPageOverview pageOverview = API.RemoteControl.GetPageOverview(pageID);
                    if (pageOverview != null)
                    {
                        reportData.Add(pageOverview);
                    }
                }
                catch { }
            }

            Dictionary<int, SPMetricThreshold> pageThresholds = new Dictionary<int, SPMetricThreshold>();
            // Unlike the first loop, exceptions here are not caught; only the first threshold
            // returned for a page is kept, and a duplicate ID that has thresholds makes Add throw
            // ArgumentException.
            foreach (int pageID in pageIDs)
            {
                var retrievedThresholds = API.RemoteControl.GetSPMetricThresholdForPageMetric(pageID, 31013);
                if (retrievedThresholds.Any())
                {
                    pageThresholds.Add(pageID, retrievedThresholds.First());
                }
            }

            List<PageStatus_DTO> result = new List<PageStatus_DTO>();
            foreach (SPPageOverview pageOverview in reportData)
            {
                // Pages without a stored threshold get null here and show N/A in all three
                // threshold columns.
                SPMetricThreshold loadTimeThreshold = pageThresholds.ContainsKey(pageOverview.page.SPMonitoredPageID) ? pageThresholds[pageOverview.page.SPMonitoredPageID] : null;

                // One row per server listed for the page, so a page with no servers adds no rows
                // and a repeated page ID repeats its rows.
                foreach (SPServerPageOverview serverOverview in pageOverview.serversForPage)
                {
                    // The farm name is fetched remotely for every row, even for several servers of
                    // the same page.
                    PageStatus_DTO status = new PageStatus_DTO()
                    {
                        FarmName = API.RemoteControl.GetFarmByPageID(pageOverview.page.SPMonitoredPageID).FarmName,
                        PageName = pageOverview.page.PageTitle,
                        PageURL = pageOverview.page.PageURL,
                        ServerName = serverOverview.server.ServerName
                    };
                        
                    // Without a capture, Summary is left null rather than set to N/A.
                    if (serverOverview.capture == null)
                    {
                        status.ServerStatus = Status_NA;
                        status.LoadTime = Status_NA;
                        status.LastCollected = Status_NA;
                    }
                    else
                    {
                        status.ServerStatus = serverOverview.capture.PageLoadSucceeded ? Status_OK : Status_Failure;
                        // For example, a load time of 1234 becomes "1234 ms".
                        status.LoadTime = String.Format("{0} ms", serverOverview.capture.LoadTime);
                        // Converted to local time and formatted with the current culture's default
                        // pattern.
                        status.LastCollected = serverOverview.capture.UTCCollectionDateTime.ToLocalTime().ToString();
                        // For example, code 404 with text Not Found gives "Http Status: 404 Not
                        // Found".
                        status.Summary = string.Format("Http Status: {0} {1}", serverOverview.capture.HttpResponseCode, serverOverview.capture.HttpResponseText);
                    }

                    if (loadTimeThreshold == null)
                    {
                        status.ThresholdStatus = Status_NA;
                        status.ThresholdWarning = Status_NA;
                        status.ThresholdCritical = Status_NA;
                    }
                    else
                    {
                        if (serverOverview.capture == null)
                        {
                            status.ThresholdStatus = Status_NA;
                        }
                        else
                        {
                            // A failed load is critical whatever its time; otherwise the
                            // comparisons are strict. With warning 2000 and critical 5000, 3000 ms
                            // gives WARNING, exactly 5000 ms also gives WARNING, 6000 ms gives
                            // CRITICAL and 2000 ms gives OK.
                            status.ThresholdStatus = ((serverOverview.capture.LoadTime > loadTimeThreshold.CriticalThreshold) || !serverOverview.capture.PageLoadSucceeded) ? Status_Critical : ((serverOverview.capture.LoadTime > loadTimeThreshold.WarningThreshold) ? Status_Warning : Status_OK);
                        }
                        // The limits are shown even when there is no capture, so a row can read
                        // N/A for status yet list both thresholds.
                        status.ThresholdWarning = String.Format("{0} ms", loadTimeThreshold.WarningThreshold);
                        status.ThresholdCritical = String.Format("{0} ms", loadTimeThreshold.CriticalThreshold);
                    }

                    result.Add(status);
                }
            }
            return result;
        }

        [DataObjectMethod(DataObjectMethodType.Select)]
        public IEnumerable<PageStatus_DTO> GetPageStatus(Array pageIDs)
        {
            // Elements must be boxed long values, or Cast throws InvalidCastException on
            // enumeration; Convert.ToInt32 throws OverflowException outside the int range. The
            // sequence is lazy and is enumerated once by each of the two ID loops in
            // GetPageStatus.
            IEnumerable<int> myItems = pageIDs.Cast<long>().Select(pageID => Convert.ToInt32(pageID));
            return GetPageStatus(myItems);
        }
    }
}
