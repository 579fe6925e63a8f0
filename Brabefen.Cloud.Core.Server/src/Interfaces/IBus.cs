namespace Brabefen.Cloud.Core.Server.Interfaces
{
    /// <summary>
    /// Experiment with circular dependency inversion
    /// </summary>
    public interface IBus
    {
        /// <summary>
        /// Dependency name for the bus, use this as a key to retrieve the instance of the IBus implementation you have provided
        /// </summary>
        string BusName { get; }

        /// <summary>
        /// Intended layer on the bus
        /// </summary>
        BusLayer Layer { get; }
    }
}
