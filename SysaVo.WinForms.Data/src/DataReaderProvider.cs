using System.Collections;
using System.Data;

using SysaVo.WinForms.Data.Internal;

namespace SysaVo.WinForms.Data
{
	/// <summary>
	/// Data provider for an IDataReader. A reader can be read only once, so its rows are loaded
	/// into a table when the provider is made and served from there.
	/// </summary>
	public sealed class DataReaderProvider : IDataProvider
	{
		private IDataProvider m_tableProvider;

		public DataReaderProvider(IDataReader dataReader)
		{
			DataTable table = new DataTable();
			table.Load(dataReader);
			m_tableProvider = new DataTableProvider(table);
		}

		ItemProperties IDataProvider.GetItemProperties()
		{
			return m_tableProvider.GetItemProperties();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_tableProvider.GetEnumerator();
		}
	}
}
