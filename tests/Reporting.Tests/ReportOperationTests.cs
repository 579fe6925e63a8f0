/*
 * Tests that run each report's operation against the shared ReportsFixture data and check what it
 * leaves on the report. Run puts the fixture's Start and End on the report and finds the operation
 * type whose name matches the report's. It then fetches the data and builds the parameter lists,
 * in that order. The theory checks the data sources and row counts of every report kind, plus one
 * parameter in both the Telerik and RDL lists. The facts check single behaviours: page status
 * ratings, farm placeholders, alert ordering, serialization and CSV export.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Brabefen.DiagnosticManager.Reporting.Entities;
using Brabefen.DiagnosticManager.Reporting.Operations;
using Xunit;
using Report = Brabefen.DiagnosticManager.Reporting.Interfaces.Report;

namespace Reporting.Tests
{
    /// <summary>Each operation through the service's remote control, on the example's farm data.</summary>
    public class ReportOperationTests : IClassFixture<ReportsFixture>
    {
        /// <summary>
        /// Web application ids, passed as WebAppID in the rows and tests that leave FarmID at 0.
        /// </summary>
        private const string Portal = "1b2e3c4d-0000-4000-8000-000000000001";
        private const string Teams = "1b2e3c4d-0000-4000-8000-000000000002";
        /// <summary>
        /// xUnit builds one fixture for the whole class, so every test reads the same data and the
        /// same Start and End.
        /// </summary>
        private readonly ReportsFixture service;

        public ReportOperationTests(ReportsFixture service)
        {
            this.service = service;
        }

        /// <summary>
        /// Maps the report type to its operation by name: ActiveAlerts_Report becomes
        /// ReportOperation's namespace plus ".ActiveAlerts_Operation", built with the report as its
        /// constructor argument. If no such type exists, GetType returns null and CreateInstance
        /// throws, which fails the test.
        /// </summary>
        private ReportOperation Run(Report report)
        {
            // The fixture's range goes on before the operation is created, so the UTCStart and
            // UTCEnd parameters checked below match it.
            report.Start = service.Start;
            report.End = service.End;
            var operation = (ReportOperation)Activator.CreateInstance(typeof(ReportOperation).Assembly.GetType(
                typeof(ReportOperation).Namespace + "." + report.GetType().Name.Replace("_Report", "_Operation")), report);
            // Fetch first: the build step runs after it, and the tests then read ReportDataSources
            // and both parameter lists off the report.
            operation.getReportDataRemote();
            operation.buildReportParameterList();
            return operation;
        }

        /// <summary>
        /// First throws when no parameter has the name, so a missing parameter fails the test
        /// instead of comparing as empty.
        /// </summary>
        private static string Telerik(Report report, string name)
        {
            return Convert.ToString(report.ReportParameters.First(p => p.Name == name).Value);
        }

        /// <summary>
        /// A fresh directory under the temp path for each export test, so file names from different
        /// tests or runs cannot collide.
        /// </summary>
        private static string NewDirectory()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "reports-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>
        /// Takes only the first of the RDL parameter's values; the tests compare single values.
        /// </summary>
        private static string Rdl(Report report, string name)
        {
            return report.ReportParametersRDL.First(p => p.Name == name).Values[0];
        }

        /// <summary>
        /// Each row holds the report; its data sources as "name=count" pairs joined by ';', where
        /// '*' means at least one row; and one "name=value" parameter that both lists must hold.
        /// </summary>
        public static IEnumerable<object[]> Operations()
        {
            // report, its data sources with row counts (* = some rows), a parameter both lists carry
            yield return new object[] { new ActiveAlerts_Report { FarmID = 901, ServerID = 9002 }, "SPActiveAlerts=5", "AlertCount=5" };
            yield return new object[] { new ActiveAlertsServers_Report { FarmID = 901, ServerID = 9002 }, "SPActiveAlerts=2", "AlertCount=2" };
            yield return new object[] { new ActiveAlertsPages_Report { FarmID = 901, PageID = 9002 }, "SPActiveAlerts=2", "AlertCount=2" };
            yield return new object[] { new ActiveAlertsContentSummary_Report { FarmID = 901 }, "SPActiveAlerts=1", "AlertCount=1" };
            yield return new object[] { new AlertHistory_Report { FarmID = 901, ServerID = 9002 }, "SPAlertHistory=2", "AlertCount=2" };
            yield return new object[] { new AlertHistoryFarm_Report { FarmID = 901 }, "SPAlertHistory=9", "AlertCount=9" };
            yield return new object[] { new AlertHistoryPages_Report { FarmID = 901, PageID = 9002 }, "SPAlertHistory=2", "AlertCount=2" };
            yield return new object[] { new AlertHistoryContentSummary_Report { FarmID = 901 }, "SPAlertHistory=2", "AlertCount=2" };
            yield return new object[] { new CannedCustomReport_Report { BuiltinReport = true, CustomReportID = 1, ServerID = 9001, Interval = 60 }, "spCPUSummary=2;metric1DataSource=*;metric2DataSource=*", "ServerID=9001" };
            // 901 is not builtin: its metrics come by its id whatever BuiltinReport says.
            yield return new object[] { new CannedCustomReport_Report { BuiltinReport = true, CustomReportID = 901, ServerID = 9001, Interval = 60 }, "spCPUSummary=2;metric1DataSource=*;metric13DataSource=*", "ServerID=9001" };
            yield return new object[] { new ContentDatabaseSummary_Report { FarmID = 901 }, "ContentDatabases=3", "FarmID=901" };
            yield return new object[] { new FarmCapacitySummary_Report { FarmID = 901 }, "FarmCapacitySummary=3", "TotalServers=3" };
            yield return new object[] { new FarmContentSummary_Report { FarmID = 901, ShowTables = true }, "FarmContentSummary=1;FarmContentSummaryData=1;SPWebApplications=3;SPFarmStats=7", "DisplayTables=True" };
            yield return new object[] { new FarmDocumentComposition_Report { FarmID = 901 }, "FarmDocumentGrowth=6", "FarmID=901" };
            yield return new object[] { new FarmGrowth_Report { FarmID = 901 }, "FarmStatistics=1;FarmContentSummary=1;FarmStatisticsGraph=7;FarmContentGraph=7;FarmContentDatabase=3;FarmContentDatabaseGraph=21", "FarmID=901" };
            yield return new object[] { new FarmSummary_Report { FarmID = 901 }, "spGetFarmSummary=3;FarmInstances=2", "TotalWfes=2" };
            yield return new object[] { new PageStatistics_Report { PageID = 9001, Interval = 60 }, "spGetPageSummary=*;spGetPageSummaryByWfe=2", "PageName=Portal Home" };
            yield return new object[] { new PageSummary_Report { PageID = 9002, SampleSize = 60 }, "spGetPageSummary=*;spGetPageSummaryByWfe=2", "PageAddress=http://portal.contoso.com/search/results.aspx" };
            yield return new object[] { new PageUptimeSummary_Report { FarmID = 901 }, "PageHealthSummary=3", "PageCount=3" };
            yield return new object[] { new SQLServerInventory_Report { FarmID = 901 }, "FarmInstances=2;FarmDatabases=5;WebAppDatabaseContent=3;DatabaseFiles=10", "FarmID=901" };
            // With FarmID 0, the farm comes from the web application, so the farm name can still
            // be checked here.
            yield return new object[] { new SiteCollectionSummary_Report { FarmID = 0, WebAppID = Portal, SiteCollectionID = 9001 }, "SiteCollectionSummary=1;SiteCollectionSummaryData=1;SiteCollectionSummaryGraph=7", "FarmName=Contoso Production" };
            yield return new object[] { new TopPages_Report { FarmID = 901, NumPages = 3 }, "spGetTopPage=6;PagesAlertsDataSet=2;PagesLoadDataSet=3;PagesDownTimeDataSet=1", "NumPages=3" };
            yield return new object[] { new TopServers_Report { FarmID = 901, NumServers = 2 }, "spGetTopServers=6;spGetTopServersAlerts=2", "NumServers=2" };
            // AllFarms stays 0 when a web application is named;
            // FarmIdZeroIsTakenFromTheWebApplication shows an empty WebAppID giving "1".
            yield return new object[] { new TopSiteCollections_Report { FarmID = 0, WebAppID = Teams, RecordCount = 5 }, "LargestSiteCollections=2;FastestGrowingSiteCollections=2", "AllFarms=0" };
            yield return new object[] { new TopSites_Report { FarmID = 901, RecordCount = 3 }, "LargestSites=3;FastestGrowingSites=3", "AllFarms=0" };
            yield return new object[] { new TopWebApplications_Report { FarmID = 901 }, "LargestWebApplications=3;FastestGrowingWebApplications=2", "AllFarms=0" };
            yield return new object[] { new WebAppDocumentComposition_Report { FarmID = 0, WebAppID = Teams }, "FarmDocumentGrowth=5", "WebApplicationUrl=http://teams.contoso.com/" };
            yield return new object[] { new WebApplicationGrowth_Report { FarmID = 0, WebAppID = Portal },
                "WebAppStatistics=1;WebAppContentSummary=1;WebAppContentGraph=7;WebAppContentDatabaseByFileSize=1;WebAppContentDatabaseByUsage=1;WebAppContentDatabaseGraph=7", "WebAppURL=http://portal.contoso.com/" };
            yield return new object[] { new WebApplicationSummary_Report { FarmID = 901, WebAppID = Teams, SiteCollectionDataChecked = true },
                "WebApplicationSummary=1;WebApplicationSummaryData=1;WebApplicationSummaryGraph=7;SiteCollectionSummary=2;CDBSummary=2", "IncludeSiteCollectionData=True" };
        }

        /// <summary>
        /// Checks data source names, row counts and one parameter value for every report kind.
        /// </summary>
        [Theory]
        [MemberData(nameof(Operations))]
        public void OperationFetchesItsDataSourcesAndBuildsBothParameterLists(Report report, string dataSources, string parameter)
        {
            Run(report);

            // For example "spCPUSummary=2;metric1DataSource=*" becomes [["spCPUSummary","2"],
            // ["metric1DataSource","*"]].
            var expected = dataSources.Split(';').Select(s => s.Split('=')).ToList();
            // Both sides are sorted, so order is ignored, but a missing or extra data source
            // fails.
            Assert.Equal(expected.Select(e => e[0]).OrderBy(n => n), report.ReportDataSources.Keys.OrderBy(n => n));
            foreach (var e in expected)
            {
                // A '*' count only requires the table to be non-empty, for sources whose size the
                // fixture does not pin.
                if (e[1] == "*")
                    Assert.NotEqual(0, report.ReportDataSources[e[0]].Rows.Count);
                else
                    Assert.True(int.Parse(e[1]) == report.ReportDataSources[e[0]].Rows.Count, e[0] + ": " + report.ReportDataSources[e[0]].Rows.Count);
            }
            string name = parameter.Substring(0, parameter.IndexOf('=')), value = parameter.Substring(name.Length + 1);
            Assert.Equal(value, Telerik(report, name));
            // No parameter name may appear twice in the Telerik list.
            Assert.Equal(report.ReportParameters.Count, report.ReportParameters.Select(p => p.Name).Distinct().Count());
            // TopServers has its own RDL path, tested in
            // TopServersBuildsItsReportViewerSourceOnlyOnAFreshFetch, so its RDL list is not
            // checked here.
            if (!(report is TopServers_Report))
            {
                Assert.Equal(value, Rdl(report, name));
                Assert.Equal(report.ReportParametersRDL.Count, report.ReportParametersRDL.Select(p => p.Name).Distinct().Count());
            }
        }

        [Fact]
        public void TheUtcStartAndEndAreTheRequestedRange()
        {
            // One report of each of two kinds, to check the range parameters on more than one
            // operation.
            foreach (var report in new Report[] { new TopServers_Report { FarmID = 901, NumServers = 2 }, new CannedCustomReport_Report { BuiltinReport = true, CustomReportID = 1, ServerID = 9001, Interval = 60 } })
            {
                Run(report);
                // The invariant culture keeps the '/' and ':' separators literal, whatever the
                // machine's culture.
                Assert.Equal(service.Start.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture), Telerik(report, "UTCStart"));
                Assert.Equal(service.End.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture), Telerik(report, "UTCEnd"));
            }
        }

        [Fact]
        public void PageStatusRatesEachServersLatestLoadAgainstThePagesThresholds()
        {
            // Four ids, including 999 with no data; the operation keeps them as a List<int> in its
            // only parameter, which Single requires.
            var operation = (PageStatus_Operation)Run(new PageStatus_Report { PageIDs = new List<int> { 9001, 9002, 9003, 999 } });
            var ids = ((List<int>)operation.Report.ReportParameters.Single().Value).Select(id => (long)id).ToArray();

            // ToDictionary throws on a repeated key, so each page and server pair must appear
            // exactly once.
            var rows = operation.GetPageStatus(ids).ToDictionary(r => r.PageName + "@" + r.ServerName);

            // Six rows come from the four requested ids.
            Assert.Equal(6, rows.Count);
            Assert.Equal(new[] { "OK", "1200 ms", "OK", "2000 ms" }, new[] { rows["Portal Home@SP-WFE1"].ServerStatus, rows["Portal Home@SP-WFE1"].LoadTime, rows["Portal Home@SP-WFE1"].ThresholdStatus, rows["Portal Home@SP-WFE1"].ThresholdWarning });
            Assert.Equal("WARNING", rows["Portal Home@SP-WFE2"].ThresholdStatus);
            Assert.Equal(new[] { "CRITICAL", "1000 ms", "3000 ms" }, new[] { rows["Search Results@SP-WFE1"].ThresholdStatus, rows["Search Results@SP-WFE1"].ThresholdWarning, rows["Search Results@SP-WFE1"].ThresholdCritical });
            Assert.Equal(new[] { "FAIL", "CRITICAL", "Http Status: 500 Internal Server Error" }, new[] { rows["Search Results@SP-WFE2"].ServerStatus, rows["Search Results@SP-WFE2"].ThresholdStatus, rows["Search Results@SP-WFE2"].Summary });
            // A server with no load for the page gets N/A in status, load time and threshold
            // status.
            Assert.Equal(new[] { "N/A", "N/A", "N/A" }, new[] { rows["Portal Home@SP-APP1"].ServerStatus, rows["Portal Home@SP-APP1"].LoadTime, rows["Portal Home@SP-APP1"].ThresholdStatus });
            Assert.Equal("OK", rows["Team Sites@SP-WFE1"].ThresholdStatus);
        }

        /// <summary>
        /// Farm 902 yields a version of "N/A " with a trailing space and an empty build. The
        /// unknown farm 999 yields status "0" and "N/A" for both.
        /// </summary>
        [Theory]
        [InlineData(901, "3", "SharePoint Server 2016 16.0", "16.0.4351.1000", "TotalWfes")]
        [InlineData(902, "1", "N/A ", "", "TotalWfes")]
        [InlineData(999, "0", "N/A", "N/A", "TotalWfes")]
        public void FarmSummaryStateComesFromActiveAlertsAndAnUnknownFarmGivesPlaceholders(int farm, string status, string version, string build, string wfeParameter)
        {
            var report = new FarmSummary_Report { FarmID = farm };
            Run(report);

            Assert.Equal(new[] { status, version, build }, new[] { Telerik(report, "Status"), Telerik(report, "SharePointVersion"), Telerik(report, "SharePointBuild") });
            // The WFE count must agree between the Telerik and RDL lists.
            Assert.Equal(Telerik(report, wfeParameter), Rdl(report, wfeParameter));
        }

        [Theory]
        [InlineData(typeof(ActiveAlerts_Report), 9002, "Page,ContentSummary,Server,Server,Page")]
        [InlineData(typeof(ActiveAlertsServers_Report), -1, "Server,Server")]
        [InlineData(typeof(ActiveAlertsPages_Report), 9001, "")]
        public void ActiveAlertTiersPickTheKindAndIdNewestFirst(Type reportType, int id, string sources)
        {
            // Sets ids by reflection because the report types differ. GetProperty returns null
            // when a type has no ServerID, so the ?? falls back to PageID.
            var report = (Report)Activator.CreateInstance(reportType);
            reportType.GetProperty("FarmID").SetValue(report, 901);
            (reportType.GetProperty("ServerID") ?? reportType.GetProperty("PageID")).SetValue(report, id);
            Run(report);

            // Reads the DefaultView, so the order checked is the view's sort, not the table's row
            // order.
            DataView view = report.ReportDataSources["SPActiveAlerts"].DefaultView;
            Assert.Equal(sources, string.Join(",", view.Cast<DataRowView>().Select(r => r["AlertSource"])));
            // Every row shown in the view must be active.
            Assert.True(view.Cast<DataRowView>().All(r => (bool)r["Active"]));
        }

        [Fact]
        public void AlertHistoryScopesToTheServerAndKeepsClearedAlertsOfTheRange()
        {
            // Server 9003 should leave one cleared alert; farm 902 one alert in the range.
            var server = new AlertHistory_Report { FarmID = 901, ServerID = 9003 };
            Run(server);
            var farm = new AlertHistoryFarm_Report { FarmID = 902 };
            Run(farm);

            DataRow row = server.ReportDataSources["SPAlertHistory"].Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "SP-APP1", false }, new[] { row["ServerName"], row["Active"] });
            Assert.Equal(1, farm.ReportDataSources["SPAlertHistory"].Rows.Count);
        }

        [Fact]
        public void FarmIdZeroIsTakenFromTheWebApplication()
        {
            // FarmID 0 with a WebAppID is resolved by the operation; an empty WebAppID selects all
            // farms.
            var report = new TopSiteCollections_Report { FarmID = 0, WebAppID = Teams };
            Run(report);
            var allFarms = new TopSiteCollections_Report { FarmID = 0, WebAppID = "" };
            Run(allFarms);

            // Run writes the resolved FarmID and FarmName back onto the report.
            Assert.Equal(new object[] { 901, "Contoso Production" }, new object[] { report.FarmID, report.FarmName });
            Assert.Equal("1", Telerik(allFarms, "AllFarms"));
            Assert.Equal(5, allFarms.ReportDataSources["LargestSiteCollections"].Rows.Count);
        }

        [Fact]
        public void AnIdWithNoDataGivesEmptyTablesWithTheirColumns()
        {
            // Id 999 has no data in the fixture.
            var alerts = new AlertHistoryFarm_Report { FarmID = 999 };
            Run(alerts);
            var pages = new PageStatistics_Report { PageID = 999 };
            Run(pages);

            Assert.Empty(alerts.ReportDataSources["SPAlertHistory"].Rows);
            Assert.Equal("0", Telerik(alerts, "AlertCount"));
            // The table still carries its columns with no rows.
            Assert.Contains("LoadTime", pages.ReportDataSources["spGetPageSummaryByWfe"].Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // Read directly, because Telerik would turn a null value into an empty string.
            Assert.Null(pages.ReportParameters.First(p => p.Name == "PageName").Value);
        }

        [Fact]
        public void TopServersBuildsItsReportViewerSourceOnlyOnAFreshFetch()
        {
            // NumServers is 1, and the RDL list below must reflect it.
            var report = new TopServers_Report { FarmID = 901, NumServers = 1 };
            var operation = Run(report);

            // Right after Run, building the RDL list throws; it succeeds only after another fetch.
            Assert.Throws<ArgumentException>(() => operation.BuildReportParameterRDL());
            operation.getReportDataRemote();
            operation.BuildReportParameterRDL();
            // The fetched rows are numbered 1 to 4 in ListID.
            Assert.Equal("1,2,3,4", string.Join(",", report.ReportDataSources["spGetTopServers"].Rows.Cast<DataRow>().Select(r => r["ListID"])));
            Assert.Equal("1", Rdl(report, "NumServers"));
        }

        [Fact]
        public void CustomReportGraphsUseTheForcedMaximumElseTheDataRoundedUp()
        {
            // Built by hand instead of through Run, so the forced maximum can be set before the
            // fetch.
            var report = new CannedCustomReport_Report { BuiltinReport = true, CustomReportID = 4, ServerID = 9001, Interval = 60 };
            report.Start = service.Start;
            report.End = service.End;
            var operation = new CannedCustomReport_Operation(report);
            // A forced maximum for metric 13 is used as given and is not rounded.
            operation.FocedMaxValues[13] = 75;
            operation.getReportDataRemote();
            operation.buildReportParameterList();

            // Metric 11 peaks at 6, 12 at 153, 13 is forced, 14 peaks at 123.
            Assert.Equal(new[] { "10", "N0", "200", "75", "N0", "200" }, new[] { "max11", "fmt11", "max12", "max13", "fmt13", "max14" }.Select(n => Telerik(report, n)));
        }

        [Fact]
        public void PageStatisticsAveragesPerIntervalAndShiftsByTheOffset()
        {
            // A 360-minute interval gives six-hour buckets, so every point falls on an hour
            // divisible by 6, at minute 0.
            var plain = new PageStatistics_Report { PageID = 9001, Interval = 360 };
            Run(plain);
            var shifted = new PageStatistics_Report { PageID = 9001, Interval = 360, Offset = 90 };
            Run(shifted);

            DataTable series = plain.ReportDataSources["spGetPageSummary"];
            Assert.True(series.Rows.Cast<DataRow>().All(r => ((DateTime)r["CollectionDateTime"]).Hour % 6 == 0 && ((DateTime)r["CollectionDateTime"]).Minute == 0));
            // The Captures summed over all buckets come to 96.
            Assert.Equal(96L, series.Rows.Cast<DataRow>().Sum(r => (long)r["Captures"]));
            // The 90-minute offset moves the first bucket later by exactly 90 minutes.
            Assert.Equal(((DateTime)series.Rows[0]["CollectionDateTime"]).AddMinutes(90), shifted.ReportDataSources["spGetPageSummary"].Rows[0]["CollectionDateTime"]);
        }

        [Fact]
        public void SerializeReportRoundTripsTheReportsSettings()
        {
            // Sets several kinds of setting (int, string, negative offset, bool, DateTime) so the
            // round trip covers each.
            var report = new FarmSummary_Report { FarmID = 901, FarmName = "Contoso Production", OffSet = -60, ColumnSort = 3, Asc = true, Start = service.Start, End = service.End };
            var operation = new FarmSummary_Operation(report);

            string xml = operation.SerializeReport(report);
            // Deserializing needs the target type passed in; the result is cast back to the
            // concrete report.
            var restored = (FarmSummary_Report)operation.DeSerializeReport(xml, typeof(FarmSummary_Report));

            Assert.Equal(new object[] { 901, "Contoso Production", -60, 3, true, service.End }, new object[] { restored.FarmID, restored.FarmName, restored.OffSet, restored.ColumnSort, restored.Asc, restored.End });
            // Serializing the restored report must reproduce the same XML exactly.
            Assert.Equal(xml, operation.SerializeReport(restored));
        }

        [Fact]
        public void CsvExportWritesAFileNamedAfterEachDataSource()
        {
            // Run through the shared helper, then a Telerik report instance is taken for the
            // export.
            string dir = NewDirectory();
            var operation = Run(new TopSites_Report { FarmID = 901, RecordCount = 3 });
            var source = operation.GetTelerikReportInstance();

            // The base path "sites" gets "_" plus each data source name and ".csv"; the returned
            // paths follow the order of the data sources.
            var files = operation.ExportReportToCsvFormat(source, source.ReportDocument, Path.Combine(dir, "sites"), "CSV", false);

            Assert.Equal(new[] { "sites_LargestSites.csv", "sites_FastestGrowingSites.csv" }.Select(f => Path.Combine(dir, f)), files);
        }

        [Fact]
        public void ExportReportWritesTheRowsTheReportBindsToUnderAStampedName()
        {
            string dir = NewDirectory();
            var reports = new Report[] { new FarmCapacitySummary_Report { FarmID = 901 }, new SQLServerInventory_Report { FarmID = 901 }, new PageStatus_Report { PageIDs = new List<int> { 9001, 9002 } } };

            // Each report is run and exported as CSV to "report0", "report1" and so on, in the new
            // directory.
            var paths = reports.Select(Run).Select((operation, i) => operation.ExportReport(operation.GetTelerikReportInstance(), Path.Combine(dir, "report" + i), "CSV", true)).ToList();

            // With stamping on, a date of eight digits and a time of six are added before the
            // extension.
            Assert.Matches(@"report0_\d{8}_\d{6}\.csv$", paths[0]);
            // The table of the report's name (3 rows), else its first data source (FarmInstances: 2 rows); GetPageStatus's rows for the PageIDs (5).
            Assert.Equal(new[] { 4, 3, 6 }, paths.Select(path => File.ReadAllLines(path).Length));
        }

        [Fact]
        public void PageAlertsNameThePageLoadMetric()
        {
            var report = new ActiveAlertsPages_Report { FarmID = 901, PageID = 9002 };
            Run(report);

            // DataTable.Select filters by expression; two of the page's alerts must carry a metric
            // name.
            Assert.Equal(2, report.ReportDataSources["SPActiveAlerts"].Select("MetricName IS NOT NULL").Length);
        }
    }
}
