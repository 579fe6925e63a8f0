// Stand-in for Microsoft.SharePoint.Administration (Microsoft.SharePoint.dll, not served here): the
// farm's object model the page tool and the component analysis walk, held in memory. SPFarm.Local
// is loaded from the farm description file a run names (see FarmDescription.cs); with none the
// local server is not joined to a farm.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint.Administration
{
    public enum SPServerRole
    {
        Invalid = 0,
        WebFrontEnd = 1,
        Application = 2,
        SingleServer = 3
    }

    public partial class SPPersistedObject
    {
        public Guid Id { get; internal set; }
        public string Name { get; internal set; }
        public SPFarm Farm { get; internal set; }
    }

    public partial class SPFarm : SPPersistedObject
    {
        private static readonly object sync = new object();
        private static string loadedFrom;
        private static SPFarm local;

        public SPServerCollection Servers { get; } = new SPServerCollection();
        public SPServiceCollection Services { get; } = new SPServiceCollection();
        internal List<SPWebApplication> WebApplications { get; } = new List<SPWebApplication>();

        /// <summary>The farm of the description file named by DM_SHAREPOINT_FARM; null when there is none.</summary>
        public static SPFarm Local
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(FarmDescription.EnvironmentVariable);
                lock (sync)
                {
                    if (path != loadedFrom)
                    {
                        local = string.IsNullOrEmpty(path) || !System.IO.File.Exists(path) ? null : FarmDescription.Load(path);
                        loadedFrom = path;
                    }
                    return local;
                }
            }
        }

        public static bool Joined
        {
            get { return Local != null; }
        }
    }

    public partial class SPServer : SPPersistedObject
    {
        public string Address { get; internal set; }
        public SPServerRole Role { get; internal set; }
        public SPServiceInstanceCollection ServiceInstances { get; } = new SPServiceInstanceCollection();
    }

    public partial class SPServiceInstance : SPPersistedObject
    {
        public SPServer Server { get; internal set; }
    }

    public partial class SPWebServiceInstance : SPServiceInstance
    {
    }

    public partial class SPDatabaseServiceInstance : SPServiceInstance
    {
        public SPDatabaseCollection Databases { get; } = new SPDatabaseCollection();
    }

    public partial class SPDatabase : SPPersistedObject
    {
    }

    public partial class SPContentDatabase : SPDatabase
    {
        public SPWebApplication WebApplication { get; internal set; }
    }

    public partial class SPService : SPPersistedObject
    {
    }

    public partial class SPWebService : SPService
    {
        public SPDatabaseServiceInstance DefaultDatabaseInstance { get; internal set; }
    }

    public partial class SPWebApplication : SPPersistedObject
    {
        public SPSiteCollection Sites { get; } = new SPSiteCollection();
    }

    public partial class SPServerCollection : List<SPServer>
    {
    }

    public partial class SPServiceInstanceCollection : List<SPServiceInstance>
    {
    }

    public partial class SPDatabaseCollection : List<SPDatabase>
    {
    }

    public partial class SPServiceCollection : List<SPService>
    {
        /// <summary>The service of type T with the given name; the empty name picks the type's default (unnamed) service.</summary>
        public T GetValue<T>(string name) where T : SPService
        {
            return this.OfType<T>().FirstOrDefault(s => string.Equals(s.Name ?? string.Empty, name ?? string.Empty, StringComparison.OrdinalIgnoreCase));
        }
    }
}
