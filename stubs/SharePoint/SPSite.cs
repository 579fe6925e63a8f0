// Stand-in for Microsoft.SharePoint's site objects (SPSite, SPWeb, SPList; Microsoft.SharePoint.dll
// is not served here): site collections, webs and lists of the in-memory farm.
using System;
using System.Collections.Generic;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public partial class SPSite : IDisposable
    {
        public string Url { get; internal set; }
        public SPWeb RootWeb { get; internal set; }
        public SPWebApplication WebApplication { get; internal set; }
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
