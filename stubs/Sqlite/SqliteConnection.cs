// Stand-in for Mono.Data.Sqlite's SqliteConnection: keeps Mono's name and hands every call on to Microsoft.Data.Sqlite.
using System;

namespace Mono.Data.Sqlite
{
	public class SqliteConnection : IDisposable
	{
		internal readonly Microsoft.Data.Sqlite.SqliteConnection inner;

		public SqliteConnection(string connectionString)
		{
			inner = new Microsoft.Data.Sqlite.SqliteConnection(connectionString);
		}

		public void Open()
		{
			inner.Open();
		}

		public void Close()
		{
			inner.Close();
		}

		public SqliteCommand CreateCommand()
		{
			return new SqliteCommand(inner.CreateCommand());
		}

		public void Dispose()
		{
			inner.Dispose();
		}
	}
}
