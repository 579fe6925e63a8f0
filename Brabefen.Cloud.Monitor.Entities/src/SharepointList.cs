/*
 * Describes a list as a MonitorEntity with type code 13. It holds identity and URL strings,
 * template details and storage statistics: item, folder, document and version counts with summed
 * sizes, document counts bucketed by size and by age, a deleted flag with its time, and a gather
 * error count. All values are stored as given, and none is derived from another here.
 */
using System;
using System.Runtime.Serialization;

namespace Brabefen.Cloud.Monitor.Entities
{
    [DataContract]
    public class SharepointList : MonitorEntity
    {
        public SharepointList()
        {
            EntityType = 13;
        }

        [DataMember]
        public string SharePointListID { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string DefaultViewURL { get; set; }

        [DataMember]
        public int ItemCount { get; set; }

        [DataMember]
        public int BaseType { get; set; }

        [DataMember]
        public int ListTemplate { get; set; }

        [DataMember]
        public string ListTemplateName { get; set; }

        [DataMember]
        public string ListTemplateDisplayName { get; set; }

        [DataMember]
        public int FolderCount { get; set; }

        [DataMember]
        public int DocumentCount { get; set; }

        /// <summary>
        /// Summed sizes are long while counts are int, so a total size can exceed int's limit of
        /// about 2.1 billion without overflow.
        /// </summary>
        [DataMember]
        public long SumDocumentSize { get; set; }

        [DataMember]
        public int VersionCount { get; set; }

        [DataMember]
        public long SumVersionSize { get; set; }

        /// <summary>
        /// Each DocCountBySize and DocCountByAge field is an independent stored count, and nothing
        /// checks that the buckets add up to DocumentCount.
        /// </summary>
        [DataMember]
        public int DocCountBySize5M { get; set; }

        [DataMember]
        public int DocCountBySize1M { get; set; }

        [DataMember]
        public string FullURL { get; set; }

        [DataMember]
        public int DocCountBySize500K { get; set; }

        [DataMember]
        public int DocCountBySize250K { get; set; }

        [DataMember]
        public int DocCountBySize100K { get; set; }

        [DataMember]
        public int DocCountBySize50K { get; set; }

        [DataMember]
        public int DocCountBySize0K { get; set; }

        [DataMember]
        public int DocCountByAge730 { get; set; }

        [DataMember]
        public int DocCountByAge365 { get; set; }

        [DataMember]
        public int DocCountByAge180 { get; set; }

        [DataMember]
        public int DocCountByAge90 { get; set; }

        [DataMember]
        public int DocCountByAge60 { get; set; }

        [DataMember]
        public int DocCountByAge30 { get; set; }

        [DataMember]
        public int DocCountByAge0 { get; set; }

        [DataMember]
        public bool IsDeleted { get; set; }

        /// <summary>
        /// DeletedWhen is a non-nullable DateTime, so a list that was never deleted holds
        /// DateTime.MinValue unless set.
        /// </summary>
        [DataMember]
        public DateTime DeletedWhen { get; set; }

        [DataMember]
        public int GatherSiteDataErrorCount { get; set; }

    }
}
