// Stand-in for Mono.Data.Sqlite's SqliteParameter: keeps Mono's name and hands every call on to Microsoft.Data.Sqlite.
namespace Mono.Data.Sqlite
{
	public class SqliteParameter
	{
		internal readonly Microsoft.Data.Sqlite.SqliteParameter inner;

		internal SqliteParameter(Microsoft.Data.Sqlite.SqliteParameter inner)
		{
			this.inner = inner;
		}

		public object Value
		{
			get { return inner.Value; }
			set { inner.Value = value; }
		}
	}
}
