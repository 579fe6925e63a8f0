/*
 * A MonitorEntity with no members of its own, whose constructor sets EntityType to 1.
 */
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Brabefen.Cloud.Monitor.Entities
{
    [DataContract]
    public class Group : MonitorEntity
    {
        public Group()
        {
            EntityType = 1;
        }
    }
}
