using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brabefen.Cloud.Monitor.Entities
{
    /// <summary>
    /// The DataContract attribute sits above the doc comment, so tools may not attach the summary
    /// to the class.
    /// </summary>
    [DataContract]
	/// <summary>
	/// Represents individual instances of sql found in sharepoint
	/// </summary>
	public class SQLInstance : MonitorEntity
	{
        /// <summary>
        /// Base constructor runs first, so these assignments override any defaults it sets for
        /// EntityType.
        /// </summary>
        public SQLInstance()
            : base()
		{
			// EntityType is SQL here, matching the ServerType.SQL role name, not a separate
			// instance value.
			EntityType = MonitorEntityType.SQL;
			// Databases starts empty so callers can add without a null check; deserialization or
			// reassignment can still leave it null.
			Databases = new List<Database>();
		}

		/// <summary>
		/// The DBs that live on this server instance 
		/// </summary>
        [DataMember]
        public ICollection<Database> Databases { get; set; }
		/// <summary>
		/// The args sent to create this connection 
		/// </summary>
        [DataMember]
        public string SQLConnArgs { get; set; }
		/// <summary>
		/// The version of sql running on this isntance
		/// </summary>
        [DataMember]
        public string SQLVersion { get; set; }
        /// <summary>
        /// Is this server instance clustered
        /// </summary>
        [DataMember]
        public bool IsClustered { get; set; }

        /// <summary>
        /// Is this served by always on 
        /// </summary>
        [DataMember]
        public bool IsAlwaysOn { get; set; }

        /// <summary>
        /// Is this sql server a listener 
        /// </summary>
        [DataMember]
        public bool IsSqlListener { get; set; }
        /// <summary>
        /// if this is an alias what instance does it represent
        /// </summary>
        [DataMember]
        public String Alias { get; set; }
        /// <summary>
        /// The SP id
        /// </summary>
        [DataMember]
        public string SPID { get; set; }
        /// <summary>
        /// The machine which hosts this sqlserver
        /// </summary>
        [DataMember]
        public string SQLMachineName { get; set; }
    }
}
