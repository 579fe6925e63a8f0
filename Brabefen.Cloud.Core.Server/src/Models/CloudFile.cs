using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Brabefen.Cloud.Core.Interfaces;
using Brabefen.Cloud.Core.Interfaces.Constants;
using Brabefen.Cloud.Core.Server.Interfaces;
using Brabefen.Cloud.Core.Server.Storage;

namespace Brabefen.Cloud.Core.Server.Models
{
    /// <summary>
    /// A file on a cloud platform; Filename and Name share one field, and the working storage path
    /// follows the attached storage content when one is set.
    /// </summary>
    [DataContract]
    public class CloudFile : ILocation, IAutoProperties
    {
        #region Private Members

        private String _id;
        private String _filename;
        private Int64 _size;
        private String _extension;
        private String _tenant;

        private String _parentId;
        private string _downloadUrl;

        private DateTime? _createdDate;
        private DateTime? _modifiedDate;

        private String _createdBy;
        private String _modifiedBy;

        private DateTime? _asOf;

        private String _originData;
        private PlatformType _platform;
        private PlatformResourceType _resourceType;

        private IStorageFile _workingStorageContent;
        private String _workingStoragePath;

        /// <summary>
        /// Default Json property name exposes preset properties
        /// </summary>
        [DataMember(Name = "Properties")]
        private Dictionary<String, Object> _properties;

        /// <summary>
        /// List<String> for storing where the parents to this object scale to the platform root.
        /// </summary>
        /// <remarks>Defaultly set to empty.</remarks>
        private List<String> _parentReference;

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

        /// <summary>
        /// Gets or sets the filename.  This value is also accessible via the <see cref="Name"/> property of the <see cref="ILocation"/> inteface.
        /// </summary>
        [DataMember]
        public String Filename
        {
            get { return _filename; }
            set { _filename = value; }
        }

        /// <summary>
        /// Gets or sets the Name.  This value is also accessible via the <see cref="Name"/> property of the <see cref="ILocation"/> inteface.
        /// </summary>
        [DataMember]
        public String Name
        {
            get { return _filename; }
            set { _filename = value; }
        }

        /// <summary>
        /// The IsContainer property of the location. This indicates whether the location contains other locations.
        /// </summary>
        [DataMember]
        public Boolean IsContainer
        {
            // A file never holds other locations; the empty setter lets deserialization assign the
            // member without effect.
            get { return false; }
            set { }
        }

        [DataMember]
        public Int64 Size
        {
            get { return _size; }
            set { _size = value; }
        }

        [DataMember]
        public String Extension
        {
            get { return _extension; }
            set { _extension = value; }
        }

        [DataMember]
        public String ParentId
        {
            get { return _parentId; }
            set { _parentId = value; }
        }

        [DataMember]
        public String DownloadUrl
        {
            get { return _downloadUrl; }
            set { _downloadUrl = value; }
        }

        [DataMember]
        public DateTime? Created
        {
            get { return _createdDate; }
            set { _createdDate = value; }
        }

        [DataMember]
        public DateTime? LastModified
        {
            get { return _modifiedDate; }
            set { _modifiedDate = value; }
        }

        [DataMember]
        public String CreatedBy
        {
            get { return _createdBy; }
            set { _createdBy = value; }
        }

        [DataMember]
        public String ModifiedBy
        {
            get { return _modifiedBy; }
            set { _modifiedBy = value; }
        }

        /// <summary>
        /// Gets or sets the as of date.  This property is not stored with the object.
        /// </summary>
        /// <remarks>
        /// <para>The 'AsOf' value is used when <see cref="CloudFile"/>s were retrieved for a date earlier than the modified time of the file itself.
        /// This value represents the date and time at which the data retrieved by the associated <see cref="ILocationProvider"/> was requested.</para>
        /// <para>A null value indicates no historical context is available.</para>
        /// </remarks>
        [StorageIgnore]
        [DataMember]
        public DateTime? AsOf
        {
            get { return _asOf; }
            set { _asOf = value; }
        }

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
        /// Gets or sets the working storage content.
        /// </summary>
        /// <value>The working storage content.</value>
        /// <remarks>
        /// <para>The 'WorkingStorageContent' value is not serialized; setting it also updates the <see cref="WorkingStoragePath"/>.</para>
        /// </remarks>
        [StorageIgnore]
        [IgnoreDataMember]
        public IStorageFile WorkingStorageContent
        {
            // Returns only the attached content; this getter never reloads it from the path.
            get
            {
                return _workingStorageContent;
            }
            set
            {
                _workingStorageContent = value;

                // ensure working path is synchronized
                if(_workingStorageContent != null)
                {
                    _workingStoragePath = _workingStorageContent.GetPath();
                }
            }
        }

        /// <summary>
        /// Connects to the working storage path described in this instance.
        /// </summary>
        /// <param name="storage">The storage provider instance to use as the resolver for the working storage path.</param>
        public void ConnectToWorkingStorage(IFileStorageProvider storage)
        {
            // Replaces any attached content with whatever the provider resolves for the current
            // path; the path is then refreshed from that content on the next read.
            _workingStorageContent = storage.GetFile(this.WorkingStoragePath);
        }

        [DataMember]
        public String WorkingStoragePath
        {
            get
            {
                // ensure working path is synchronized
                if(_workingStorageContent != null)
                {
                    _workingStoragePath = _workingStorageContent.GetPath();
                }

                return _workingStoragePath;
            }
            set
            {
                // The path may only be set while no content is attached; deserializing into an
                // attached instance therefore throws here.
                if(_workingStorageContent != null)
                {
                    throw new InvalidOperationException("Setter of WorkingStoragePath ignored.  WorkingStoragePath is automatically managed from the 'WorkingStorageContent' value when available.");
                }
                else
                {
                    _workingStoragePath = value;
                }
            }
        }

        [DataMember]
        public String Tenant
        {
            get { return _tenant; }
            set { _tenant = value; }
        }

        /// <summary>
        /// Gets a read-only copy of the AutoProperties for this instance.
        /// </summary>
        /// <remarks>
        /// <para>When encoding this value to JSON, over-ride of the Data-Member, via naming it 'Properties' just above,
        /// needs to be applied so the properties all output flatly, as if the properties value is an IReadOnlyDictionary. </para>
        /// <para>When decoding JSON into this object, the attribute 'Properties' will automatically link to this value through
        /// the naming override
        /// </para>
        /// </remarks>
        [IgnoreDataMember]
        public IReadOnlyDictionary<String, Object> Properties
        {
            get
            {
                // Wraps the live dictionary rather than copying it, so later AddProperty or
                // RemoveProperty calls show through an earlier view.
                return new ReadOnlyDictionary<string, object>(_properties);
            }
        }

        /// <summary>
        /// Reset runs first so the property bag and parent list exist before any other member is
        /// used.
        /// </summary>
        public CloudFile() : base()
        {
            Reset();
        }

        /// <summary>
        /// The raw source text is kept only in a private field and is not part of the serialized
        /// contract.
        /// </summary>
        public CloudFile(String sourceJson) : this()
        {
            _originData = sourceJson;
        }

        /// <summary>
        /// Working storage, tenant, resource type, creator, modifier and resource URL are not
        /// cleared here and keep their previous values.
        /// </summary>
        public void Reset()
        {
            _id = String.Empty;
            _filename = String.Empty;
            _size = 0;
            _extension = String.Empty;
            _parentId = String.Empty;
            _asOf = null;
            LastModified = null;
            Created = null;
            _downloadUrl = String.Empty;
            // -1 is stored as a marker outside the declared platform values, meaning no platform
            // has been assigned yet.
            _platform = (PlatformType) (-1);
            _parentReference = new List<string>();
            _isDeleted = false;

            // housekeeping
            if (_properties == null) _properties = new Dictionary<String, Object>();
            // Clears the existing dictionary instead of replacing it, so any view returned by
            // Properties sees it empty.
            _properties.Clear();
        }

        /// <summary>
        /// Adds or overwrites; a repeated name keeps only the latest value, and a null name throws
        /// from the dictionary.
        /// </summary>
        public void AddProperty(String propertyName, Object value)
        {
            if (_properties.ContainsKey(propertyName))
            {
                _properties[propertyName] = value;
            }
            else
            {
                _properties.Add(propertyName, value);
            }
        }

        /// <summary>
        /// Returns false when the key is absent instead of throwing.
        /// </summary>
        public Boolean RemoveProperty(String key)
        {
            Boolean returnVal = false;

            if (_properties.ContainsKey(key))
            {
                _properties.Remove(key);
                returnVal = true;
            }

            return returnVal;
        }

        /// <summary>
        /// List<String> for storing where the parents to this object scale to the platform root.
        /// </summary>
        /// <remarks>Values should always be in the first to the last order of object to parent.
        /// The values could be Resource Names, Ids, or URLs, depending on the platform in question.
        /// They should always contain unique values that could be used to programmatically retrieve the object's parent if that
        /// parent is in the reference list.</remarks>
        [DataMember]
        public List<String> ParentReference
        {
            get { return _parentReference; }
            set { _parentReference = value; }
        }

        public static implicit operator String(CloudFile file)
        {
            return String.Format(
                "{0} {1} (size {2} bytes)",
                file.ResourceType,
                file.Id + ((file.Name != file.Id) ? " (" + file.Name + ")" : String.Empty),
                file.Size);
        }

        public override String ToString()
        {
            return (String)this;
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

    }
}
