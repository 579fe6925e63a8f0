namespace Brabefen.Cloud.Core.Server.Interfaces
{
	/// <summary>
	/// Lifecycle of a worker: OnStart reports success as a bool, Run holds the main loop, and
	/// OnStop shuts down.
	/// </summary>
	public interface IWorkerEntryPoint
	{
		/// <summary>
		/// Starts the service
		/// </summary>
		/// <returns></returns>
		bool OnStart();

		/// <summary>
		/// Stops the service
		/// </summary>
		void OnStop();

		/// <summary>
		/// Run Loop for the service
		/// </summary>
		void Run();
	}
}
