using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Brabefen.Cloud.Core.Interfaces;
using Brabefen.Cloud.Core.Server.Interfaces.Models;

namespace Brabefen.Cloud.Core.Server.Interfaces.Models
{
	/// <summary>
	/// IsReference keeps shared references, including the Parent back-links, so the tree serializes
	/// without looping.
	/// </summary>
	[DataContract(IsReference = true)]
	public class ManifestContainer : ManifestElement
	{
		// Performant
		[DataMember]
		private ConcurrentDictionary<string, ManifestElement> _children = new ConcurrentDictionary<string, ManifestElement>();

		/// <summary>
		/// Initializes a new instance of the <see cref="ManifestContainer"/> class.
		/// </summary>
		/// <param name="loc">The Location entity value to populate this ManifestElement.</param>
		public ManifestContainer(ILocation loc)
		{
			Entity = loc;
			// loc must not be null; the LocationId is read from it and becomes the key in the
			// parent's Children.
			LocationId = loc.Id;
			RelatedLocationId = UnknownLocationId;
		}




		public static readonly string UnknownLocationId = "???";
		/// <summary>
		/// A list of the values—ManifestElements—that are related to this element.
		/// Containers of Versions and Comments can easily be derived 
		///  from leaves (having Versions/Comments), where Container
		///  in this context are those that can have Children.
		///  Root containers are easily identified as being 
		///  the same as Manifest.Root.
		/// Thus, containers are those where Entity.RelatedLocationId is
        /// a key found elsewhere in the manifest.
		/// </summary>
		public IReadOnlyDictionary<string, ManifestElement> Children
		{
			get
			{
				// Returns a copy each time, so callers cannot change the container through
				// Children and every read allocates.
				return new Dictionary<string, ManifestElement>(_children);
			}
		}

		/// <summary>
		/// Adds a child element to this container.
		/// </summary>
		/// <param name="child">The child to add.</param>
		/// <returns>True if successful.</returns>
		public bool AddChild(ManifestElement child)
		{
			if (null == child)
			{
				return false;
			}

			// Parent is set even when TryAdd fails because the LocationId is already a key; the
			// duplicate is not stored but still points here.
			child.Parent = this;

			// The key is the LocationId, so a null LocationId makes TryAdd throw.
			return _children.TryAdd(child.LocationId, child);
		}

		/// <summary>
		/// Removes a child from this container.
		/// </summary>
		/// <param name="child">The child to remove.</param>
		/// <returns>True if successful.</returns>
		public bool RemoveChild(ManifestElement child)
		{
			if (null == child)
			{
				return false;
			}

			child.Parent = null;

			// Removal is by LocationId, so any element with the same id is removed, and Parent is
			// cleared even if nothing was removed.
			return _children.TryRemove(child.LocationId, out child);
		}
		// Informational/Diagnostic/Human
		[DataMember]
		public string RelatedResourceType { get; set; }

		[DataMember] public string RelatedLocationId { get; set; }
	}
}
