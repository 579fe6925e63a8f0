using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Brabefen.Cloud.Monitor.Entities.Metrics
{
    /// <summary>
    /// One entry of an application's metric catalog; alert subscriptions refer to it by
    /// MetricCatalogId.
    /// </summary>
    [DataContract]
    public class Metric : Monitor
    {
        [Key, DataMember]
        public Guid MetricCatalogId { get; set; }
        [DataMember]
        public Guid AppId { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public MetricType Type { get; set; }
        [DataMember]
        public MetricQualityOfService QualityOfService { get; set; }
    }
}
