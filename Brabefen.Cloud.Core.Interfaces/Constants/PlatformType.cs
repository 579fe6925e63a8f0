namespace Brabefen.Cloud.Core.Interfaces.Constants
{
    /// <summary>
    /// The platform a location belongs to.
    /// </summary>
    public enum PlatformType
    {
        Undefined = 0
    }
}
