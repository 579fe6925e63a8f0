/*
 * Holds a tenant by Id and Name together with its TenantSetting entries, which the constructor
 * starts as an empty list. Each TenantSetting points back through TenantId and its MonitorTenant
 * property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Brabefen.Cloud.Monitor.Entities
{
    [DataContract]
    public class MonitorTenant : Monitor
    {
        public MonitorTenant()
        {
            Settings = new List<TenantSetting>();
        }
        [Key]
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public ICollection<TenantSetting> Settings { get; set; }
    }
}
