/*
 * Answers the SharePoint web parts through .NET remoting, turning each call into one parameterised
 * PostgreSQL query on Repository and returning the rows as a DataSet. Three alert calls share the
 * AlertColumns select and add only their own WHERE and ORDER BY. GetSchedulerState reads the
 * ServiceEngine singleton, so its answer follows that engine's Start and Stop. CheckUserAccess
 * tries the token against each active farm's SPID in turn with the private Decrypt helper and
 * throws when none of them yields a permitted login.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using Brabefen.DiagnosticManager;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Database;
using Melretro.SharePoint.DiagnosticManager.CoreWeb;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
    /// <summary>
    /// The collection service's web interface (the server side of ICoreWebInterface), published by
    /// ServiceEngine at Constants.CoreWebRemoteURI for the SharePoint web parts. Every answer comes
    /// from the repository, with the column names the web parts' controls read.
    /// </summary>
    public class CoreWebService : MarshalByRefObject, ICoreWebInterface
    {
        // Scheduler states as the web parts read them (ObviRo.Utility.Scheduler).
        private const int STATUS_STARTED = 6;
        private const int STATUS_STOPPED = 9;

        /// <summary>
        /// LEFT JOINs keep alerts that have no server, page or metric; those rows get an empty
        /// ServerName or PageTitle through coalesce and a null MetricName. ServerQueryID is 0 where
        /// SPServerID is null, so the web parts always get a number. The trailing space lets
        /// callers append their WHERE clause directly.
        /// </summary>
        private const string AlertColumns =
            "SELECT a.SPAlertID AS \"AlertID\", a.SPFarmID AS \"SPFarmID\", a.SPServerID AS \"ServerID\", coalesce(a.SPServerID, 0) AS \"ServerQueryID\", " +
            "a.SPMonitoredPageID AS \"SPMonitoredPageID\", a.AlertSource AS \"AlertSource\", web_severity(a.Severity) AS \"Severity\", a.Summary AS \"AlertSummary\", " +
            "coalesce(s.ServerName, '') AS \"ServerName\", coalesce(p.PageTitle, '') AS \"PageTitle\", a.MetricID AS \"MetricID\", m.Name AS \"MetricName\", " +
            "a.Value AS \"Value\", a.UTCOccurrenceDateTime AS \"UTCOccurrenceDateTime\", a.Active AS \"Active\", a.UTCClearedDateTime AS \"UTCClearedDateTime\" " +
            "FROM SPAlert a LEFT JOIN SPServer s ON s.SPServerID = a.SPServerID LEFT JOIN SPMonitoredPage p ON p.SPMonitoredPageID = a.SPMonitoredPageID " +
            "LEFT JOIN SPMetric m ON m.MetricID = a.MetricID ";

        /// <summary>Published for the service's lifetime: no lease ends it.</summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void GetManagementServiceInfo(out string serverAssemblyVersion, out string databaseVersion, string authToken)
        {
            // The version is taken from this class's own assembly, so it reports the service build
            // that is answering, not the caller's.
            serverAssemblyVersion = DiagnosticManagerWeb.GetDiagnosticManagerVersionAsString(typeof(CoreWebService).Assembly);
            // Reads the DatabaseVersion row of repository_info; if Scalar gives null,
            // Convert.ToString turns it into an empty string rather than null.
            databaseVersion = Convert.ToString(Repository.Scalar("SELECT value FROM repository_info WHERE name = 'DatabaseVersion'"));
        }

        public int GetSchedulerState(out string statusMessage, out string lastErrorMessage, string authToken)
        {
            // Takes the singleton once so that all three values come from the same engine
            // instance.
            ServiceEngine engine = ServiceEngine.Instance;
            statusMessage = engine.StatusMessage;
            lastErrorMessage = engine.LastErrorMessage;
            // Only Running maps to STATUS_STARTED; every other engine state is reported as
            // STATUS_STOPPED.
            return engine.State == ServiceEngine.EngineState.Running ? STATUS_STARTED : STATUS_STOPPED;
        }

        /// <summary>
        /// The token is the user's login encrypted with the farm's SharePoint id (ObviRo.Utility.Helper.Encrypt):
        /// the user has access when it opens with a monitored farm's id to a login that SPPermission lists for that farm.
        /// </summary>
        public void CheckUserAccess(string authToken)
        {
            // Only active farms are candidates, so the token of a user whose farm is inactive, or
            // a call made when there are no active farms, ends in the exception below.
            DataTable farms = Repository.Query("SELECT SPFarmID, SPID FROM SPFarm WHERE Active").Tables[0];
            // Farms are tried in table order and the first one that fits ends the search. For
            // example, with active farms A and B and a token made with B's SPID, A yields null or
            // a login not listed for A, and B then matches.
            foreach (DataRow farm in farms.Rows)
            {
                // A wrong key either fails the padding check, so Decrypt returns null, or it
                // yields text that must still equal a login listed for that same farm before
                // access is granted.
                string login = Decrypt(authToken, (string)farm["SPID"]);
                // Logins are compared case-insensitively, and the farm and login are passed as
                // parameters rather than spliced into the SQL.
                if (login != null && Repository.Scalar("SELECT 1 FROM SPPermission WHERE SPFarmID = @farm AND lower(LoginName) = lower(@login)",
                        "farm", farm["SPFarmID"], "login", login) != null)
                    return;
            }
            // Reached when no active farm both decrypts the token and lists the resulting login in
            // SPPermission.
            throw new UnauthorizedAccessException("The current user has no access to the farms this Collection Service monitors.");
        }

        public DataSet GetFarmBySPID(string spid, string authToken)
        {
            // The SPID match is case-insensitive and inactive farms are included. An unknown SPID
            // gives a table with the columns and no rows.
            return Repository.Query("SELECT SPFarmID AS \"SPFarmID\", SPID AS \"SPID\", FarmName AS \"FarmName\", FarmNameFriendly AS \"FarmNameFriendly\", Active AS \"Active\" " +
                "FROM SPFarm WHERE lower(SPID) = lower(@spid)", "spid", spid);
        }

        public DataSet GetFarmOverview(int SPFarmID, string authToken)
        {
            // srv and pg hold one row per server or page with its active critical (severity 2) and
            // warning (severity 1) alert counts. The Active test sits in the LEFT JOIN's ON
            // clause, so servers and pages without alerts stay in with counts of 0. Each active
            // item lands in exactly one bucket: Critical when it has any critical alert, Warning
            // when it has only warnings, OK with none. An inactive item counts as Disabled
            // whatever its alerts. al has no GROUP BY, so it always has one row, and the result is
            // one row for a known farm and none otherwise.
            return Repository.Query(
                "WITH srv AS (SELECT s.Active, count(a.SPAlertID) FILTER (WHERE a.Severity = 2) AS crit, count(a.SPAlertID) FILTER (WHERE a.Severity = 1) AS warn " +
                "  FROM SPServer s LEFT JOIN SPAlert a ON a.SPServerID = s.SPServerID AND a.Active WHERE s.SPFarmID = @farm GROUP BY s.SPServerID, s.Active), " +
                "pg AS (SELECT p.Active, count(a.SPAlertID) FILTER (WHERE a.Severity = 2) AS crit, count(a.SPAlertID) FILTER (WHERE a.Severity = 1) AS warn " +
                "  FROM SPMonitoredPage p LEFT JOIN SPAlert a ON a.SPMonitoredPageID = p.SPMonitoredPageID AND a.Active WHERE p.SPFarmID = @farm GROUP BY p.SPMonitoredPageID, p.Active), " +
                "al AS (SELECT count(*) FILTER (WHERE Severity = 2) AS crit, count(*) FILTER (WHERE Severity = 1) AS warn, " +
                "  count(*) FILTER (WHERE Severity = 2 AND AlertSource = 'ContentSummary') AS cscrit, count(*) FILTER (WHERE Severity = 1 AND AlertSource = 'ContentSummary') AS cswarn " +
                "  FROM SPAlert WHERE SPFarmID = @farm AND Active) " +
                "SELECT f.SPFarmID AS \"SPFarmID\", f.FarmNameFriendly AS \"FarmNameFriendly\", web_alert_status(al.crit, al.warn) AS \"FarmState\", " +
                "(SELECT count(*) FROM srv WHERE Active AND crit > 0) AS \"Servers_Critical\", (SELECT count(*) FROM srv WHERE Active AND crit = 0 AND warn > 0) AS \"Servers_Warning\", " +
                "(SELECT count(*) FROM srv WHERE Active AND crit = 0 AND warn = 0) AS \"Servers_OK\", (SELECT count(*) FROM srv WHERE NOT Active) AS \"Servers_Disabled\", " +
                "(SELECT count(*) FROM pg WHERE Active AND crit > 0) AS \"Pages_Critical\", (SELECT count(*) FROM pg WHERE Active AND crit = 0 AND warn > 0) AS \"Pages_Warning\", " +
                "(SELECT count(*) FROM pg WHERE Active AND crit = 0 AND warn = 0) AS \"Pages_OK\", (SELECT count(*) FROM pg WHERE NOT Active) AS \"Pages_Disabled\", " +
                "al.cscrit AS \"ContentSummary_Critical\", al.cswarn AS \"ContentSummary_Warning\" " +
                "FROM SPFarm f, al WHERE f.SPFarmID = @farm", "farm", SPFarmID);
        }

        public DataSet GetFarmServersOverview(int SPFarmID, string authToken)
        {
            // al keeps only active alerts that name a server and tags each one: page-source alerts
            // as 'Page', the rest by web_metric_rollup of their metric's category. UsedAsSQLHost
            // compares the part of an instance name before the backslash with the server name,
            // ignoring case, so an instance named DB01\SHAREPOINT marks server db01. The counts
            // are cast to int for the controls, and a disabled server still shows its counts but
            // has OverallStatus 'Disabled'.
            return Repository.Query(
                "WITH al AS (SELECT a.SPServerID, a.Severity, CASE WHEN a.AlertSource = 'Page' THEN 'Page' ELSE web_metric_rollup(m.Category) END AS rollup " +
                "  FROM SPAlert a LEFT JOIN SPMetric m ON m.MetricID = a.MetricID WHERE a.SPFarmID = @farm AND a.Active AND a.SPServerID IS NOT NULL) " +
                "SELECT s.ServerName AS \"ServerName\", s.SPServerID AS \"ServerID\", s.Active AS \"Active\", s.Role <> 'Invalid' AS \"UsedAsSPServer\", " +
                "EXISTS (SELECT 1 FROM SPSQLInstance i WHERE i.SPFarmID = s.SPFarmID AND lower(split_part(i.InstanceName, '\\', 1)) = lower(s.ServerName)) AS \"UsedAsSQLHost\", " +
                "s.IsWFE AS \"UsedAsWFEHost\", " +
                "CASE WHEN NOT s.Active THEN 'Disabled' ELSE web_alert_status(count(al.Severity) FILTER (WHERE al.Severity = 2), count(al.Severity) FILTER (WHERE al.Severity = 1)) END AS \"OverallStatus\", " +
                "count(al.Severity) FILTER (WHERE al.Severity = 2)::int AS \"NumCriticalAlerts\", count(al.Severity) FILTER (WHERE al.Severity = 1)::int AS \"NumWarningAlerts\", " +
                "web_alert_status(count(al.Severity) FILTER (WHERE al.rollup = 'Resource' AND al.Severity = 2), count(al.Severity) FILTER (WHERE al.rollup = 'Resource' AND al.Severity = 1)) AS \"ResourceRollupStatus\", " +
                "web_alert_status(count(al.Severity) FILTER (WHERE al.rollup = 'Web' AND al.Severity = 2), count(al.Severity) FILTER (WHERE al.rollup = 'Web' AND al.Severity = 1)) AS \"WebRollupStatus\", " +
                "web_alert_status(count(al.Severity) FILTER (WHERE al.rollup = 'SQL' AND al.Severity = 2), count(al.Severity) FILTER (WHERE al.rollup = 'SQL' AND al.Severity = 1)) AS \"SQLRollupStatus\", " +
                "web_alert_status(count(al.Severity) FILTER (WHERE al.rollup = 'SharePoint' AND al.Severity = 2), count(al.Severity) FILTER (WHERE al.rollup = 'SharePoint' AND al.Severity = 1)) AS \"SharePointRollupStatus\", " +
                "web_alert_status(count(al.Severity) FILTER (WHERE al.rollup = 'Page' AND al.Severity = 2), count(al.Severity) FILTER (WHERE al.rollup = 'Page' AND al.Severity = 1)) AS \"PageRollupStatus\" " +
                "FROM SPServer s LEFT JOIN al ON al.SPServerID = s.SPServerID WHERE s.SPFarmID = @farm " +
                "GROUP BY s.SPServerID ORDER BY s.ServerName", "farm", SPFarmID);
        }

        public DataSet GetFarmPagesOverview(int SPFarmID, string authToken)
        {
            // Cleared alerts are kept out in the ON clause, so pages with no active alerts still
            // appear with counts of 0. Rows are sorted by title.
            return Repository.Query(
                "SELECT p.SPMonitoredPageID AS \"SPMonitoredPageID\", p.PageTitle AS \"PageTitle\", p.PageURL AS \"PageURL\", p.Active AS \"Active\", " +
                "CASE WHEN NOT p.Active THEN 'Disabled' ELSE web_alert_status(count(a.SPAlertID) FILTER (WHERE a.Severity = 2), count(a.SPAlertID) FILTER (WHERE a.Severity = 1)) END AS \"OverallStatus\", " +
                "count(a.SPAlertID) FILTER (WHERE a.Severity = 2)::int AS \"NumCriticalAlerts\", count(a.SPAlertID) FILTER (WHERE a.Severity = 1)::int AS \"NumWarningAlerts\" " +
                "FROM SPMonitoredPage p LEFT JOIN SPAlert a ON a.SPMonitoredPageID = p.SPMonitoredPageID AND a.Active WHERE p.SPFarmID = @farm " +
                "GROUP BY p.SPMonitoredPageID ORDER BY p.PageTitle", "farm", SPFarmID);
        }

        public DataSet GetCurrentAlertsForFarm(int SPFarmID, string authToken)
        {
            // Returns the same rows as GetAlerts with a server and page id of 0, newest first.
            return Repository.Query(AlertColumns + "WHERE a.SPFarmID = @farm AND a.Active ORDER BY a.UTCOccurrenceDateTime DESC", "farm", SPFarmID);
        }

        /// <summary>The farm's active alerts; a server or page id of 0 leaves that filter out.</summary>
        public DataSet GetAlerts(int SPFarmID, int SPServerID, int SPMonitoredPageID, string authToken)
        {
            // A value of 0 makes its test true for every row. With SPServerID 4 and
            // SPMonitoredPageID 0, only the farm's active alerts on server 4 are returned, from
            // any page or none.
            return Repository.Query(AlertColumns + "WHERE a.SPFarmID = @farm AND a.Active AND (@server = 0 OR a.SPServerID = @server) " +
                "AND (@page = 0 OR a.SPMonitoredPageID = @page) ORDER BY a.UTCOccurrenceDateTime DESC",
                "farm", SPFarmID, "server", SPServerID, "page", SPMonitoredPageID);
        }

        public DataSet GetAlertByID(int AlertID, string authToken)
        {
            // Filters neither by farm nor by Active, so a cleared alert is still found. An unknown
            // id gives an empty table.
            return Repository.Query(AlertColumns + "WHERE a.SPAlertID = @alert", "alert", AlertID);
        }

        /// <summary>
        /// The server's samples of one metric, averaged over interval minutes. Times are shifted by
        /// UTCOffset minutes from UTC, and startDate/endDate are read in that shifted time; an
        /// empty instance takes every instance's samples, otherwise only that instance's.
        /// </summary>
        public DataSet GetMetricData(int serverID, DateTime startDate, DateTime endDate, int UTCOffset, int interval, int metric, string instance, string authToken)
        {
            // The offset is added before binning and before the range test, so buckets and bounds
            // are both in the caller's time. For example, interval 15 and offset -300 move a
            // sample taken at 12:07 UTC to 07:07, which falls in the 07:00 bucket. BETWEEN
            // includes both ends, and a null instance is sent as '' so that it matches every
            // instance.
            return Repository.Query(
                "SELECT date_bin(make_interval(mins => @interval), d.UTCCollectionDateTime + make_interval(mins => @offset), TIMESTAMP '2000-01-01') AS \"CollectionDateTime\", " +
                "avg(d.CookedValue) AS \"Value\", min(d.CookedValue) AS \"MinValue\", max(d.CookedValue) AS \"MaxValue\", count(*)::int AS \"Samples\" " +
                "FROM SPMetricData d " +
                "WHERE d.SPServerID = @server AND d.MetricID = @metric AND (@instance = '' OR d.InstanceName = @instance) " +
                "AND d.UTCCollectionDateTime + make_interval(mins => @offset) BETWEEN @start AND @end GROUP BY 1 ORDER BY 1",
                "interval", interval, "offset", UTCOffset, "server", serverID, "metric", metric, "instance", instance ?? string.Empty,
                "start", startDate, "end", endDate);
        }

        /// <summary>Opens a token made by ObviRo.Utility.Helper.Encrypt(text, true, key); null when the key doesn't fit.</summary>
        private static string Decrypt(string token, string key)
        {
            try
            {
                // Input that is not valid Base64 throws FormatException here, which makes Decrypt
                // return null.
                byte[] data = Convert.FromBase64String(token);
                using (var md5 = new MD5CryptoServiceProvider())
                using (var tdes = new TripleDESCryptoServiceProvider())
                {
                    // MD5 gives 16 bytes, which TripleDES takes as a two-part key. ECB needs no
                    // IV, which is why none is set. These settings must match the ones the token
                    // was made with, or the padding check fails.
                    tdes.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
                    tdes.Mode = CipherMode.ECB;
                    tdes.Padding = PaddingMode.PKCS7;
                    // Decrypts the whole token in one TransformFinalBlock call, which also strips
                    // the PKCS7 padding.
                    using (ICryptoTransform transform = tdes.CreateDecryptor())
                        return Encoding.UTF8.GetString(transform.TransformFinalBlock(data, 0, data.Length));
                }
            }
            catch (CryptographicException)
            {
                // Thrown by a key that doesn't fit, which usually shows up as bad padding.
                return null;
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
