/*
 * Builds every report's rows with parameterised PostgreSQL queries through Repository, composed
 * from shared SQL fragments and private builders. A builder takes a WHERE fragment, an ORDER BY
 * fragment, a row count and alternating name/value parameters. Builders append their own pairs
 * after the caller's, so a fragment may use names supplied by either side. Limit turns a count
 * below 1 into no limit, and in the fragments that test them, a farm, page or site collection id
 * below 1 removes that filter. Methods with ref or out data sets fill each one with its own query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Database;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Objects;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
    /// <summary>
    /// The reports' calls (the reporting library's API.RemoteControl): each computes its rows from
    /// the repository. Output columns are quoted so they keep the names the reports bind to. An id
    /// with no data gives tables with their columns and no rows (or null for a single object).
    /// </summary>
    public partial class ServiceEngineRemoteControl2
    {
        // The tiers of Report_ActiveAlerts, numbered as the reporting client's JSON.Report.ActiveAlertsTiers.
        private const int ActiveAlertsServersTier = 1;
        private const int ActiveAlertsPagesTier = 2;
        private const int ActiveAlertsContentSummaryTier = 3;

        // SPMetric codes of the web server counters the top servers report lists.
        private const int MetricAspNetRequestsPerSec = 13;
        private const int MetricWebCurrentConnections = 14;

        /// <summary>
        /// Inner joins, so only webs whose site collection and web application are recorded are
        /// counted. Callers append further joins and a WHERE clause that use the aliases w, sc and
        /// wa.
        /// </summary>
        private const string ContentFromWeb = " FROM SPWeb w JOIN SPSiteCollection sc ON sc.SiteCollectionID = w.SiteCollectionID JOIN SPWebApplication wa ON wa.WebAppID = sc.WebAppID";

        // The latest sample of each web at or before @asOf.
        private const string WebStatsAsOf = "(SELECT DISTINCT ON (SPWebID) * FROM SPWebStats WHERE UTCCollectionDateTime <= @asOf ORDER BY SPWebID, UTCCollectionDateTime DESC) ws";

        // The storage of each web at its first and at its latest sample.
        private const string WebGrowth = "(SELECT SPWebID, (array_agg(StorageUsedMB ORDER BY UTCCollectionDateTime))[1] AS FirstMB," +
            " (array_agg(StorageUsedMB ORDER BY UTCCollectionDateTime DESC))[1] AS LastMB FROM SPWebStats GROUP BY SPWebID) g";

        /// <summary>
        /// Expects the alias ws. Sites counts only webs that have a sample, and coalesce turns the
        /// sums into 0 when there are no samples, while LastCollected stays null.
        /// </summary>
        private const string ContentTotals = " count(ws.SPWebID) AS \"Sites\", coalesce(sum(ws.ListCount), 0) AS \"Lists\", coalesce(sum(ws.DocumentCount), 0) AS \"Documents\"," +
            " coalesce(sum(ws.StorageUsedMB), 0) AS \"StorageUsedMB\", max(ws.UTCCollectionDateTime) AS \"LastCollected\"";

        // The latest size of each database file.
        private const string LatestFiles = "(SELECT DISTINCT ON (SPDatabaseID, LogicalName) * FROM SPDatabaseFile ORDER BY SPDatabaseID, LogicalName, UTCCollectionDateTime DESC) df";

        #region Alerts

        /// <summary>The farm's active alerts: every kind for the base tier, else the tier's kind, for one server or page when id is above 0.</summary>
        public DataSet Report_ActiveAlerts(int farmID, int id, int tier)
        {
            // Tier 1 maps to Server, 2 to Page and 3 to ContentSummary; any other tier leaves the
            // source empty, so alerts of every source come back.
            string source = tier == ActiveAlertsServersTier ? "Server" : tier == ActiveAlertsPagesTier ? "Page" : tier == ActiveAlertsContentSummaryTier ? "ContentSummary" : "";
            // The id narrows by server only on the server tier and by page only on the pages tier.
            // For example, tier 2 with id 7 asks for page alerts of page 7. The dates are not used
            // when only active alerts are asked for.
            return Alerts(farmID, source, tier == ActiveAlertsServersTier ? id : 0, tier == ActiveAlertsPagesTier ? id : 0, true, DateTime.MinValue, DateTime.MinValue);
        }

        /// <summary>The alerts raised in the range: a page's (pages), else a server's (serverID above 0), else the whole farm's.</summary>
        public DataSet Report_AlertHistory(int farmID, int serverID, int pageID, bool pages, DateTime start, DateTime end)
        {
            // With pages set, serverID is ignored, and a pageID below 1 returns every page alert
            // of the farm.
            if (pages)
                return Alerts(farmID, "Page", 0, pageID, false, start, end);
            // serverID 0 leaves both the source and the server open, so the farm's alerts of every
            // source in the range come back.
            return Alerts(farmID, serverID > 0 ? "Server" : "", serverID, 0, false, start, end);
        }

        public DataSet Report_AlertHistoryContentSummary(int farmID, int serverID, int pageID, DateTime start, DateTime end)
        {
            // Content-summary alerts, narrowed by server or page only when that id is above 0.
            return Alerts(farmID, "ContentSummary", serverID, pageID, false, start, end);
        }

        private static DataSet Alerts(int farmID, string source, int serverID, int pageID, bool activeOnly, DateTime start, DateTime end)
        {
            // The inner join to SPFarm requires an existing farm; the other joins are LEFT, so
            // names are null where an alert has no server, page or metric. Any severity other than
            // 2 is named Warning. activeOnly chooses between the Active test and the inclusive
            // occurrence range; start and end are passed either way.
            return Repository.Query(
                "SELECT a.SPAlertID AS \"SPAlertID\", a.AlertSource AS \"AlertSource\", f.FarmNameFriendly AS \"FarmName\", s.ServerName AS \"ServerName\", p.PageTitle AS \"PageTitle\"," +
                " p.PageURL AS \"PageURL\", a.MetricID AS \"MetricID\", m.Name AS \"MetricName\", a.Severity AS \"Severity\"," +
                " CASE a.Severity WHEN 2 THEN 'Critical' ELSE 'Warning' END AS \"SeverityName\", a.Summary AS \"Summary\", a.Value AS \"Value\"," +
                " a.UTCOccurrenceDateTime AS \"UTCOccurrenceDateTime\", a.Active AS \"Active\", a.UTCClearedDateTime AS \"UTCClearedDateTime\"" +
                " FROM SPAlert a JOIN SPFarm f ON f.SPFarmID = a.SPFarmID LEFT JOIN SPServer s ON s.SPServerID = a.SPServerID" +
                " LEFT JOIN SPMonitoredPage p ON p.SPMonitoredPageID = a.SPMonitoredPageID LEFT JOIN SPMetric m ON m.MetricID = a.MetricID" +
                " WHERE a.SPFarmID = @farm AND (@source = '' OR a.AlertSource = @source) AND (@server < 1 OR a.SPServerID = @server) AND (@page < 1 OR a.SPMonitoredPageID = @page)" +
                (activeOnly ? " AND a.Active" : " AND a.UTCOccurrenceDateTime BETWEEN @start AND @end") +
                " ORDER BY a.UTCOccurrenceDateTime DESC",
                "farm", farmID, "source", source, "server", serverID, "page", pageID, "start", start, "end", end);
        }

        #endregion

        #region Builtin and custom reports

        public List<SPCustomReportMetric> GetBuiltinReportMetrics(int customReportID)
        {
            // The inner join leaves out report metrics that have no SPMetric row. The metric-id
            // order is the same as the order of Report_CustomStats's data sets.
            DataTable table = Repository.Query(
                "SELECT crm.CustomReportID, m.MetricID, m.Name FROM SPCustomReportMetric crm JOIN SPMetric m ON m.MetricID = crm.MetricID" +
                " WHERE crm.CustomReportID = @report ORDER BY m.MetricID", "report", customReportID).Tables[0];
            return table.Rows.Cast<DataRow>()
                .Select(row => new SPCustomReportMetric { CustomReportID = (int)row["CustomReportID"], Metric = (int)row["MetricID"], Name = (string)row["Name"] })
                .ToList();
        }

        /// <summary>
        /// One data set per metric of the report (in metric order: its samples averaged per interval
        /// minutes, times shifted by offset minutes), then one data set summarising every metric. The
        /// metrics are the report's by its id, builtin or not, as GetBuiltinReportMetrics gives them.
        /// </summary>
        public List<DataSet> Report_CustomStats(bool builtinReport, int customReportID, int serverID, DateTime start, DateTime end, int offset, int interval)
        {
            const string reportMetrics = " FROM SPCustomReportMetric crm JOIN SPMetric m ON m.MetricID = crm.MetricID";
            // With @server below 1 the samples of all servers are combined, so each bucket
            // averages across servers. The range is compared with raw UTC times, and only the
            // bucket labels are shifted by offset.
            const string samples = " md.MetricID = m.MetricID AND (@server < 1 OR md.SPServerID = @server) AND md.UTCCollectionDateTime BETWEEN @start AND @end";
            // One parameter array serves every query of the report.
            object[] parameters = { "report", customReportID, "server", serverID, "start", start, "end", end, "offset", offset, "bucket", BucketSeconds(interval) };

            var result = new List<DataSet>();
            // An unknown report gives no metric rows, so the result then holds only the summary
            // data set.
            DataTable metrics = Repository.Query("SELECT m.MetricID" + reportMetrics + " WHERE crm.CustomReportID = @report ORDER BY m.MetricID", parameters).Tables[0];
            foreach (DataRow metric in metrics.Rows)
            {
                // Each metric's query appends its own metric parameter to the shared ones and
                // groups by the bucket expression in column 1.
                result.Add(Repository.Query(
                    "SELECT " + Bucket("md.UTCCollectionDateTime") + " AS \"CollectionDateTime\", avg(md.CookedValue) AS \"CookedValue\"" +
                    " FROM SPMetricData md, SPMetric m WHERE m.MetricID = @metric AND" + samples + " GROUP BY 1 ORDER BY 1",
                    parameters.Concat(new object[] { "metric", (int)metric["MetricID"] }).ToArray()));
            }
            // The sample conditions sit in the LEFT JOIN's ON clause, so a metric without samples
            // still has a row, with Samples 0 and null minimum, average and maximum. Being added
            // last, the summary sits at index n for n metrics: with 3 metrics it is the fourth
            // data set.
            result.Add(Repository.Query(
                "SELECT m.MetricID AS \"Metric\", m.Name AS \"Name\", m.Unit AS \"Unit\", min(md.CookedValue) AS \"Minimum\", avg(md.CookedValue) AS \"Average\"," +
                " max(md.CookedValue) AS \"Maximum\", count(md.CookedValue) AS \"Samples\"" + reportMetrics + " LEFT JOIN SPMetricData md ON" + samples +
                " WHERE crm.CustomReportID = @report GROUP BY m.MetricID ORDER BY m.MetricID", parameters));
            return result;
        }

        #endregion

        #region Farms, servers and SQL Server inventory

        public SPMonitoredFarm GetFarm(int farmID)
        {
            return ReadFarm(" WHERE f.SPFarmID = @farm", "farm", farmID);
        }

        public SPMonitoredFarm GetFarmByPageID(int pageID)
        {
            // An unknown page gives no row, so the result is null.
            return ReadFarm(" JOIN SPMonitoredPage p ON p.SPFarmID = f.SPFarmID WHERE p.SPMonitoredPageID = @page", "page", pageID);
        }

        private static SPMonitoredFarm ReadFarm(string where, params object[] parameters)
        {
            // The fragment is appended right after "FROM SPFarm f", so it must begin with a space
            // and use the alias f. Only the first row is read.
            DataTable table = Repository.Query("SELECT f.SPFarmID, f.SPID, f.FarmName, f.FarmNameFriendly, f.Active FROM SPFarm f" + where, parameters).Tables[0];
            if (table.Rows.Count == 0)
                return null;
            DataRow row = table.Rows[0];
            return new SPMonitoredFarm
            {
                SPFarmID = (int)row["SPFarmID"],
                SPID = (string)row["SPID"],
                FarmName = (string)row["FarmName"],
                FarmNameFriendly = (string)row["FarmNameFriendly"],
                Active = (bool)row["Active"]
            };
        }

        /// <summary>
        /// The farm's head (null for an unknown farm): its state is the worst severity among its
        /// active alerts, OK with none. The servers carry their averages over the range.
        /// </summary>
        public void Report_FarmSummary(int farmID, DateTime start, DateTime end, int offset, ref SPFarmOverview farmOverview, ref DataSet servers)
        {
            // max(Severity) is null when the farm has no active alert. The counts are bigint,
            // which is why they are read below through Convert.ToInt32.
            DataTable farm = Repository.Query(
                "SELECT f.SPFarmID, f.FarmNameFriendly, f.SharePointProduct, f.SharePointVersion, f.SharePointBuild," +
                " (SELECT count(*) FROM SPServer s WHERE s.SPFarmID = f.SPFarmID) AS ServersTotal," +
                " (SELECT count(*) FROM SPServer s WHERE s.SPFarmID = f.SPFarmID AND s.IsWFE) AS ServersWFE," +
                " (SELECT max(a.Severity) FROM SPAlert a WHERE a.SPFarmID = f.SPFarmID AND a.Active) AS Severity" +
                " FROM SPFarm f WHERE f.SPFarmID = @farm", "farm", farmID).Tables[0];
            // Reset first so that an unknown farm leaves null even if the caller passed an object
            // in.
            farmOverview = null;
            if (farm.Rows.Count == 1)
            {
                DataRow row = farm.Rows[0];
                farmOverview = new SPFarmOverview
                {
                    SPFarmID = farmID,
                    FarmNameFriendly = (string)row["FarmNameFriendly"],
                    farmState = row.IsNull("Severity") ? SPFarmState.OK : (int)row["Severity"] >= 2 ? SPFarmState.Critical : SPFarmState.Warning,
                    sharePointProduct = row["SharePointProduct"] as string,
                    sharePointVersion = row["SharePointVersion"] as string,
                    sharePointBuild = row["SharePointBuild"] as string,
                    servers_Total = Convert.ToInt32(row["ServersTotal"]),
                    servers_WFE = Convert.ToInt32(row["ServersWFE"])
                };
            }
            // Runs even for an unknown farm, which then gives an empty table. A count of 0 means
            // no limit, and the rows are sorted by server name.
            servers = ServerAverages("s.SPFarmID = @farm", start, end, offset, "s.ServerName", 0, "farm", farmID);
        }

        /// <summary>One row per server of the farm with its latest sample.</summary>
        public DataSet Report_FarmCapacitySummary(int farmID)
        {
            // The newest stats row of each server over all time. The LEFT JOIN keeps servers that
            // have no stats, with null columns.
            return Repository.Query(
                "SELECT s.SPServerID AS \"SPServerID\", s.ServerName AS \"ServerName\", s.Role AS \"Role\", s.IsWFE AS \"IsWFE\"," +
                " st.ProcessorTimePercent AS \"ProcessorTimePercent\", st.DiskTimePercent AS \"DiskTimePercent\", st.OSMemoryUsagePercent AS \"OSMemoryUsagePercent\"," +
                " st.OSAvailableMemoryInKilobytes AS \"OSAvailableMemoryInKilobytes\", st.OSTotalPhysicalMemoryInKilobytes AS \"OSTotalPhysicalMemoryInKilobytes\"," +
                " st.UTCCollectionDateTime AS \"LastCollected\" FROM SPServer s" +
                " LEFT JOIN (SELECT DISTINCT ON (SPServerID) * FROM SPServerStats ORDER BY SPServerID, UTCCollectionDateTime DESC) st ON st.SPServerID = s.SPServerID" +
                " WHERE s.SPFarmID = @farm ORDER BY s.ServerName", "farm", farmID);
        }

        /// <summary>
        /// The servers with the most server alerts, and the servers with the highest average processor, disk and
        /// memory use and web server load over the range; a farm below 1 means every farm, a count
        /// below 1 no limit.
        /// </summary>
        public void Report_TopServers(int farmID, DateTime start, DateTime end, int numServers, ref DataSet alertsDataSet, ref DataSet cpuDataSet, ref DataSet diskDataSet, ref DataSet memoryDataSet, ref DataSet iisDataSet)
        {
            const string farms = "(@farm < 1 OR s.SPFarmID = @farm)";
            // Only server-source alerts in the range. The inner joins drop servers without such
            // alerts, and ties are broken by server name.
            alertsDataSet = Repository.Query(
                "SELECT s.SPServerID AS \"SPServerID\", s.ServerName AS \"ServerName\", f.FarmNameFriendly AS \"FarmNameFriendly\", count(*) AS \"AlertCount\"," +
                " count(*) FILTER (WHERE a.Severity = 1) AS \"WarningCount\", count(*) FILTER (WHERE a.Severity = 2) AS \"CriticalCount\"" +
                " FROM SPAlert a JOIN SPServer s ON s.SPServerID = a.SPServerID JOIN SPFarm f ON f.SPFarmID = s.SPFarmID" +
                " WHERE " + farms + " AND a.AlertSource = 'Server' AND a.UTCOccurrenceDateTime BETWEEN @start AND @end" +
                " GROUP BY s.SPServerID, f.FarmNameFriendly ORDER BY \"AlertCount\" DESC, s.ServerName LIMIT @count",
                "farm", farmID, "start", start, "end", end, "count", Limit(numServers));
            // The ORDER BY names the averaged output column. NULLS LAST moves servers without
            // samples in the range to the end, since descending order would otherwise put nulls
            // first in PostgreSQL.
            cpuDataSet = ServerAverages(farms, start, end, 0, "\"ProcessorTimePercent\" DESC NULLS LAST", numServers, "farm", farmID);
            diskDataSet = ServerAverages(farms, start, end, 0, "\"DiskTimePercent\" DESC NULLS LAST", numServers, "farm", farmID);
            memoryDataSet = ServerAverages(farms, start, end, 0, "\"OSMemoryUsagePercent\" DESC NULLS LAST", numServers, "farm", farmID);
            // The inner join to samples leaves out servers that have neither counter in the range.
            // FILTER splits the two counters in a single pass, so a server with only one counter
            // gets a null average for the other.
            iisDataSet = Repository.Query(
                "SELECT s.SPServerID AS \"SPServerID\", s.ServerName AS \"ServerName\"," +
                " avg(md.CookedValue) FILTER (WHERE md.MetricID = @requests) AS \"RequestsPerSec\", avg(md.CookedValue) FILTER (WHERE md.MetricID = @connections) AS \"CurrentConnections\"" +
                " FROM SPServer s JOIN SPMetricData md ON md.SPServerID = s.SPServerID AND md.MetricID IN (@requests, @connections) AND md.UTCCollectionDateTime BETWEEN @start AND @end" +
                " WHERE " + farms + " GROUP BY s.SPServerID ORDER BY \"RequestsPerSec\" DESC NULLS LAST LIMIT @count",
                "farm", farmID, "start", start, "end", end, "count", Limit(numServers), "requests", MetricAspNetRequestsPerSec, "connections", MetricWebCurrentConnections);
        }

        /// <summary>The servers' averages over the range; LastCollected is shifted by offset minutes.</summary>
        private static DataSet ServerAverages(string condition, DateTime start, DateTime end, int offset, string orderBy, int count, params object[] parameters)
        {
            // condition and orderBy are spliced into the SQL text, and the range, offset and count
            // pairs are appended after the caller's parameters. The range sits in the LEFT JOIN's
            // ON clause, so a server without samples stays in with Samples 0 and null averages.
            // ActiveAlerts counts alerts active now, whatever the range. Only LastCollected is
            // shifted: with offset 60, a last sample at 10:00 UTC shows as 11:00.
            return Repository.Query(
                "SELECT s.SPServerID AS \"SPServerID\", s.ServerName AS \"ServerName\", s.Role AS \"Role\", s.IsWFE AS \"IsWFE\", f.FarmNameFriendly AS \"FarmNameFriendly\"," +
                " avg(st.ProcessorTimePercent) AS \"ProcessorTimePercent\", avg(st.DiskTimePercent) AS \"DiskTimePercent\", avg(st.OSMemoryUsagePercent) AS \"OSMemoryUsagePercent\"," +
                " avg(st.OSAvailableMemoryInKilobytes) AS \"OSAvailableMemoryInKilobytes\", avg(st.OSTotalPhysicalMemoryInKilobytes) AS \"OSTotalPhysicalMemoryInKilobytes\"," +
                " count(st.SPServerID) AS \"Samples\", (SELECT count(*) FROM SPAlert a WHERE a.SPServerID = s.SPServerID AND a.Active) AS \"ActiveAlerts\"," +
                " max(st.UTCCollectionDateTime) + make_interval(mins => @offset) AS \"LastCollected\"" +
                " FROM SPServer s JOIN SPFarm f ON f.SPFarmID = s.SPFarmID" +
                " LEFT JOIN SPServerStats st ON st.SPServerID = s.SPServerID AND st.UTCCollectionDateTime BETWEEN @start AND @end" +
                " WHERE " + condition + " GROUP BY s.SPServerID, f.FarmNameFriendly ORDER BY " + orderBy + " LIMIT @count",
                parameters.Concat(new object[] { "start", start, "end", end, "offset", offset, "count", Limit(count) }).ToArray());
        }

        public DataSet Report_GetFarmInstances(int farmID)
        {
            // The LEFT JOIN gives instances without databases a count of 0.
            return Repository.Query(
                "SELECT i.SPSQLInstanceID AS \"SPSQLInstanceID\", i.InstanceName AS \"InstanceName\", i.AliasName AS \"AliasName\", i.Version AS \"Version\"," +
                " i.Edition AS \"Edition\", count(d.SPDatabaseID) AS \"Databases\"" +
                " FROM SPSQLInstance i LEFT JOIN SPDatabase d ON d.SPSQLInstanceID = i.SPSQLInstanceID" +
                " WHERE i.SPFarmID = @farm GROUP BY i.SPSQLInstanceID ORDER BY i.InstanceName", "farm", farmID);
        }

        public DataSet Report_GetFarmAliases(int farmID)
        {
            // Only instances that have an alias are listed.
            return Repository.Query(
                "SELECT i.AliasName AS \"AliasName\", i.InstanceName AS \"InstanceName\" FROM SPSQLInstance i" +
                " WHERE i.SPFarmID = @farm AND i.AliasName IS NOT NULL ORDER BY i.AliasName", "farm", farmID);
        }

        public DataSet Report_GetFarmDatabases(int farmID)
        {
            return Databases("d.SPFarmID = @farm", "\"SQLInstance\", d.DatabaseName", "farm", farmID);
        }

        public DataSet Report_GetFarmDatabaseDataFiles(int farmID)
        {
            // Each file's latest size. The inner joins require a known database and instance, and
            // rows are ordered by database, then file type, then file name.
            return Repository.Query(
                "SELECT d.DatabaseName AS \"DatabaseName\", i.InstanceName AS \"SQLInstance\", df.LogicalName AS \"LogicalName\", df.PhysicalName AS \"PhysicalName\"," +
                " df.FileType AS \"FileType\", df.SizeMB AS \"SizeMB\", df.UTCCollectionDateTime AS \"LastCollected\"" +
                " FROM " + LatestFiles + " JOIN SPDatabase d ON d.SPDatabaseID = df.SPDatabaseID JOIN SPSQLInstance i ON i.SPSQLInstanceID = d.SPSQLInstanceID" +
                " WHERE d.SPFarmID = @farm ORDER BY d.DatabaseName, df.FileType, df.LogicalName", "farm", farmID);
        }

        #endregion

        #region Content databases

        public DataSet Report_GetFarmContentDatabasesBySize(int farmID)
        {
            // Largest first by the summed latest data file sizes computed in Databases.
            return Databases("d.SPFarmID = @farm AND d.DatabaseType = 'Content'", "\"DataSizeMB\" DESC", "farm", farmID);
        }

        public DataSet Report_GetFarmContentDatabases(int farmID)
        {
            return Databases("d.SPFarmID = @farm AND d.DatabaseType = 'Content'", "d.DatabaseName", "farm", farmID);
        }

        public DataSet Report_GetWebAppContentDatabaseByFarmID(int farmID)
        {
            return Databases("d.SPFarmID = @farm AND d.DatabaseType = 'Content'", "\"WebAppName\", d.DatabaseName", "farm", farmID);
        }

        public DataSet Report_WebAppCDBSummary(int farmID, string webAppID)
        {
            // A null webAppID is sent as an empty string, so only a web application whose id is
            // empty could match it.
            return Databases("d.WebAppID = @webApp AND (@farm < 1 OR d.SPFarmID = @farm)", "d.DatabaseName", "farm", farmID, "webApp", webAppID ?? "");
        }

        public DataSet Report_GetWebAppContentDatabasesByFileSize(int farmID, string webAppID)
        {
            return Databases("d.WebAppID = @webApp AND (@farm < 1 OR d.SPFarmID = @farm)", "\"DataSizeMB\" DESC", "farm", farmID, "webApp", webAppID ?? "");
        }

        /// <summary>The web application's content databases with the content of their site collections under its root URL.</summary>
        public DataSet Report_GetWebAppContentDatabasesByUsage(string webAppID, string rootURL)
        {
            // starts_with is a plain text prefix test, and an empty root matches every URL. The
            // inner join to site collections leaves out databases that have none under the root.
            // The content is as of the current UTC time.
            return Repository.Query(
                "SELECT d.SPDatabaseID AS \"SPDatabaseID\", d.DatabaseName AS \"DatabaseName\", count(DISTINCT sc.SiteCollectionID) AS \"SiteCollections\"," + ContentTotals +
                " FROM SPDatabase d JOIN SPSiteCollection sc ON sc.SPDatabaseID = d.SPDatabaseID LEFT JOIN SPWeb w ON w.SiteCollectionID = sc.SiteCollectionID" +
                " LEFT JOIN " + WebStatsAsOf + " ON ws.SPWebID = w.SPWebID" +
                " WHERE d.WebAppID = @webApp AND starts_with(sc.URL, @root) GROUP BY d.SPDatabaseID ORDER BY \"StorageUsedMB\" DESC",
                "webApp", webAppID ?? "", "root", rootURL ?? "", "asOf", DateTime.UtcNow);
        }

        public DataSet Reporting_GetFarmContentDatabaseGraph(int farmID, DateTime start, DateTime end)
        {
            return DatabaseSizeGraph("d.SPFarmID = @farm", start, end, "farm", farmID);
        }

        public DataSet Report_GetWebAppContentDatabasesFileSizeGraph(string webAppID, DateTime start, DateTime end)
        {
            return DatabaseSizeGraph("d.WebAppID = @webApp", start, end, "webApp", webAppID ?? "");
        }

        /// <summary>Databases with their latest data and log file sizes and the site collections they hold.</summary>
        private static DataSet Databases(string condition, string orderBy, params object[] parameters)
        {
            // Databases without a web application keep a null WebAppName through the LEFT JOIN.
            // DataSizeMB and LogSizeMB sum the latest size of each file of that type, and coalesce
            // gives 0 for a database with no file rows. orderBy may name an output column such as
            // "DataSizeMB".
            return Repository.Query(
                "SELECT d.SPDatabaseID AS \"SPDatabaseID\", d.DatabaseName AS \"DatabaseName\", d.DatabaseType AS \"DatabaseType\", i.InstanceName AS \"SQLInstance\"," +
                " wa.WebAppName AS \"WebAppName\", (SELECT count(*) FROM SPSiteCollection sc WHERE sc.SPDatabaseID = d.SPDatabaseID) AS \"SiteCollections\"," +
                " coalesce(sum(df.SizeMB) FILTER (WHERE df.FileType = 'Data'), 0) AS \"DataSizeMB\", coalesce(sum(df.SizeMB) FILTER (WHERE df.FileType = 'Log'), 0) AS \"LogSizeMB\"" +
                " FROM SPDatabase d JOIN SPSQLInstance i ON i.SPSQLInstanceID = d.SPSQLInstanceID LEFT JOIN SPWebApplication wa ON wa.WebAppID = d.WebAppID" +
                " LEFT JOIN " + LatestFiles + " ON df.SPDatabaseID = d.SPDatabaseID" +
                " WHERE " + condition + " GROUP BY d.SPDatabaseID, i.InstanceName, wa.WebAppName ORDER BY " + orderBy, parameters);
        }

        /// <summary>The content databases' data file sizes per day of the range (each file's latest size that day).</summary>
        private static DataSet DatabaseSizeGraph(string condition, DateTime start, DateTime end, params object[] parameters)
        {
            // The inner query keeps each data file's last sample of each UTC day in the range, and
            // the outer query sums those per database and day. A file sampled at 09:00 at 100 MB
            // and at 18:00 at 120 MB counts as 120 MB that day. Days with no samples are absent
            // from the result.
            return Repository.Query(
                "SELECT df.Day AS \"Date\", d.DatabaseName AS \"DatabaseName\", sum(df.SizeMB) AS \"DataSizeMB\" FROM" +
                " (SELECT DISTINCT ON (SPDatabaseID, LogicalName, date_trunc('day', UTCCollectionDateTime)) date_trunc('day', UTCCollectionDateTime) AS Day, SPDatabaseID, SizeMB" +
                " FROM SPDatabaseFile WHERE FileType = 'Data' AND UTCCollectionDateTime BETWEEN @start AND @end" +
                " ORDER BY SPDatabaseID, LogicalName, date_trunc('day', UTCCollectionDateTime), UTCCollectionDateTime DESC) df" +
                " JOIN SPDatabase d ON d.SPDatabaseID = df.SPDatabaseID WHERE d.DatabaseType = 'Content' AND " + condition +
                " GROUP BY df.Day, d.DatabaseName ORDER BY df.Day, d.DatabaseName",
                parameters.Concat(new object[] { "start", start, "end", end }).ToArray());
        }

        #endregion

        #region Content: farm, web applications, site collections, sites

        public DataSet Report_GetFarmStatistics(int farmID)
        {
            // The same totals as Report_FarmContentSummary, taken at the current UTC time.
            return FarmTotals(farmID, DateTime.UtcNow);
        }

        public DataSet Report_FarmContentSummary(int farmID, DateTime asOf)
        {
            return FarmTotals(farmID, asOf);
        }

        public DataSet Report_FarmContentGraph(int farmID, DateTime start, DateTime end)
        {
            return ContentGraph("wa.SPFarmID = @farm", start, end, "farm", farmID);
        }

        public DataSet Reporting_GetSPFarmStats_byDateRange(int farmID, DateTime start, DateTime end)
        {
            // Runs the same query as Report_FarmContentGraph.
            return ContentGraph("wa.SPFarmID = @farm", start, end, "farm", farmID);
        }

        public DataSet Report_GetDocumentCompositionFarm(int farmID)
        {
            return DocumentComposition("wa.SPFarmID = @farm", "farm", farmID);
        }

        public DataSet Report_GetDocumentCompositionWebApplication(string webAppID)
        {
            return DocumentComposition("wa.WebAppID = @webApp", "webApp", webAppID ?? "");
        }

        public SPWebApplication GetSPWebApplication(string webAppID)
        {
            // Created is null in the table when the farm didn't report it, and DateTime.MinValue
            // is used instead. An unknown id gives null.
            DataTable table = Repository.Query("SELECT WebAppID, SPFarmID, WebAppName, RootURL, Created FROM SPWebApplication WHERE WebAppID = @webApp", "webApp", webAppID ?? "").Tables[0];
            if (table.Rows.Count == 0)
                return null;
            DataRow row = table.Rows[0];
            return new SPWebApplication
            {
                WebAppID = (string)row["WebAppID"],
                SPFarmID = (int)row["SPFarmID"],
                WebAppName = (string)row["WebAppName"],
                RootURL = (string)row["RootURL"],
                Created = row.IsNull("Created") ? DateTime.MinValue : (DateTime)row["Created"]
            };
        }

        public DataSet Report_WebApplications(int farmID)
        {
            // A count of 0 returns every web application of the farm.
            return WebApplications("wa.SPFarmID = @farm", DateTime.UtcNow, "wa.WebAppName", 0, "farm", farmID);
        }

        public DataSet Report_GetWebAppStatistics(string webAppID)
        {
            return WebApplications("wa.WebAppID = @webApp", DateTime.UtcNow, "wa.WebAppName", 0, "webApp", webAppID ?? "");
        }

        public DataSet Report_WebApplicationContentSummary(string webAppID, DateTime asOf)
        {
            return WebApplications("wa.WebAppID = @webApp", asOf, "wa.WebAppName", 0, "webApp", webAppID ?? "");
        }

        public DataSet Report_WebApplicationSummary(int farmID, string webAppID, DateTime end)
        {
            // end is used as the point in time of the content, not as the end of a range.
            return WebApplications("wa.WebAppID = @webApp AND (@farm < 1 OR wa.SPFarmID = @farm)", end, "wa.WebAppName", 0, "farm", farmID, "webApp", webAppID ?? "");
        }

        public DataSet Report_GetWebAppContentGraph(string webAppID, DateTime start, DateTime end)
        {
            return ContentGraph("wa.WebAppID = @webApp", start, end, "webApp", webAppID ?? "");
        }

        public DataSet Report_WebApplicationSummaryGraph(string webAppID, DateTime start, DateTime end)
        {
            // Runs the same query as Report_GetWebAppContentGraph.
            return ContentGraph("wa.WebAppID = @webApp", start, end, "webApp", webAppID ?? "");
        }

        public DataSet Report_WebAppSiteCollectionSummary(int farmID, string webAppID, DateTime end)
        {
            // Content is taken as of end, and the rows are sorted by site collection URL.
            return SiteCollections("wa.WebAppID = @webApp AND (@farm < 1 OR wa.SPFarmID = @farm)", end, "sc.URL", 0, "farm", farmID, "webApp", webAppID ?? "");
        }

        public DataSet Report_GetSiteCollectionSummary(int farmID, int siteCollectionID, DateTime end)
        {
            return SiteCollections("sc.SiteCollectionID = @sc AND (@farm < 1 OR wa.SPFarmID = @farm)", end, "sc.URL", 0, "farm", farmID, "sc", siteCollectionID);
        }

        public DataSet Report_GetSiteCollectionSummaryGraph(int farmID, int siteCollectionID, DateTime start, DateTime end)
        {
            return ContentGraph("sc.SiteCollectionID = @sc AND (@farm < 1 OR wa.SPFarmID = @farm)", start, end, "farm", farmID, "sc", siteCollectionID);
        }

        /// <summary>The largest web applications and those that grew most; a farm below 1 means every farm, a count below 1 no limit.</summary>
        public void Report_TopWebApplications(int farmID, int count, ref DataSet largestWebApplications, ref DataSet fastestGrowingWebApplications)
        {
            const string farms = "(@farm < 1 OR wa.SPFarmID = @farm)";
            // Largest is the web application's storage as of now.
            largestWebApplications = WebApplications(farms, DateTime.UtcNow, "\"StorageUsedMB\" DESC", count, "farm", farmID);
            // Growth is measured over each web's full sample history, not over a date range.
            fastestGrowingWebApplications = Growth("wa.WebAppID AS \"WebAppID\", wa.WebAppName AS \"WebAppName\", wa.RootURL AS \"RootURL\"", "wa.WebAppID", farms, count, "farm", farmID);
        }

        /// <summary>The largest site collections and those that grew most, in a farm (below 1: every farm) and web application (empty: all).</summary>
        public void Report_TopSiteCollections(int farmID, string webAppID, int count, ref DataSet largestData, ref DataSet fastestData)
        {
            const string scope = "(@farm < 1 OR wa.SPFarmID = @farm) AND (@webApp = '' OR wa.WebAppID = @webApp)";
            // An empty or null webAppID removes the web application filter through the @webApp =
            // '' test.
            largestData = SiteCollections(scope, DateTime.UtcNow, "\"StorageUsedMB\" DESC", count, "farm", farmID, "webApp", webAppID ?? "");
            fastestData = Growth("sc.SiteCollectionID AS \"SiteCollectionID\", sc.Title AS \"Title\", sc.URL AS \"URL\", wa.WebAppName AS \"WebAppName\"",
                "sc.SiteCollectionID, wa.WebAppName", scope, count, "farm", farmID, "webApp", webAppID ?? "");
        }

        /// <summary>The largest sites and those that grew most, narrowed by farm, web application and site collection when given.</summary>
        public void Report_TopSites(int farmID, string webAppID, int siteCollectionID, int count, ref DataSet largestData, ref DataSet fastestData)
        {
            // Each id or name that is 0, below 1 or empty removes its own filter.
            const string scope = "(@farm < 1 OR wa.SPFarmID = @farm) AND (@webApp = '' OR wa.WebAppID = @webApp) AND (@sc < 1 OR sc.SiteCollectionID = @sc)";
            object[] parameters = { "farm", farmID, "webApp", webAppID ?? "", "sc", siteCollectionID };
            // The inner join to the latest samples leaves out webs that have no sample yet.
            largestData = Repository.Query(
                "SELECT w.SPWebID AS \"SPWebID\", w.Title AS \"Title\", w.URL AS \"URL\", sc.URL AS \"SiteCollectionURL\", wa.WebAppName AS \"WebAppName\"," +
                " ws.StorageUsedMB AS \"StorageUsedMB\", ws.ListCount AS \"Lists\", ws.DocumentCount AS \"Documents\", ws.UTCCollectionDateTime AS \"LastCollected\"" +
                ContentFromWeb + " JOIN " + WebStatsAsOf + " ON ws.SPWebID = w.SPWebID WHERE " + scope + " ORDER BY ws.StorageUsedMB DESC LIMIT @count",
                parameters.Concat(new object[] { "asOf", DateTime.UtcNow, "count", Limit(count) }).ToArray());
            // Growth appends count to the same parameter array used above.
            fastestData = Growth("w.SPWebID AS \"SPWebID\", w.Title AS \"Title\", w.URL AS \"URL\", sc.URL AS \"SiteCollectionURL\"", "w.SPWebID, sc.URL", scope, count, parameters);
        }

        private static DataSet FarmTotals(int farmID, DateTime asOf)
        {
            // LEFT JOINs keep a farm without web applications as one row of zeros. The joins
            // repeat each web application once per web, so the counts use DISTINCT: one web
            // application with 2 site collections of 3 webs each gives 6 joined rows, but
            // WebApplications is 1. The WHERE clause gives one row for a known farm and none
            // otherwise.
            return Repository.Query(
                "SELECT f.SPFarmID AS \"SPFarmID\", f.FarmNameFriendly AS \"FarmName\", (SELECT count(*) FROM SPServer s WHERE s.SPFarmID = f.SPFarmID) AS \"Servers\"," +
                " count(DISTINCT wa.WebAppID) AS \"WebApplications\"," +
                " (SELECT count(*) FROM SPDatabase d WHERE d.SPFarmID = f.SPFarmID AND d.DatabaseType = 'Content') AS \"ContentDatabases\"," +
                " count(DISTINCT sc.SiteCollectionID) AS \"SiteCollections\"," + ContentTotals +
                " FROM SPFarm f LEFT JOIN SPWebApplication wa ON wa.SPFarmID = f.SPFarmID LEFT JOIN SPSiteCollection sc ON sc.WebAppID = wa.WebAppID" +
                " LEFT JOIN SPWeb w ON w.SiteCollectionID = sc.SiteCollectionID LEFT JOIN " + WebStatsAsOf + " ON ws.SPWebID = w.SPWebID" +
                " WHERE f.SPFarmID = @farm GROUP BY f.SPFarmID", "farm", farmID, "asOf", asOf);
        }

        /// <summary>Web applications with their content as of asOf.</summary>
        private static DataSet WebApplications(string condition, DateTime asOf, string orderBy, int count, params object[] parameters)
        {
            // ContentDatabases counts every database that names the web application, whatever its
            // type. A web application without site collections still appears, with zero totals.
            return Repository.Query(
                "SELECT wa.WebAppID AS \"WebAppID\", wa.WebAppName AS \"WebAppName\", wa.RootURL AS \"RootURL\", wa.Created AS \"Created\", f.FarmNameFriendly AS \"FarmName\"," +
                " (SELECT count(*) FROM SPDatabase d WHERE d.WebAppID = wa.WebAppID) AS \"ContentDatabases\", count(DISTINCT sc.SiteCollectionID) AS \"SiteCollections\"," + ContentTotals +
                " FROM SPWebApplication wa JOIN SPFarm f ON f.SPFarmID = wa.SPFarmID LEFT JOIN SPSiteCollection sc ON sc.WebAppID = wa.WebAppID" +
                " LEFT JOIN SPWeb w ON w.SiteCollectionID = sc.SiteCollectionID LEFT JOIN " + WebStatsAsOf + " ON ws.SPWebID = w.SPWebID" +
                " WHERE " + condition + " GROUP BY wa.WebAppID, f.FarmNameFriendly ORDER BY " + orderBy + " LIMIT @count",
                parameters.Concat(new object[] { "asOf", asOf, "count", Limit(count) }).ToArray());
        }

        /// <summary>Site collections with their content as of asOf.</summary>
        private static DataSet SiteCollections(string condition, DateTime asOf, string orderBy, int count, params object[] parameters)
        {
            // The LEFT JOIN to SPDatabase gives a null ContentDatabase where the site collection's
            // database is not recorded.
            return Repository.Query(
                "SELECT sc.SiteCollectionID AS \"SiteCollectionID\", sc.Title AS \"Title\", sc.URL AS \"URL\", wa.WebAppName AS \"WebAppName\", d.DatabaseName AS \"ContentDatabase\"," + ContentTotals +
                " FROM SPSiteCollection sc JOIN SPWebApplication wa ON wa.WebAppID = sc.WebAppID LEFT JOIN SPDatabase d ON d.SPDatabaseID = sc.SPDatabaseID" +
                " LEFT JOIN SPWeb w ON w.SiteCollectionID = sc.SiteCollectionID LEFT JOIN " + WebStatsAsOf + " ON ws.SPWebID = w.SPWebID" +
                " WHERE " + condition + " GROUP BY sc.SiteCollectionID, wa.WebAppName, d.DatabaseName ORDER BY " + orderBy + " LIMIT @count",
                parameters.Concat(new object[] { "asOf", asOf, "count", Limit(count) }).ToArray());
        }

        /// <summary>Storage growth (latest minus first sample) of the webs under each key, largest first.</summary>
        private static DataSet Growth(string keyColumns, string groupBy, string condition, int count, params object[] parameters)
        {
            // keyColumns and groupBy must name the same keys for the GROUP BY to be valid. The
            // sums run over the webs under each key. A web going from 100 to 150 MB and another
            // staying at 20 MB give a GrowthMB of 50. Webs without samples drop out through the
            // inner join to g.
            return Repository.Query(
                "SELECT " + keyColumns + ", sum(g.FirstMB) AS \"FirstStorageUsedMB\", sum(g.LastMB) AS \"StorageUsedMB\", sum(g.LastMB - g.FirstMB) AS \"GrowthMB\"" +
                ContentFromWeb + " JOIN " + WebGrowth + " ON g.SPWebID = w.SPWebID" +
                " WHERE " + condition + " GROUP BY " + groupBy + " ORDER BY \"GrowthMB\" DESC LIMIT @count",
                parameters.Concat(new object[] { "count", Limit(count) }).ToArray());
        }

        /// <summary>The content per day of the range, from each web's latest sample that day.</summary>
        private static DataSet ContentGraph(string condition, DateTime start, DateTime end, params object[] parameters)
        {
            // The inner query keeps each web's last sample of each UTC day in the range. Sites
            // counts the webs that were sampled that day, so a web missed on one day lowers that
            // day's totals. Days without samples are absent.
            return Repository.Query(
                "SELECT Day AS \"Date\", count(DISTINCT SiteCollectionID) AS \"SiteCollections\", count(*) AS \"Sites\", sum(ListCount) AS \"Lists\"," +
                " sum(DocumentCount) AS \"Documents\", sum(StorageUsedMB) AS \"StorageUsedMB\" FROM" +
                " (SELECT DISTINCT ON (ws.SPWebID, date_trunc('day', ws.UTCCollectionDateTime)) date_trunc('day', ws.UTCCollectionDateTime) AS Day, sc.SiteCollectionID," +
                " ws.ListCount, ws.DocumentCount, ws.StorageUsedMB FROM SPWebStats ws JOIN SPWeb w ON w.SPWebID = ws.SPWebID" +
                " JOIN SPSiteCollection sc ON sc.SiteCollectionID = w.SiteCollectionID JOIN SPWebApplication wa ON wa.WebAppID = sc.WebAppID" +
                " WHERE " + condition + " AND ws.UTCCollectionDateTime BETWEEN @start AND @end" +
                " ORDER BY ws.SPWebID, date_trunc('day', ws.UTCCollectionDateTime), ws.UTCCollectionDateTime DESC) daily GROUP BY Day ORDER BY Day",
                parameters.Concat(new object[] { "start", start, "end", end }).ToArray());
        }

        private static DataSet DocumentComposition(string condition, params object[] parameters)
        {
            // Sums per file extension over every matching site collection, most documents first,
            // then by extension.
            return Repository.Query(
                "SELECT dc.FileExtension AS \"FileExtension\", sum(dc.DocumentCount) AS \"DocumentCount\", sum(dc.TotalSizeMB) AS \"TotalSizeMB\"" +
                " FROM SPDocumentComposition dc JOIN SPSiteCollection sc ON sc.SiteCollectionID = dc.SiteCollectionID JOIN SPWebApplication wa ON wa.WebAppID = sc.WebAppID" +
                " WHERE " + condition + " GROUP BY dc.FileExtension ORDER BY \"DocumentCount\" DESC, dc.FileExtension", parameters);
        }

        #endregion

        #region Pages

        /// <summary>The page with each server that loads it (its ServerIDs, else every server of its farm) and the latest capture there; null for an unknown page.</summary>
        public SPPageOverview GetPageOverview(int pageID)
        {
            // The page is found through its farm, so an unknown page returns null here.
            SPMonitoredFarm farm = GetFarmByPageID(pageID);
            if (farm == null)
                return null;
            // The farm was found through this page, so First is expected to find the page in that
            // farm's list.
            SPMonitoredPage page = GetPagesForFarm(farm.SPFarmID).First(p => p.SPMonitoredPageID == pageID);
            // A null ServerIDs sets @allServers and takes every server of the farm. Otherwise only
            // listed servers of the same farm count, so an empty list gives no servers. The
            // subquery keeps each server's newest capture of this page.
            DataTable servers = Repository.Query(
                "SELECT s.SPServerID, s.SPFarmID, s.ServerName, s.Role, s.IsWFE, c.UTCCollectionDateTime, c.LoadTime, c.PageLoadSucceeded, c.HttpResponseCode, c.HttpResponseText" +
                " FROM SPServer s LEFT JOIN (SELECT DISTINCT ON (SPServerID) * FROM SPPageCapture WHERE SPMonitoredPageID = @page ORDER BY SPServerID, UTCCollectionDateTime DESC) c" +
                " ON c.SPServerID = s.SPServerID WHERE s.SPFarmID = @farm AND (@allServers OR s.SPServerID = ANY (@servers)) ORDER BY s.ServerName",
                "page", pageID, "farm", farm.SPFarmID, "allServers", page.ServerIDs == null, "servers", (page.ServerIDs ?? new List<int>()).ToArray()).Tables[0];

            // A server without a capture has a null UTCCollectionDateTime from the LEFT JOIN, and
            // its capture stays null.
            return new SPPageOverview
            {
                page = page,
                serversForPage = servers.Rows.Cast<DataRow>().Select(row => new SPServerPageOverview
                {
                    server = new SPMonitoredServer
                    {
                        SPServerID = (int)row["SPServerID"],
                        SPFarmID = (int)row["SPFarmID"],
                        ServerName = (string)row["ServerName"],
                        Role = (string)row["Role"],
                        IsWFE = (bool)row["IsWFE"]
                    },
                    capture = row.IsNull("UTCCollectionDateTime") ? null : new SPPageCapture
                    {
                        SPMonitoredPageID = pageID,
                        SPServerID = (int)row["SPServerID"],
                        UTCCollectionDateTime = (DateTime)row["UTCCollectionDateTime"],
                        LoadTime = (int)row["LoadTime"],
                        PageLoadSucceeded = (bool)row["PageLoadSucceeded"],
                        HttpResponseCode = (int)row["HttpResponseCode"],
                        HttpResponseText = (string)row["HttpResponseText"]
                    }
                }).ToList()
            };
        }

        /// <summary>The metric's thresholds for the page, its own first, then the defaults that name no page.</summary>
        public List<SPMetricThreshold> GetSPMetricThresholdForPageMetric(int pageID, int metric)
        {
            // Thresholds tied to a server are left out. NULLS LAST places the page's own
            // thresholds before the defaults, each group in id order. For page 5, a threshold with
            // id 9 for page 5 comes before a default with id 2.
            DataTable table = Repository.Query(
                "SELECT * FROM SPMetricThreshold WHERE MetricID = @metric AND SPServerID IS NULL AND (SPMonitoredPageID = @page OR SPMonitoredPageID IS NULL)" +
                " ORDER BY SPMonitoredPageID NULLS LAST, SPMetricThresholdID", "metric", metric, "page", pageID).Tables[0];
            return table.Rows.Cast<DataRow>().Select(row => new SPMetricThreshold
            {
                SPMetricThresholdID = (int)row["SPMetricThresholdID"],
                MetricID = (int)row["MetricID"],
                SPMonitoredPageID = row.IsNull("SPMonitoredPageID") ? (int?)null : (int)row["SPMonitoredPageID"],
                SPServerID = row.IsNull("SPServerID") ? (int?)null : (int)row["SPServerID"],
                WarningThreshold = (double)row["WarningThreshold"],
                CriticalThreshold = (double)row["CriticalThreshold"]
            }).ToList();
        }

        /// <summary>
        /// The page's name and address, its load times over the range averaged per interval minutes
        /// (times shifted by offset minutes), and its load times per server.
        /// </summary>
        public void Report_PageStatistics(int pageID, DateTime start, DateTime end, int offset, int interval, out string pageName, out string pageAddress, out DataSet pageDataSet, out DataSet pageByWfeDataSet)
        {
            DataTable page = Repository.Query("SELECT PageTitle, PageURL FROM SPMonitoredPage WHERE SPMonitoredPageID = @page", "page", pageID).Tables[0];
            // An unknown page gives a null name and address, and the queries below then return
            // empty sets.
            pageName = page.Rows.Count == 0 ? null : (string)page.Rows[0]["PageTitle"];
            pageAddress = page.Rows.Count == 0 ? null : (string)page.Rows[0]["PageURL"];

            // Load times count only successful captures, while Captures counts every capture,
            // failed ones included.
            const string loads = " avg(c.LoadTime) FILTER (WHERE c.PageLoadSucceeded) AS \"LoadTime\", min(c.LoadTime) FILTER (WHERE c.PageLoadSucceeded) AS \"MinLoadTime\"," +
                " max(c.LoadTime) FILTER (WHERE c.PageLoadSucceeded) AS \"MaxLoadTime\", count(*) AS \"Captures\", count(*) FILTER (WHERE NOT c.PageLoadSucceeded) AS \"Failures\"";
            // The inner join to SPServer leaves out captures from servers not in that table. The
            // range is tested on raw UTC times.
            const string captures = " FROM SPPageCapture c JOIN SPServer s ON s.SPServerID = c.SPServerID WHERE c.SPMonitoredPageID = @page AND c.UTCCollectionDateTime BETWEEN @start AND @end";
            object[] parameters = { "page", pageID, "start", start, "end", end, "offset", offset, "bucket", BucketSeconds(interval) };
            // Buckets come from Bucket and BucketSeconds, so interval 15 means 900-second buckets
            // labelled in the shifted time.
            pageDataSet = Repository.Query("SELECT " + Bucket("c.UTCCollectionDateTime") + " AS \"CollectionDateTime\"," + loads + captures + " GROUP BY 1 ORDER BY 1", parameters);
            // The same measures, grouped per server instead of per bucket.
            pageByWfeDataSet = Repository.Query("SELECT s.SPServerID AS \"SPServerID\", s.ServerName AS \"ServerName\"," + loads + captures + " GROUP BY s.SPServerID ORDER BY s.ServerName", parameters);
        }

        /// <summary>Each page of the farm (or the one page when pageID is above 0): its captures, failures, uptime and average load time over the range.</summary>
        public DataSet Report_GetPageHealthData(int pageID, int farmID, DateTime start, DateTime end)
        {
            // The range sits in the LEFT JOIN's ON clause, so pages without captures stay in with
            // Captures 0. nullif then makes UptimePercent null rather than dividing by zero. 100.0
            // makes the division decimal: 10 captures with 1 failure give 90.0, not an
            // integer-truncated value.
            return Repository.Query(
                "SELECT p.SPMonitoredPageID AS \"SPMonitoredPageID\", p.PageTitle AS \"PageTitle\", p.PageURL AS \"PageURL\", count(c.SPPageCaptureID) AS \"Captures\"," +
                " count(c.SPPageCaptureID) FILTER (WHERE NOT c.PageLoadSucceeded) AS \"Failures\"," +
                " 100.0 * count(c.SPPageCaptureID) FILTER (WHERE c.PageLoadSucceeded) / nullif(count(c.SPPageCaptureID), 0) AS \"UptimePercent\"," +
                " avg(c.LoadTime) FILTER (WHERE c.PageLoadSucceeded) AS \"AverageLoadTime\"" +
                " FROM SPMonitoredPage p LEFT JOIN SPPageCapture c ON c.SPMonitoredPageID = p.SPMonitoredPageID AND c.UTCCollectionDateTime BETWEEN @start AND @end" +
                " WHERE (@farm < 1 OR p.SPFarmID = @farm) AND (@page < 1 OR p.SPMonitoredPageID = @page) GROUP BY p.SPMonitoredPageID ORDER BY p.PageTitle",
                "page", pageID, "farm", farmID, "start", start, "end", end);
        }

        /// <summary>
        /// The pages with the most alerts, the slowest average loads, and the longest down time (failed
        /// captures times the page's collection interval, in minutes) over the range.
        /// </summary>
        public void Report_TopPages(int farmID, DateTime start, DateTime end, int numPages, ref DataSet pagesAlertsDataSet, ref DataSet pagesLoadDataSet, ref DataSet pagesDownTimeDataSet)
        {
            const string pageColumns = "SELECT p.SPMonitoredPageID AS \"SPMonitoredPageID\", p.PageTitle AS \"PageTitle\", p.PageURL AS \"PageURL\",";
            const string captures = " FROM SPPageCapture c JOIN SPMonitoredPage p ON p.SPMonitoredPageID = c.SPMonitoredPageID" +
                " WHERE (@farm < 1 OR p.SPFarmID = @farm) AND c.UTCCollectionDateTime BETWEEN @start AND @end";
            object[] parameters = { "farm", farmID, "start", start, "end", end, "count", Limit(numPages) };

            // The join on the page id keeps only alerts that name a page, of any source. The farm
            // filter tests the alert's own farm.
            pagesAlertsDataSet = Repository.Query(pageColumns +
                " count(*) AS \"AlertCount\", count(*) FILTER (WHERE a.Severity = 1) AS \"WarningCount\", count(*) FILTER (WHERE a.Severity = 2) AS \"CriticalCount\"" +
                " FROM SPAlert a JOIN SPMonitoredPage p ON p.SPMonitoredPageID = a.SPMonitoredPageID" +
                " WHERE (@farm < 1 OR a.SPFarmID = @farm) AND a.UTCOccurrenceDateTime BETWEEN @start AND @end" +
                " GROUP BY p.SPMonitoredPageID ORDER BY \"AlertCount\" DESC, p.PageTitle LIMIT @count", parameters);
            // Only successful captures are averaged, so a page that only failed in the range is
            // left out.
            pagesLoadDataSet = Repository.Query(pageColumns + " avg(c.LoadTime) AS \"LoadTime\"" + captures + " AND c.PageLoadSucceeded" +
                " GROUP BY p.SPMonitoredPageID ORDER BY \"LoadTime\" DESC LIMIT @count", parameters);
            // Down time is failed captures times the page's interval: 3 failures at a 5-minute
            // interval give 15 minutes, and 3 of 12 captures give 25.0 percent. HAVING drops pages
            // with no failures, and count(*) is never 0 within a group, so the percentage needs no
            // nullif.
            pagesDownTimeDataSet = Repository.Query(pageColumns +
                " count(*) FILTER (WHERE NOT c.PageLoadSucceeded) * p.CollectionIntervalMinutes AS \"DownTime\"," +
                " 100.0 * count(*) FILTER (WHERE NOT c.PageLoadSucceeded) / count(*) AS \"DownTimePercent\"" + captures +
                " GROUP BY p.SPMonitoredPageID HAVING count(*) FILTER (WHERE NOT c.PageLoadSucceeded) > 0 ORDER BY \"DownTime\" DESC, p.PageTitle LIMIT @count", parameters);
        }

        #endregion

        /// <summary>A LIMIT value: counts below 1 ask for every row.</summary>
        private static int Limit(int count)
        {
            // int.MaxValue as the LIMIT returns every row in practice. A count of 10 stays 10, and
            // 0 or -1 become int.MaxValue.
            return count > 0 ? count : int.MaxValue;
        }

        /// <summary>The series' bucket in seconds: interval minutes, or one second (each sample) when the interval is below 1.</summary>
        private static double BucketSeconds(int interval)
        {
            // Interval 15 gives 900.0 seconds. Interval 0 gives 1-second buckets, so only samples
            // taken within the same second are merged.
            return interval > 0 ? interval * 60.0 : 1.0;
        }

        /// <summary>The start of the @bucket that holds the time, shifted by @offset minutes.</summary>
        private static string Bucket(string time)
        {
            // Binning runs on UTC from the 2000-01-01 origin, and the offset is added afterwards,
            // so bucket edges follow UTC. With @bucket 3600 and @offset 330, a sample at 10:20 UTC
            // falls in the 10:00 bin and is labelled 15:30. Every caller must pass both bucket and
            // offset.
            return "date_bin(make_interval(secs => @bucket), " + time + ", timestamp '2000-01-01') + make_interval(mins => @offset)";
        }
    }
}
