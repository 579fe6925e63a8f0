using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using Brabefen.Cloud.Core.Interfaces;
using Brabefen.Cloud.Core.Server.Interfaces.Models;
using Brabefen.Cloud.Core.Server.Models;

namespace Brabefen.Cloud.Core.Server.Interfaces.Models
{
	[DataContract(IsReference = true)]
	public class ManifestLeaf : ManifestElement
	{
		/// <summary>
		/// A performant hash of identifying info to the Versions related to this element.
		/// </summary>
		[DataMember] private ConcurrentDictionary<string/*Entity.Id + Entity.Version*/, ManifestVersion> _versions
			= new ConcurrentDictionary<string, ManifestVersion>();
		/// <summary>
		/// A performant hash of identifying info the Comments related to this element.
		/// </summary>
		[DataMember] private ConcurrentDictionary<string/*Entity.Id*/, ManifestComment> _comments
			= new ConcurrentDictionary<string, ManifestComment>();

		/// <summary>
		/// Initializes a new instance of the <see cref="ManifestLeaf"/> class.
		/// </summary>
		/// <param name="loc">The Location entity value to populate this ManifestElement.</param>
		public ManifestLeaf(ILocation loc)
		{
			Entity = loc;
			// loc must not be null.
			LocationId = loc.Id;
		}



		/// <summary>
		/// All the Versions that "belong" to this artifact.
		/// </summary>
		public IEnumerable<ManifestVersion> Versions
			=> _versions.Values.OrderByDescending(
				mv =>
				{
					var createdDt = DateTime.MinValue;

					if (mv.Entity != null)
					{
						// An entity that is not a CloudFileVersion causes a NullReferenceException
						// here.
						var date = (mv.Entity as CloudFileVersion).Created;
						if (!date.HasValue)
						{
							// A single version without Created makes the whole enumeration throw;
							// a version with no entity sorts last as MinValue.
							throw new InvalidOperationException(
								$"Can't sort Versions list chronologically because of missing Created timestamp value.");
						}

						createdDt = date.Value;
					}

					return createdDt;
				});

		/// <summary>
		/// Adds a version to this element.
		/// </summary>
		/// <param name="child">The version to add.</param>
		/// <returns>True if successful.</returns>
		public bool AddVersion(ManifestVersion child)
		{
			if (null == child)
			{
				return false;
			}

			// Parent is assigned before validation, so a version that fails the check below still
			// points to this leaf.
			child.Parent = this;

			if (null == child.Entity ||
				string.IsNullOrEmpty((child.Entity as CloudFileVersion).Id) ||
				string.IsNullOrEmpty((child.Entity as CloudFileVersion).Version))
			{
				throw new InvalidOperationException(
					$"Cannot add {nameof(ManifestVersion)} w/o a populated {nameof(CloudFileVersion)} as the {nameof(ManifestVersion.Entity)} payload.");
			}

			// Key is LocationId plus the version string, for example "f1" and "3" give "f13".
			// Different pairs can join to the same key and then TryAdd rejects the second one.
			return _versions.TryAdd(child.LocationId + (child.Entity as CloudFileVersion).Version, child);
		}

		/// <summary>
		/// Removes a version from this element.
		/// </summary>
		/// <param name="child">The version to remove.</param>
		/// <returns>True if successful.</returns>
		public bool RemoveVersion(ManifestVersion child)
		{
			if (null == child)
			{
				return false;
			}

			child.Parent = null;

			ManifestVersion _ = default(ManifestVersion);
			// The key is built the same way as in AddVersion; a version whose entity is null or
			// not a CloudFileVersion throws here.
			return _versions.TryRemove(child.LocationId + (child.Entity as CloudFileVersion).Version, out _);
		}

		/// <summary>
		/// All the Comments that "belong" to this artifact.
		/// </summary>
		public IEnumerable<ManifestComment> Comments
			=> _comments.Values.OrderBy(
				mc =>
				{
					DateTime? createdDt = DateTime.MinValue;
					if (mc.Entity != null)
					{
						// Comments with a null Created sort before every dated comment, including
						// those without an entity, since null sorts lowest.
						createdDt = (mc.Entity as CloudComment).Created;
					}
					return createdDt;
				});

		/// <summary>
		/// Adds a comment to this element.
		/// </summary>
		/// <param name="child">The comment to add.</param>
		/// <returns>True if successful.</returns>
		public bool AddComment(ManifestComment child)
		{
			if (null == child)
			{
				return false;
			}

			// Parent is assigned before the entity check, so a rejected comment still points to
			// this leaf.
			child.Parent = this;

			if (null == child.Entity ||
				string.IsNullOrEmpty((child.Entity as CloudComment).Id))
			{
				throw new InvalidOperationException(
					$"Cannot add {nameof(ManifestComment)} w/o a populated {nameof(CloudComment)}.{nameof(CloudComment.Id)} as the {nameof(ManifestComment.Entity)} payload.");
			}

			// Keyed by LocationId, so a second comment with the same id is rejected and TryAdd
			// returns false.
			return _comments.TryAdd(child.LocationId, child);
		}

		/// <summary>
		/// Removes a comment from this element.
		/// </summary>
		/// <param name="child">The comment to remove.</param>
		/// <returns>True if successful.</returns>
		public bool RemoveComment(ManifestComment child)
		{
			if (null == child)
			{
				return false;
			}

			child.Parent = null;

			return _comments.TryRemove(child.LocationId, out child);
		}
		// Informational/Diagnostic/Human
		[DataMember] public string RelatedLocationId { get; set; }
		[DataMember] public string RelatedResourceType { get; set; }
	}
}
