/*
 * Holds one catalog entry for a service: names, URL, target environment, type, tenant and version
 * as strings, plus an active flag. Unlike the entity classes, it derives from nothing and has no
 * Key property, so it carries no id of its own.
 */
using System;
using System.Runtime.Serialization;

namespace Brabefen.Cloud.Monitor.Entities
{
    [DataContract]
    public class ServiceCatalog
    {
        [DataMember]
        public string Name
        {
            get;
            set;
        }
        [DataMember]
        public string DisplayName
        {
            get;
            set;
        }

        [DataMember]
        public string Url
        {
            get;
            set;
        }

        [DataMember]
        public string TargetEnvironment
        {
            get;
            set;
        }

        [DataMember]
        public bool IsActive
        {
            get;
            set;
        }

        [DataMember]
        public string Type
        {
            get;
            set;
        }
     
        [DataMember]
        public string Tenant
        {
            get;
            set;
        }

        [DataMember]
        public string ServiceVersion
        {
            get;
            set;
        }
    }
}
