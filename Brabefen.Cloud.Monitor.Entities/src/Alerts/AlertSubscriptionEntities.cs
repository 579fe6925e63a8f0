/*
 * Two serializable Monitor entities describe alert subscriptions: AlertSubscription ties a user to
 * a metric catalog entry, and SubscriptionSetting refers back to one subscription by
 * AlertSubscriptionId to hold that user's delivery method.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Brabefen.Cloud.Monitor.Entities;
using Brabefen.Cloud.Monitor.Entities.Metrics;

namespace Brabefen.Cloud.Monitor.Entities.Alerts
{
    [DataContract]
    public class AlertSubscription : Monitor
    {
        public AlertSubscription() : base() { }

        /// <summary>
        /// The Key attribute marks this Guid as the entity's primary key.
        /// </summary>
        [Key]
        [DataMember]
        public Guid AlertSubscriptionId { get; set; }

        [DataMember]
        public Guid MetricCatalogId { get; set; }

        [DataMember]
        public Guid UserId { get; set; }
    }

    [DataContract]
    public class SubscriptionSetting : Monitor
    {
        public SubscriptionSetting() : base() { }

        [Key]
        [DataMember]
        public Guid SubscriptionSettingId { get; set; }

        /// <summary>
        /// This is a reference by value only; no navigation property loads the subscription itself.
        /// </summary>
        [DataMember]
        public Guid AlertSubscriptionId { get; set; }

        [DataMember]
        public Guid UserId { get; set; }

        //The delivery method for this subscriptions respective method
        [DataMember]
        public int NotificationType { get; set; }
    }
}
