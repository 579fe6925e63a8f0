using System.Collections;
using SysaVo.WinForms.Internal;

namespace SysaVo.WinForms.Data.Internal
{
	/// <summary>
	/// A data provider whose items can also be read by position (Count and the indexer of
	/// IIndexableEnumerable), so consumers can page through it without enumerating.
	/// </summary>
	public interface IRandomAccessDataProvider : IDataProvider, IIndexableEnumerable, IEnumerable
	{
	}
}
