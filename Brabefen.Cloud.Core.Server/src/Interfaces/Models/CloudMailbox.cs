using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Brabefen.Cloud.Core.Interfaces;
using Brabefen.Cloud.Core.Interfaces.Constants;
using Brabefen.Cloud.Core.Interfaces.Models;

namespace Brabefen.Cloud.Core.Server.Interfaces.Models
{
	[DataContract]
	public class CloudMailbox : ILocation
	{
        private string _id;
        private string _name;
        private string _email;
        private string _externalEmailAddress;
        private long _size;
        private bool _isExternalMailbox;
        private bool _isMembershipGroup;
        private bool _isAdmin;
        private bool _isDelegatedAdmin;
        private bool _isMailboxSetup;
        private bool _suspended;
        private PlatformType _platform;
        private PlatformResourceType _resourceType;
        private DateTime? _asOf;
        private string _resourceUrl;
		private bool _isDeleted;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CloudMailbox"/> class.
		/// </summary>
		public CloudMailbox()
		{
			// Reset leaves AsOf, ResourceUrl and ResourceType at their field defaults.
			Reset();
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the cloud mailbox id
		/// </summary>
		/// <value>
		/// The cloud mailbox id
		/// </value>
		[DataMember]
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Gets or sets  the cloud mailbox name
        /// </summary>
        /// <value>
        /// The cloud mailbox name
        /// </value>
        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets or sets the cloud mailbox email
        /// </summary>
        /// <value>
        /// The cloud mailbox email
        /// </value>
        [DataMember]
        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }

		/// <summary>
		/// Gets or sets the external email address (if external mailbox)
		/// </summary>
		/// <value>
		/// The cloud mailbox external email address
		/// </value>
		[DataMember]
        public string ExternalEmailAddress
        {
            get { return _externalEmailAddress; }
            set { _externalEmailAddress = value; }
        }
        
        /// <summary>
        /// Gets or sets the Size
        /// </summary>
        /// <value>
        /// The cloud mailbox size.
        /// </value>
        [DataMember]
        public long Size
        {
            get { return _size; }
            set { _size = value; }
        }

		/// <summary>
		/// Gets or sets the IsExternalMailbox flag
		/// </summary>
		/// <value>
		/// The cloud mailbox IsExternal flag
		/// </value>
		[DataMember]
        public bool IsExternalMailbox
        {
            get { return _isExternalMailbox; }
            set { _isExternalMailbox = value; }
        }

		/// <summary>
		/// Gets or sets the IsMembershipGroup flag
		/// </summary>
		/// <value>
		/// The cloud mailbox IsMembershipGroup flag
		/// </value>
		[DataMember]
        public bool IsMembershipGroup
        {
            get { return _isMembershipGroup; }
            set { _isMembershipGroup = value; }
        }

		/// <summary>
		/// Gets or sets the IsAdmin flag
		/// </summary>
		/// <value>
		/// The cloud mailbox IsAdmin flag
		/// </value>
		[DataMember]
        public bool IsAdmin
        {
            get { return _isAdmin; }
            set { _isAdmin = value; }
        }

		/// <summary>
		/// Gets or sets the IsDelegatedAdmin flag
		/// </summary>
		/// <value>
		/// The cloud mailbox IsDelegatedAdmin flag.
		/// </value>
		[DataMember]
        public bool IsDelegatedAdmin
        {
            get { return _isDelegatedAdmin; }
            set { _isDelegatedAdmin = value; }
        }

		/// <summary>
		/// Gets or sets the IsMailboxSetup flag
		/// </summary>
		/// <value>
		/// The cloud mailbox IsMailboxSetup flag.
		/// </value>
		[DataMember]
        public bool IsMailboxSetup
        {
            get { return _isMailboxSetup; }
            set { _isMailboxSetup = value; }
        }

		/// <summary>
		/// Gets or sets the Suspended flag
		/// </summary>
		/// <value>
		/// The cloud mailbox Suspended flag.
		/// </value>
		[DataMember]
        public bool Suspended
        {
            get { return _suspended; }
            set { _suspended = value; }
        }

		/// <summary>
		/// Cloud platform on which this mailbox resides.
		/// </summary>
		/// <value>
		/// The platform.
		/// </value>
		[DataMember]
		public PlatformType Platform
        {
            get { return _platform; }
            set { _platform = value; }
        }

		/// <summary>
		/// Gets a value indicating whether this instance is a container. 
		/// Cloud mailboxes are containers.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is container; otherwise, <c>false</c>.
		/// </value>
		[DataMember]
        public bool IsContainer
        {
            // Always true; the setter ignores input so that serialized data can still be read
            // back.
            get { return true; }
            set { } // Do nothing. This property is set to readonly and cannot be changed.
        }

		/// <summary>
		/// Gets or sets the AsOf timestamp.
		/// </summary>
		/// <value>
		/// As of timestamp.
		/// </value>
		[DataMember]
		public DateTime? AsOf
		{
			get { return _asOf; }
			set { _asOf = value; }
		}

		/// <summary>
		/// Gets or sets the type of the resource.
		/// </summary>
		/// <value>
		/// The type of the resource.
		/// </value>
		[DataMember]
        public PlatformResourceType ResourceType
        {
            get { return _resourceType; }
            set { _resourceType = value; }
        }

		/// <summary>
		/// Gets references to the Ids of the ancestors of the Cloud resource.
		/// Returns null as Cloud mailboxes do not specifically require this information.
		/// </summary>
		[DataMember]
        public List<string> ParentReference
        {
            // Always null; any assigned or deserialized value is dropped.
            get { return null; }
            set { }
        }

		/// <summary>
		/// Represents the CloudMailbox resource's API identification.
		/// </summary>
		/// <value>
		/// The ResourceUrl.
		/// </value>
		[DataMember]
        public string ResourceUrl
        {
            get {  return _resourceUrl; }
            set { _resourceUrl = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this resource has been deleted.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is deleted; otherwise, <c>false</c>.
		/// </value>
		[DataMember]
		public bool IsDeleted
		{
			get { return _isDeleted; }
			set { _isDeleted = value; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Resets the property values of this instance to their default values.
		/// </summary>
		public void Reset()
        {
            _id = string.Empty;
            _name = string.Empty;
            _email = string.Empty;
            // Strings reset to empty rather than null and every flag resets to false.
            _externalEmailAddress = string.Empty;
            _size = 0;
            _isExternalMailbox = false;
            _isMembershipGroup = false;
            _isAdmin = false;
            _isDelegatedAdmin = false;
            _isMailboxSetup = false;
            _suspended = false;
            _platform = PlatformType.Undefined;
			_isDeleted = false;
		}

		#endregion
	}
}
