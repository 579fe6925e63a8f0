using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Brabefen.Cloud.Core.Interfaces;
using Brabefen.Cloud.Core.Server.Interfaces.Models;

namespace Brabefen.Cloud.Core.Server.Interfaces.Models
{
	[DataContract(IsReference = true)]
	public class ManifestComment : ManifestElement
	{
		// Informational/Diagnostic/Human
		[DataMember]
		private ConcurrentDictionary<string, ManifestComment> _replies = new ConcurrentDictionary<string, ManifestComment>();

		/// <summary>
		/// Initializes a new instance of the <see cref="ManifestComment"/> class.
		/// </summary>
		/// <param name="loc">The Location entity value to populate this ManifestElement.</param>
		public ManifestComment(ILocation loc)
		{
			Entity = loc;
			LocationId = loc.Id;
		}



		/// <summary>
		/// A list of the replies associated with the comment. These are contained within this list
		///  instead of each having their own Comment instance to reflect them being an attribute
		///  of the Comment in the WebUI, et.al.
		/// </summary>
		public IReadOnlyDictionary<string, ManifestComment> Replies
		{
			get
			{
				// A copy is returned, so Replies cannot change the comment and each read
				// allocates.
				return new Dictionary<string, ManifestComment>(_replies);
			}
		}

		/// <summary>
		/// Adds a reply to this comment.
		/// Because comment replies are not comments and are not containers,
		///  it doesn't even have the "Child" concept; rather they are
		///  "Replies" (not children).
		/// As such, the parenthood of a comment
		/// is aberrant (for backward compatibility) to other
		/// containing element types.
		/// </summary>
		/// <param name="child">The reply to add.</param>
		/// <returns>True if successful.</returns>
		public bool AddReply(ManifestComment child)
		{
			if (null == child)
			{
				return false;
			}

			// Parent is set even when the id is already present and TryAdd returns false.
			child.Parent = this;

			return _replies.TryAdd(child.LocationId, child);
		}

		/// <summary>
		/// Removes a reply from this comment.
		/// </summary>
		/// <param name="child">The reply to remove.</param>
		/// <returns>True if successful.</returns>
		public bool RemoveReply(ManifestComment child)
		{
			if (null == child)
			{
				return false;
			}

			child.Parent = null;

			// Removes by LocationId and clears Parent even when no reply was removed.
			return _replies.TryRemove(child.LocationId, out child);
		}
	}
}
