/*
 * Describes a server as a MonitorEntity with type code 3. It holds hardware, operating-system,
 * cluster and licensing details alongside the Farms it belongs to. The constructor starts Farms as
 * an empty list and stamps RegisteredDate with the current UTC time, so a new Server records when
 * it was built unless the caller overwrites the value.
 */
using System;
using System.Collections.Generic;
using Brabefen.Cloud.Monitor.Entities;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Brabefen.Cloud.Monitor.Entities
{
    [DataContract]
    public class Server : MonitorEntity
    {
        public Server()
        {
            Farms = new List<Farm>();
            EntityType = 3;
            // UtcNow keeps the stamp free of the machine's time zone. Objects rebuilt by
            // data-contract deserialization skip the constructor and keep the serialized value
            // instead.
            RegisteredDate = DateTime.UtcNow;
        }

        [DataMember]
        public ICollection<Farm> Farms
        {
            get;
            set;
        }

        [DataMember]
        public string Manufacturer
        {
            get;
            set;
        }

        [DataMember]
        public int LogicalCPUs
        {
            get;
            set;
        }

        [DataMember]
        public bool ManuallyAdded
        {
            get;
            set;
        }

        [DataMember]
        public string ServerName
        {
            get;
            set;
        }

        [DataMember]
        public string OSVersion
        {
            get;
            set;
        }

        /// <summary>
        /// IsSQLClusterMain and IsSQLClusterNode are independent flags. Nothing here stops both or
        /// neither being set, and SQLClusterName is a separate string.
        /// </summary>
        [DataMember]
        public bool IsSQLClusterMain
        {
            get;
            set;
        }

        [DataMember]
        public string OperatingSystem
        {
            get;
            set;
        }

        [DataMember]
        public bool IsSQLClusterNode
        {
            get;
            set;
        }

        [DataMember]
        public int SPServerID
        {
            get;
            set;
        }

        [DataMember]
        public bool IsVirtualServer
        {
            get;
            set;
        }

        [DataMember]
        public string ServicePackMinorVersion
        {
            get;
            set;
        }

        [DataMember]
        public string SQLClusterName
        {
            get;
            set;
        }

        [DataMember]
        public DateTime RegisteredDate
        {
            get;
            set;
        }

        /// <summary>
        /// LicenseAllocated and DontAutoLicense are plain stored flags; this class applies no
        /// licensing logic.
        /// </summary>
        [DataMember]
        public bool LicenseAllocated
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

        [DataMember]
        public string ServicePackMajorVersion
        {
            get;
            set;
        }

        [DataMember]
        public bool DontAutoLicense
        {
            get;
            set;
        }

        [DataMember]
        public int PhysicalCPUs
        {
            get;
            set;
        }
        [DataMember]
        public string Model
        {
            get;
            set;
        }

        /// <summary>
        /// Roles is a bare int with no encoding defined in this class.
        /// </summary>
        [DataMember]
        public int Roles
        {
            get;
            set;
        }
    }
}
