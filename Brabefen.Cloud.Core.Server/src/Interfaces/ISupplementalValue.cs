using System;
using System.Collections;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
	/// <summary>
	/// A single supplemental value that can be merged, serialized to a durable string and notified
	/// as milestones start and finish.
	/// </summary>
	public interface ISupplementalValue
	{
		/// <summary>
		/// Merges another supplemental value into this one.
		/// </summary>
		void Add(ISupplementalValue toAdd);

		/// <summary>
		/// Declared directly rather than through IDisposable, so callers holding this interface
		/// call it explicitly.
		/// </summary>
		void Dispose();

		/// <summary>
		/// Get is the value in the user/ plug-in defined type
		/// </summary>
		/// <returns></returns>
		object GetValue();

		/// <summary>
		/// Create new of a concrete implementation using a SupplementalDefinition
		/// A factory (pipeline-specific) will need to be provided.
		/// </summary>
		/// <returns></returns>
		void Initialize();

		/// <summary>
		/// Restore from string representation
		/// </summary>
		/// <param name="value"></param>
		void InitializeFromDurableString(string value);

		/// <summary>
		/// Called when a milestone ends, so the value can react to workflow progress.
		/// </summary>
		void OnMilestoneCompleted(string milestone);

		/// <summary>
		/// Called when a milestone begins.
		/// </summary>
		void OnMilestoneStarted(string milestone);

		/// <summary>
		/// Adds to the held value, unlike SetValue, which replaces it.
		/// </summary>
		void AddValue(object toAdd);

		/// <summary>
		/// Setting an object to this value will take if you can set any type, Serialize to string
		/// SetValue()-
		/// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
		void SetValue(object value);

		/// <summary>
		/// Allows the implementation to have a different SupplementalValue type than the value (type) it holds,
		/// Such as implementing an IEnumerable or List<> SupplementalValue
		/// </summary>
		Type SupplementalValueType { get; }

		/// <summary>
		/// Serialize to string
		/// </summary>
		/// <returns></returns>
		string ToDurableString();
	}
}
