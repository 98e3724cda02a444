// Stand-in for Mono.Data.Sqlite's SqliteParameterCollection: keeps Mono's name and hands every call on to Microsoft.Data.Sqlite.
namespace Mono.Data.Sqlite
{
	public class SqliteParameterCollection
	{
		readonly Microsoft.Data.Sqlite.SqliteParameterCollection inner;

		internal SqliteParameterCollection(Microsoft.Data.Sqlite.SqliteParameterCollection inner)
		{
			this.inner = inner;
		}

		public int Add(SqliteParameter parameter)
		{
			inner.Add(parameter.inner);
			return inner.Count - 1;
		}
	}
}
