/*
 * Tenant-scoped FAQ entry with a title, description, active flag and owning app, keyed by a Guid
 * and mapped to the FAQs table. Construction clears the fields through Reset and then assigns a
 * fresh Guid, so each new instance starts with a unique Id and empty, non-null strings.
 */
using System;
using Brabefen.Cloud.Core.Server.Storage;

namespace Brabefen.Cloud.Core.Server.Interfaces.Models
{
    [SqlTable("FAQs")]
    public class FAQ : ITenantDataEntity
    {
        private Guid _id;
        private string _title;
        private string _description;
        private bool _isActive;
        private Guid _appId;
        private string _modifiedBy;
        private string _tenant;
        private DateTime? _created;
        private DateTime? _lastModified;

        [SqlKey]
        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        /// <summary>
        /// The constructor never sets this, so new entries start inactive (false).
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set { _isActive = value; }
        }
        public Guid AppId
        {
            get { return _appId; }
            set { _appId = value; }
        }
        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set { _modifiedBy = value; }
        }
        public string Tenant
        {
            get { return _tenant; }
            set { _tenant = value; }
        }
        public DateTime? Created
        {
            get { return _created;  }
            set { _created = value;  }
        }
        public DateTime? LastModified
        {
            get { return _lastModified;  }
            set { _lastModified = value; }
        }

        public FAQ()
        {
            Reset();
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Sets content, owner and tenant to empty strings, AppId to Guid.Empty and both timestamps
        /// to null. Id and IsActive are left as they are, so a reset entry keeps its identity and
        /// active state.
        /// </summary>
        public void Reset()
        {
            _tenant = string.Empty;
            _title = string.Empty;
            _description = string.Empty;
            _appId = Guid.Empty;
            _modifiedBy = string.Empty;
            _created = null;
            _lastModified = null;
        }
    }
}
