namespace Brabefen.Cloud.Core.Server.Interfaces
{
    /// <summary>
    /// Bus Layer for dependency issue
    /// </summary>
    public enum BusLayer
    {
        /// <summary>
        /// 0 is Unknown, so a layer that was never set reads as Unknown.
        /// </summary>
        Unknown = 0,
        Application,
        Domain,
        Enterprise,
        External
    }
}
