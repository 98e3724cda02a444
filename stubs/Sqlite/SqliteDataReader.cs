// Stand-in for Mono.Data.Sqlite's SqliteDataReader: keeps Mono's name and hands every call on to Microsoft.Data.Sqlite.
using System;

namespace Mono.Data.Sqlite
{
	public class SqliteDataReader : IDisposable
	{
		readonly Microsoft.Data.Sqlite.SqliteDataReader inner;

		internal SqliteDataReader(Microsoft.Data.Sqlite.SqliteDataReader inner)
		{
			this.inner = inner;
		}

		public bool Read()
		{
			return inner.Read();
		}

		public string GetString(int i)
		{
			return inner.GetString(i);
		}

		public int GetInt32(int i)
		{
			return inner.GetInt32(i);
		}

		public object GetValue(int i)
		{
			return inner.GetValue(i);
		}

		public bool IsDBNull(int i)
		{
			return inner.IsDBNull(i);
		}

		public int GetOrdinal(string name)
		{
			return inner.GetOrdinal(name);
		}

		public void Close()
		{
			inner.Close();
		}

		public void Dispose()
		{
			inner.Dispose();
		}
	}
}
