/*
 * Represents one user account as a serializable location with name, login, status, title, role,
 * active and deleted flags, and three storage allocation figures. The allocation values are stored
 * independently; RemainingAllocation is not computed from the total and used amounts, so whoever
 * fills the object must keep them consistent. IsContainer is fixed at false and ParentReference
 * always yields an empty list, so a user has no parents or children in the location tree.
 * Construction runs Reset, and the string constructor also keeps the raw JSON text as given.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Brabefen.Cloud.Core.Interfaces;
using Brabefen.Cloud.Core.Interfaces.Constants;

namespace Brabefen.Cloud.Core.Server.Models
{
    /// <summary>
    /// User object within the primary cloud system.
    /// </summary>
    [DataContract]
    public class CloudUser : ILocation
    {
        #region Private Members

        private String _id;
        private String _name;
        private String _login;

        /// <summary>
        /// Allocation figures are plain Int64 values with no unit conversion or range checks here;
        /// Reset sets all three to 0.
        /// </summary>
        private Int64 _totalAllocation;
        private Int64 _usedAllocation;

        private String _status;
        private String _title;
        private PlatformType _platform;
        private PlatformResourceType _resourceType;

        private Int64 _remainingAllocation;

        /// <summary>
        /// Raw source text from the string constructor; kept as given, not parsed into the other
        /// fields.
        /// </summary>
        private String _originData;
        private string _resourceUrl;
        private string _role;
        private bool _isActive;
        private bool _isDeleted;

        #endregion

        #region Public Members

        [DataMember]
        public String Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [DataMember]
        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [DataMember]
        public String Login
        {
            get { return _login; }
            set { _login = value; }
        }

        [DataMember]
        public Int64 TotalAllocation
        {
            get { return _totalAllocation; }
            set { _totalAllocation = value; }
        }

        [DataMember]
        public Int64 UsedAllocation
        {
            get { return _usedAllocation; }
            set { _usedAllocation = value; }
        }

        [DataMember]
        public String Status
        {
            get { return _status; }
            set { _status = value; }
        }

        [DataMember]
        public String Title
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// Gets or sets the platform that this <see cref="CloudUser"/> is mapped to.
        /// </summary>
        [DataMember]
        public PlatformType Platform
        {
            get { return _platform; }
            set { _platform = value; }
        }

        [DataMember]
        public PlatformResourceType ResourceType
        {
            get { return _resourceType; }
            set { _resourceType = value; }
        }

        /// <summary>
        /// The IsContainer property of the location. This indicates whether the location contains other locations.
        /// </summary>
        [DataMember]
        public Boolean IsContainer
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Gets or sets the remaining allocation.
        /// </summary>
        /// <value>
        /// The remaining allocation.
        /// </value>
        [DataMember]
        public Int64 RemainingAllocation
        {
            get { return _remainingAllocation; }
            set { _remainingAllocation = value; }
        }

        /// <summary>
        /// List<String> for storing where the parents to this object scale to the platform root.
        /// </summary>
        /// <remarks>In the case of CloudUsers, this value should always be empty.</remarks>
        [DataMember]
        public List<String> ParentReference
        {
            // Builds a fresh empty list on each read, so items added to the returned list are
            // lost, and the setter discards any assigned list.
            get { return new List<string>(); }
            set { }
        }

        [DataMember]
        public String ResourceUrl
        {
            get { return _resourceUrl; }
            set { _resourceUrl = value; }
        }

        [DataMember]
        public String Role
        {
            get { return _role; }
            set { _role = value; }
        }

        [DataMember]
        public Boolean IsActive
        {
            get { return _isActive; }
            set { _isActive = value; }
        }

        /// <summary>
        /// This flag confirms if the location has been deleted at the platform.
        /// </summary>
        [DataMember]
        public Boolean IsDeleted
        {
            get { return _isDeleted; }
            set { _isDeleted = value; }
        }

        #endregion

        #region Constructor's & Methods

        /// <summary>
        /// A data-contract serializer skips this constructor, so a deserialized user whose payload
        /// lacks IsActive reads false instead of the true that Reset sets.
        /// </summary>
        public CloudUser() : base()
        {
            Reset();
        }

        public CloudUser(String sourceJson) : this()
        {
            _originData = sourceJson;
        }

        public static implicit operator String(CloudUser user)
        {
            // Id alone when Name equals Id, otherwise Id with Name in parentheses: Id "u7" with
            // Name "admin" gives "<resource type> u7 (admin)"; a null user throws when
            // ResourceType is read.
            return String.Format("{0} {1}", user.ResourceType, user.Id + ((user.Name != user.Id) ? " (" + user.Name + ")" : String.Empty));
        }

        public override String ToString()
        {
            return (String) this;
        }

        /// <summary>
        /// Platform, resource type and ResourceUrl are not touched here, so Reset on a reused
        /// instance leaves them as they were; unlike the folder models, the platform is not set to
        /// -1.
        /// </summary>
        public void Reset()
        {
            _id = String.Empty;
            _name = String.Empty;
            _login = String.Empty;
            _totalAllocation = 0;
            _usedAllocation = 0;
            _status = String.Empty;
            _title = String.Empty;
            _remainingAllocation = 0;
            _role = String.Empty;
            // New and reset users default to active, while every other flag and count starts false
            // or zero.
            IsActive = true;
            _isDeleted = false;

        }

        #endregion



    }
}
