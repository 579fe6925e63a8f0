/*
 * Describes a site collection as a MonitorEntity with type code 7. It holds its GUID and URL as
 * strings, its database name and id, a creation time, and counts and sizes of sites, lists, items,
 * libraries, folders, documents and versions. Growth data sits in Size30DaysAgo and SizeGrowth.
 */
using System;
using Brabefen.Cloud.Monitor.Entities;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations.Schema;

namespace Brabefen.Cloud.Monitor.Entities
{
    [DataContract]
    public class SiteCollection : MonitorEntity
    {
        public SiteCollection()
        {
            EntityType = 7;
        }

        [DataMember]
        public string SiteCollectionGUID
        {
            get;
            set;
        }

        [DataMember]
        public string URL
        {
            get;
            set;
        }

        [DataMember]
        public string DBName
        {
            get;
            set;
        }

        [DataMember]
        public string DBGuid
        {
            get;
            set;
        }

        /// <summary>
        /// The setter stores the DateTime as given, Kind included, with no conversion to UTC.
        /// </summary>
        [DataMember]
        public DateTime CreatedUTC
        {
            get;
            set;
        }

        [DataMember]
        public int SiteCount
        {
            get;
            set;
        }

        [DataMember]
        public int ListCount
        {
            get;
            set;
        }

        [DataMember]
        public int ListItemCount
        {
            get;
            set;
        }

        [DataMember]
        public int LibraryCount
        {
            get;
            set;
        }

        [DataMember]
        public int FolderCount
        {
            get;
            set;
        }

        [DataMember]
        public int DocumentCount
        {
            get;
            set;
        }

        /// <summary>
        /// DocumentSize, VersionSize and Size30DaysAgo are long, so totals beyond int's range of
        /// about 2.1 billion fit.
        /// </summary>
        [DataMember]
        public long DocumentSize
        {
            get;
            set;
        }

        [DataMember]
        public int VersionCount
        {
            get;
            set;
        }

        [DataMember]
        public long VersionSize
        {
            get;
            set;
        }

        [DataMember]
        public long Size30DaysAgo
        {
            get;
            set;
        }

        /// <summary>
        /// SizeGrowth is a stored double and is not computed here from DocumentSize or
        /// Size30DaysAgo.
        /// </summary>
        [DataMember]
        public double SizeGrowth
        {
            get;
            set;
        }
    }
}
