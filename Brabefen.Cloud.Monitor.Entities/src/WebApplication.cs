using System.Runtime.Serialization;

namespace Brabefen.Cloud.Monitor.Entities
{
    /// <summary>
    /// Web application of a farm or tenant, type code 6.
    /// </summary>
    [DataContract]
    public class WebApplication : MonitorEntity
    {
        public WebApplication()
        {
            EntityType = MonitorEntityType.WebApplication;
        }
    }
}
