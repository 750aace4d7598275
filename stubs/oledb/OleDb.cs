// Stand-in for the OLE DB provider, which Mono lacks ("OleDb is not implemented."): only the
// members that the DictDAOs call, handing the work on to SQLite through Mono.Data.Sqlite.
// Compiled into each assembly, these types take the place of System.Data's.
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public class OleDbConnection
	{
		internal SqliteConnection connection;

		public OleDbConnection(string connectionString)
		{
			connection = new SqliteConnection(connectionString);
		}

		public void Open()
		{
			connection.Open();
		}

		public void Close()
		{
			connection.Close();
		}
	}

	public class OleDbCommand
	{
		private SqliteCommand command;
		public OleDbParameterCollection Parameters;

		public OleDbCommand(string sql, OleDbConnection connection)
		{
			command = new SqliteCommand(sql, connection.connection);
			Parameters = new OleDbParameterCollection(command);
		}

		public int ExecuteNonQuery()
		{
			return command.ExecuteNonQuery();
		}

		public OleDbDataReader ExecuteReader()
		{
			return new OleDbDataReader(command.ExecuteReader());
		}
	}

	public class OleDbParameterCollection
	{
		private SqliteCommand command;

		internal OleDbParameterCollection(SqliteCommand command)
		{
			this.command = command;
		}

		public void AddWithValue(string name, object value)
		{
			// OLE DB binds '?' by position, not by name: left unnamed, the values bind in the
			// order in which they were added.
			SqliteParameter parameter = new SqliteParameter();
			parameter.Value = value;
			command.Parameters.Add(parameter);
		}
	}

	public class OleDbDataReader
	{
		private SqliteDataReader reader;

		internal OleDbDataReader(SqliteDataReader reader)
		{
			this.reader = reader;
		}

		public bool Read()
		{
			return reader.Read();
		}

		public bool IsDBNull(int ordinal)
		{
			return reader.IsDBNull(ordinal);
		}

		public string GetString(int ordinal)
		{
			return reader.GetString(ordinal);
		}

		public bool IsClosed
		{
			get { return reader.IsClosed; }
		}

		public void Close()
		{
			reader.Close();
		}
	}
}
