/*
 * Serves as the base record for the entity classes. It gives each entity a key, application and
 * connection ids, a name, an integer type code, an active flag, a heartbeat, an owner id and a
 * natural key, plus collections of memberships, attribute values, attributes and children.
 * Subclasses set their own EntityType in their constructors after this one runs. The type code
 * therefore stays 0 only for a bare MonitorEntity.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Collections.Generic;
using Brabefen.Cloud.Monitor.Interfaces;

namespace Brabefen.Cloud.Monitor.Entities
{
    [DataContract]
    public class MonitorEntity : Monitor, IMonitorEntity
    {
        /// <summary>
        /// Data-contract deserialization does not run constructors, so these defaults apply only to
        /// objects built with new. Deserialized lists stay null unless the data carries them.
        /// </summary>
        public MonitorEntity()
        {
            // A fresh Guid on each construction keeps new objects from sharing a key. Assigning
            // EntityId afterwards replaces it.
            EntityId = Guid.NewGuid();
            EntityMemberships = new List<EntityMembership>();
            AttributeValues = new List<AttributeValue>();
            Children = new List<MonitorEntity>();
            EntityAttributes = new List<Attribute>();
        }
        [Key, DataMember]
        public Guid EntityId { get; set; }
        [DataMember]
        public Guid AppId { get; set; }
        [DataMember]
        public Guid ConnectionId { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public int EntityType { get; set; }
        [DataMember]
        public bool IsActive { get; set; }
        [DataMember]
        public DateTime HeartBeat { get; set; }
        [DataMember]
        public Guid Owner { get; set; }
        [DataMember]
        public string NaturalKey { get; set; }

        [DataMember]
        public ICollection<EntityMembership> EntityMemberships { get; set; }
        [DataMember]
        public ICollection<AttributeValue> AttributeValues { get; set; }
        [DataMember]
        public ICollection<Attribute> EntityAttributes { get; set; }
        [DataMember]
        public virtual Application Application { get; set; }
        [DataMember]
        public List<MonitorEntity> Children { get; set; }
        /// <summary>
        /// hasChildren is stored, not computed from Children, so the two can disagree.
        /// </summary>
        [DataMember]
        public bool hasChildren { get; set; }
    }
}
