/*
 * Holds one application record with its key, name, active flag and two lists of related objects.
 * The constructor sets both lists to empty lists, so callers can add to them without a null check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Brabefen.Cloud.Monitor.Entities.Metrics;

namespace Brabefen.Cloud.Monitor.Entities
{
    [DataContract]
    public class Application : Monitor
    {
        public Application()
        {
            Entities = new List<MonitorEntity>();
            MetricCatalogs = new List<Metric>();
        }

        [DataMember]
        public string Name { get; set; }
        [Key, DataMember]
        public Guid AppId { get; set; }
        [DataMember]
        public bool IsActive { get; set; }
        [DataMember]
        public List<MonitorEntity> Entities { get; set; }
        [DataMember]
        public ICollection<Metric> MetricCatalogs { get; set; }
    }
}
