using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Web;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace WebParts.Tests
{
    /// <summary>A new stand-in farm (one site on http://localhost:8099; a site user and a web application policy for
    /// the system account), a request to it as a given user, and where things are.</summary>
    public static class Farm
    {
        public const string Id = "5f0c7d1e-2a3b-4c5d-8e9f-0a1b2c3d4e5f";
        public const string SiteUrl = "http://localhost:8099";

        public static void NewFarm()
        {
            string path = Path.Combine(Path.GetTempPath(), "webparts-farm-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, "<Farm id=\"" + Id + "\" name=\"SharePoint_Config\"><Server name=\"WFE1\"><WebService /></Server>" +
                "<WebApplication name=\"SharePoint - 8099\"><Policy userName=\"sharepoint\\system\" /><Site url=\"" + SiteUrl + "\">" +
                "<Web title=\"Dashboard\"><User loginName=\"i:0#.f|forms|sharepoint\\system\" /></Web></Site></WebApplication></Farm>");
            Environment.SetEnvironmentVariable("DM_SHAREPOINT_FARM", path);
            Assert.NotNull(SPFarm.Local);   // loaded: the stand-in keeps it while the variable names this file
            File.Delete(path);
        }

        public static void Request(string user, string authenticationType = "NTLM")
        {
            HttpContext.Current = new HttpContext(new HttpRequest("Default.aspx", SiteUrl + "/Default.aspx", ""), new HttpResponse(TextWriter.Null))
            {
                User = new GenericPrincipal(new GenericIdentity(user, authenticationType), new string[0])
            };
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static string RepoRoot([CallerFilePath] string file = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
        }
    }
}
