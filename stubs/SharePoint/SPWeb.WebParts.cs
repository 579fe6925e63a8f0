// Part of the Microsoft.SharePoint stand-in (Microsoft.SharePoint.dll is not served here): what the
// web parts (ObviRo.WebParts, ObviRo.Utility) call on sites, webs and users. A web's property bag
// lives with the in-memory farm for the life of the process; Properties and AllProperties are two
// views of the same values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;

namespace Microsoft.SharePoint
{
    public partial class SPSite
    {
        /// <summary>The site collection's path on its host, "/" for a root site collection.</summary>
        public string ServerRelativeUrl
        {
            get { return new Uri(Url).AbsolutePath; }
        }
    }

    public partial class SPWeb
    {
        internal SPPropertyBag properties;

        public SPPropertyBag Properties
        {
            get { return properties ?? (properties = new SPPropertyBag()); }
        }

        public Hashtable AllProperties
        {
            get { return Properties.All; }
        }

        public bool AllowUnsafeUpdates { get; set; }

        public SPUserCollection SiteUsers { get; } = new SPUserCollection();

        /// <summary>The signed-in user of the current request; null for an anonymous request.</summary>
        public SPUser CurrentUser
        {
            get
            {
                HttpContext http = HttpContext.Current;
                if (http == null || http.User == null || !http.User.Identity.IsAuthenticated)
                    return null;
                return new SPUser { LoginName = http.User.Identity.Name };
            }
        }

        public void AddProperty(object key, object value)
        {
            AllProperties[key] = value;
        }

        /// <summary>The in-memory farm already holds every change: there is no database to write to.</summary>
        public void Update()
        {
        }
    }

    /// <summary>The web's string properties; writes reach AllProperties too.</summary>
    public partial class SPPropertyBag : StringDictionary
    {
        internal readonly PropertyTable All;

        public SPPropertyBag()
        {
            All = new PropertyTable(this);
        }

        public new string this[string key]
        {
            get { return base[key]; }
            set
            {
                base[key] = value;
                All.SetOwn(key, value);
            }
        }

        /// <summary>The in-memory farm already holds every change: there is no database to write to.</summary>
        public void Update()
        {
        }

        internal void SetOwn(string key, string value)
        {
            base[key] = value;
        }

        /// <summary>AllProperties: any value by key; writes reach the property bag as text.</summary>
        internal class PropertyTable : Hashtable
        {
            private readonly SPPropertyBag bag;

            public PropertyTable(SPPropertyBag bag)
            {
                this.bag = bag;
            }

            public override object this[object key]
            {
                get { return base[key]; }
                set
                {
                    base[key] = value;
                    bag.SetOwn(key.ToString(), value == null ? null : value.ToString());
                }
            }

            public override void Add(object key, object value)
            {
                base.Add(key, value);
                bag.SetOwn(key.ToString(), value == null ? null : value.ToString());
            }

            internal void SetOwn(string key, object value)
            {
                base[key] = value;
            }
        }
    }

    public partial class SPUser
    {
        public string LoginName { get; internal set; }
    }

    public partial class SPUserCollection : List<SPUser>
    {
        public SPUser this[string loginName]
        {
            get
            {
                SPUser user = Find(u => string.Equals(u.LoginName, loginName, StringComparison.OrdinalIgnoreCase));
                if (user == null)
                    throw new SPException("User cannot be found.");
                return user;
            }
        }
    }

    public partial class SPException : Exception
    {
        public SPException(string message) : base(message)
        {
        }
    }
}
