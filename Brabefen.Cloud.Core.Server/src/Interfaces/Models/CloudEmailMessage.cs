using System;
using System.Linq;
using System.Runtime.Serialization;
using Brabefen.Cloud.Core.Interfaces.Constants;
using Brabefen.Cloud.Core.Interfaces;
using Brabefen.Cloud.Core.Interfaces.Models;
using System.Collections.Generic;

namespace Brabefen.Cloud.Core.Server.Interfaces.Models
{
	[DataContract]
	public class CloudEmailMessage : ILocation
	{
        private string _id;
        private string _name;
        private string _parentId;
        private string _subject;
        private string _body;
        private string _parentUsername;
        private bool _hasAttachments;
        private long _size;
        private List<string> _labels;
        private List<string> _attachmentIds;
        private DateTime? _created;
        private DateTime? _modified;
        private DateTime? _received;
        private DateTime? _sent;
        private bool _isDraft;
        private bool _isFromMe;
        private bool _isNew;
        private PlatformType _platform;
        private PlatformResourceType _resourceType;
        private DateTime? _asOf;
        private string _resourceUrl;
		private bool _isDeleted;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CloudEmailMessage"/> class.
		/// </summary>
		public CloudEmailMessage()
		{
			// Reset gives Labels and AttachmentIds empty lists; the dates, AsOf, ResourceUrl and
			// ResourceType stay null or default.
			Reset();
		}

		#endregion

		#region Public Properties
		
		/// <summary>
		/// Gets or sets the cloud email message id
		/// </summary>
		/// <value>
		/// The cloud email message id
		/// </value>
		[DataMember]
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

		/// <summary>
		/// Gets or sets the name
		/// </summary>
		/// <value>
		/// The cloud email message name
		/// </value>
		[DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

		/// <summary>
		/// Gets or sets the Parent ID
		/// </summary>
		/// <value>
		/// The cloud email message parent ID.
		/// </value>
		[DataMember]
        public string ParentId
        {
            get { return _parentId; }
            set { _parentId = value; }
        }

		/// <summary>
		/// Gets or sets the subject
		/// </summary>
		/// <value>
		/// The message subject.
		/// </value>
		[DataMember]
        public string Subject
        {
            get { return _subject; }
            set { _subject = value; }
        }

		/// <summary>
		/// Gets or sets the body
		/// </summary>
		/// <value>
		/// The message body.
		/// </value>
		[DataMember]
        public string Body
        {
            get { return _body; }
            set { _body = value; }
        }

		/// <summary>
		/// Gets or sets the Parent Mailbox display name.
		/// </summary>
		/// <value>
		/// The parent mailbox display name.
		/// </value>
		[DataMember]
        public string ParentUsername
        {
            get { return _parentUsername; }
            set { _parentUsername = value; }
        }

		/// <summary>
		/// Gets or sets the HasAttachments flag
		/// </summary>
		/// <value>
		/// The cloud message has attachments flag
		/// </value>
		[DataMember]
        public bool HasAttachments
        {
            get { return _hasAttachments; }
            set { _hasAttachments = value; }
        }

		/// <summary>
		/// Gets or sets the cloud message size.
		/// </summary>
		[DataMember]
		public long Size
		{
			get { return _size; }
			set { _size = value; }
		}

		/// <summary>
		/// Gets or sets the message labels. Ex. Employee, eDiscovery
		/// </summary>
		/// <value>
		/// The message labels.
		/// </value>
		[DataMember]
		public List<string> Labels
		{
			get { return _labels; }
			// The setter accepts null, so after assignment or deserialization Labels may be null
			// even though construction gives an empty list.
			set { _labels = value; }
		}

		/// <summary>
		/// Gets or sets the attachment ids for the cloud message
		/// </summary>
		/// <value>
		/// The message attachment IDs
		/// </value>
		[DataMember]
		public List<String> AttachmentIds
		{
			get { return _attachmentIds; }
			// Like Labels, this may become null through the setter; HasAttachments is a separate
			// flag and is not kept in step with this list.
			set { _attachmentIds = value; }
		}

		/// <summary>
		/// Gets or sets the created date of the cloud message.
		/// </summary>
		/// <value>
		/// The created date.
		/// </value>
		[DataMember]
        public DateTime? Created
        {
            get { return _created; }
            set { _created = value; }
        }

		/// <summary>
		/// Gets or sets the last modified date of the cloud message
		/// </summary>
		/// <value>
		/// The Last Modified date.
		/// </value>
		[DataMember]
        public DateTime? LastModified
        {
            get { return _modified; }
            set { _modified = value; }
        }

		/// <summary>
		/// Gets or sets the received date.
		/// </summary>
		/// <value>
		/// The received date.
		/// </value>
		[DataMember]
        public DateTime? Received
        {
            get { return _received; }
            set { _received = value; }
        }

		/// <summary>
		/// Gets or sets the sent date.
		/// </summary>
		/// <value>
		/// The sent date.
		/// </value>
		[DataMember]
        public DateTime? Sent
        {
            get { return _sent; }
            set { _sent = value; }
        }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is draft.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is draft; otherwise, <c>false</c>.
		/// </value>
		[DataMember]
        public bool IsDraft
        {
            get { return _isDraft; }
            set { _isDraft = value; }
        }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is from the mailbox owner.
		/// </summary>
		/// <value>
        /// <c>true</c> if this instance is from owner; otherwise, <c>false</c>.
		/// </value>
		[DataMember]
        public bool IsFromMe
        {
            get { return _isFromMe; }
            set { _isFromMe = value; }
        }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is new.
		/// This is a flag that the user can set to mark it as new in the source environment.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is new; otherwise, <c>false</c>.
		/// </value>
		[DataMember]
        public bool IsNew
        {
            get { return _isNew; }
            set { _isNew = value; }
        }

		/// <summary>
		/// Cloud platform on which this cloud message resides.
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
		/// Cloud messages are containers.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is container; otherwise, <c>false</c>.
		/// </value>
		[DataMember]
        public bool IsContainer
        {
            // Always true; the empty setter lets deserialization assign this member without an
            // error.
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
		/// Returns null as Cloud email messages do not specifically require this information.
		/// </summary>
		[DataMember]
        public List<string> ParentReference
        {
            // Always null, and the setter ignores any value, including one read back from
            // serialized data.
            get { return null; }
            set { }
        }

		/// <summary>
		/// Represents the CloudEmailMessage resource's API identification.
		/// </summary>
		/// <value>
		/// The ResourceUrl.
		/// </value>
		[DataMember]
        public string ResourceUrl
        {
            get { return _resourceUrl; }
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
            _parentId = string.Empty;
            _subject = string.Empty;
            _body = string.Empty;
            _parentUsername = string.Empty;
            _hasAttachments = false;
            _size = 0;

            // New lists are created on every Reset, so lists handed out before a Reset are not
            // cleared.
            _labels = new List<string>();
            _attachmentIds = new List<String>();
            
            _isDraft = false;
            _isFromMe = false;
            _isNew = false;

            _platform = PlatformType.Undefined;
			_isDeleted = false;
		}

		#endregion
		
	}
}
