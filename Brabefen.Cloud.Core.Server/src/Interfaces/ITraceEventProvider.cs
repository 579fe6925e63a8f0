using System;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
	/// <summary>
	/// Tracing contract split by severity, call entry and exit, and timed scopes. A call token is a
	/// Guid that ties the IN, OUT and error events of one call together. A scope start returns
	/// ticks that must be passed to the matching end call so the elapsed time can be measured. The
	/// Func overloads defer building the message, so a costly string is built only if the provider
	/// chooses to call the delegate, which matters on hot paths. The params overloads take a format
	/// string with parameters marked by @, and the IN and OUT overloads take property names and
	/// values as pairs in one array, so each name must be followed by its value. The default
	/// TraceError(Exception) leaves the stack trace out; use the bool overloads to include it.
	/// </summary>
	public interface ITraceEventProvider
	{
		#region INFO
		/// <summary>
		/// Trace an informational event.
		/// </summary>
		/// <param name="format">String with format arguments prefixed by @.</param>
		/// <param name="parameters">Arguments to inline into arguments</param>
		void TraceInfo(string format, params object[] parameters);
		/// <summary>
		/// Trace an informational event.
		/// </summary>
		/// <param name="message">Message string</param>
		void TraceInfo(string message);
		/// <summary>
		/// Trace an informational event with deferred expensive messaging.
		/// </summary>
		/// <param name="expensiveDataProvider">(Delegate) messaging callback</param>
		void TraceInfo(Func<string> expensiveDataProvider);
		#endregion

		#region WARNING
		/// <summary>
		/// Trace a warning event.
		/// </summary>
		/// <param name="format">String with format arguments prefixed by @.</param>
		/// <param name="parameters">Arguments to inline into arguments</param>
		void TraceWarning(string format, params object[] parameters);
		/// <summary>
		/// Trace a warning event.
		/// </summary>
		/// <param name="message">Message string</param>
		void TraceWarning(string message);
		#endregion

		#region DETAILS
		/// <summary>
		/// Trace a diagnostic event.
		/// </summary>
		/// <param name="format">String with format arguments prefixed by @.</param>
		/// <param name="parameters">Arguments to inline into arguments</param>
		void TraceDetails(string format, params object[] parameters);

		/// <summary>
		/// Diagnostic event whose message is built by the delegate only when the provider calls it.
		/// </summary>
		void TraceDetails(Func<string> expensiveDataProvider);
		#endregion

		#region ERROR
		/// <summary>
		/// Error event from a format string whose parameters are marked by @.
		/// </summary>
		void TraceError(string format, params object[] parameters);
		/// <summary>
		/// Trace an Error event.
		/// </summary>
		/// <param name="message">Message string</param>
		void TraceError(string message);
		/// <summary>
		/// Trace an Error event with an accompanying exception. Defaults does not include
		/// the exception's stack trace (to be legacy compatible).
		/// </summary>
		/// <param name="ex">Exeception which generated the error.</param>
		void TraceError(Exception ex);
		/// <summary>
		/// Trace an Error event with an accompanying exception and call token.
		/// </summary>
		/// <param name="ex">Exeception which generated the error.</param>
		/// <param name="callToken">Token identifying the overall call.</param>
		void TraceError(Exception ex, Guid callToken);
		/// <summary>
		/// Trace an Error event with an accompanying exception and flag for
		/// including the exception's stack trace.
		/// </summary>
		/// <param name="includeStackTrace">(True) Append stack trace data to exception message.</param>
		/// <param name="ex">Exception which generated the error.</param>
		void TraceError(Exception ex, bool includeStackTrace);
		/// <summary>
		/// Trace an Error event with an accompanying exception and flag for
		/// including the exception's stack trace.
		/// </summary>
		/// <param name="includeStackTrace">(True) Append stack trace data to exception message.</param>
		/// <param name="ex">Exception which generated the error.</param>
		/// <param name="callToken">Token identifying the overall call.</param>
		void TraceError(Exception ex, bool includeStackTrace, Guid callToken);
		#endregion

		#region IN
		/// <summary>
		/// Generate call token and trace IN.
		/// </summary>
		/// <param name="inParameters">Properties and values as array pairs.</param>
		/// <returns>System.Guid Call token</returns>
		Guid TraceIn(params object[] inParameters);
		/// <summary>
		/// Generate call token and trace IN.
		/// </summary>
		/// <returns></returns>
		Guid TraceIn();
		/// <summary>
		/// Trace IN.
		/// </summary>
		/// <param name="callToken">Token identifying the overall call.</param>
		void TraceIn(Guid callToken);
		#endregion

		#region OUT
		/// <summary>
		/// Trace OUT.
		/// </summary>
		/// <param name="outParameters">Properties and values as array pairs.</param>
		void TraceOut(params object[] outParameters);
		/// <summary>
		/// Trace OUT.
		/// </summary>
		void TraceOut();

		/// <summary>
		/// Trace OUT.
		/// </summary>
		/// <param name="callToken">Token identifying the overall call.</param>
		/// <param name="outParameters">Properties and values as array pairs.</param>
		void TraceOut(Guid callToken, params object[] outParameters);
		#endregion

		#region TRACE SCOPE
		/// <summary>
		/// Similar to #region TRACEIN/OUT, but in line (wraps a method). Typically used for
		/// higher level functional grouping such as actions and workflows. Use TraceIn/Out
		/// for CONTROLLER methods.
		/// </summary>
		/// <param name="scope">Action or workflow name.</param>
		/// <param name="parameters">Additional properties and values as array pairs.</param>
		/// <returns></returns>
		long TraceStartScope(string scope, params object[] parameters);
		/// <summary>
		/// Similar to #region TRACEIN/OUT, but in line (wraps a method). Typically used for
		/// higher level functional grouping such as actions and workflows. Use TraceIn/Out
		/// for CONTROLLER methods.
		/// </summary>
		/// <param name="scope">Action or workflow name.</param>
		/// <returns></returns>
		long TraceStartScope(string scope);
		/// <summary>
		/// Similar to #region TRACEIN/OUT, but in line (wraps a method). Typically used for
		/// higher level functional grouping such as actions and workflows. Use TraceIn/Out
		/// for CONTROLLER methods.
		/// </summary>
		/// <param name="scope">Action or workflow name.</param>
		/// <param name="callToken">Token identifying the overall call.</param>
		/// <returns></returns>
		long TraceStartScope(string scope, Guid callToken);
		/// <summary>
		/// Similar to #region TRACEIN/OUT, but in line (wraps a method). Typically used for
		/// higher level functional grouping such as actions and workflows. Use TraceIn/Out
		/// for CONTROLLER methods.
		/// </summary>
		/// <param name="scope">Action or workflow name.</param>
		/// <param name="startTicks">Timestamp of TraceStartScope start call.</param>
		/// <returns></returns>
		long TraceEndScope(string scope, long startTicks);
		/// <summary>
		/// Similar to #region TRACEIN/OUT, but in line (wraps a method). Typically used for
		/// higher level functional grouping such as actions and workflows. Use TraceIn/Out
		/// for CONTROLLER methods.
		/// </summary>
		/// <param name="scope">Action or workflow name.</param>
		/// <param name="startTicks">Timestamp of TraceStartScope start call.</param>
		/// <param name="callToken">Token identifying the overall call.</param>
		/// <returns></returns>
		long TraceEndScope(string scope, long startTicks, Guid callToken);
		#endregion
	}
}
