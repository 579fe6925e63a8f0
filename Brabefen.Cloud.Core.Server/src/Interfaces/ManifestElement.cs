using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Brabefen.Cloud.Core.Interfaces;
using Brabefen.Cloud.Core.Server.Interfaces.Models;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
	/// <summary>
	/// This class is the base type for the elements of a migration manifest:
	/// Manifest, ManifestContainer, ManifestLeaf, ManifestVersion and ManifestComment.
	/// </summary>
	[DataContract(IsReference = true)]
	public abstract class ManifestElement
	{
		[DataMember]
		private ManifestElement _parent;

		/// <summary>
		/// The element which contains this element.
		/// </summary>
		public ManifestElement Parent
		{
			get => _parent;
			internal set
			{
				_parent = value;
			}
		}

		/// <summary>
		/// Value of .Id property of the <see cref="Entity"/> value.
		/// Used for crawling of <see cref="ManifestContainer.Children"/> or <see cref="ManifestLeaf.Versions"/>
		/// </summary>
		[DataMember]
		public string LocationId { get; set; }

		/// <summary>
		/// The POCO which represents the actual entity represented by this element.
		/// </summary>
		[DataMember]
		public ILocation Entity { get; set; }






		/// <summary>
		/// This data can be used to hold service configuration information.
		/// This data hangs off of an element so that it can be automatically restored when this element
		///  type is deserialized (regardless of leaf, container, root level).  There are times when you
		///  may need to get a quick value that was in effect at time came out serialized-otherwise you
		///  would spin-up a WebService proxy which may be undesireable.  Stash configuration info here.
		/// </summary>
		public ConcurrentDictionary<string, string> ExtensionData => _extensionData;

		/// <summary>
		/// This data can be used to hold service configuration information.
		/// This data hangs off of an element so that it can be automatically restored when this element
		///  type is deserialized (regardless of leaf, container, root level).  There are times when you
		///  may need to get a quick value that was in effect at time came out serialized-otherwise you
		///  would spin-up a WebService proxy which may be undesireable.  Stash configuration info here.
		/// </summary>
		[DataMember]
		private ConcurrentDictionary<string, string> _extensionData = new ConcurrentDictionary<string, string>();





		/// <summary>
		/// Performant enumeration of all descending manifest elements which partitions the content into
		///  correct epoch-iteration order for efficient migration.
		/// </summary>
		public IEnumerable<ManifestElement> Descendants()
		{
			// A stack makes this depth-first: each element is yielded before its children, so a
			// parent always comes before anything beneath it. Children are pushed in the order
			// AllChildren lists them and popped in reverse.
			var nextEpochElements = new Stack<ManifestElement>();

			nextEpochElements.Push(this);

			while (0 < nextEpochElements.Count)
			{
				var nextElement = nextEpochElements.Pop();

				// Children are gathered only after the caller resumes, so elements added to an
				// element already yielded during enumeration are still visited.
				yield return nextElement;

				foreach (var childElement in AllChildren(nextElement))
				{
					nextEpochElements.Push(childElement);
				}
			}
		}

		/// <summary>
		/// Returns a fresh list, never null; an element with nothing beneath it gives an empty list
		/// and ends that branch.
		/// </summary>
		private IEnumerable<ManifestElement> AllChildren(ManifestElement parentElement)
		{
			var children = new List<ManifestElement>();

			// IF root...
			if (parentElement is Manifest manifest && null != manifest.Root)
			{
				// get root
				children.Add(manifest.Root);
			}

			// IF container...
			if (parentElement is ManifestContainer mContainer)
			{
				// get children
				foreach (var mChild in mContainer.Children)
				{
					// Children reads a copy of the container's dictionary, so changes made
					// concurrently do not disturb this loop.
					children.Add(mChild.Value);
				}
			}

			//IF leaf...
			if (parentElement is ManifestLeaf mLeaf)
			{
				// get versions
				foreach (var mVersion in mLeaf.Versions)
				{
					// Versions are sorted newest first and the Versions getter throws if a
					// CloudFileVersion has no Created value, which ends the whole enumeration.
					children.Add(mVersion);
				}

				// get comments
				foreach (var mComment in mLeaf.Comments)
				{
					children.Add(mComment);
				}
			}

			//IF comment...
			if (parentElement is ManifestComment mComment1)
			{
				// get replies
				foreach (var reply in mComment1.Replies)
				{
					// Replies are walked as children of their comment, so a reply holding replies
					// of its own is descended too.
					children.Add(reply.Value);
				}
			}

			return children;
		}
	}
}
