/*
 * Tests Helper's user token, version compatibility rule, relative paths, connection-check messages
 * and current-user lookup, each inside a request by the test user to a freshly loaded farm. The
 * Rows fixture is requested only so xUnit fills the repository once before the class's first test.
 * The constructor ignores it. Connect writes the server and port into the root web's property bag,
 * expects the check to fail, and returns the heading and description for the assertions. Dispose
 * clears the request so that later tests start without a user.
 */
using System;
using System.Configuration;
using Microsoft.SharePoint;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service;
using ObviRo.Utility;
using System.Web;
using Xunit;

namespace WebParts.Tests
{
    /// <summary>ObviRo.Utility.Helper's rules and its connection check in a request to the stand-in farm.</summary>
    public class HelperTests : IClassFixture<Rows>, IDisposable
    {
        public HelperTests(Rows rows)
        {
            Farm.NewFarm();
            Farm.Request(@"CONTOSO\alice");
        }

        public void Dispose()
        {
            HttpContext.Current = null;
        }

        /// <summary>
        /// The web is read through SPContext on every access, so it follows whichever request
        /// Farm.Request set last.
        /// </summary>
        private static SPWeb Web
        {
            get { return SPContext.Current.Site.RootWeb; }
        }

        private static string[] Connect(string server, string port)
        {
            // A null argument leaves the property unset, which tests a missing setting; an empty
            // string is written as given.
            if (server != null) Web.AllProperties["ideraspdm_cs_server"] = server;
            if (port != null) Web.AllProperties["ideraspdm_cs_port"] = port;
            string heading, description;
            // Every caller expects the check to fail. The two out values are the heading and the
            // description shown to the user.
            Assert.False(Helper.ConnectToCollectionService(out heading, out description));
            return new[] { heading, description };
        }

        [Fact]
        public void TheUsersTokenIsTheLoginEncryptedWithTheFarmsIdAndTheServiceOpensIt()
        {
            string token = Helper.GetUserAccountEncrypted();
            // The token is the login encrypted with the farm's Id, and the service side must
            // accept it without throwing.
            Assert.Equal(Helper.Encrypt(@"CONTOSO\alice", true, Farm.Id), token);
            new CoreWebService().CheckUserAccess(token);
            // The same login encrypted under the second farm's SPID gives a different token, so
            // the farm id acts as the key.
            Assert.NotEqual(token, Helper.Encrypt(@"CONTOSO\alice", true, Rows.OtherFarmSPID));
        }

        [Fact]
        public void VersionsMustMatchInMajorAndMinorUnlessCheckingIsSkipped()
        {
            string error;
            Assert.True(Helper.AreClientAndServerCompatible("1.0.7.3", "1.0", "cs1", out error));
            Assert.Equal("", error);
            // 1.1 against 1.0 fails on the minor part. The message names the server and lists both
            // versions, with the console's version padded to 1.0.0.0.
            Assert.False(Helper.AreClientAndServerCompatible("1.1.0.0", "1.0", "cs1", out error));
            Assert.Contains("Collection Service on cs1", error);
            Assert.Contains("Collection Service version: 1.1.0.0\r\nManagement Console version: 1.0.0.0", error);
            Assert.False(Helper.AreClientAndServerCompatible(null, "1.0", "cs1", out error));

            // The settings class is reached by reflection through its static Default property. The
            // flag is changed in memory and reset in finally, so other tests still get version
            // checking.
            var settings = (ApplicationSettingsBase)typeof(Helper).Assembly.GetType("ObviRo.Utility.Properties.Settings").GetProperty("Default").GetValue(null);
            settings["SkipVersionChecking"] = true;
            try
            {
                // With checking skipped, even a major mismatch such as 2.0 against 1.0 counts as
                // compatible.
                Assert.True(Helper.AreClientAndServerCompatible("2.0.0.0", "1.0", "cs1", out error));
            }
            finally
            {
                settings["SkipVersionChecking"] = false;
            }
        }

        [Fact]
        public void RelativePathsArePrefixedWithTheSiteCollection()
        {
            // A root site collection adds no prefix, while /sites/dm is put in front of the
            // layouts path.
            Assert.Equal("/_Layouts/15/AboutUs.aspx", Helper.getRelativePath("/", "/_Layouts/15/AboutUs.aspx"));
            Assert.Equal("/sites/dm/_Layouts/15/AboutUs.aspx", Helper.getRelativePath("/sites/dm", "/_Layouts/15/AboutUs.aspx"));
            Assert.Equal("/", SPContext.Current.Site.ServerRelativeUrl);
        }

        [Fact]
        public void WithoutAServerTheCheckWelcomesTheUser()
        {
            // With no server set, the check shows a welcome message instead of a connection error.
            string[] shown = Connect(null, null);
            Assert.Equal("Welcome to Diagnostic Manager!", shown[0]);
            Assert.StartsWith("To get started", shown[1]);
            // An empty server name counts as no server, even when a port is given.
            Assert.Equal("Welcome to Diagnostic Manager!", Connect("", "5292")[0]);
        }

        [Fact]
        public void PortZeroIsRefusedByTheProxysOwnCheck()
        {
            // Port 0 is rejected before any connection attempt, but the heading still names the
            // server.
            string[] shown = Connect("localhost", "0");
            Assert.Equal("Unable to connect to the Collection Service on localhost", shown[0]);
            Assert.EndsWith("Error: The port number for connecting to the Melretro SharePoint Diagnostic Manager service is invalid.", shown[1]);
        }

        [Fact]
        public void WhereTheChannelCantBeOpenedTheCheckShowsTheConnectionError()
        {
            // On Mono the proxy's secure TcpChannel is refused; on Windows nothing listens on this port.
            string[] shown = Connect("localhost", Farm.FreePort().ToString());
            // The description starts with the fixed advice text, then a blank line and "Error: "
            // followed by the underlying error.
            Assert.Equal("Unable to connect to the Collection Service on localhost", shown[0]);
            Assert.StartsWith("Unable to connect to the Collection Service. Make sure that you have specified the computer correctly", shown[1]);
            Assert.Contains("\r\n\r\nError: ", shown[1]);
        }

        [Fact]
        public void TheSystemAccountIsTheUserTheSiteUsersOrPoliciesGiveAndRefusedWhereNeitherDoes()
        {
            // Forms authentication resolves to the site user's claims login; the default NTLM
            // resolves to the lowercase login from the web application policy; Basic matches
            // neither and throws with the message checked below.
            Farm.Request(@"SHAREPOINT\system", "Forms");
            Assert.Equal(@"i:0#.f|forms|sharepoint\system", Helper.GetCurrentUserName());
            Farm.Request(@"SHAREPOINT\system");
            Assert.Equal(@"sharepoint\system", Helper.GetCurrentUserName());
            Farm.Request(@"SHAREPOINT\system", "Basic");
            var e = Assert.Throws<SPException>(() => Helper.GetCurrentUserName());
            Assert.Equal("The user is not part of the Site Collection users or the Web Application policies.", e.Message);
        }
    }
}
