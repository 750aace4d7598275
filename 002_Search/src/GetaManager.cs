/*
 * Runs a search batch file under a configured directory as a child process and turns its console
 * output into ResultDict objects. The constructor reads the directory and a result limit from the
 * ini file. exec cleans the keyword and passes it with the limit as arguments. It then reads all
 * standard output and parses each line after the first two.
 */
using System;
using System.Collections;
using System.Text;
using System.Diagnostics;

namespace Search
{
	public class GetaManager
	{
		private string iniFilePath;

		public string getaAbsolutePath;
		public string getaCygwinPath;
		private int getaResultMax = 99;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="iniFilePath">iniファイルのパス</param>
		public GetaManager(string iniFilePath)
		{
			this.iniFilePath = iniFilePath;

			init();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		private void init()
		{
			this.getaAbsolutePath = Config.getValue("GetaAbsolutePath", this.iniFilePath);
			this.getaCygwinPath = this.getaAbsolutePath;
			// A missing GetaResultMax gives an empty string, which makes int.Parse throw, so
			// construction fails. The initializer's 99 is always replaced.
			this.getaResultMax = int.Parse(Config.getValue("GetaResultMax", this.iniFilePath));
		}

		/// <summary>
		/// 検索を実行し、結果を配列に格納する
		/// </summary>
		/// <param name="keyword">検索キーワード</param>
		/// <returns>
		/// 検索結果
		/// </returns>
		public ResultDict[] exec(string keyword)
		{
			ArrayList list = new ArrayList();

			/*
			 * Getaを実行する
			 */
			string command = getaAbsolutePath + @"\bin\getasearch.bat";

			Process proc = new Process();
			proc.StartInfo.UseShellExecute = false;
			proc.StartInfo.RedirectStandardOutput = true;
			proc.StartInfo.CreateNoWindow = true;
			proc.StartInfo.FileName = command;
			// 直接検索（前方一致・後方一致も）
			keyword = keyword.Replace(' ', '*');
			keyword = keyword.Replace('　', '*');
			keyword = keyword.Replace(',', '*');
			// コマンドとして解釈される文字を取り除く
			StringBuilder safeKeyword = new StringBuilder();
			foreach (char ch in keyword)
			{
				// These characters are dropped. For example, "a&b" becomes "ab".
				if ("&|<>^\"%()".IndexOf(ch) < 0)
				{
					safeKeyword.Append(ch);
				}
			}
			keyword = safeKeyword.ToString();
			proc.StartInfo.Arguments = keyword + " " + getaResultMax;
			proc.StartInfo.WorkingDirectory = getaAbsolutePath + @"\bin";

			proc.Start();

			// All output is read before WaitForExit below, so the method blocks until the process
			// closes its output.
			string txt = proc.StandardOutput.ReadToEnd();

			/*
			 * 検索結果を整形して配列に格納する
			 */
			// コマンド実行結果から結果本体を抜き出す
			string[] resultArray = txt.Split(new char[] { '\n' });

			// 結果の最初の2行は不要であるため、格納しない
			for (int index = 2; index < resultArray.Length; index++)
			{
				// Blank lines and a line exactly equal to "No results" are skipped. Each remaining
				// line is parsed by ResultDict as tab-separated fields.
				if (resultArray[index] != "" && resultArray[index] != "No results")
				{
					list.Add(new ResultDict(resultArray[index]));
				}
			}

			// プロセスを終了する
			proc.WaitForExit();
			proc.Close();
			proc.Dispose();

			return (ResultDict[])list.ToArray(typeof(ResultDict));
		}
	}
}
