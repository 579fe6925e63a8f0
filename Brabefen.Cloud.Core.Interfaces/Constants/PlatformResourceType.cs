namespace Brabefen.Cloud.Core.Interfaces.Constants
{
    /// <summary>
    /// The kind of resource a location is at its platform.
    /// </summary>
    public enum PlatformResourceType
    {
        Undefined = 0
    }
}
