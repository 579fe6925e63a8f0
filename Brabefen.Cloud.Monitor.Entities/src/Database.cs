/*
 * Describes a database as a MonitorEntity whose constructor sets EntityType to 11. The sibling
 * classes use other codes: Group 1, Farm 2, Server 3, Service 4, Feature 5, SiteCollection 7, Page
 * 9, SharepointList 13, O365Tenant 14.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brabefen.Cloud.Monitor.Entities
{
    [DataContract]
    public class Database : MonitorEntity
    {
        public Database()
        {
            EntityType = 11;
        }

        /// <summary>
        /// Unlike the lists in Farm or Server, SQLDBFiles is not initialised and stays null until
        /// assigned.
        /// </summary>
        [DataMember]
        public ICollection<SQLDBFile> SQLDBFiles
        {
            get;
            set;
        }

        [DataMember]
        public string SQLConnArgs
        {
            get;
            set;
        }

        /// <summary>
        /// CreateDate is a non-nullable DateTime, so it holds DateTime.MinValue until set.
        /// </summary>
        [DataMember]
        public DateTime CreateDate
        {
            get;
            set;
        }

        [DataMember]
        public string SPGuid
        {
            get;
            set;
        }

        [DataMember]
        public string SPType
        {
            get;
            set;
        }
        [DataMember]
        public bool IsSharePoint
        {
            get;
            set;
        }

        [DataMember]
        public bool GatherFragmentation
        {
            get;
            set;
        }
        [DataMember]
        public string Alias
        {
            get;
            set;
        }

    }
}
