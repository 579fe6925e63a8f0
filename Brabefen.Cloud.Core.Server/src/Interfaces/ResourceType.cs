namespace Brabefen.Cloud.Core.Server.Interfaces
{
	/// <summary>
	/// The storage resource type a scope token is valid for.
	/// </summary>
	public enum ResourceType
	{
		/// <summary>
		/// Azure Table Storage Service
		/// </summary>
		Entity,
		/// <summary>
		/// Azure Blob Storage Service
		/// </summary>
		Blob,
		/// <summary>
		/// Azure Queue Storage Service
		/// </summary>
		Queue
	}
}
