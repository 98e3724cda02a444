// Stand-in for Mono.Data.Sqlite's SqliteCommand: keeps Mono's name and hands every call on to Microsoft.Data.Sqlite.
using System;
using System.Text;

namespace Mono.Data.Sqlite
{
	public class SqliteCommand : IDisposable
	{
		readonly Microsoft.Data.Sqlite.SqliteCommand inner;

		public SqliteParameterCollection Parameters { get; private set; }

		internal SqliteCommand(Microsoft.Data.Sqlite.SqliteCommand inner)
		{
			this.inner = inner;
			Parameters = new SqliteParameterCollection(inner.Parameters);
		}

		public string CommandText
		{
			get { return inner.CommandText; }
			set { inner.CommandText = value; }
		}

		public SqliteParameter CreateParameter()
		{
			return new SqliteParameter(inner.CreateParameter());
		}

		public int ExecuteNonQuery()
		{
			NamePositionalParameters();
			return inner.ExecuteNonQuery();
		}

		public SqliteDataReader ExecuteReader()
		{
			NamePositionalParameters();
			return new SqliteDataReader(inner.ExecuteReader());
		}

		public void Dispose()
		{
			inner.Dispose();
		}

		// Mono binds "?" placeholders by position; Microsoft.Data.Sqlite binds by name only, so the
		// n-th "?" outside quotes becomes "@pn" and the n-th unnamed parameter takes that name.
		void NamePositionalParameters()
		{
			int n = 0;
			foreach (Microsoft.Data.Sqlite.SqliteParameter p in inner.Parameters)
			{
				if (string.IsNullOrEmpty(p.ParameterName))
					p.ParameterName = "@p" + (++n);
			}
			if (n == 0)
				return;
			StringBuilder sql = new StringBuilder();
			char quote = '\0';
			int index = 0;
			foreach (char c in inner.CommandText)
			{
				if (quote != '\0')
				{
					if (c == quote)
						quote = '\0';
					sql.Append(c);
				}
				else if (c == '\'' || c == '"')
				{
					quote = c;
					sql.Append(c);
				}
				else if (c == '?')
					sql.Append("@p" + (++index));
				else
					sql.Append(c);
			}
			inner.CommandText = sql.ToString();
		}
	}
}
