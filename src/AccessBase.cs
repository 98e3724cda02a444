using System;
using System.Collections.Generic;
using System.IO;
using Mono.Data.Sqlite;

/// <summary>
/// One SQLite database file: opens it, runs a query and hands its reader to a row mapper.
/// Failures come back as an Error, and null means success.
/// </summary>
public class AccessBase
{
	public class Error
	{
		public enum Code
		{
			NotConnected,
			NotFound,
			WrongDataModel,
			Exception
		}

		public Code code;
		public string description;

		public Error(Code code, string description)
		{
			this.code = code;
			this.description = description;
		}

		public static Error NotConnected()
		{
			return new Error(Code.NotConnected, "Database not connected");
		}

		public static Error WrongDataModel(string type)
		{
			return new Error(Code.WrongDataModel, "No query for data model " + type);
		}

		public static Error Exception(System.Exception e)
		{
			return new Error(Code.Exception, e.ToString());
		}
	}

	protected SqliteConnection db;

	public Error Connect(string path)
	{
		if (db != null)
			db.Close();
		db = null;
		if (!File.Exists(path))
			return new Error(Error.Code.NotFound, "No database at " + path);
		try
		{
			db = new SqliteConnection("Data Source=" + path);
			db.Open();
			return null;
		}
		catch (System.Exception e)
		{
			db = null;
			return Error.Exception(e);
		}
	}

	public bool IsConnected()
	{
		return db != null;
	}

	protected void OpenReader(string sql, Action<SqliteDataReader> read)
	{
		using (SqliteCommand cmd = db.CreateCommand())
		{
			cmd.CommandText = sql;
			using (SqliteDataReader reader = cmd.ExecuteReader())
			{
				read(reader);
			}
		}
	}

	/// <summary>
	/// One item per row, in the query's order.
	/// </summary>
	protected Error GetList<T>(string sql, out List<T> list, Func<SqliteDataReader, T> read)
	{
		list = null;
		if (!IsConnected())
			return Error.NotConnected();
		try
		{
			List<T> rows = new List<T>();
			OpenReader(sql, delegate(SqliteDataReader reader)
			{
				while (reader.Read())
					rows.Add(read(reader));
			});
			list = rows;
			return null;
		}
		catch (System.Exception e)
		{
			return Error.Exception(e);
		}
	}

	/// <summary>
	/// The mapper is called on the first row, and may read on from there itself.
	/// </summary>
	protected Error GetSingle<T>(string sql, out T m, Func<SqliteDataReader, T> read)
	{
		m = default(T);
		if (!IsConnected())
			return Error.NotConnected();
		try
		{
			T row = default(T);
			bool found = false;
			OpenReader(sql, delegate(SqliteDataReader reader)
			{
				found = reader.Read();
				if (found)
					row = read(reader);
			});
			if (!found)
				return new Error(Error.Code.NotFound, "No row for: " + sql);
			m = row;
			return null;
		}
		catch (System.Exception e)
		{
			return Error.Exception(e);
		}
	}
}
