/*
 * Describes a tenant as a MonitorEntity with type code 14. It holds its services and web
 * applications, both set to empty lists in the constructor, plus an Active flag, a root URL and
 * version strings. It follows Farm's layout, with Services in place of Servers and RootURL in
 * place of the farm's admin and configuration-database fields.
 */
using System.Collections.Generic;
using Brabefen.Cloud.Monitor.Entities;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Brabefen.Cloud.Monitor.Entities
{
    [DataContract]
    public class O365Tenant : MonitorEntity
    {
        public O365Tenant()
        {
            EntityType = 14;
            Services = new List<Service>();
            WebApplications = new List<WebApplication>();
        }

        [DataMember]
        public ICollection<Service> Services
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

        /// <summary>
        /// Active is a separate flag from the inherited IsActive, and nothing here keeps the two in
        /// step.
        /// </summary>
        [DataMember]
        public bool Active
        {
            get;
            set;
        }

        [DataMember]
        public string RootURL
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
        public string FarmNameFriendly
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
