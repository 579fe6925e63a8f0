/*
 * Holds one folder as a serializable location: identifiers, size, child-folder, total and unread
 * counts, rights and owner strings, plus the platform, resource type and deleted flag shared with
 * the other location models. Every property passes straight through to a private field except
 * IsContainer, fixed at true, and ParentReference, fixed at null, whose setters discard their
 * input. The constructor runs Reset so a new instance starts with empty strings and zero counts
 * before a caller fills it in.
 */
using System;
using System.Runtime.Serialization;
using Brabefen.Cloud.Core.Interfaces;
using Brabefen.Cloud.Core.Interfaces.Constants;

namespace Brabefen.Cloud.Core.Server.Models
{
    /// <summary>
    /// Only the [DataMember] properties are written by a data-contract serializer; the private
    /// fields carry no attribute and travel through those properties.
    /// </summary>
    [DataContract]
    public class CloudEWSFolder : ILocation
    {
        #region Private Members

        private String _id;
        private string _name;

        private String _parentId;
        private long _size;
        private int _childFolderCount;
        private string _effectiveRights;
        private int _totalCount;
        private int _unreadCount;
        private string _rootParentFolder;
        private string _ownerType;
        private string _parentUsername;
        private PlatformType _platform;
        private PlatformResourceType _resourceType;
        private DateTime? _asOf;
        private string _resourceUrl;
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
        public String ParentId
        {
            get { return _parentId; }
            set { _parentId = value; }
        }

        [DataMember]
        public long Size
        {
            get { return _size; }
            set { _size = value; }
        }

        [DataMember]
        public int ChildFolderCount
        {
            get { return _childFolderCount; }
            set { _childFolderCount = value; }
        }

        [DataMember]
        public string EffectiveRights
        {
            get { return _effectiveRights; }
            set { _effectiveRights = value; }
        }
        [DataMember]
        public int TotalCount
        {
            get { return _totalCount; }
            set { _totalCount = value; }
        }
        [DataMember]
        public int UnreadCount
        {
            get { return _unreadCount; }
            set { _unreadCount = value; }
        }

        [DataMember]
        public string RootParentFolder
        {
            get { return _rootParentFolder; }
            set { _rootParentFolder = value; }
        }
        [DataMember]
        public string OwnerType
        {
            get { return _ownerType; }
            set { _ownerType = value; }
        }
        [DataMember]
        public string ParentUsername
        {
            get { return _parentUsername; }
            set { _parentUsername = value; }
        }

        /// <summary>
        /// Gets or sets the platform that this <see cref="CloudEWSFolder"/> is mapped to.
        /// </summary>
        [DataMember]
        public PlatformType Platform
        {
            get { return _platform; }
            set { _platform = value; }
        }

        /// <summary>
        /// Always reports true and ignores assignment, so a deserialized payload carrying false
        /// cannot change it.
        /// </summary>
        [DataMember]
        public Boolean IsContainer
        {
            get { return true; }
            set { }
        }
        [DataMember]
        public DateTime? AsOf
        {
            get { return _asOf; }
            set { _asOf = value; }
        }

        [DataMember]
        public PlatformResourceType ResourceType
        {
            get { return _resourceType; }
            set { _resourceType = value; }
        }
        /// <summary>
        /// Always returns null and drops any assigned list; code walking parents must check for
        /// null here, unlike CloudUser, which returns an empty list.
        /// </summary>
        [DataMember]
        public System.Collections.Generic.List<string> ParentReference
        {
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

        /// <summary>
        /// A data-contract serializer does not run this constructor, so a deserialized folder skips
        /// Reset and any member absent from the payload stays null or zero rather than empty.
        /// </summary>
        public CloudEWSFolder() : base()
        {
            Reset();
        }

        /// <summary>
        /// Clears every field except the resource type, AsOf and ResourceUrl, which keep whatever
        /// they held; on a new instance those are still the enum's zero value and null.
        /// </summary>
        public void Reset()
        {
            _id = String.Empty;
            _name = String.Empty;
            _parentId = String.Empty;
            _size = 0;
            _childFolderCount =0;
            _effectiveRights = String.Empty;
            _totalCount = 0;
            _unreadCount = 0;
            _rootParentFolder = String.Empty;
            _ownerType = String.Empty;
            _parentUsername = String.Empty;
            // Platform is set to the cast value -1 instead of being left at the enum's zero value,
            // the same starting value the file and folder models use.
            _platform = (PlatformType)(-1);
            _isDeleted = false;

        }

    }
}
