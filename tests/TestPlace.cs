using System;
using System.Collections.Generic;
using System.IO;
using Mono.Data.Sqlite;

/// <summary>
/// A new folder with a database made from Radiology.sql, a copy of the GETA stand-in and a
/// Radiology.ini that points at both.
/// </summary>
class TestPlace
{
	public string Dir, Ini, Geta;

	public TestPlace()
	{
		Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
		Geta = Path.Combine(Dir, "geta");
		Directory.CreateDirectory(Path.Combine(Geta, "data", "Radiology"));
		Directory.CreateDirectory(Path.Combine(Geta, "bin"));
		string stubs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "geta", "bin");
		foreach (string bat in Directory.GetFiles(stubs))
		{
			File.Copy(bat, Path.Combine(Geta, "bin", Path.GetFileName(bat)));
		}
		// This first Execute creates Radiology.db in the folder, which the ini file's connection
		// string then points at.
		Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Radiology.sql")));
		Ini = Path.Combine(Dir, "Radiology.ini");
		File.WriteAllText(Ini, "[SYSTEM]\nConnectionString=Data Source=" + Path.Combine(Dir, "Radiology.db") + "\nGetaAbsolutePath=" + Geta + "\nGetaResultMax=50\n");
	}

	public void Execute(string sql)
	{
		using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(Dir, "Radiology.db")))
		{
			connection.Open();
			new SqliteCommand(sql, connection).ExecuteNonQuery();
		}
	}

	/// <summary>Each row of the query, its columns joined by '|'.</summary>
	public List<string> Rows(string sql)
	{
		List<string> rows = new List<string>();
		using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(Dir, "Radiology.db")))
		{
			connection.Open();
			SqliteDataReader reader = new SqliteCommand(sql, connection).ExecuteReader();
			while (reader.Read())
			{
				string[] columns = new string[reader.FieldCount];
				// A NULL column turns into an empty string, which is how the empty word columns
				// appear as "||" in the expected rows.
				for (int i = 0; i < columns.Length; i++) columns[i] = reader.GetValue(i).ToString();
				rows.Add(string.Join("|", columns));
			}
		}
		return rows;
	}
}
