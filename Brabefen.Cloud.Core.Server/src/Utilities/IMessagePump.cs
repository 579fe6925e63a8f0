/*
 * Controls a disposable message pump, with start, stop and drain, and exposes its error policy,
 * last error and parallelism limit.
 */
using System;

namespace Brabefen.Cloud.Core.Server.Utilities
{
	public interface IMessagePump<out T> : IDisposable where T : class
	{
		ErrorPolicy ErrorPolicy { get; }
		Exception LastError { get; }
		int MaxDegreeOfParallelism { get; }
		void Drain();
		void Start();
		void Stop();
	}
}
