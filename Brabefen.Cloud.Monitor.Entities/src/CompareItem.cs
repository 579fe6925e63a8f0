/*
 * Records one property comparison: the property name, the source and destination values as
 * strings, and an integer IsEqual result.
 */
using System.Runtime.Serialization;

namespace Brabefen.Cloud.Monitor.Entities
{
    [DataContract]
    public class CompareItem
    {
        [DataMember]
        public string SourceVal { get; set; }
        [DataMember]
        public string DestVal { get; set; }
        [DataMember]
        public int IsEqual { get; set; }
        [DataMember]
        public string PropName { get; set; }
    }
}
