/*
 * Stores one key/value setting for a tenant, grouped by SubSet, with the value kept as a string
 * alongside Encrypted and Enabled flags. TenantId and the MonitorTenant property both point to the
 * owning tenant, and MonitorTenant.Settings holds these settings from the tenant's side.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Brabefen.Cloud.Monitor.Entities
{
    [DataContract]
    public class TenantSetting : Monitor
    {
        [Key]
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public Guid TenantId { get; set; }
        [DataMember]
        public string SubSet { get; set; }
        [DataMember]
        public string AttributeKey { get; set; }
        [DataMember]
        public string AttributeValue { get; set; }
        /// <summary>
        /// Encrypted only records a state; nothing in this class encrypts or decrypts
        /// AttributeValue.
        /// </summary>
        [DataMember]
        public bool Encrypted { get; set; }
        [DataMember]
        public bool Enabled { get; set; }
        [DataMember]
        public virtual MonitorTenant MonitorTenant { get; set; }
    }
}
