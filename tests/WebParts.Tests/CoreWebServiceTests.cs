/*
 * Calls CoreWebService directly through ICoreWebInterface, with no service process, against
 * repository rows from the Rows fixture. xUnit shares that fixture across the class and builds a
 * new test class, and so a new service, for each test. The tests check row counts, state and
 * severity names, sort order, the server and page filters, metric averaging, and the token check
 * in CheckUserAccess. Access tokens are built with Helper.Encrypt from a user name and a farm id.
 */
using System;
using System.Data;
using System.Linq;
using Melretro.SharePoint.DiagnosticManager.CoreServices;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;
using Melretro.SharePoint.DiagnosticManager.CoreWeb;
using ObviRo.Utility;
using Xunit;

namespace WebParts.Tests
{
    /// <summary>The service's ICoreWebInterface (CoreWebService) against repository rows, in-process.</summary>
    public class CoreWebServiceTests : IClassFixture<Rows>
    {
        private readonly Rows rows;
        private readonly ICoreWebInterface service = new CoreWebService();

        public CoreWebServiceTests(Rows rows)
        {
            this.rows = rows;
        }

        /// <summary>
        /// Fails unless the first table has exactly one row, then returns that row.
        /// </summary>
        private static DataRow Single(DataSet data)
        {
            Assert.Single(data.Tables[0].Rows);
            return data.Tables[0].Rows[0];
        }

        [Fact]
        public void EachCallAnswersFromTheRepository()
        {
            string version, dbVersion;
            service.GetManagementServiceInfo(out version, out dbVersion, "");
            Assert.Equal("1.0", dbVersion);

            // The farm's id is passed upper-cased and must still find the row, so the lookup must
            // not depend on letter case.
            Assert.Equal(rows.FarmID, Convert.ToInt32(Single(service.GetFarmBySPID(Farm.Id.ToUpperInvariant(), ""))["SPFarmID"]));
            Assert.Equal("Critical", Single(service.GetFarmOverview(rows.FarmID, ""))["FarmState"]);
            Assert.Equal(4, service.GetFarmServersOverview(rows.FarmID, "").Tables[0].Rows.Count);
            Assert.Equal(3, service.GetFarmPagesOverview(rows.FarmID, "").Tables[0].Rows.Count);
            Assert.Equal(4, service.GetCurrentAlertsForFarm(rows.FarmID, "").Tables[0].Rows.Count);
            Assert.Equal(4, service.GetAlerts(rows.FarmID, 0, 0, "").Tables[0].Rows.Count);
            Assert.Equal("Low memory", Single(service.GetAlertByID(rows.ClearedAlert, ""))["AlertSummary"]);
            Assert.Equal(2, service.GetMetricData(rows.WFE1, Rows.T0, Rows.T0.AddHours(1), 0, 15, 6, "C:", "").Tables[0].Rows.Count);

            // Returns without throwing when access is granted; refusals throw
            // UnauthorizedAccessException.
            service.CheckUserAccess(Helper.Encrypt(@"CONTOSO\alice", true, Farm.Id));
        }

        [Fact]
        public void FarmOverviewCountsServersPagesAndContentAlertsByState()
        {
            DataRow farm = Single(service.GetFarmOverview(rows.FarmID, ""));
            // Counts come back as Int64, so they are compared to 1L; a boxed int 1 would not equal
            // a boxed long.
            Assert.Equal(new object[] { 1L, 1L, 1L, 1L }, new[] { "Servers_Critical", "Servers_Warning", "Servers_OK", "Servers_Disabled" }.Select(c => farm[c]));
            Assert.Equal(new object[] { 0L, 1L, 1L, 1L }, new[] { "Pages_Critical", "Pages_Warning", "Pages_OK", "Pages_Disabled" }.Select(c => farm[c]));
            Assert.Equal(new object[] { 1L, 0L }, new[] { "ContentSummary_Critical", "ContentSummary_Warning" }.Select(c => farm[c]));

            // A farm with no servers reports OK and zero counts, while an unknown id such as -1
            // gives no row at all.
            DataRow empty = Single(service.GetFarmOverview(rows.OtherFarmID, ""));
            Assert.Equal("OK", empty["FarmState"]);
            Assert.Equal(0L, empty["Servers_OK"]);
            Assert.Empty(service.GetFarmOverview(-1, "").Tables[0].Rows);
        }

        [Fact]
        public void ServersOverviewGivesStatusRollupsAndRoles()
        {
            DataTable servers = service.GetFarmServersOverview(rows.FarmID, "").Tables[0];
            // Servers come back sorted by name, and the indices below follow that order.
            Assert.Equal(new[] { "APP1", "OLD1", "SQL1", "WFE1" }, servers.Rows.Cast<DataRow>().Select(r => (string)r["ServerName"]));
            DataRow wfe = servers.Rows[3], app = servers.Rows[0], old = servers.Rows[1], sql = servers.Rows[2];

            // Unlike the farm overview's long counts, these alert counts are Int32.
            Assert.Equal(new object[] { rows.WFE1, "Critical", 1, 1, true }, new[] { "ServerID", "OverallStatus", "NumCriticalAlerts", "NumWarningAlerts", "UsedAsWFEHost" }.Select(c => wfe[c]));
            // For WFE1 the overall status equals its most severe rollup, Critical from resources.
            Assert.Equal(new object[] { "Critical", "Warning", "OK", "OK", "OK" },
                new[] { "ResourceRollupStatus", "WebRollupStatus", "SQLRollupStatus", "SharePointRollupStatus", "PageRollupStatus" }.Select(c => wfe[c]));
            Assert.Equal("Warning", app["OverallStatus"]);
            Assert.Equal("Warning", app["PageRollupStatus"]);
            Assert.Equal(0, app["NumCriticalAlerts"]);   // the cleared alert no longer counts
            Assert.Equal("Disabled", old["OverallStatus"]);
            Assert.Equal(new object[] { "OK", true, false }, new[] { "OverallStatus", "UsedAsSQLHost", "UsedAsSPServer" }.Select(c => sql[c]));
            Assert.Equal(false, wfe["UsedAsSQLHost"]);
        }

        [Fact]
        public void AlertsAreFilteredByServerAndPageAndNamedBySeverity()
        {
            DataTable current = service.GetCurrentAlertsForFarm(rows.FarmID, "").Tables[0];
            Assert.Equal(new[] { "Content database near its limit", "Home loads slowly", "Many web connections", "CPU above 90%" },
                current.Rows.Cast<DataRow>().Select(r => (string)r["AlertSummary"]));
            Assert.Equal(new[] { "Critical", "Warning", "Warning", "Critical" }, current.Rows.Cast<DataRow>().Select(r => (string)r["Severity"]));
            // The content database alert belongs to no server, so its ServerQueryID is 0.
            Assert.Equal(0, current.Rows[0]["ServerQueryID"]);
            Assert.Equal("WFE1", current.Rows[3]["ServerName"]);

            // A server or page id of 0 means no filter, as GetAlerts(farm, 0, 0) above returns all
            // four; WFE1 gives two alerts and SQL1 none.
            Assert.Equal(2, service.GetAlerts(rows.FarmID, rows.WFE1, 0, "").Tables[0].Rows.Count);
            Assert.Equal("Home loads slowly", Single(service.GetAlerts(rows.FarmID, 0, rows.Home, ""))["AlertSummary"]);
            Assert.Empty(service.GetAlerts(rows.FarmID, rows.SQL1, 0, "").Tables[0].Rows);

            DataRow cleared = Single(service.GetAlertByID(rows.ClearedAlert, ""));
            Assert.Equal(false, cleared["Active"]);
            Assert.Equal(Rows.T0, cleared["UTCClearedDateTime"]);
            Assert.Empty(service.GetAlertByID(-1, "").Tables[0].Rows);
        }

        [Fact]
        public void MetricDataIsAveragedPerIntervalForTheInstanceAndShiftedByTheOffset()
        {
            // Over one hour in 15-minute steps, the C: samples give two rows: the first averages
            // 15 over two samples, the second is 40.
            DataTable c = service.GetMetricData(rows.WFE1, Rows.T0, Rows.T0.AddHours(1), 0, 15, 6, "C:", "").Tables[0];
            Assert.Equal(new object[] { Rows.T0, 15.0, 2 }, new[] { "CollectionDateTime", "Value", "Samples" }.Select(n => c.Rows[0][n]));
            Assert.Equal(new object[] { Rows.T0.AddMinutes(15), 40.0 }, new[] { "CollectionDateTime", "Value" }.Select(n => c.Rows[1][n]));

            // A null instance takes every instance together: the first interval averages 40, with
            // a minimum of 10 and a maximum of 90.
            DataTable all = service.GetMetricData(rows.WFE1, Rows.T0, Rows.T0.AddHours(1), 0, 15, 6, null, "").Tables[0];
            Assert.Equal(new object[] { 40.0, 10.0, 90.0 }, new[] { "Value", "MinValue", "MaxValue" }.Select(n => all.Rows[0][n]));

            // With an offset of 60 and a ten-minute window starting at T0 plus one hour, a single
            // row comes back stamped T0 plus one hour.
            DataTable shifted = service.GetMetricData(rows.WFE1, Rows.T0.AddHours(1), Rows.T0.AddHours(1).AddMinutes(10), 60, 15, 6, "C:", "").Tables[0];
            Assert.Equal(Rows.T0.AddHours(1), Single(shifted.DataSet)["CollectionDateTime"]);
            // Changing the sixth argument to 1 and the instance to an empty string yields no rows.
            Assert.Empty(service.GetMetricData(rows.WFE1, Rows.T0, Rows.T0.AddHours(1), 0, 15, 1, "", "").Tables[0].Rows);
        }

        [Fact]
        public void CheckUserAccessRefusesOtherUsersKeysAndTokens()
        {
            // Refused: another user with the right farm, the right user with another farm's id,
            // and text that is no token. The last call shows that the user name is matched
            // ignoring case.
            Assert.Throws<UnauthorizedAccessException>(() => service.CheckUserAccess(Helper.Encrypt(@"CONTOSO\bob", true, Farm.Id)));
            Assert.Throws<UnauthorizedAccessException>(() => service.CheckUserAccess(Helper.Encrypt(@"CONTOSO\alice", true, Rows.OtherFarmSPID)));
            Assert.Throws<UnauthorizedAccessException>(() => service.CheckUserAccess("not a token"));
            service.CheckUserAccess(Helper.Encrypt(@"contoso\ALICE", true, Farm.Id));
        }
    }
}
