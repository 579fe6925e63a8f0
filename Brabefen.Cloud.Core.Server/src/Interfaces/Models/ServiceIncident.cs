using System;
using Brabefen.Cloud.Core.Server.Storage;

namespace Brabefen.Cloud.Core.Server.Interfaces.Models
{
    [SqlTable("ServiceIncidents")]
    public class ServiceIncident : ITenantDataEntity
    {
        /// <summary>
        /// Id is the only key of the ServiceIncidents table, so each incident needs its own Guid.
        /// </summary>
        [SqlKey]
        public Guid Id { get; set; }// Gets or sets the Unique Identifier associated with this incident.

        public string ServiceName { get; set; }// Gets or sets the name of the service that this incident is logged for

        public string Status { get; set; }// Gets or sets status of this incident such as "Investigarting", "Confirmed", etc.

        public string Description { get; set; }// Gets or sets the description for this incident.

        public string Tenant { get; set; } // Gets and sets the name of the tenant this data is associated with.
                                           // If the entity is not associated with a tenant, it should be set to null.

        public DateTime? Created { get; set; } // The time when the data was created.

        public DateTime? LastModified { get; set; } // The last time the data was updated.

        public string CreatedBy { get; set; } // The user that created the data.

        public string ModifiedBy { get; set; } // The user that modified the data.
        /// <summary>
        /// Copies every property, Id included, so a saved clone writes to the same row as the
        /// original.
        /// </summary>
        public ServiceIncident Clone()
        {
            return new ServiceIncident
            {
                ServiceName = ServiceName,
                Created = Created,              
                Tenant = Tenant,
                Id = Id,
                LastModified = LastModified,
                CreatedBy = CreatedBy,
                Description = Description,
                ModifiedBy = ModifiedBy,
                Status = Status
            };
        }
    }
}
