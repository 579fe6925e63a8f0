// Stand-in for Microsoft.SharePoint's site objects (SPSite, SPWeb, SPList; Microsoft.SharePoint.dll
// is not served here): site collections, webs and lists of the in-memory farm.
using System;
using System.Collections.Generic;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPSite : IDisposable
    {
        public Guid ID { get; internal set; }
        public string Url { get; internal set; }
        public SPWeb RootWeb { get; internal set; }
        public SPWebApplication WebApplication { get; internal set; }
        internal bool Closed { get; private set; }

        internal SPSite()
        {
        }

        /// <summary>Opens the farm's site collection with this id again, as a new object.</summary>
        public SPSite(Guid id)
        {
            SPSite site = null;
            if (SPFarm.Local != null)
                foreach (SPWebApplication webApplication in SPFarm.Local.WebApplications)
                    foreach (SPSite candidate in webApplication.Sites)
                        if (candidate.ID == id)
                            site = candidate;
            if (site == null)
                throw new System.IO.FileNotFoundException("There is no site collection with the id " + id + ".");
            ID = id;
            Url = site.Url;
            WebApplication = site.WebApplication;
            RootWeb = site.RootWeb;
        }

        /// <summary>A new object for the web with this id in the site collection; it shares the web's properties.</summary>
        public SPWeb OpenWeb(Guid id)
        {
            SPWeb web = Find(RootWeb, id);
            if (web == null)
                throw new System.IO.FileNotFoundException("There is no web with the id " + id + ".");
            // Only the title, the URL and the property bag carry over, so the new object's Lists
            // and Webs start empty, whereas a web opened in SharePoint shows that web's own lists
            // and subwebs.
            return new SPWeb { ID = id, Title = web.Title, Url = web.Url, Site = this, properties = web.Properties };
        }

        private static SPWeb Find(SPWeb web, Guid id)
        {
            if (web.ID == id)
                return web;
            foreach (SPWeb child in web.Webs)
            {
                SPWeb found = Find(child, id);
                if (found != null)
                    return found;
            }
            return null;
        }

        public void Close()
        {
            // This only marks the object closed, whereas SharePoint's Close frees the resources
            // the site object holds.
            Closed = true;
        }

        public void Dispose()
        {
            Close();
        }
    }

    public partial class SPWeb : IDisposable
    {
        public Guid ID { get; internal set; }
        public string Title { get; internal set; }
        public string Url { get; internal set; }
        public SPSite Site { get; internal set; }
        public SPListCollection Lists { get; } = new SPListCollection();
        public SPWebCollection Webs { get; } = new SPWebCollection();
        internal bool Closed { get; private set; }

        public void Close()
        {
            Closed = true;
        }

        public void Dispose()
        {
            Close();
        }
    }

    public partial class SPList
    {
        public string Title { get; internal set; }
        public string DefaultViewUrl { get; internal set; }
    }

    public partial class SPSiteCollection : List<SPSite>
    {
    }

    public partial class SPWebCollection : List<SPWeb>
    {
    }

    public partial class SPListCollection : List<SPList>
    {
    }
}
