/*
 * Fills the test repository database once for each fixture. It empties the farm table, along with
 * the tables that reference it, then inserts two farms and the first farm's servers, SQL instance,
 * pages, alerts, disk samples and one permission. The generated ids are kept in public fields for
 * the tests. The first farm's SPID equals Farm.Id, so tokens and lookups made in the test farm's
 * requests find these rows. Every insert goes through Repository.Scalar with alternating parameter
 * names and values; Server, Page and Alert need FarmID assigned first, and Sample needs WFE1.
 */
using System;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Database;

namespace WebParts.Tests
{
    /// <summary>
    /// The test repository (its own database) with one monitored farm: servers WFE1 (critical CPU,
    /// warning web), APP1 (a page alert), SQL1 (hosts the SQL instance), OLD1 (disabled); pages
    /// Home (warning), Team, Old (disabled); a critical content summary alert; a cleared alert;
    /// disk samples of WFE1; alice may see the farm. A second farm has no rows.
    /// </summary>
    public class Rows
    {
        /// <summary>
        /// Every alert and sample time is an offset in minutes from this instant.
        /// </summary>
        public static readonly DateTime T0 = new DateTime(2026, 3, 1, 10, 0, 0);
        /// <summary>
        /// These hold the ids returned by RETURNING. The Old page's id is not kept.
        /// </summary>
        public int FarmID, OtherFarmID, WFE1, APP1, SQL1, OLD1, Home, Team, ClearedAlert;
        /// <summary>
        /// HelperTests encrypts with this value to show that another farm's key gives a different
        /// token.
        /// </summary>
        public const string OtherFarmSPID = "aaaaaaaa-bbbb-cccc-dddd-eeeeeeeeeeee";

        public Rows()
        {
            // The host and database must be set before the first Repository call so that the
            // truncate runs on the test database.
            CoreGlobals.RepositoryHost = "127.0.0.1";
            CoreGlobals.RepositoryDatabase = "DiagnosticManager_WebPartsTests";
            // CASCADE also empties every table that references SPFarm, and RESTART IDENTITY
            // restarts their generated ids, so each fixture starts from the same state.
            Repository.Scalar("TRUNCATE SPFarm RESTART IDENTITY CASCADE");

            // The farms are inserted first because the following helpers read FarmID.
            FarmID = Id("INSERT INTO SPFarm (SPID, FarmName, FarmNameFriendly) VALUES (@spid, 'SharePoint_Config', 'Contoso') RETURNING SPFarmID", "spid", Farm.Id);
            OtherFarmID = Id("INSERT INTO SPFarm (SPID, FarmName, FarmNameFriendly) VALUES (@spid, 'Other_Config', 'Other') RETURNING SPFarmID", "spid", OtherFarmSPID);
            WFE1 = Server("WFE1", "WebFrontEnd", true, true);
            APP1 = Server("APP1", "Application", false, true);
            // SQL1 is stored with the role "Invalid" and is neither a web front end nor inactive.
            SQL1 = Server("SQL1", "Invalid", false, true);
            OLD1 = Server("OLD1", "Application", false, false);
            Repository.Scalar("INSERT INTO SPSQLInstance (SPFarmID, InstanceName) VALUES (@farm, 'SQL1\\SHAREPOINT')", "farm", FarmID);
            Home = Page("http://contoso/", "Home", true);
            Team = Page("http://contoso/team", "Team", true);
            Page("http://contoso/old", "Old", false);

            // The minutes place each alert relative to T0: this one at T0, the next ones 5, 10 and
            // 15 minutes later.
            Alert(WFE1, null, "Server", 1, 2, "CPU above 90%", 0, true);
            Alert(WFE1, null, "Server", 14, 1, "Many web connections", 5, true);
            Alert(APP1, Home, "Page", 31013, 1, "Home loads slowly", 10, true);
            // With no server and no page, this alert belongs only to the farm.
            Alert(null, null, "ContentSummary", 0, 2, "Content database near its limit", 15, true);
            // This alert occurred 60 minutes before T0 and is inactive, so Alert records T0 as its
            // cleared time.
            ClearedAlert = Alert(APP1, null, "Server", 3, 2, "Low memory", -60, false);

            // Three C: values (10, 20 and 40 at T0 and 5 and 20 minutes after it) and one D: value
            // (90 at T0), all on WFE1.
            Sample("C:", 0, 10); Sample("C:", 5, 20); Sample("C:", 20, 40); Sample("D:", 0, 90);
            Repository.Scalar("INSERT INTO SPPermission (SPFarmID, LoginName) VALUES (@farm, 'CONTOSO\\alice')", "farm", FarmID);
        }

        /// <summary>
        /// Converts the single value returned by RETURNING to an int. The parameters alternate
        /// between names and values.
        /// </summary>
        private static int Id(string sql, params object[] parameters)
        {
            return Convert.ToInt32(Repository.Scalar(sql, parameters));
        }

        private int Server(string name, string role, bool wfe, bool active)
        {
            return Id("INSERT INTO SPServer (SPFarmID, ServerName, Role, IsWFE, Active) VALUES (@farm, @name, @role, @wfe, @active) RETURNING SPServerID",
                "farm", FarmID, "name", name, "role", role, "wfe", wfe, "active", active);
        }

        /// <summary>
        /// Each page gets fixed monitoring options: all three monitors on, no alternate
        /// credentials, a 2-minute interval and 2 retries.
        /// </summary>
        private int Page(string url, string title, bool active)
        {
            return Id("INSERT INTO SPMonitoredPage (SPFarmID, PageURL, PageTitle, Active, MonitorLoadTime, MonitorAvailability, MonitorComponents, UseAlternateCredentials, CollectionIntervalMinutes, RetryCount) " +
                "VALUES (@farm, @url, @title, @active, true, true, true, false, 2, 2) RETURNING SPMonitoredPageID", "farm", FarmID, "url", url, "title", title, "active", active);
        }

        /// <summary>
        /// Active alerts get a null cleared time and inactive ones get T0; a null server or page is
        /// passed through as given.
        /// </summary>
        private int Alert(int? server, int? page, string source, int metric, int severity, string summary, int minutes, bool active)
        {
            return Id("INSERT INTO SPAlert (SPFarmID, SPServerID, SPMonitoredPageID, AlertSource, MetricID, Severity, Summary, UTCOccurrenceDateTime, Active, UTCClearedDateTime) " +
                "VALUES (@farm, @server, @page, @source, @metric, @severity, @summary, @time, @active, @cleared) RETURNING SPAlertID",
                "farm", FarmID, "server", server, "page", page, "source", source, "metric", metric, "severity", severity, "summary", summary,
                "time", T0.AddMinutes(minutes), "active", active, "cleared", active ? (object)null : T0);
        }

        /// <summary>
        /// Every sample is stored for WFE1 under metric 6, differing only by instance, time and
        /// value.
        /// </summary>
        private void Sample(string instance, int minutes, double value)
        {
            Repository.Scalar("INSERT INTO SPMetricData (SPServerID, MetricID, UTCCollectionDateTime, CookedValue, InstanceName) VALUES (@server, 6, @time, @value, @instance)",
                "server", WFE1, "time", T0.AddMinutes(minutes), "value", value, "instance", instance);
        }
    }
}
