using System.Collections;
using System.Collections.Generic;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
	/// <summary>
	/// Keyed collection of supplemental values, such as workflow metrics.
	/// </summary>
	public interface ISupplementalsBase
	{
		/// <summary>
		/// Close and Dispose are separate members, so an implementation may treat them differently.
		/// </summary>
		void Close();

		void Dispose();

		/// <summary>
		/// Check a key with this before using the indexer or the atomic setters.
		/// </summary>
		bool KeyIsValid(string key);

		/// <summary>
		/// Returns a collection of valid keys
		/// </summary>
		/// <returns></returns>
		IEnumerable Keys();

		/// <summary>
		/// Passed on to the held values when a milestone ends.
		/// </summary>
		void OnMilestoneCompleted(string milestone);

		/// <summary>
		/// Passed on to the held values when a milestone begins.
		/// </summary>
		void OnMilestoneStarted(string milestone);

		/// <summary>
		/// Read-only indexer; writes go through AtomicAddValue and AtomicSetValue.
		/// </summary>
		object this[string key] { get; }

		/// <summary>
		/// Atomic operation, depends on the source to handle this operation. Provider may elect to ignore it.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="toAdd"></param>
		/// <returns></returns>
		void AtomicAddValue(string key, object toAdd);

		/// <summary>
		/// Atomic operation, depends on the source to handle this operation. Provider may elect to ignore it.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="value"></param>
		void AtomicSetValue(string key, object value);

        /// <summary>
        /// Returns an <see cref="IDictionary"/> containing a key value pair of all metrics
        /// </summary>
        /// <returns></returns>
        IDictionary<string, object> ToIDictionary();

		/// <summary>
		/// ToString() returns a string representation of the entire collection.
		/// </summary>
		/// <returns></returns>
		string ToString();
	}
}
