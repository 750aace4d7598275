/*
 * Queries a dictionary database over OLE DB, using a connection string read once from the ini file
 * in the constructor. directSearch runs three queries in turn on one connection object, reopening
 * it each time: exact matches, then words starting with the keyword, then words containing it
 * further in. Each block is sorted on its own and skips rows whose first column is already listed,
 * so closer matches stay ahead. indexSearch runs a single prefix query on Word1. Errors are
 * written to the console, and whatever was collected so far is returned.
 */
using System;
using System.Text;
using System.Data.OleDb;
using System.Collections;

namespace Search
{
	public class DictDAO
	{
		private string iniFilePath;
		private string connectionString = null;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="iniFilePath">iniファイルのパス</param>
		public DictDAO(string iniFilePath)
		{
			this.iniFilePath = iniFilePath;
			// If the ini file has no ConnectionString key, this is an empty string.
			this.connectionString = Config.getValue("ConnectionString", this.iniFilePath);
		}

		/// <summary>
		/// データベースから最新のバージョンを取得
		/// </summary>
		/// <returns></returns>
		public string getLatestVersion()
		{
			string version = "";

			// データベースから最新のバージョンを取得
			string sql = "SELECT Version FROM Version ORDER BY Id DESC";

			OleDbConnection connection = new OleDbConnection(connectionString);
			OleDbCommand command = new OleDbCommand(sql, connection);

			OleDbDataReader reader = null;
			try
			{
				connection.Open();
				reader = command.ExecuteReader();
				// Only the first row of the descending Id order is read, so the Version of the
				// highest Id is returned. No rows, a null value or any exception leaves the empty
				// string.
				if (reader.Read() && !reader.IsDBNull(0))
				{
					version = reader.GetString(0);
				}
			}
			catch (Exception ex)
			{
				Console.Write(ex.StackTrace);
			}
			finally
			{
				if (reader != null && !reader.IsClosed)
				{
					reader.Close();
				}
				if (connection != null)
				{
					connection.Close();
				}
			}

			return version;
		}

		/// <summary>
		/// 直接検索
		/// </summary>
		/// <returns>データベースから取得したデータ</returns>
		public ResultDict[] directSearch(string keyword)
		{
			ArrayList list = new ArrayList();
			// Word1 of each row already in the list; a row that a later query matches again through
			// another column is skipped.
			Hashtable listed = new Hashtable();

			//直接検索
			String sql = "SELECT * FROM Dict WHERE Word1 = ? OR Word2 = ? OR Word3 = ?";

			OleDbConnection connection = new OleDbConnection(connectionString);
			OleDbDataReader reader = null;
			try
			{
				OleDbCommand command = new OleDbCommand(sql, connection);
				// OLE DB binds "?" placeholders by position and ignores these names, so the three
				// values must stay in this order.
				command.Parameters.AddWithValue("@Word1", keyword);
				command.Parameters.AddWithValue("@Word2", keyword);
				command.Parameters.AddWithValue("@Word3", keyword);

				connection.Open();
				reader = command.ExecuteReader();

				while (reader.Read())
				{
					listed[reader.GetString(0)] = null;
					// The two placeholder fields occupy ResultDict's number and weight slots,
					// which stay at zero because they are not numeric. Columns 0 to 3 land in
					// word[0] to word[3].
					list.Add(new ResultDict("dummyString" + '\t' + "dummyString" + '\t' + reader.GetString(0) + '\t' + reader.GetString(1) + '\t' + reader.GetString(2) + '\t' + reader.GetString(3)));
				}
			}
			catch (Exception ex)
			{
				Console.Write(ex.StackTrace);
			}
			finally
			{
				if (reader != null && !reader.IsClosed)
				{
					reader.Close();
				}
				if (connection != null)
				{
					connection.Close();
				}
			}
			// Sorting uses ResultDict.CompareTo, so the exact matches are ordered by their first
			// column.
			list.Sort();

			// startIndex marks where the prefix block begins. For example, with 2 exact and 3
			// prefix matches, the later call is Sort(2, 3, null), which leaves the exact matches
			// in front.
			int startIndex = list.Count;

			// 前方一致
			sql = "SELECT * FROM Dict WHERE Word1 LIKE ? OR Word2 LIKE ? OR Word3 LIKE ?";
			try
			{
				OleDbCommand command = new OleDbCommand(sql, connection);
				// The "_" requires at least one more character, so a column equal to the keyword does
				// not match here. For "ab", "abc" matches but "ab" does not.
				command.Parameters.AddWithValue("@Word1", keyword + "_%");
				command.Parameters.AddWithValue("@Word2", keyword + "_%");
				command.Parameters.AddWithValue("@Word3", keyword + "_%");

				// The connection was closed in the previous finally block and is opened again here
				// for the next query.
				connection.Open();
				reader = command.ExecuteReader();

				while (reader.Read())
				{
					if (listed.Contains(reader.GetString(0))) { continue; }
					listed[reader.GetString(0)] = null;
					list.Add(new ResultDict("dummyString" + '\t' + "dummyString" + '\t' + reader.GetString(0) + '\t' + reader.GetString(1) + '\t' + reader.GetString(2) + '\t' + reader.GetString(3)));
				}
			}
			catch (Exception ex)
			{
				Console.Write(ex.StackTrace);
			}
			finally
			{
				if (reader != null && !reader.IsClosed)
				{
					reader.Close();
				}
				if (connection != null)
				{
					connection.Close();
				}
			}
			list.Sort(startIndex, list.Count - startIndex, null);

			startIndex = list.Count;

			// 部分一致
			sql = "SELECT * FROM Dict WHERE Word1 LIKE ? OR Word2 LIKE ? OR Word3 LIKE ?";

			try
			{
				OleDbCommand command = new OleDbCommand(sql, connection);
				// Requiring a character before the keyword excludes rows where the keyword starts
				// the word, which the prefix step already returned.
				command.Parameters.AddWithValue("@Word1", "%_" + keyword + "%");
				command.Parameters.AddWithValue("@Word2", "%_" + keyword + "%");
				command.Parameters.AddWithValue("@Word3", "%_" + keyword + "%");

				connection.Open();
				reader = command.ExecuteReader();

				while (reader.Read())
				{
					// A row already returned as an exact or prefix match through any column is
					// dropped here.
					if (listed.Contains(reader.GetString(0))) { continue; }
					listed[reader.GetString(0)] = null;
					list.Add(new ResultDict("dummyString" + '\t' + "dummyString" + '\t' + reader.GetString(0) + '\t' + reader.GetString(1) + '\t' + reader.GetString(2) + '\t' + reader.GetString(3)));
				}
			}
			catch (Exception ex)
			{
				Console.Write(ex.StackTrace);
			}
			finally
			{
				if (reader != null && !reader.IsClosed)
				{
					reader.Close();
				}
				if (connection != null)
				{
					connection.Close();
				}
			}
			// Only the substring block is sorted, so the list keeps the exact, prefix, substring
			// order of blocks.
			list.Sort(startIndex, list.Count - startIndex, null);

			return (ResultDict[])list.ToArray(typeof(ResultDict));
		}

		/// <summary>
		/// Unlike the prefix step of directSearch, the pattern ends only in "%", so a Word1 equal
		/// to strIndex is included. Only Word1 is searched, and there is no duplicate check.
		/// </summary>
		public ResultDict[] indexSearch(string strIndex)
		{
			// 前方一致（完全一致含む）
			ArrayList list = new ArrayList();
			string sql = "SELECT * FROM Dict WHERE Word1 LIKE ?";
			OleDbConnection connection = new OleDbConnection(connectionString);
			OleDbDataReader reader = null;
			try
			{
				OleDbCommand command = new OleDbCommand(sql, connection);
				command.Parameters.AddWithValue("@Word1", strIndex + "%");

				connection.Open();
				reader = command.ExecuteReader();

				while (reader.Read())
				{
					list.Add(new ResultDict("dummyString" + '\t' + "dummyString" + '\t' + reader.GetString(0) + '\t' + reader.GetString(1) + '\t' + reader.GetString(2) + '\t' + reader.GetString(3)));
				}
			}
			catch (Exception ex)
			{
				Console.Write(ex.StackTrace);
			}
			finally
			{
				if (reader != null && !reader.IsClosed)
				{
					reader.Close();
				}
				if (connection != null)
				{
					connection.Close();
				}
			}
			list.Sort(0, list.Count, null);

			return (ResultDict[])list.ToArray(typeof(ResultDict));
		}
	}
}
