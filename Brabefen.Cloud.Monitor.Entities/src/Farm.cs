/*
 * Describes a farm as a MonitorEntity with type code 2 that holds its servers, web applications,
 * and configuration-database and version details as plain strings and flags. The base constructor
 * runs first, so a new Farm already has a fresh EntityId and empty base lists before it gets empty
 * Servers and WebApplications lists. Server keeps its own Farms collection, so a farm and its
 * servers can refer to each other.
 */
using System.Collections.Generic;
using Brabefen.Cloud.Monitor.Entities;
using System.Runtime.Serialization;

namespace Brabefen.Cloud.Monitor.Entities
{
    [DataContract]
    public class Farm : MonitorEntity
    {
        public Farm()
        {
            EntityType = 2;
            Servers = new List<Server>();
            WebApplications = new List<WebApplication>();
        }

        /// <summary>
        /// Nothing here keeps this list in step with Server.Farms, so adding a server here does not
        /// add this farm to that server's Farms.
        /// </summary>
        [DataMember]
        public ICollection<Server> Servers
        {
            get;
            set;
        }
      
        [DataMember]
        public ICollection<WebApplication> WebApplications
        {
            get;
            set;
        }

        [DataMember]
        public int FarmType
        {
            get;
            set;
        }

        /// <summary>
        /// Active is a separate flag from the inherited IsActive, and the two are not linked here.
        /// </summary>
        [DataMember]
        public bool Active
        {
            get;
            set;
        }

        [DataMember]
        public string TopologyServerName
        {
            get;
            set;
        }

        [DataMember]
        public string CentralAdminURL
        {
            get;
            set;
        }

        [DataMember]
        public string SPVersion
        {
            get;
            set;
        }

        [DataMember]
        public string ConfigDBPhysicalMachine
        {
            get;
            set;
        }
        [DataMember]
        public string ConfigDBName
        {
            get;
            set;
        }

        [DataMember]
        public string FarmNameFriendly
        {
            get;
            set;
        }

        [DataMember]
        public string SPID
        {
            get;
            set;
        }


        [DataMember]
        public bool ConfigDBIsClustered
        {
            get;
            set;
        }

        [DataMember]
        public string ConfigDBClusterName
        {
            get;
            set;
        }

        [DataMember]
        public string SPProduct
        {
            get;
            set;
        }
        [DataMember]
        public string SPBuild
        {
            get;
            set;
        }
    }
}
