using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

using Brabefen.Cloud.Core.Interfaces;
using Brabefen.Cloud.Core.Server.Interfaces.Models;
using Brabefen.Cloud.Core.Server.Models;

namespace Brabefen.Cloud.Core.Server.Interfaces.Models
{
	/// <summary>
	/// Represents a hierarchy of Elements that define a migration scope.
	/// </summary>
	[KnownType(typeof(ManifestContainer)),
	 KnownType(typeof(ManifestLeaf)),
	 KnownType(typeof(ManifestComment)),
	 KnownType(typeof(ManifestVersion)),
	 KnownType(typeof(CloudFolder)),
	 KnownType(typeof(CloudFile)),
	 KnownType(typeof(CloudUser)),
	 KnownType(typeof(CloudFileVersion)),
	 KnownType(typeof(CloudComment)),
	 KnownType(typeof(CloudMailbox)),
	 DataContract]
	public class Manifest : ManifestElement
	{
		// Performant
		[DataMember] private ManifestElement _root;
		// Informational/Diagnostic/Human
		[DataMember] public string RelatedResourceType { get; set; }

		[DataMember] public string RelatedLocationId { get; set; }



		[DataMember] public Guid ConnectionId { get; set; }
		[DataMember] public string RouteId { get; set; }

		/// <summary>
		/// The root container of a manifest.
		/// </summary>
		public ManifestElement Root
		{
			get => _root;
			set
			{
				_root = value;
				if (_root != null)
				{
					// Setting the root also sets its parent to this manifest, so walking up Parent
					// from any element reaches the manifest. The old root's parent is left
					// unchanged.
					_root.Parent = this;
				}
			}
		}

		/// <summary>
		/// Serializes the current manifest into the <paramref name="stm"/>.
		/// </summary>
		/// <param name="stm">Where to serialize the manifest to.</param>
		public void ToXml(Stream stm)
		{
			// The writer is flushed and not disposed, so the caller keeps ownership of the stream
			// and must close it.
			var ww = XmlWriter.Create(stm);
			// One static serializer is shared by every call; the KnownType list on this class is
			// what lets the concrete element and entity types be written and read.
			_serializer.WriteObject(ww, this);
			ww.Flush();
		}

		/// <summary>
		/// Deserializes the <paramref name="xmlStream"/> into a <see cref="Manifest"/>.
		/// </summary>
		/// <param name="xmlStream">Where to serialized the Manifest from.</param>
		/// <returns>A Manifest reconstituted from the given <paramref name="xmlStream"/>.</returns>
		public static Manifest FromXml(Stream xmlStream)
			=> (Manifest)_serializer.ReadObject(xmlStream);

		// Set up a Serializer for convenient reuse.
		private static DataContractSerializer _serializer = new DataContractSerializer(typeof(Manifest));
	}
}
