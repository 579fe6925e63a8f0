/*
 * Stores one attribute value for an entity in several nullable typed slots, one per primitive
 * kind, with ids that link it to an entity and an attribute. The date slot is split in two.
 * DateTimeValueSet holds the stored DateTime and is not a DataMember. Data-contract serialization
 * therefore carries the date only through DateTimeValue.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Brabefen.Cloud.Monitor.Entities
{
    [DataContract]
    public class AttributeValue : Monitor
    {
        public AttributeValue()
        {
        }

        [Key, DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public Guid EntityId { get; set; }
        [DataMember]
        public Guid AttributeId { get; set; }
        [DataMember]
        public string StringValue { get; set; }
        /// <summary>
        /// Null or DateTime.MinValue here means no date is set. The DateTimeValue getter maps both
        /// to the minimum DateTimeOffset with a zero offset.
        /// </summary>
        public DateTime? DateTimeValueSet { get; set; }

        [DataMember]
        public DateTimeOffset DateTimeValue
        {
            // Stored as UTC. For example, 10:00 +02:00 is stored as 08:00.
            set {  DateTimeValueSet = value.UtcDateTime; }
            // SpecifyKind labels the stored value as UTC without shifting it, so a value whose
            // Kind reads back as Unspecified is not taken as local time.
            get
            {
                // The stored time is read as UTC, so 10:00 +02:00 comes back as 08:00 +00:00, the
                // same instant.
                if (DateTimeValueSet != null && DateTimeValueSet.Value != DateTime.MinValue) return new DateTimeOffset(DateTime.SpecifyKind(DateTimeValueSet.Value, DateTimeKind.Utc));
                else return new DateTimeOffset(new DateTime(), TimeSpan.Zero);
            }
        }
        [DataMember]
        public Guid? GuidValue { get; set; }
        [DataMember]
        public bool? BooleanValue { get; set; }
        [DataMember]
        public byte? ByteValue { get; set; }
        [DataMember]
        public Int16? Int16Value { get; set; }
        [DataMember]
        public Int32? Int32Value { get; set; }
        [DataMember]
        public Int64? Int64Value { get; set; }
        [DataMember]
        public decimal? DecimalValue { get; set; }
        [DataMember]
        public float? SingleValue { get; set; }
        [DataMember]
        public double? DoubleValue { get; set; }
    }
}
