namespace Brabefen.Cloud.Core.Server.Interfaces
{
	/// <summary>
	/// Registry of trace event providers, one for each named component.
	/// </summary>
	public interface ITraceManager
	{
		/// <summary>
		/// Trace event provider for client/server-side Entity Storage components
		/// </summary>
		ITraceEventProvider EntityStorageComponent { get; }
		/// <summary>
		/// Trace event provider for client/server-side File Storage components
		/// </summary>
		ITraceEventProvider FileStorageComponent { get; }
		/// <summary>
		/// Trace event provider for client/server-side Identity components
		/// </summary>
		ITraceEventProvider IdentityComponent { get; }
		/// <summary>
		/// Trace event provider for client/server-side Queue Storage components
		/// </summary>
		ITraceEventProvider QueueStorageComponent { get; }
		/// <summary>
		/// Trace event provider for client/server-side Storage Valet components
		/// </summary>
		ITraceEventProvider StorageValetComponent { get; }

		/// <summary>
		/// Looks up a provider by key; use HasTraceSourceProvider first to test whether one is
		/// registered.
		/// </summary>
		ITraceEventProvider this[string key] { get; }

		/// <summary>
		/// Tests for a registered provider, so the indexer need not be hit with an unknown key.
		/// </summary>
		bool HasTraceSourceProvider(string key);
		/// <summary>
		/// Registers one more provider, which can then be looked up by key.
		/// </summary>
		void Add(ITraceEventProvider provider);
		/// <summary>
		/// Starts watching the diagnostic configuration so that changes can take effect at run
		/// time.
		/// </summary>
		void ListenForDiagnosticConfigChanges();
		/// <summary>
		/// Trace event provider for server-side Web Application components
		/// (i.e.controllers)
		/// </summary>
		ITraceEventProvider WebAppComponent { get; }
		/// <summary>
		/// Trace event provider for server-side Workerrole components
		/// </summary>
		ITraceEventProvider WorkerRoleComponent { get; }
		/// <summary>
		/// Trace event provider for server-side Workflow Extensions components
		/// </summary>
		ITraceEventProvider WorkflowComponent { get; }
		/// <summary>
		/// Trace event provider for server-side Configuration Management components
		/// </summary>
		ITraceEventProvider ConfigurationComponent { get; }
		/// <summary>
		/// Trace event provider for server-side Startup middleware class components
		/// </summary>
		ITraceEventProvider MiddlewareStartup { get; }
		/// <summary>
		/// Trace event provider for server-side Dependency middleware component
		/// </summary>
		ITraceEventProvider DependencyInjectionMiddleware { get; }
		/// <summary>
		/// Trace event provider for server-side Correlation middleware component
		/// </summary>
		ITraceEventProvider CorrelationBehaviorMiddleware { get; }
		/// <summary>
		/// Trace event provider for server-side Authorization middleware component
		/// </summary>
		ITraceEventProvider AuthMiddleware { get; }
		/// <summary>
		/// Trace event provider for server-side Caching middleware component
		/// </summary>
		ITraceEventProvider CacheMiddleware { get; }
		/// <summary>
		/// Trace event provider for server-side Discovery middleware component
		/// </summary>
		ITraceEventProvider DiscoveryMiddleware { get; }
		/// <summary>
		/// Trace event provider for server-side API Version middleware component
		/// </summary>
		ITraceEventProvider VersionMiddleware { get; }
		/// <summary>
		/// Trace event provider for server-side Permissions middleware component
		/// </summary>
		ITraceEventProvider AppPermissionMiddleware { get; }
	}
}
