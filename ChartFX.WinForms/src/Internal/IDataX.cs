namespace ChartFX.WinForms.Internal
{
	// IDataX data connection, an interface to handle Web Data Connector Communication. 
	// Implemented by Container. Container must be passed an IDataX on ContainerCreationParams.
	public interface IDataX
	{
		/// <summary>
		/// Returns a bool so the container can tell whether the change was handled.
		/// </summary>
		bool DataChanged();
	}

	// Transport method of IDataX
	// This number is dispatched to different containers <> from different IDataX <>
	// This way, you can have multiple IDataX on a container, and dispatch them.
	public enum IDataXMethod 
	{
		/// <summary>
		/// Numeric tag used to dispatch calls to the right IDataX method.
		/// </summary>
		DataChanged
	}
}
