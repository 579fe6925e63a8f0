/*
 * Names one entity type by an integer id and a text label. It collects MonitorEntity objects in
 * Entities, which the constructor starts as an empty list. The id is an int, the same kind of
 * value the entity subclass constructors store in MonitorEntity.EntityType.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Brabefen.Cloud.Monitor.Entities
{
    [DataContract]
    public class EntityType : Monitor
    {
        public EntityType()
        {
            Entities = new List<MonitorEntity>();
        }
        [Key, DataMember]
        public int EntityTypeId { get; set; }
        [DataMember]
        public string Type { get; set; }
        [DataMember]
        public virtual ICollection<MonitorEntity> Entities { get; set; }
    }
}
