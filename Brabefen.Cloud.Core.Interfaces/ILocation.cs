using Brabefen.Cloud.Core.Interfaces.Constants;

namespace Brabefen.Cloud.Core.Interfaces
{
    /// <summary>
    /// A resource at a cloud platform (file, folder, mailbox, message, user ...).
    /// </summary>
    public interface ILocation
    {
        string Id { get; set; }

        string Name { get; set; }

        /// <summary>
        /// Whether the location contains other locations.
        /// </summary>
        bool IsContainer { get; set; }

        PlatformType Platform { get; set; }

        PlatformResourceType ResourceType { get; set; }
    }
}
