// Stand-in for Microsoft.SharePoint's SPContext and SPSecurity (Microsoft.SharePoint.dll is not
// served here). The context of an ASP.NET request is the web of the in-memory farm whose URL is the
// longest prefix of the request URL; outside a request there is no context.
using System;
using System.Web;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPContext
    {
        private const string ItemKey = "Microsoft.SharePoint.SPContext";

        public SPWeb Web { get; private set; }

        public SPSite Site
        {
            get { return Web == null ? null : Web.Site; }
        }

        public static SPContext Current
        {
            get
            {
                HttpContext http = HttpContext.Current;
                if (http == null)
                    return null;
                SPContext context = http.Items[ItemKey] as SPContext;
                if (context == null)
                {
                    context = new SPContext { Web = FindWeb(SPFarm.Local, http.Request.Url) };
                    http.Items[ItemKey] = context;
                }
                return context;
            }
        }

        /// <summary>The farm's web whose URL is the longest prefix of url (at a path boundary); null when none is.</summary>
        internal static SPWeb FindWeb(SPFarm farm, Uri url)
        {
            if (farm == null || url == null)
                return null;
            string target = url.GetLeftPart(UriPartial.Path);
            SPWeb best = null;
            foreach (SPWebApplication webApplication in farm.WebApplications)
                foreach (SPSite site in webApplication.Sites)
                    best = FindWeb(site.RootWeb, target, best);
            return best;
        }

        private static SPWeb FindWeb(SPWeb web, string target, SPWeb best)
        {
            string prefix = web.Url.TrimEnd('/');
            if (target.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                && (target.Length == prefix.Length || target[prefix.Length] == '/')
                && (best == null || prefix.Length > best.Url.TrimEnd('/').Length))
                best = web;
            foreach (SPWeb child in web.Webs)
                best = FindWeb(child, target, best);
            return best;
        }
    }

    public static partial class SPSecurity
    {
        public delegate void CodeToRunElevated();

        /// <summary>There is no other account to switch to here: the code runs as the process's own.</summary>
        public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode)
        {
            secureCode();
        }
    }
}
