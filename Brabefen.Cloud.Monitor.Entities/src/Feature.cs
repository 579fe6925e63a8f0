/*
 * Describes a feature as a MonitorEntity with type code 5, linked to its Service and carrying a
 * text Status. Service in turn holds a Features list.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Brabefen.Cloud.Monitor.Entities
{
    [DataContract]
    public class Feature : MonitorEntity
    {
        public Feature()
        {
            EntityType = 5;
        }
        [DataMember]
        public virtual Service Service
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
