using System.Collections.Concurrent;
using System.Runtime.Serialization;

using Brabefen.Cloud.Core.Interfaces;

namespace Brabefen.Cloud.Core.Server.Interfaces.Models
{
	[DataContract(IsReference = true)]
	public class ManifestVersion : ManifestElement
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ManifestVersion"/> class.
		/// </summary>
		/// <param name="loc">The Location entity value to populate this ManifestElement.</param>
		public ManifestVersion(ILocation loc)
		{
			Entity = loc;
			// loc must not be null; there is no key of its own, the leaf keys it by id plus
			// version.
			LocationId = loc.Id;
		}
	}
}
