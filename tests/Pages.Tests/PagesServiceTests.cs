/*
 * Checks PageUtil's -i import, -e export and -m metric listing against the collection service
 * engine that CollectionServiceFixture starts in the test process, reading the repository directly
 * through Repository queries. Each test that touches pages first creates its own farm row with
 * NewFarm, so the engine and database shared across the class never mix one test's pages with
 * another's. The stopped-service test restarts the engine in a finally block because the later
 * tests in the class depend on it running.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Database;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;
using Xunit;

namespace Pages.Tests
{
    public class PagesServiceTests : IClassFixture<CollectionServiceFixture>
    {
        /// <summary>
        /// The input holds three Page elements, one without a title, plus an Other element that the
        /// import skips, so three pages are expected.
        /// </summary>
        private const string PagesXml =
            "<PageUtil><Page title=\"Home\" url=\"http://intranet/default.aspx\" />" +
            "<Page title=\"Documents\" url=\"http://intranet/Shared Documents/Forms/AllItems.aspx\" />" +
            "<Page url=\"http://intranet/untitled.aspx\" /><Other title=\"skipped\" url=\"http://intranet/other\" /></PageUtil>";

        private readonly CollectionServiceFixture service;

        public PagesServiceTests(CollectionServiceFixture service)
        {
            this.service = service;
        }

        private static List<string> PagesIn(string file)
        {
            var doc = new XmlDocument();
            doc.Load(file);
            return doc.DocumentElement.ChildNodes.Cast<XmlElement>().Select(p => p.GetAttribute("title") + "|" + p.GetAttribute("url")).ToList();
        }

        [Fact]
        public void ImportedPagesReachTheRepositoryAndExportWritesThemBack()
        {
            int farm = service.NewFarm();
            using (var run = new PageUtilRun())
            {
                File.WriteAllText(run.PathOf("pages.xml"), PagesXml);
                // The relative file name resolves against the run's folder, which Run sets as
                // PageUtil's working directory.
                string output = run.Run(null, "-i", "pages.xml", "-f", farm.ToString());
                Assert.Contains("Imported 3 pages into server.", output);

                DataTable rows = Repository.Query("SELECT * FROM SPMonitoredPage WHERE SPFarmID = @farm ORDER BY SPMonitoredPageID", "farm", farm).Tables[0];
                // Titles are sorted before the comparison, and the page without a title attribute
                // is stored with an empty title.
                Assert.Equal(new[] { "", "Documents", "Home" }, rows.Rows.Cast<DataRow>().Select(r => (string)r["PageTitle"]).OrderBy(t => t).ToArray());
                DataRow first = rows.Rows[0];
                // The imported row takes the defaults: active, all three monitors on, no alternate
                // credentials, a two-minute interval, two retries and no server list.
                Assert.Equal(new object[] { true, true, true, true, false, 2, 2, System.DBNull.Value },
                    new[] { first["Active"], first["MonitorLoadTime"], first["MonitorAvailability"], first["MonitorComponents"], first["UseAlternateCredentials"], first["CollectionIntervalMinutes"], first["RetryCount"], first["ServerIDs"] });

                output = run.Run(null, "-e", "-f", farm.ToString(), "-o", "out.xml");
                Assert.Contains("Saved results to file: out.xml", output);
                // The export returns the pages in import order and writes an empty title for the
                // page that had none; the Other element does not come back.
                Assert.Equal(new[] { "Home|http://intranet/default.aspx", "Documents|http://intranet/Shared Documents/Forms/AllItems.aspx", "|http://intranet/untitled.aspx" },
                    PagesIn(run.PathOf("out.xml")));
            }
        }

        [Theory]
        [InlineData("-i pages.xml", "Missing -f ID to ImportPages")]
        [InlineData("-e -f 1", "Missing -o outputFile to ExportPages")]
        [InlineData("-e -o out.xml", "Missing -f ID to ExportPages")]
        public void MissingOptionOfImportOrExportPrintsUsageAndTheMissingLine(string args, string missing)
        {
            using (var run = new PageUtilRun())
            {
                string output = run.Run(null, args);
                Assert.StartsWith("Usage: PageUtil [options]", output);
                Assert.EndsWith(missing, output.Trim());
                Assert.False(File.Exists(run.PathOf("out.xml")));
            }
        }

        [Theory]
        [InlineData("missing.xml", null, "Error: Could not find file")]
        [InlineData("bad.xml", "not xml", "Error: Data at the root level is invalid.")]
        [InlineData("wrong.xml", "<Pages><Page title=\"a\" url=\"b\" /></Pages>", "Error: Invalid input document.  Root element should be PageUtil")]
        public void UnreadableOrWrongInputFileEndsInErrorLine(string file, string content, string error)
        {
            int farm = service.NewFarm();
            using (var run = new PageUtilRun())
            {
                // A null content leaves the file absent, which gives the could-not-find case.
                if (content != null) File.WriteAllText(run.PathOf(file), content);
                string output = run.Run(null, "-i", file, "-f", farm.ToString());
                // Index 1 is the second line of output, and the error must start there.
                Assert.StartsWith(error, output.Split('\n')[1]);
                // Asking the engine for the farm's pages confirms that nothing was imported from
                // the bad file.
                Assert.Empty(new ServiceEngineRemoteControl2().GetPagesForFarm(farm));
            }
        }

        [Fact]
        public void NonNumericFarmEndsInErrorBeforeTheFileIsRead()
        {
            using (var run = new PageUtilRun())
                Assert.Equal("Error: Input string was not in a correct format.", run.Run(null, "-i", "missing.xml", "-f", "one").Trim());
        }

        [Fact]
        public void ImportIntoUnknownFarmReportsEachPageAndCountsNone()
        {
            using (var run = new PageUtilRun())
            {
                File.WriteAllText(run.PathOf("pages.xml"), PagesXml);
                // No farm row is created for 999999, so each of the three pages fails on its own
                // and the count stays at zero.
                string output = run.Run(null, "-i", "pages.xml", "-f", "999999");
                Assert.Contains("Error adding page (http://intranet/default.aspx): ", output);
                Assert.Equal(3, output.Split('\n').Count(l => l.StartsWith("Error adding page")));
                Assert.Contains("Imported 0 pages into server.", output);
            }
        }

        [Fact]
        public void MetricReferenceAsTextAndAsHtml()
        {
            using (var run = new PageUtilRun())
            {
                // -m alone prints the reference as plain text lines.
                string text = run.Run(null, "-m");
                Assert.Contains("Counter:     \\Processor(_Total)\\% Processor Time", text);
                Assert.Contains("WMI:         Win32_PerfFormattedData_PerfOS_Memory.AvailableMBytes", text);
                Assert.DoesNotContain("<table", text);

                string html = run.Run(null, "-m", "-h");
                Assert.StartsWith("<html>", html);
                Assert.Contains("<td>\\Processor(_Total)\\% Processor Time</td>", html);

                // Only exactly "-m -h" asks for HTML.
                Assert.Equal(text, run.Run(null, "-m", "-x"));
            }
        }

        [Fact]
        public void ExportWhileTheServiceIsStoppedPrintsAnErrorAndWritesNothing()
        {
            int farm = service.NewFarm();
            using (var run = new PageUtilRun())
            {
                // Stopping the engine makes PageUtil's export unable to reach the service.
                ServiceEngine.Instance.Stop();
                try
                {
                    Assert.StartsWith("Error: ", run.Run(null, "-e", "-f", farm.ToString(), "-o", "out.xml"));
                    Assert.False(File.Exists(run.PathOf("out.xml")));
                }
                finally
                {
                    // StartEngine retries while the port is still held after the stop, so later
                    // tests in the class find the service running again.
                    service.StartEngine();
                }
            }
        }
    }
}
