using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brabefen.Cloud.Monitor.Entities
{
    /// <summary>
    /// Only members marked DataMember are serialized; a new property without it is silently dropped
    /// in exchange between agent and service.
    /// </summary>
    [DataContract]
	/// <summary>
	/// Represents a Site Collection in sharepoint
	/// </summary>
	public class Site: MonitorEntity
	{
        /// <summary>
        /// Represents a Site Collection in sharepoint
        /// </summary>
		public Site():base()
		{
			// Lists starts empty so callers can add without a null check, though a deserialized or
			// reassigned value may still be null.
			Lists = new List<SharepointList>();
			EntityType = MonitorEntityType.Site;
		}

		/// <summary>
		/// The lists that live in this site.
		/// </summary>
        [DataMember]
        public ICollection<SharepointList> Lists { get; set; }
		/// <summary>
		/// The url of this site
		/// </summary>
        [DataMember]
		public string SiteURL { get; set; }
        /// <summary>
        /// The webapp of this site.
        /// </summary>
        [DataMember]
        public string WebAppUrl { get; set; }
		/// <summary>
		/// The title of the site from sharepoint
		/// </summary>
        [DataMember]
		public string Title { get; set; }
        [DataMember]
		public string SharePointSiteID { get; set; }
		/// <summary>
		/// The date that the sharepoint site was created
		/// </summary>
        [DataMember]
		public DateTime CreatedUTC {get;set;}
        [DataMember]
		public DateTime UTCCollectionDateTime { get; set; }
        [DataMember]
		public int ListCount { get; set; }
        [DataMember]
		public int ListItemCount { get; set; }
        [DataMember]
		public int LibraryCount { get; set; }
        [DataMember]
		public int TotalFileCount { get; set; }
        [DataMember]
		public int TotalFolderCount { get; set; }
        [DataMember]
		public int TotalDocumentCount { get; set; }
        /// <summary>
        /// Sizes are long while counts are int, so byte totals past about 2 GB still fit; counts
        /// above int.MaxValue would not.
        /// </summary>
        [DataMember]
		public long TotalDocumentSize { get; set; }
        [DataMember]
		public int TotalVersionCount { get; set; }
        [DataMember]
		public long TotalVersionSize { get; set; }
        /// <summary>
        /// Size30DaysAgo and SizeGrowth are set independently here; nothing in this class keeps
        /// them consistent with TotalDocumentSize.
        /// </summary>
        [DataMember]
		public long Size30DaysAgo { get; set; }
        [DataMember]
		public double SizeGrowth { get; set; }
        [DataMember]
        public string FullURL { get; set; }
    }
}
