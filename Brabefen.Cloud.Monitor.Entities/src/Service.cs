/*
 * Describes a service as a MonitorEntity with type code 4, with text type and status values. Its
 * Features list starts empty in the constructor, and each Feature can point back to its Service.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brabefen.Cloud.Monitor.Entities
{
    [DataContract]
    public class Service : MonitorEntity
    {
        public Service()
        {
            Features = new List<Feature>();
            EntityType = 4;
        }

        [DataMember]
        public string ServiceType
        {
            get;
            set;
        }

        [DataMember]
        public ICollection<Feature> Features
        {
            get;
            set;
        }

        [DataMember]
        public string Status
        {
            get;
            set;
        }
    }
}
