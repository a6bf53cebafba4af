/*
 * Wraps one SqliteConnection and runs every command through CreateCommand. CreateCommand opens the
 * connection lazily through Connection and attaches the pending transaction, if there is one.
 * BeginTransaction and CommitTransaction share _transaction, so all commands issued between them
 * run inside it, and Commit needs a prior Begin. Read turns result rows into objects by matching
 * column names to public fields through reflection.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Mono.Data.Sqlite;

namespace LiveUpdate.DataAccessLayer
{
	/// <summary>
	/// The link to one SQLite update repository. Values are passed to the SQL as parameters @p0, @p1...
	/// </summary>
	public class Db
	{
		#region Private data
		private SqliteConnection _connection;
		private SqliteTransaction _transaction;
		#endregion

		#region Properties
		private SqliteConnection Connection
		{
			get
			{
				// This opens the connection on first use, and again if it has been closed since.
				if (_connection.State != System.Data.ConnectionState.Open)
					_connection.Open();
				return _connection;
			}
		}
		#endregion

		#region Constructors
		public Db(string connectionString)
		{
			_connection = new SqliteConnection(connectionString);
		}
		#endregion

		#region Methods
		/// <returns>Whether the database is open</returns>
		public bool Open()
		{
			try
			{
				// Opening happens inside the Connection getter, so a failure to open surfaces here
				// as a SqliteException and becomes false.
				return Connection != null;
			}
			catch (SqliteException)
			{
				return false;
			}
		}

		public void CreateTables()
		{
			// The embedded resource must be named exactly Schema.sql. Its whole text runs as one
			// command.
			using (StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Schema.sql")))
			{
				ExecuteNonQuery(reader.ReadToEnd());
			}
		}

		public void BeginTransaction()
		{
			_transaction = Connection.BeginTransaction();
		}

		public void CommitTransaction()
		{
			_transaction.Commit();
			_transaction = null;
		}

		public int GetLatestAvailableVersionNumber(string keyCode)
		{
			// IFNULL gives 0 when the key code has no versions. The scalar arrives as a SQLite
			// integer (a long), so it is converted to int.
			return Convert.ToInt32(ExecuteScalar("SELECT IFNULL(MAX(Number), 0) FROM Versions WHERE KeyCode = @p0", keyCode));
		}

		public void SetDatabaseOk(string keyCode, int versionNumber)
		{
			ExecuteNonQuery("UPDATE Customers SET DatabaseVersion = @p1 WHERE KeyCode = @p0", keyCode, versionNumber);
		}

		public int ExecuteNonQuery(string sql, params object[] values)
		{
			return CreateCommand(sql, values).ExecuteNonQuery();
		}

		public object ExecuteScalar(string sql, params object[] values)
		{
			return CreateCommand(sql, values).ExecuteScalar();
		}

		/// <summary>
		/// Reads each row into a new object of the type, each column into the field of its name.
		/// </summary>
		public ArrayList Read(Type type, string sql, params object[] values)
		{
			ArrayList list = new ArrayList();
			using (SqliteDataReader reader = CreateCommand(sql, values).ExecuteReader())
			{
				while (reader.Read())
				{
					object item = Activator.CreateInstance(type);
					for (int i = 0; i < reader.FieldCount; i++)
					{
						// GetField finds only public instance fields, with a case-sensitive name
						// match. Columns with no matching field, and NULL values, are skipped.
						FieldInfo field = type.GetField(reader.GetName(i));
						if (field != null && !reader.IsDBNull(i))
						{
							// ChangeType converts the value to the field's type, for example an
							// integer column into an int or bool field.
							field.SetValue(item, Convert.ChangeType(reader.GetValue(i), field.FieldType));
						}
					}
					list.Add(item);
				}
			}
			return list;
		}

		private SqliteCommand CreateCommand(string sql, object[] values)
		{
			SqliteCommand command = Connection.CreateCommand();
			command.CommandText = sql;
			// When no transaction is pending, this is null and the command runs on its own.
			command.Transaction = _transaction;
			for (int i = 0; i < values.Length; i++)
			{
				// The n-th value binds to @pn by position, so the SQL must use the same numbering.
				command.Parameters.AddWithValue("@p" + i, values[i]);
			}
			return command;
		}
		#endregion
	}
}
