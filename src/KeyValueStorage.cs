using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Mono.Data.Sqlite;
using UnityEngine;

/// <summary>
/// Settings and records kept on the device, in keyValue.db. Each Storage is its own space of
/// keys: a key is stored under the storage's name and "_" (NOTICE_END + NoticeId_7 is
/// NOTICE_END_NoticeId_7). Values are stored as text.
/// </summary>
public class KeyValueStorage
{
	public enum Storage
	{
		TUTORIAL,
		NARRATIVE,
		NOTICE_END,
		USER_PROFILE
	}

	/// <summary>
	/// The key_value table, shared by every storage; lock it to use it from more than one thread.
	/// </summary>
	public class Database : AccessBase
	{
		public Error GetAllWithLike(string prefix, out List<KeyValueModel> list)
		{
			list = null;
			if (!IsConnected())
				return Error.NotConnected();
			try
			{
				List<KeyValueModel> rows = new List<KeyValueModel>();
				using (SqliteCommand cmd = Command("SELECT key, value FROM key_value WHERE key LIKE ? || '%'", prefix))
				using (SqliteDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
						rows.Add(new KeyValueModel(reader.GetString(0), reader.IsDBNull(1) ? null : reader.GetString(1)));
				}
				list = rows;
				return null;
			}
			catch (Exception e)
			{
				return Error.Exception(e);
			}
		}

		internal string Get(string key)
		{
			using (SqliteCommand cmd = Command("SELECT value FROM key_value WHERE key = ?", key))
			using (SqliteDataReader reader = cmd.ExecuteReader())
			{
				return reader.Read() && !reader.IsDBNull(0) ? reader.GetString(0) : null;
			}
		}

		internal void Set(string key, string value)
		{
			using (SqliteCommand cmd = Command("INSERT OR REPLACE INTO key_value(key, value) VALUES(?, ?)", key, value))
				cmd.ExecuteNonQuery();
		}

		internal void Delete(string key)
		{
			using (SqliteCommand cmd = Command("DELETE FROM key_value WHERE key = ?", key))
				cmd.ExecuteNonQuery();
		}

		SqliteCommand Command(string sql, params object[] values)
		{
			SqliteCommand cmd = db.CreateCommand();
			cmd.CommandText = sql;
			foreach (object value in values)
			{
				SqliteParameter param = cmd.CreateParameter();
				param.Value = value;
				cmd.Parameters.Add(param);
			}
			return cmd;
		}
	}

	static Database database;
	static Dictionary<Storage, KeyValueStorage> storages = new Dictionary<Storage, KeyValueStorage>();

	readonly string prefix;

	KeyValueStorage(Storage storage)
	{
		prefix = storage.ToString() + "_";
	}

	public Database Db
	{
		get { return database; }
	}

	/// <summary>
	/// Opens keyValue.db in the persistent data path; the file must be there.
	/// </summary>
	public static void Init()
	{
		database = new Database();
		AccessBase.Error error = database.Connect(Path.Combine(Application.persistentDataPath, "keyValue.db"));
		if (error != null)
			throw new Exception("Error opening keyValue.db: " + error.description);
	}

	public static KeyValueStorage Instance(Storage storage)
	{
		lock (storages)
		{
			if (!storages.ContainsKey(storage))
				storages.Add(storage, new KeyValueStorage(storage));
			return storages[storage];
		}
	}

	/// <summary>
	/// The stored value, or T's default when the key has none.
	/// </summary>
	public T GetValue<T>(string key)
	{
		string text;
		lock (database)
		{
			text = database.Get(prefix + key);
		}
		if (text == null)
			return default(T);
		return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
	}

	public void SetValue<T>(string key, T value)
	{
		lock (database)
		{
			database.Set(prefix + key, Convert.ToString(value, CultureInfo.InvariantCulture));
		}
	}

	/// <summary>
	/// Stores the value off the caller's thread.
	/// </summary>
	public void SetValueAsync<T>(string key, T value)
	{
		ThreadPool.QueueUserWorkItem(delegate { SetValue<T>(key, value); });
	}

	public void Remove(string key)
	{
		lock (database)
		{
			database.Delete(prefix + key);
		}
	}
}
