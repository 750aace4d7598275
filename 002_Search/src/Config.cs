/*
 * Reads settings from the SYSTEM section of an ini file through the Windows
 * GetPrivateProfileString call. The two-argument overload passes an empty default, so a missing
 * key yields an empty string.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace Search
{
	public class Config
	{
		[DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString")]
		private static extern uint GetPrivateProfileString(
			string lpApplicationName,
			string lpEntryName,
			string lpDefault,
			StringBuilder lpReturnedString,
			uint nSize,
			string lpFileName);

		/// <summary>
		/// iniファイルから指定したデータを取得
		/// </summary>
		/// <param name="key">iniファイル内から値を取得したいキー</param>
		/// <param name="iniFilePath">iniファイルのパス</param>
		/// <returns>データ</returns>
		public static string getValue(string key, string iniFilePath)
		{
			return getValue(key, "", iniFilePath);
		}

		/// <summary>
		/// iniファイルから指定したデータを取得
		/// </summary>
		/// <param name="key">iniファイル内から値を取得したいキー</param>
		/// <param name="defaultValue">デフォルト値</param>
		/// <param name="iniFilePath">iniファイルのパス</param>
		/// <returns>データ</returns>
		public static string getValue(string key, string defaultValue, string iniFilePath)
		{
			// The buffer's 1024-character capacity is passed as the size limit, so the API cuts a
			// longer value short.
			StringBuilder buffer = new StringBuilder(1024);
			GetPrivateProfileString("SYSTEM", key, defaultValue, buffer, (uint)buffer.Capacity, iniFilePath);

			return buffer.ToString();
		}
	}
}
