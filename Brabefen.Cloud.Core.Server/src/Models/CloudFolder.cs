using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Brabefen.Cloud.Core.Interfaces;
using Brabefen.Cloud.Core.Interfaces.Constants;

namespace Brabefen.Cloud.Core.Server.Models
{
    /// <summary>
    /// A cloud folder; Filename and Name share one field, and the extra platform values sit in a
    /// property bag serialized as "Properties".
    /// </summary>
    [DataContract]
    public class CloudFolder : ILocation, IAutoProperties
    {
        #region Private Members

        private String _id;
        private String _filename;

        private String _parentId;
        private Int64 _size;

        private DateTime? _created;
        private DateTime? _modified;

        private PlatformType _platform;
        private PlatformResourceType _resourceType;
        private string _createdBy;
        private string _modifiedBy;

        /// <summary>
        /// List<String> for storing where the parents to this object scale to the platform root.
        /// </summary>
        /// <remarks>Defaultly set to empty.</remarks>
        private List<String> _parentReference;

        private String _originData;
        private DateTime? _asOf;

        /// <summary>
        /// Default Json property name exposes preset properties
        /// </summary>
        [DataMember(Name = "Properties")]
        private Dictionary<String, Object> _properties;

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
        /// Gets or sets the filename.  This value is also accessible via the <see cref="Name"/> property of the <see cref="ILocation"/> interface.
        /// </summary>
        [DataMember]
        public String Filename
        {
            get { return _filename; }
            set { _filename = value; }
        }

        /// <summary>
        /// Gets or sets the Name. This value is also accessible via the <see cref="Name"/> property of the <see cref="ILocation"/> interface.
        /// </summary>
        [DataMember]
        public String Name
        {
            // Shares its backing field with Filename, so renaming through either property renames
            // both.
            get { return _filename; }
            set { _filename = value; }
        }

        [DataMember]
        public String ParentId
        {
            get { return _parentId; }
            set { _parentId = value; }
        }

        [DataMember]
        public Int64 Size
        {
            get { return _size; }
            set { _size = value; }
        }

        [DataMember]
        public DateTime? Created
        {
            get { return _created; }
            set { _created = value; }
        }

        [DataMember]
        public DateTime? LastModified
        {
            get { return _modified; }
            set { _modified = value; }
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
        /// Gets or sets the platform that this <see cref="CloudFolder"/> is mapped to.
        /// </summary>
        [DataMember]
        public PlatformType Platform
        {
            get { return _platform; }
            set { _platform = value; }
        }

        /// <summary>
        /// The IsContainer property of the location. This indicates whether the location contains other locations.
        /// </summary>
        [DataMember]
        public Boolean IsContainer
        {
            // Always true; values assigned during deserialization are dropped.
            get { return true; }
            set { }
        }

        /// <summary>
        /// Gets or sets the as of date.
        /// </summary>
        /// <remarks>
        /// <para>The 'AsOf' value is used when <see cref="CloudFolder"/>s were retrieved for a date earlier than the modified time of the Folder itself.
        /// This value represents the date and time at which the data retrieved by the associated <see cref="ILocationProvider"/> was requested.</para>
        /// <para>A null value indicates no historical context is available.</para>
        /// </remarks>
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

        [DataMember]
        public List<String> ParentReference
        {
            get { return _parentReference; }
            set { _parentReference = value; }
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
                // A live read-only wrapper over the same dictionary, not a snapshot; later changes
                // show through it.
                return new ReadOnlyDictionary<String, Object>(_properties);
            }
        }

        #endregion

        #region Constructor's & Methods

        /// <summary>
        /// Reset creates the property bag, so AddProperty and RemoveProperty are usable straight
        /// after construction.
        /// </summary>
        public CloudFolder() : base()
        {
            Reset();
        }

        /// <summary>
        /// The source text is held privately and is never serialized.
        /// </summary>
        public CloudFolder(String sourceJson) : this()
        {
            _originData = sourceJson;
        }

        public static implicit operator String(CloudFolder folder)
        {
            // Appends the name in brackets only when it differs from the id; there is no size,
            // e.g. "Folder 12 (Docs)".
            return String.Format("{0} {1}", folder.ResourceType, folder.Id + ((folder.Name != folder.Id) ? " (" + folder.Name + ")" : String.Empty));
        }

        public override String ToString()
        {
            return (String) this;
        }

        /// <summary>
        /// Dates, creator, modifier, resource type, as-of date and resource URL survive a reset
        /// unchanged.
        /// </summary>
        public void Reset()
        {
            _id = String.Empty;
            _filename = String.Empty;
            _parentId = String.Empty;
            _size = 0;
            // -1 is a marker meaning no platform has been assigned.
            _platform = (PlatformType) (-1);
            _parentReference = new List<string>();
            _isDeleted = false;

            // housekeeping
            if (_properties == null) _properties = new Dictionary<String, Object>();
            // Cleared in place so views already handed out by Properties also empty.
            _properties.Clear();

        }
        /// <summary>
        /// Upserts, so a repeated key replaces the earlier value instead of throwing.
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
        /// Reports whether anything was removed; a missing key is not an error.
        /// </summary>
        public Boolean RemoveProperty(String propertyName)
        {
            Boolean returnVal = false;

            if (_properties.ContainsKey(propertyName))
            {
                _properties.Remove(propertyName);
                returnVal = true;
            }

            return returnVal;
        }

        [OnDeserialized]
        private void OnDeserializedEnsureProperties(StreamingContext context)
        {
            if (_properties == null) _properties = new Dictionary<String, Object>();
        }

        #endregion

    }

}
