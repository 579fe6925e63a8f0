/*
 * Pairs two items, A and B, by key and name, with an integer status, the per-property CompareItem
 * results and nested CompareEntity children, so one comparison forms a tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Brabefen.Cloud.Monitor.Entities
{
    [DataContract]
    public class CompareEntity
    {
        /// <summary>
        /// keyA and keyB both carry Key, so a pair is identified by the two together.
        /// </summary>
        [DataMember]
        [Key]
        public Guid keyA { get; set; }
        [DataMember]
        public string NameA { get; set; }
        [DataMember]
        [Key]
        public Guid keyB { get; set; }
        [DataMember]
        public string NameB { get; set; }
        [DataMember]
        public int status { get; set; }
        /// <summary>
        /// No constructor sets CompareItems or children, so both are null until assigned.
        /// </summary>
        [DataMember]
        public List<CompareItem> CompareItems { get; set; }
        [DataMember]
        public List<CompareEntity> children { get; set; }
    }
}
