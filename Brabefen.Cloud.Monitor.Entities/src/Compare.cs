/*
 * Holds a named comparison record keyed by CompareEntityId, with an active flag and an integer
 * entity type. The comparison content is kept as one string in SerializedCompare.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Brabefen.Cloud.Monitor.Entities
{
    [DataContract]
    public class Compare : Monitor
    {
        public Compare()
        {

        }

        [Key, DataMember]
        public Guid CompareEntityId { get; set; }

        [DataMember]
        public string SerializedCompare { get; set; }

        [DataMember]
        public bool IsActive { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int EntityType { get; set; }
        
    }
}
