/*
 * Runs the example web parts site and checks its pages over HTTP. Site starts the example's run.sh
 * under bash on a free port, with its own site folder, the build output folder and NOBUILD=1. It
 * polls until the host answers and kills the process on Dispose. The tests save a Collection
 * Service address through the CSConfiguration form, posting ASP.NET forms back with the hidden
 * fields of the freshly loaded page. They then read label text by element id to check the
 * connection errors, validators and version that each page shows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace WebParts.Tests
{
    /// <summary>The example site (examples/WebPartsPage/run.sh) served by the ASP.NET host on a free port.</summary>
    public sealed class Site : IDisposable
    {
        private readonly Process process;
        /// <summary>
        /// A unique folder passed to the script as SITE and deleted again in Dispose.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "webparts-site-" + Guid.NewGuid().ToString("N"));
        public readonly string Url;
        public readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };

        public Site()
        {
            int port = Farm.FreePort();
            Url = "http://localhost:" + port;
            var start = new ProcessStartInfo("bash", "\"" + Path.Combine(Farm.RepoRoot(), "examples", "WebPartsPage", "run.sh") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true
            };
            // Removed so that any value inherited from the test process does not reach the script.
            start.EnvironmentVariables.Remove("DM_SHAREPOINT_FARM");
            start.EnvironmentVariables["NOBUILD"] = "1";
            start.EnvironmentVariables["PORT"] = port.ToString();
            start.EnvironmentVariables["SITE"] = dir;
            // Two levels up from the test assembly's file: a CodeBase of
            // /r/bin/Debug/WebParts.Tests.dll gives /r/bin.
            start.EnvironmentVariables["BIN"] = Path.GetDirectoryName(Path.GetDirectoryName(new Uri(typeof(Site).Assembly.CodeBase).LocalPath));
            process = Process.Start(start);
            for (int i = 0; ; i++)
            {
                try
                {
                    // GetAsync does not throw on error status codes, so any HTTP answer, even 404,
                    // counts as the host being up.
                    Client.GetAsync(Url + "/web.config").Wait();
                    return;
                }
                catch (AggregateException) when (i < 60 && !process.HasExited)
                {
                    Thread.Sleep(500);
                }
            }
        }

        public string Get(string path)
        {
            // GetStringAsync fails on a non-success status, and .Result surfaces that as an
            // AggregateException.
            return Client.GetStringAsync(Url + path).Result;
        }

        /// <summary>Loads the page, then posts its form back with the given fields (a button's name and text among them).</summary>
        public string Post(string path, Dictionary<string, string> fields)
        {
            var form = new Dictionary<string, string>();
            // The pattern only matches hidden inputs whose attributes appear in the order type,
            // name, id, value; values are HTML-decoded because the page encodes them.
            foreach (Match m in Regex.Matches(Get(path), "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\""))
                form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
            // Caller fields replace hidden fields of the same name. The response body is returned
            // whatever its status.
            foreach (var field in fields)
                form[field.Key] = field.Value;
            HttpResponseMessage response = Client.PostAsync(Url + path, new FormUrlEncodedContent(form)).Result;
            return response.Content.ReadAsStringAsync().Result;
        }

        public void Dispose()
        {
            // Kill only if the process is still running, then wait so that the folder is no longer
            // in use when it is deleted.
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
            Directory.Delete(dir, true);
        }
    }

    /// <summary>The example page: the web parts, CSConfiguration and AboutUs in the ASP.NET host.</summary>
    public class ExamplePageTests : IClassFixture<Site>
    {
        private const string Configuration = "/_Layouts/15/BrabefenSPDM_Dashboard/CSConfiguration.aspx";
        private readonly Site site;

        public ExamplePageTests(Site site)
        {
            this.site = site;
        }

        private string Save(string server, string port)
        {
            // The keys are the controls' form names. Posting the button's name with its text
            // "Save" makes the postback run that button.
            return site.Post(Configuration, new Dictionary<string, string>
            {
                { "CSConfiguration1$tbCollectionServicesServer", server },
                { "CSConfiguration1$tbCollectionServicesPort", port },
                { "CSConfiguration1$bttnUpdateCS", "Save" }
            });
        }

        private static string Text(string html, string id)
        {
            // Takes the text between the element's opening tag and the next '<', HTML-decoded. An
            // element whose content starts with a tag yields an empty string, and a missing id
            // yields null.
            Match m = Regex.Match(html, "id=\"" + Regex.Escape(id) + "\"[^>]*>([^<]*)<");
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        [Fact]
        public void EachWebPartShowsItsConnectionError()
        {
            // A port that was free a moment ago has no listener, so every web part's connection
            // fails.
            Save("localhost", Farm.FreePort().ToString());
            foreach (string part in new[] { "FarmOverview", "FarmCurrentAlerts", "AlertList", "ServerList" })
            {
                // part= renders that one web part on the page by itself.
                string html = site.Get("/Default.aspx?part=" + part);
                Assert.Equal("Unable to connect to the Collection Service on localhost", Text(html, part + "_ctl00_lblErrorHeading"));
                Assert.StartsWith("Unable to connect to the Collection Service. Make sure", Text(html, part + "_ctl00_lblErrorDescription"));
                Assert.Contains("value=\"Retry\" id=\"" + part + "_ctl00_bttnRetry\"", html);
                Assert.DoesNotContain(part + "_ctl00_pnlCanConnect", html);
            }
        }

        [Fact]
        public void OnlyTheFirstFailingWebPartOfAPageShowsTheError()
        {
            Save("localhost", Farm.FreePort().ToString());
            // Without part= the whole page renders, and only the first web part to fail shows its
            // error panel.
            string html = site.Get("/Default.aspx");
            Assert.Equal("Unable to connect to the Collection Service on localhost", Text(html, "FarmOverview_ctl00_lblErrorHeading"));
            Assert.DoesNotContain("FarmCurrentAlerts_ctl00_pnlError", html);
            Assert.DoesNotContain("ServerList_ctl00_pnlError", html);
        }

        /// <summary>The validators whose messages the page shows.</summary>
        private static IEnumerable<string> Shown(string html)
        {
            // Only elements whose style is exactly "color:Red;" match; their ids end in one digit.
            foreach (Match m in Regex.Matches(html, "id=\"CSConfiguration1_(\\w+Validator\\d)\" style=\"color:Red;\">"))
                yield return m.Groups[1].Value;
        }

        [Fact]
        public void CSConfigurationSavesAGoodServerAndPortAndItsValidatorsRefuseEmptyOrNonNumericOnes()
        {
            // A valid save first; the two refused saves that follow must leave its server and port
            // in place, as the page read afterwards shows.
            Save("cs.contoso.local", "6000");
            Assert.Equal(new[] { "RequiredFieldValidator1", "RequiredFieldValidator2" }, Shown(Save("", "")));
            Assert.Equal(new[] { "RegularExpressionValidator1" }, Shown(Save("cs2.contoso.local", "abc")));
            string html = site.Get(Configuration);
            Assert.Contains("value=\"cs.contoso.local\" name=\"CSConfiguration1$tbCollectionServicesServer\"", html);
            Assert.Contains("value=\"6000\" name=\"CSConfiguration1$tbCollectionServicesPort\"", html);
            // That host cannot be reached, so the page reports "No" and names the saved server in
            // its error heading.
            Assert.Equal("No", Text(html, "CSConfiguration1_lblConnectToCollectionService"));
            Assert.Equal("Unable to connect to the Collection Service on cs.contoso.local", Text(html, "CSConfiguration1_lblErrorHeading"));
        }

        [Fact]
        public void AboutUsShowsTheProductVersion()
        {
            string html = site.Get("/_Layouts/15/AboutUs.aspx");
            // The label must match the version string that the web library itself reports.
            Assert.Equal(Brabefen.DiagnosticManager.DiagnosticManagerWeb.GetDiagnosticManagerVersionAsString(), Text(html, "lblVersion"));
            Assert.Contains("BrabefenSPDM_Dashboard/CSConfiguration.aspx", html);
        }
    }
}
