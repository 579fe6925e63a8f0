using System;
using System.Collections.Generic;
using Brabefen.Cloud.Core.Server.Storage;

namespace Brabefen.Cloud.Core.Server.Interfaces.Models
{
    //ServiceCatalog stores information about a particular service. 
    [SqlTable("ServiceCatalog")]
    public class ServiceCatalog : ITenantDataEntity
    {
        private DateTime? _created;
        private DateTime? _lastModified;

        /// <summary>
        /// The incident list is kept out of the ServiceCatalog table; incidents are stored in their
        /// own table and linked by ServiceName.
        /// </summary>
        [StorageIgnore]
        public List<ServiceIncident> Incidents { get; set; }

        /// <summary>
        /// Name is the table key, so two entries with the same name point to the same row.
        /// </summary>
        [SqlKey]
        public string Name { get; set; }// The name of the service, which is the credential name for the service

        public string DisplayName { get; set; }// Display name for the service. This is the english name.
        public string Url { get; set; } // URI for the service. This is the URL for a service
        public bool IsActive { get; set; }
        public string Type { get; set; } // Type of service. (API or REST or SOAP)
        public string TargetEnvironment { get; set; } // Target Environment Information
        public string ServiceVersion { get; set; }
        public Guid? AppId { get; set; }
        public string AppVersion { get; set; }
        public string Tenant { get; set; }

        public DateTime? Created
        {
            get { return _created; }
            set { _created = value; }
        }

        public DateTime? LastModified
        {
            get { return _lastModified; }
            set { _lastModified = value; }
        }

        /// <summary>
        /// Calls Reset so a new catalog entry starts with empty strings instead of null values.
        /// </summary>
        public ServiceCatalog()
        {
            Reset();
        }

        /// <summary>
        /// Sets the string fields to empty rather than null and IsActive to false. Incidents,
        /// AppId, AppVersion, Tenant and the two timestamps are left untouched.
        /// </summary>
        public void Reset()
        {
            Name = string.Empty;
            DisplayName = string.Empty;
            Url = string.Empty;
            IsActive = false;
            Type = string.Empty;
            TargetEnvironment = string.Empty;
            ServiceVersion = string.Empty;
        }

        /// <summary>
        /// Copies the scalar fields but shares the same Incidents list, so adding or removing
        /// incidents on the clone changes the original too. AppId, AppVersion, Tenant, Created and
        /// LastModified are copied as well.
        /// </summary>
        public ServiceCatalog Clone()
        {
            return new ServiceCatalog
            {
                Name = Name,
                DisplayName = DisplayName,
                Incidents = Incidents,
                Url = Url,
                IsActive = IsActive,
                Type = Type,
                TargetEnvironment = TargetEnvironment,
                ServiceVersion = ServiceVersion,
                AppId = AppId,
                AppVersion = AppVersion,
                Tenant = Tenant,
                Created = Created,
                LastModified = LastModified
            };
        }
    }
}
