using System;
using System.Runtime.Serialization;
using Brabefen.Cloud.Core.Interfaces;
using Brabefen.Cloud.Core.Interfaces.Constants;

namespace Brabefen.Cloud.Core.Server.Models
{
    /// <summary>
    /// A comment treated as a location; its Name and Message share one field.
    /// </summary>
    [DataContract]
    public class CloudComment : ILocation
    {
        #region Private Members

        private String _id;
        private String _parentId;
        private String _message;
        private String _userId;
        private String _threadId;
        private DateTime? _created;
        private DateTime? _modified;
        private Boolean _isReply;
        private PlatformType _platform;
        private PlatformResourceType _resourceType;

        private String _originData;
        private String _resourceUrl;
        private bool _isDeleted;

        #endregion

        #region Public Members

        [DataMember]
        public String Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Gets or sets the name.  This value is also accessible via the <see cref="Name"/> property of the <see cref="ILocation"/> interface.
        /// </summary>
        /// <remarks>For <see cref="CloudComment"/>s, this value is actually the <see cref="Message"/> value.</remarks>
        [DataMember]
        public String Name
        {
            // Reads and writes the message, so Name and Message always hold the same text.
            get { return _message; }
            set { _message = value; }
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

        [DataMember]
        public PlatformResourceType ResourceType
        {
            get { return _resourceType; }
            set { _resourceType = value; }
        }

        /// <summary>
        /// Gets or sets the platform that this <see cref="CloudComment"/> is mapped to.
        /// </summary>
        [DataMember]
        public PlatformType Platform
        {
            get { return _platform; }
            set { _platform = value; }
        }

        [DataMember]
        public String ParentId
        {
            get { return _parentId; }
            set { _parentId = value; }
        }

        [DataMember]
        public String Message
        {
            get { return _message; }
            set { _message = value; }
        }

        [DataMember]
        public DateTime? Created
        {
            get { return _created; }
            set { _created = value; }
        }

        [DataMember]
        public DateTime? Modified
        {
            get { return _modified; }
            set { _modified = value; }
        }

        [DataMember]
        public Boolean IsReply
        {
            get { return _isReply; }
            set { _isReply = value; }
        }

        [DataMember]
        public String UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        [DataMember]
        public String ThreadId
        {
            get { return _threadId; }
            set { _threadId = value; }
        }

        /// <summary>
        /// List<String> for storing where the parents to this object scale to the platform root.
        /// </summary>
        [DataMember]
        public System.Collections.Generic.List<String> ParentReference
        {
            // Always null, unlike the empty list on CloudUser; assignments are discarded.
            get { return null; }
            set { }
        }

        [DataMember]
        public String ResourceUrl
        {
            get { return _resourceUrl; }
            set { _resourceUrl = value; }
        }

        /// <summary>
        /// This flag confirms if the location has been deleted at the platform.
        /// </summary>
        [DataMember]
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set { _isDeleted = value; }
        }

        #endregion

        #region Constructor's & Reset

        public CloudComment() : base()
        {
            Reset();
        }

        public CloudComment(String sourceJson) : this()
        {
            _originData = sourceJson;
        }

        /// <summary>
        /// Dates, platform, resource type and resource URL keep their previous values after a
        /// reset.
        /// </summary>
        public void Reset()
        {
            _id = String.Empty;
            _parentId = String.Empty;
            _threadId = String.Empty;
            _userId = String.Empty;
            _message = String.Empty;
            _isReply = false;
            _isDeleted = false;

        }


        #endregion


    }
}
