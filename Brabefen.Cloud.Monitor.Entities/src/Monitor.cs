using System;
using System.Runtime.Serialization;
using Brabefen.Cloud.Monitor.Interfaces;

namespace Brabefen.Cloud.Monitor.Entities
{
    /// <summary>
    /// Base of every stored monitor item: the audit fields and the tenant it belongs to.
    /// </summary>
    [DataContract]
    public class Monitor : IMonitor
    {
        public Monitor()
        {
        }

        [DataMember]
        public DateTime? Created { get; set; }
        [DataMember]
        public DateTime? LastModified { get; set; }
        [DataMember]
        public string Tenant { get; set; }
        [DataMember]
        public Guid CreatedBy { get; set; }
        [DataMember]
        public Guid ModifiedBy { get; set; }
    }
}
