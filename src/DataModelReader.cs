using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

/// <summary>
/// Maps rows of one table into T. Each AddItem names a column and the setter that stores it;
/// sqlRequest selects those columns, and MakeSqlRequest fills a new model from the current row,
/// finding each column by name, so a query with other text (a join) maps the same way.
/// </summary>
public class DataModelReader<T> where T : new()
{
	public T model;
	public string sqlRequest;

	List<string> columns = new List<string>();
	List<Action> setters = new List<Action>();
	SqliteDataReader reader;
	int column;

	public DataModelReader(string table, Action<DataModelReader<T>> addItems)
	{
		addItems(this);
		sqlRequest = "SELECT " + string.Join(",", columns.ToArray()) + " FROM " + table;
	}

	public void AddItem(string columnName, Action setter)
	{
		columns.Add(columnName);
		setters.Add(setter);
	}

	/// <summary>
	/// The value of the column being set, converted to V; NULL gives V's default.
	/// </summary>
	public V ReadOneValue<V>()
	{
		if (reader.IsDBNull(column))
			return default(V);
		return (V)Convert.ChangeType(reader.GetValue(column), typeof(V));
	}

	public T MakeSqlRequest(SqliteDataReader rowReader)
	{
		reader = rowReader;
		model = new T();
		for (int i = 0; i < columns.Count; i++)
		{
			column = reader.GetOrdinal(columns[i]);
			setters[i]();
		}
		return model;
	}
}
