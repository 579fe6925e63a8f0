namespace Brabefen.Cloud.Core.Server.Interfaces
{
	/// <summary>
	/// Delegate for receiving dispatched trace events
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="args"></param>
	public delegate void OnDispatchTraceEventHandler(object sender, OnDispatchTraceEventArgs args);
}
