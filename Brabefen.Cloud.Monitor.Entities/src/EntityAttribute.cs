/*
 * Defines one attribute slot for an entity type within an application. It is keyed by AttributeId,
 * tied to an EntityTypeId and an AppId, names the property and its type as strings, and flags
 * whether the attribute is comparable.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Brabefen.Cloud.Monitor.Entities
{
    [DataContract]
    public class EntityAttribute : Monitor
    {
        public EntityAttribute()
        {

        }

        [Key, DataMember]
        public Guid AttributeId { get; set; }
        [DataMember]
        public int EntityTypeId { get; set; }
        [DataMember]
        public bool IsComparable { get; set; }
        [DataMember]
        public string PropertyName { get; set; }
        [DataMember]
        public string AttributeType { get; set; }
        [DataMember]
        public Guid AppId { get; set; }
    }
}
