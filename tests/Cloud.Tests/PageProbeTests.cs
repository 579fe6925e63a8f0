/*
 * Drives MonitorCloudPagesFactory.ProcessPage against the server that Cloud.Start returns, which
 * serves pages registered with AddPage and records every request it receives in Requests. Each
 * test builds a MonitorPage whose PageType decides how the probe reaches the page: a plain load, a
 * sign-in that ends in a bearer token, or a load through a listed front-end address that keeps the
 * site's host name. After the call, the tests read the probe's PageLoaded, PageOutput, AccessToken
 * and Errors to check what it did.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Brabefen.Cloud.Monitor.Pages;
using Xunit;

namespace Cloud.Tests
{
    public class PageProbeTests
    {
        private const string Html = "<html><head><title>Home</title></head><body>page body</body></html>";

        [Fact]
        public void GenericWeb_LoadsTheOpenPageAndTimesIt()
        {
            using (var cloud = Cloud.Start())
            {
                cloud.AddPage("/public/home", Html);
                var page = new MonitorPage { MonitorUrl = cloud.BaseUri + "public/home", PageType = MonitorPage.PageTypes.GenericWeb };
                var probe = new MonitorCloudPagesFactory();

                // ProcessPage returns the load time and also stores it on the page, so the two
                // values must match.
                var loadTime = probe.ProcessPage(page, true);

                Assert.True(probe.PageLoaded);
                Assert.Equal(Html, probe.PageOutput);
                Assert.Equal(loadTime, page.PageLoadTime);
            }
        }

        [Fact]
        public void BrabefenCloud_FollowsTheSignInRedirect_SignsInWithItsClientId_AndLoadsWithTheToken()
        {
            using (var cloud = Cloud.Start())
            {
                // The third argument makes the page require a sign-in with the client id
                // portal-web, and the token request must carry that id.
                cloud.AddPage("/portal/dashboard", Html, "portal-web");
                var probe = new MonitorCloudPagesFactory();

                probe.ProcessPage(new MonitorPage
                {
                    MonitorUrl = cloud.BaseUri + "portal/dashboard",
                    PageType = MonitorPage.PageTypes.BrabefenCloud,
                    Username = Cloud.UserName,
                    Password = Cloud.Password
                }, true);

                Assert.Equal(Html, probe.PageOutput);
                Assert.Contains("client_id=portal-web", cloud.Requests.Single(r => r.Path == "/token").BodyText);
                // Last is used because the first request for the dashboard is the one redirected
                // to sign-in; only the repeat after sign-in carries the Authorization header.
                Assert.Equal("Bearer " + probe.AccessToken, cloud.Requests.Last(r => r.Path == "/portal/dashboard").Header("Authorization"));
            }
        }

        [Fact]
        public void BrabefenCloud_WithAWrongPassword_ReportsTheSignInError()
        {
            using (var cloud = Cloud.Start())
            {
                cloud.AddPage("/portal/dashboard", Html, "portal-web");
                var probe = new MonitorCloudPagesFactory();
                var page = new MonitorPage { MonitorUrl = cloud.BaseUri + "portal/dashboard", PageType = MonitorPage.PageTypes.BrabefenCloud, Username = Cloud.UserName, Password = "wrong" };

                // A rejected password comes back as a plain Exception whose message holds the
                // service's error code, and Errors keeps the same text.
                var error = Assert.Throws<Exception>(() => probe.ProcessPage(page, true));

                Assert.Contains("invalid_grant", error.Message);
                Assert.Equal(error.Message, probe.Errors);
                Assert.False(probe.PageLoaded);
            }
        }

        [Fact]
        public void SharePointOnPrem_LoadsThroughTheWebFrontEndWithTheSitesHostHeader()
        {
            using (var cloud = Cloud.Start())
            {
                cloud.AddPage("/sites/hr/default.aspx", Html, host: "intranet.example.test");
                var probe = new MonitorCloudPagesFactory();

                probe.ProcessPage(new MonitorPage
                {
                    MonitorUrl = "http://intranet.example.test:" + cloud.Port + "/sites/hr/default.aspx",
                    PageType = MonitorPage.PageTypes.SharePoint,
                    Username = "CONTOSO\\spmonitor",
                    Password = "pw"
                }, true, new List<string> { "127.0.0.1" });

                Assert.Equal(Html, probe.PageOutput);
                // Single proves that exactly one request was made, and the Host header keeps the
                // site's name and port rather than the address actually dialled.
                Assert.Equal("intranet.example.test:" + cloud.Port, cloud.Requests.Single().Header("Host"));
            }
        }

        [Fact]
        public void SharePointOnPrem_SiteNotOnTheWebFrontEnd_Throws()
        {
            using (var cloud = Cloud.Start())
            {
                cloud.AddPage("/sites/hr/default.aspx", Html, host: "intranet.example.test");
                var probe = new MonitorCloudPagesFactory();
                // No credentials are set here; the server has no page for this host name, so it
                // answers 404.
                var page = new MonitorPage { MonitorUrl = "http://extranet.example.test:" + cloud.Port + "/sites/hr/default.aspx", PageType = MonitorPage.PageTypes.SharePoint };

                // The WebException is not wrapped, so its Response gives the status code.
                var error = Assert.Throws<WebException>(() => probe.ProcessPage(page, true, new List<string> { "127.0.0.1" }));

                Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)error.Response).StatusCode);
            }
        }
    }
}
