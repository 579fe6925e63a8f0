using System.Collections;
using System.Collections.Generic;

namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// A sequence that can also be read by position (see IndexableEnumerable).
	/// </summary>
	public interface IIndexableEnumerable : IEnumerable
	{
		int Count { get; }
		object this[int index] { get; }
	}

	/// <summary>
	/// A typed sequence that can also be read by position (see IndexableEnumerable).
	/// </summary>
	public interface IIndexableEnumerable<T> : IEnumerable<T>
	{
		int Count { get; }
		T this[int index] { get; }
	}
}
