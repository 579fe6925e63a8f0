/*
 * Reads and writes monitored pages and renders the metric list, all through Repository queries.
 * AddPage stores a ServerIDs array that stays NULL when every server of the farm is meant.
 * GetPagesForFarm maps the rows back to SPMonitoredPage and keeps that NULL apart from an empty
 * list, which GetPageOverview treats differently. GenerateMetricReference walks SPMetric once and
 * builds each counter path with CounterPath.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Text;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Database;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
    /// <summary>
    /// The monitored pages (PageUtil -i / -e) and the metric reference (PageUtil -m).
    /// </summary>
    public partial class ServiceEngineRemoteControl2
    {
        private static TracerX.Logger pagesLogX = TracerX.Logger.GetLogger("ServiceEngineRemoteControl2");

        /// <summary>Adds a page to the farm's monitored pages; serverIDs null means every server of the farm loads it.</summary>
        public void AddPage(int farmID, string url, string title, bool active, bool monitorLoadTime, bool monitorAvailability, bool monitorComponents,
            bool useAlternateCredentials, int collectionIntervalMinutes, int retryCount, List<int> serverIDs)
        {
            using (pagesLogX.InfoCall())
            {
                // Scalar runs the INSERT; the id from RETURNING is not passed back to the caller.
                // The list goes in as an int array, and a null list is stored as NULL.
                Repository.Scalar(
                    "INSERT INTO SPMonitoredPage (SPFarmID, PageURL, PageTitle, Active, MonitorLoadTime, MonitorAvailability, MonitorComponents, UseAlternateCredentials, CollectionIntervalMinutes, RetryCount, ServerIDs) " +
                    "VALUES (@farm, @url, @title, @active, @loadTime, @availability, @components, @altCredentials, @interval, @retries, @servers) RETURNING SPMonitoredPageID",
                    "farm", farmID, "url", url, "title", title, "active", active, "loadTime", monitorLoadTime, "availability", monitorAvailability,
                    "components", monitorComponents, "altCredentials", useAlternateCredentials, "interval", collectionIntervalMinutes, "retries", retryCount,
                    "servers", serverIDs == null ? null : serverIDs.ToArray());
                pagesLogX.InfoFormat("Added page {0} to farm {1}", url, farmID);
            }
        }

        public List<SPMonitoredPage> GetPagesForFarm(int farmID)
        {
            // Pages come back in id order, and an unknown farm gives an empty list.
            DataTable table = Repository.Query("SELECT * FROM SPMonitoredPage WHERE SPFarmID = @farm ORDER BY SPMonitoredPageID", "farm", farmID).Tables[0];
            var pages = new List<SPMonitoredPage>();
            foreach (DataRow row in table.Rows)
            {
                // A NULL ServerIDs stays null, meaning every server, while an empty array becomes
                // an empty list, which matches no server in GetPageOverview.
                pages.Add(new SPMonitoredPage
                {
                    SPMonitoredPageID = (int)row["SPMonitoredPageID"],
                    SPFarmID = (int)row["SPFarmID"],
                    PageURL = (string)row["PageURL"],
                    PageTitle = (string)row["PageTitle"],
                    Active = (bool)row["Active"],
                    MonitorLoadTime = (bool)row["MonitorLoadTime"],
                    MonitorAvailability = (bool)row["MonitorAvailability"],
                    MonitorComponents = (bool)row["MonitorComponents"],
                    UseAlternateCredentials = (bool)row["UseAlternateCredentials"],
                    CollectionIntervalMinutes = (int)row["CollectionIntervalMinutes"],
                    RetryCount = (int)row["RetryCount"],
                    ServerIDs = row.IsNull("ServerIDs") ? null : ((int[])row["ServerIDs"]).ToList(),
                    DateAdded = (DateTime)row["DateAdded"]
                });
            }
            return pages;
        }

        /// <summary>The performance counters the service reads from SharePoint servers, as plain text or as an HTML page.</summary>
        public string GenerateMetricReference(bool html)
        {
            // Leaves out metrics whose WmiClass is empty; a NULL WmiClass is left out too, because
            // NULL <> '' is not true.
            DataTable metrics = Repository.Query("SELECT * FROM SPMetric WHERE WmiClass <> '' ORDER BY MetricID").Tables[0];
            var sb = new StringBuilder();
            // The heading states the number of rows returned, so it always matches the list below
            // it.
            string heading = string.Format("Diagnostic Manager Metric Reference: {0} performance counters collected from SharePoint servers", metrics.Rows.Count);

            if (html)
            {
                sb.AppendLine("<html><head><title>Metric Reference</title></head><body>");
                // Every text cell is HTML-encoded; MetricID is written as it is.
                sb.AppendFormat("<h1>{0}</h1>", WebUtility.HtmlEncode(heading)).AppendLine();
                sb.AppendLine("<table border=\"1\"><tr><th>ID</th><th>Metric</th><th>Performance Counter</th><th>WMI Class</th><th>WMI Property</th><th>Unit</th><th>Description</th></tr>");
                foreach (DataRow row in metrics.Rows)
                {
                    sb.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td><td>{5}</td><td>{6}</td></tr>", row["MetricID"],
                        WebUtility.HtmlEncode((string)row["Name"]), WebUtility.HtmlEncode(CounterPath(row)), WebUtility.HtmlEncode((string)row["WmiClass"]),
                        WebUtility.HtmlEncode((string)row["WmiProperty"]), WebUtility.HtmlEncode((string)row["Unit"]), WebUtility.HtmlEncode((string)row["Description"])).AppendLine();
                }
                sb.AppendLine("</table></body></html>");
            }
            else
            {
                sb.AppendLine(heading).AppendLine();
                foreach (DataRow row in metrics.Rows)
                {
                    // {0,3} pads the id to three characters, so id 7 prints as "  7. Name" and the
                    // detail lines line up under the name.
                    sb.AppendFormat("{0,3}. {1}", row["MetricID"], row["Name"]).AppendLine();
                    sb.AppendFormat("     Counter:     {0}", CounterPath(row)).AppendLine();
                    sb.AppendFormat("     WMI:         {0}.{1}", row["WmiClass"], row["WmiProperty"]).AppendLine();
                    sb.AppendFormat("     Unit:        {0}", row["Unit"]).AppendLine();
                    sb.AppendFormat("     Description: {0}", row["Description"]).AppendLine();
                }
            }
            return sb.ToString();
        }

        private static string CounterPath(DataRow metric)
        {
            // With a NULL instance the path has no parentheses. Category Processor, instance
            // _Total and counter "% Processor Time" give \Processor(_Total)\% Processor Time.
            return metric.IsNull("InstanceName")
                ? string.Format("\\{0}\\{1}", metric["Category"], metric["CounterName"])
                : string.Format("\\{0}({1})\\{2}", metric["Category"], metric["InstanceName"], metric["CounterName"]);
        }
    }
}
