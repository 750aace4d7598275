/*
 * Prints the dictionary's latest version, then runs a direct search, an index search and a GETA
 * search for the keyword in args[1] against the setup read from the ini file in args[0], and
 * prints each result set.
 */
using System;
using Search;

/// <summary>
/// Search の使用例: mono SearchExample.exe iniファイルのパス キーワード
/// </summary>
class Program
{
	static void Main(string[] args)
	{
		DictDAO dao = new DictDAO(args[0]);
		Console.WriteLine("getLatestVersion: " + dao.getLatestVersion());
		print("directSearch", dao.directSearch(args[1]));
		print("indexSearch", dao.indexSearch(args[1]));
		print("GetaManager.exec", new GetaManager(args[0]).exec(args[1]));
	}

	static void print(string name, ResultDict[] results)
	{
		Console.WriteLine(name + ": " + results.Length);
		foreach (ResultDict result in results)
		{
			// Each result prints as its number, then its weight, then all of its words, separated
			// by tabs.
			Console.WriteLine("  " + result.getNo() + "\t" + result.getWeight() + "\t" + string.Join("\t", result.getWord()));
		}
	}
}
