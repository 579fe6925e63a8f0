using System;
using System.Runtime.Serialization;
using Brabefen.Cloud.Core.Interfaces;
using Brabefen.Cloud.Core.Interfaces.Constants;
using System.Collections.Generic;
using Brabefen.Cloud.Core.Interfaces.Models;

namespace Brabefen.Cloud.Core.Server.Interfaces.Models
{
	[DataContract]
	public class CloudAttachment : ILocation
	{

        private string _id;
        private string _name;
        private string _parentId;
        private string _contentId;
        private string _contentLocation;
        private string _contentType;
		private bool _isInline;
        private long _size;
        private DateTime? _modified;
        private PlatformType _platform;
        private PlatformResourceType _resourceType;
        private DateTime? _asOf;
        private string _resourceUrl;
		private bool _isDeleted;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CloudAttachment"/> class.
		/// </summary>
		public CloudAttachment()
		{
			// Reset leaves LastModified, AsOf, ResourceUrl and ResourceType at their field
			// defaults of null or zero.
			Reset();
		}

		#endregion

		#region Public Properties
		
		/// <summary>
		/// Gets or sets the cloud attachment id
		/// </summary>
		/// <value>
		/// The cloud attachment id
		/// </value>
		[DataMember]
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Gets or sets the cloud attachment name
        /// </summary>
        /// <value>
        /// The cloud attachment name
        /// </value>
        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets or sets the CloudFolder ID
        /// </summary>
        /// <value>
        /// The cloud attachment parent CloudFolder ID
        /// </value>
        [DataMember]
        public string ParentId
        {
            get { return _parentId; }
            set { _parentId = value; }
        }

		/// <summary>
		/// Gets or sets the cloud attachment content id
		/// </summary>
		[DataMember]
		public string ContentId
		{
			get { return _contentId; }
			set { _contentId = value; }
		}

        [DataMember]
        public string ContentLocation
        {
            get { return _contentLocation; }
            set { _contentLocation = value; }
        }

        /// <summary>
        /// Gets or sets the cloud attachment content type.
        /// This is displayed as a read-only friendly name in the m-power UI and should not be edited.
        /// </summary>
        /// <value>
        /// The cloud attachment content type.
        /// </value>
        [DataMember]
        public string ContentType
        {
            get { return _contentType; }
            set { _contentType = value; }
        }
		
		/// <summary>
		/// Gets or sets a value indicating whether the attachment is inline.
		/// </summary>
        [DataMember]
        public bool IsInline
        {
            get { return _isInline; }
            set { _isInline = value; }
        }
        
        /// <summary>
        /// Gets or sets the cloud attachment Size
        /// </summary>
        /// <value>
        /// The cloud attachment size
        /// </value>
        [DataMember]
        public long Size
        {
            get { return _size; }
            set { _size = value; }
        }

        /// <summary>
        /// Gets or sets the last modified date of the cloud attachment.
        /// This is displayed as a read-only friendly name in the m-power UI and should not be edited.
        /// </summary>
        /// <value>
        /// The last modified date.
        /// </value>
       [DataMember]
        public DateTime? LastModified
        {
            get { return _modified; }
            set { _modified = value; }
        }

		/// <summary>
		/// Cloud platform on which this file resides.
		/// </summary>
		[DataMember]
		public PlatformType Platform
        {
            get { return _platform; }
            set { _platform = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a container. 
        /// Cloud attachments are not containers.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is container; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsContainer
        {
            // Always false whatever was stored; the empty setter lets the serializer assign this
            // member on load without failing.
            get { return false; }
            set { } // Do nothing. This property is set to readonly and cannot be changed.
        }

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
        /// Returns null as Cloud attachments do not specifically require this information.
        /// </summary>
        [DataMember]
        public List<string> ParentReference
        {
            // Always null; the empty setter discards any value, including one read back from
            // serialized data.
            get { return null; }
            set { }
        }

        /// <summary>
		/// Represents the CloudAttachment resource's API identification.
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
            _contentId = string.Empty;
			// String fields start as empty strings, not null, so callers can read them without
			// null checks after construction.
			_contentLocation = string.Empty;
			_contentType = string.Empty;
            _isInline = false;
            _size = 0;
            _platform = PlatformType.Undefined;
			_isDeleted = false;
		}

		#endregion
		
	}
}
