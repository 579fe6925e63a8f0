/*
 * Exposes the rows from an ADO.NET data adapter's select command as a counted, indexable and
 * enumerable provider that loads on first use. The first request for items, the count or an
 * enumerator opens the command's connection if needed, runs the command and copies every row into
 * an object array. Each array is wrapped with the shared column properties, and the reader is
 * closed. Later requests read only that cached list. Column properties are built once from the
 * command's schema, and the item wrappers reuse them.
 */
namespace SysaVo.WinForms.Data
{
	using SysaVo.WinForms.Data.Internal;
	using SysaVo.WinForms.Internal;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data;

	public sealed class DbDataAdapterProvider : IRandomAccessDataProvider
	{
		/// <summary>
		/// Stays null until the first full read. Once set, the command is never run again, so later
		/// database changes are not seen.
		/// </summary>
		private List<object> m_data;
		private IDataReader m_reader;
		private IDbDataAdapter m_adapter;
		private ItemProperties m_properties;

		private object this[int index]
		{
			get
			{
				ReadAllDataIfNeeded();
				return m_data[index];
			}
		}

		private DbDataAdapterProvider(IDbDataAdapter adapter)
		{
			m_adapter = adapter;
		}

		/// <summary>
		/// Returns at once if rows are already buffered. Otherwise it opens the connection only
		/// when it is not open, and closes any earlier reader that is still open before running the
		/// command again.
		/// </summary>
		private void CreateReaderIfNeeded()
		{
			if (m_data != null)
				return;

			IDbConnection conn = m_adapter.SelectCommand.Connection;

			if (conn.State != ConnectionState.Open)
				conn.Open();

			if (m_reader != null && !m_reader.IsClosed)
				m_reader.Close();

			m_reader = m_adapter.SelectCommand.ExecuteReader();
		}

		/// <summary>
		/// Reads the schema from the select command rather than from the open reader, so item
		/// properties are available without loading any rows.
		/// </summary>
		private void ReadPropertiesIfNeeded()
		{
			if (m_properties != null)
				return;

			DataTable schemaTable = SqlServerDataProvider.GetSchemaTable(m_adapter.SelectCommand);
			var properties = SqlServerDataProvider.GetPropertiesFromSchema(schemaTable, null);
			m_properties = new ItemProperties(properties);
		}

		/// <summary>
		/// The reader must exist before the loop, and the properties are read first because every
		/// wrapped row is built with m_properties. Each row gets a new array of FieldCount values:
		/// three columns and two rows give two arrays of three values. With no rows the list is
		/// empty but not null, so the command is not run again.
		/// </summary>
		private void ReadAllDataIfNeeded()
		{
			if (m_data != null)
				return;

			CreateReaderIfNeeded();
			ReadPropertiesIfNeeded();

			m_data = new List<object>();

			int fieldCount = m_reader.FieldCount;

			while (m_reader.Read())
			{
				object[] item = new object[fieldCount];
				m_reader.GetValues(item);
				m_data.Add(new SqlServerDataProvider.DbAdapterDataItem(item, m_properties));
			}

			m_reader.Close();
		}

		public static DbDataAdapterProvider CreateFromDataSource(IDbDataAdapter adapter)
		{
			return new DbDataAdapterProvider(adapter);
		}

		#region IDataProvider Members

		ItemProperties IDataProvider.GetItemProperties()
		{
			ReadPropertiesIfNeeded();
			return m_properties;
		}

		#endregion IDataProvider Members

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			ReadAllDataIfNeeded();
			return m_data.GetEnumerator();
		}

		#endregion IEnumerable Members

		#region IIndexableEnumerable Members

		int IIndexableEnumerable.Count
		{
			get { ReadAllDataIfNeeded();  return m_data.Count; }
		}

		object IIndexableEnumerable.this[int index]
		{
			get { return this[index]; }
		}

		#endregion IIndexableEnumerable Members
	}
}
