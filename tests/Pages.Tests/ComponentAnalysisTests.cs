/*
 * Copies the example page and its binaries into a fresh temp folder, starts an ASP.NET host under
 * Mono on a free port and shares it across the class through ExamplePageFixture. Some tests run
 * PageUtil.exe through PageUtilRun with -d diagnostics against the page URL and read its console
 * output. Others request the page directly with query strings that switch on the analysis table.
 * The fixture's constructor blocks until the host is up and the page has answered once, and
 * Dispose stops the host and removes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Xml;
using Xunit;

namespace Pages.Tests
{
    /// <summary>The example page, with the real PerformanceAnalyzer, served by the ASP.NET host on a free port.</summary>
    public sealed class ExamplePageFixture : IDisposable
    {
        private readonly Process host;
        private readonly string site;

        public string PageUrl { get; private set; }
        public string FarmFile { get; private set; }

        public ExamplePageFixture()
        {
            // FreePort picks the port, and both the farm file and the page URL are rewritten to it
            // so the analyzer and PageUtil reach this host.
            int port = PageUtilRun.FreePort();
            site = Path.Combine(Path.GetTempPath(), "ca-site-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(site, "bin"));
            foreach (var file in new[] { "Default.aspx", "web.config", "site.js", "logo.gif" })
                File.Copy(Path.Combine(PageUtilRun.ExampleDir, file), Path.Combine(site, file));
            foreach (var file in new[] { "ComponentAnalysis.dll", "Microsoft.SharePoint.dll", "HtmlAgilityPack.dll", "AspNetHost.exe" })
                File.Copy(Path.Combine(PageUtilRun.BinDir, file), Path.Combine(site, "bin", file));
            FarmFile = Path.Combine(site, "farm.xml");
            File.WriteAllText(FarmFile, File.ReadAllText(Path.Combine(PageUtilRun.ExampleDir, "farm.xml")).Replace("http://localhost:8093", "http://localhost:" + port));
            PageUrl = "http://localhost:" + port + "/Default.aspx";

            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(site, "bin", "AspNetHost.exe") + "\" --port " + port + " --root \"" + site + "\"")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            };
            // The host reads the farm file path from DM_SHAREPOINT_FARM, so the page sees the
            // rewritten copy.
            info.EnvironmentVariables["DM_SHAREPOINT_FARM"] = FarmFile;
            host = Process.Start(info);
            // ReadLine blocks until the host writes its first line of output, which serves as the
            // sign that it is listening.
            host.StandardOutput.ReadLine();
            // DownloadString throws on a failed request, so the fixture fails here if the host is
            // not serving the page.
            Get(PageUrl);
        }

        public static string Get(string url)
        {
            using (var client = new WebClient())
                return client.DownloadString(url);
        }

        public void Dispose()
        {
            // An empty line on standard input asks the host to exit; it gets ten seconds before it
            // is killed.
            host.StandardInput.WriteLine();
            if (!host.WaitForExit(10000))
                host.Kill();
            // An IOException from a file still in use is ignored so that cleanup cannot fail the
            // run.
            try { Directory.Delete(site, true); } catch (IOException) { }
        }
    }

    public class ComponentAnalysisTests : IClassFixture<ExamplePageFixture>
    {
        private readonly ExamplePageFixture page;

        public ComponentAnalysisTests(ExamplePageFixture page)
        {
            this.page = page;
        }

        [Fact]
        public void LoadDiagnosticsPrintsHeadersAndBody()
        {
            using (var run = new PageUtilRun())
            {
                // Passing null for the farm file removes DM_SHAREPOINT_FARM from PageUtil's
                // environment.
                string output = run.Run(null, "-d", "-l", page.PageUrl);
                Assert.Contains("Running Page Load Diagnostics for URL: " + page.PageUrl, output);
                Assert.Contains("============= Response Headers ======================", output);
                Assert.Contains("Content-Type = text/html", output);
                Assert.Contains("Bytes Received: ", output);
                Assert.Contains("<span id=\"welcomeLabel\">Welcome to the component analysis example page.</span>", output);
            }
        }

        [Fact]
        public void WithBothOptionsOnlyLoadDiagnosticsRun()
        {
            using (var run = new PageUtilRun())
            {
                string output = run.Run(null, "-d", "-c", page.PageUrl, "-l", page.PageUrl);
                Assert.Contains("Running Page Load Diagnostics", output);
                Assert.DoesNotContain("Running Component Analysis Diagnostics", output);
            }
        }

        [Fact]
        public void ComponentDiagnosticsPrintAnalyzerXmlPrettyPrinted()
        {
            using (var run = new PageUtilRun())
            {
                string output = run.Run(null, "-d", "-c", page.PageUrl);
                Assert.Contains("Content-Type = text/xml", output);
                // The marker is 54 characters long, so adding 54 to its index starts the text just
                // after it.
                string xml = output.Substring(output.IndexOf("============= Response XML Content ===================") + 54).Trim();
                // A newline followed by two spaces before ISPdmLogging shows that the XML was
                // indented rather than printed on one line.
                Assert.Contains("\n  <ISPdmLogging>", xml);
                var doc = new XmlDocument();
                // Parsing starts at the PerformanceData element, so any declaration or text before
                // it is skipped.
                doc.LoadXml(xml.Substring(xml.IndexOf("<PerformanceData")));
                Assert.Equal("PerformanceData", doc.DocumentElement.Name);
                // Mono's CredentialCache refuses default credentials for NTLM, so the analyzer's own
                // page load stops there and its answer carries that logged error.
                Assert.Contains("Error loading page: " + page.PageUrl, doc.SelectSingleNode("/PerformanceData/ISPdmLogging/Message").InnerText);
            }
        }

        [Fact]
        public void AnalysisTableListsWebControlsAndLeavesOutHtmlLiteralAndAnalyzerControls()
        {
            // ideraspdmact=true together with table=true asks the page for the analysis table
            // instead of its normal markup.
            string table = ExamplePageFixture.Get(page.PageUrl + "?ideraspdmact=true&table=true");
            // The table has five rows, one for each control listed next, and the analyzer's own
            // control is left out.
            Assert.StartsWith("<span> Total Rows =5  </span>", table);
            foreach (var id in new[] { "welcomeLabel", "searchPanel", "searchBox", "searchButton", "linkList" })
                Assert.Contains("<TD style='word-wrap:break-word;'>" + id + "</TD>", table);
            Assert.DoesNotContain("performanceAnalyzer", table);
        }

        [Fact]
        public void QueryWithoutAnalysisRequestRendersThePage()
        {
            // table=true alone, without ideraspdmact=true, leaves the page rendering as usual.
            string html = ExamplePageFixture.Get(page.PageUrl + "?table=true");
            Assert.Contains("<span id=\"welcomeLabel\">", html);
            Assert.DoesNotContain("Total Rows", html);
        }
    }
}
