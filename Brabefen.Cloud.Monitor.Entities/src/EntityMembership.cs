/*
 * Links one entity to a parent through their Guid ids and is keyed by its own EntityMembershipId.
 * MonitorEntity keeps these in its EntityMemberships collection.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Brabefen.Cloud.Monitor.Entities
{
    [DataContract]
    public class EntityMembership : Monitor
    {
        public EntityMembership()
        {

        }

        [Key, DataMember]
        public Guid EntityMembershipId { get; set; }
        [DataMember]
        public Guid ParentId { get; set; }
        [DataMember]
        public Guid EntityId { get; set; }
    }
}
