// Part of the Microsoft.SharePoint stand-in: reads the farm description file that makes the
// in-memory farm. The run names the file in the environment variable DM_SHAREPOINT_FARM:
//
// <Farm id="guid" name="SharePoint_Config">
//   <Server name="WFE1" role="WebFrontEnd"><WebService /></Server>
//   <Server name="SQL1" address="sql1.contoso.local" role="Invalid">
//     <DatabaseService default="true">
//       <ContentDatabase name="WSS_Content" webApplication="SharePoint - 80" />
//     </DatabaseService>
//   </Server>
//   <WebApplication id="guid" name="SharePoint - 80">
//     <Policy userName="i:0#.w|CONTOSO\spadmin" />       (the web application's user policies: Policies)
//     <Site url="http://host">
//       <Web title="Home" id="guid">                       (the site's root web; url defaults to the site's)
//         <User loginName="CONTOSO\alice" />               (the web's users: SiteUsers)
//         <List title="Documents" defaultViewUrl="/Shared Documents/Forms/AllItems.aspx" />
//         <Web url="http://host/team" title="Team"> ... </Web>
//       </Web>
//     </Site>
//   </WebApplication>
// </Farm>
//
// A list's defaultViewUrl is returned as given: absolute, or relative to its site collection's URL.
// An id left out is derived from the object's name (or URL), so it stays the same from run to run.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    internal static partial class FarmDescription
    {
        /// <summary>
        /// Load builds the farm in a fixed order: web applications with their policies, sites and
        /// webs come first, then servers. That order lets a ContentDatabase's webApplication
        /// attribute be matched, by name or id, against applications already loaded. One unnamed
        /// SPWebService is added last. Init, Required and IdFor serve every element: a missing name
        /// falls back to the given default or fails, and a missing id becomes the MD5 hash of the
        /// element name and object name, so a Server named WFE1 hashes "Server/WFE1". The first
        /// DatabaseService found becomes the default instance unless a later one sets
        /// default="true", and the last such one wins.
        /// </summary>
        public const string EnvironmentVariable = "DM_SHAREPOINT_FARM";

        public static SPFarm Load(string path)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            XmlElement root = doc.DocumentElement;
            if (root.Name != "Farm")
                throw new InvalidOperationException("Invalid farm description " + path + ": the root element must be Farm.");

            var farm = new SPFarm();
            Init(farm, farm, root, "SharePoint_Config");

            foreach (XmlElement appElement in root.SelectNodes("WebApplication"))
            {
                var webApplication = new SPWebApplication();
                Init(webApplication, farm, appElement, null);
                foreach (XmlElement policyElement in appElement.SelectNodes("Policy"))
                    webApplication.Policies.Add(new SPPolicy { UserName = Required(policyElement, "userName") });
                foreach (XmlElement siteElement in appElement.SelectNodes("Site"))
                {
                    var site = new SPSite { Url = Required(siteElement, "url"), WebApplication = webApplication };
                    site.ID = IdFor("Site/" + site.Url);
                    XmlElement rootWebElement = siteElement.SelectSingleNode("Web") as XmlElement;
                    site.RootWeb = LoadWeb(rootWebElement ?? siteElement, site, site.Url);
                    webApplication.Sites.Add(site);
                }
                farm.WebApplications.Add(webApplication);
            }

            var webService = new SPWebService { Name = string.Empty, Farm = farm, Id = IdFor(farm.Id + "/SPWebService") };
            foreach (XmlElement serverElement in root.SelectNodes("Server"))
            {
                var server = new SPServer { Address = serverElement.GetAttribute("address") };
                Init(server, farm, serverElement, null);
                if (server.Address.Length == 0)
                    server.Address = server.Name;
                string role = serverElement.GetAttribute("role");
                server.Role = role.Length == 0 ? SPServerRole.WebFrontEnd : (SPServerRole)Enum.Parse(typeof(SPServerRole), role, true);

                foreach (XmlElement element in serverElement.ChildNodes.OfElements())
                {
                    if (element.Name == "WebService")
                    {
                        server.ServiceInstances.Add(new SPWebServiceInstance { Server = server, Farm = farm, Name = string.Empty, Id = IdFor(server.Id + "/WebService") });
                    }
                    else if (element.Name == "DatabaseService")
                    {
                        var instance = new SPDatabaseServiceInstance { Server = server, Farm = farm, Name = element.GetAttribute("name"), Id = IdFor(server.Id + "/DatabaseService/" + element.GetAttribute("name")) };
                        foreach (XmlElement dbElement in element.SelectNodes("ContentDatabase"))
                        {
                            var db = new SPContentDatabase();
                            Init(db, farm, dbElement, null);
                            string appName = Required(dbElement, "webApplication");
                            db.WebApplication = farm.WebApplications.Find(a => a.Name == appName || a.Id.ToString() == appName);
                            if (db.WebApplication == null)
                                throw new InvalidOperationException("Invalid farm description " + path + ": no web application " + appName + ".");
                            instance.Databases.Add(db);
                        }
                        if (webService.DefaultDatabaseInstance == null || element.GetAttribute("default") == "true")
                            webService.DefaultDatabaseInstance = instance;
                        server.ServiceInstances.Add(instance);
                    }
                }
                farm.Servers.Add(server);
            }
            farm.Services.Add(webService);
            return farm;
        }

        private static SPWeb LoadWeb(XmlElement element, SPSite site, string defaultUrl)
        {
            string url = element.Name == "Web" && element.HasAttribute("url") ? element.GetAttribute("url") : defaultUrl;
            var web = new SPWeb { Url = url, Title = element.GetAttribute("title"), Site = site };
            web.ID = element.HasAttribute("id") ? new Guid(element.GetAttribute("id")) : IdFor(url);
            foreach (XmlElement userElement in element.SelectNodes("User"))
                web.SiteUsers.Add(new SPUser { LoginName = Required(userElement, "loginName") });
            foreach (XmlElement listElement in element.SelectNodes("List"))
                web.Lists.Add(new SPList { Title = listElement.GetAttribute("title"), DefaultViewUrl = Required(listElement, "defaultViewUrl") });
            if (element.Name == "Web")
                foreach (XmlElement child in element.SelectNodes("Web"))
                    web.Webs.Add(LoadWeb(child, site, Required(child, "url")));
            return web;
        }

        private static void Init(SPPersistedObject obj, SPFarm farm, XmlElement element, string defaultName)
        {
            obj.Farm = farm;
            obj.Name = element.HasAttribute("name") ? element.GetAttribute("name") : (defaultName ?? Required(element, "name"));
            obj.Id = element.HasAttribute("id") ? new Guid(element.GetAttribute("id")) : IdFor(element.Name + "/" + obj.Name);
        }

        private static string Required(XmlElement element, string attribute)
        {
            if (!element.HasAttribute(attribute))
                throw new InvalidOperationException("Invalid farm description: " + element.Name + " needs the attribute " + attribute + ".");
            return element.GetAttribute(attribute);
        }

        private static Guid IdFor(string key)
        {
            using (var md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(key)));
        }

        private static System.Collections.Generic.IEnumerable<XmlElement> OfElements(this XmlNodeList nodes)
        {
            foreach (XmlNode node in nodes)
                if (node is XmlElement)
                    yield return (XmlElement)node;
        }
    }
}
