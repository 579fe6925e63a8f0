/*
 * Describes one SQL Server database file as a serializable MonitorEntity, with its server,
 * database, name, path and usage flags.
 */
using Brabefen.Cloud.Monitor.Entities;
using System.Runtime.Serialization;

namespace Brabefen.Cloud.Monitor.Entities
{
    [DataContract]
    public class SQLDBFile : MonitorEntity
    {
        public SQLDBFile()
            : base()
        {
            // Set here so every instance reports the SQLDBFile entity type.
            EntityType = MonitorEntityType.SQLDBFile;
        }
        [DataMember]
        public string SQLServerName { get; set; }
        [DataMember]
        public string DBName { get; set; }
        [DataMember]
        public bool IsSharePoint { get; set; }
        [DataMember]
        public string FileName { get; set; }
        [DataMember]
        public string FilePath { get; set; }

        /// <summary>
        /// These are independent flags; nothing here prevents both or neither being set.
        /// </summary>
        [DataMember]
        public bool UsedAsLog { get; set; }
        [DataMember]
        public bool UsedAsData { get; set; }
    }
}
