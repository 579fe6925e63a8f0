/*
 * Describes a page as a MonitorEntity with type code 9, holding its URL, title, an Active flag and
 * the Site it belongs to.
 */
using Brabefen.Cloud.Monitor.Entities;
using System.Runtime.Serialization;

namespace Brabefen.Cloud.Monitor.Entities
{
    [DataContract]
    public class Page : MonitorEntity
    {
        public Page()
        {
            EntityType = 9;
        }

        /// <summary>
        /// The constructor does not set SiteDTO, so it stays null until assigned.
        /// </summary>
        [DataMember]
        public Site SiteDTO
        {
            get;
            set;
        }

        [DataMember]
        public string PageURL
        {
            get;
            set;
        }

        [DataMember]
        public string PageTitle
        {
            get;
            set;
        }

        [DataMember]
        public bool Active
        {
            get;
            set;
        }
    }
}
