/*
 * Reads settings from the SYSTEM section of an INI file, reads and writes simple comma-separated
 * text files, and keeps ten-word records in an OLE DB table named Dict keyed on Word1. A parsed
 * CSV row becomes a Dict (field 0 is skipped); DictDAO checks whether its Word1 already exists,
 * then inserts, updates or deletes it and reports the outcome as a DictResult code and message.
 * GetaManager reads every Dict row through getDictSource, writes the rows under a fixed header
 * line into source.csv and then starts make_wam.bat. The INI path given to DictDAO and GetaManager
 * is their only shared input; each reads the values it needs from it once, at construction.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Text;
using System.Collections;
using System.IO;
using System.Data.OleDb;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Update
{
    /// <summary>
    /// Wraps the Win32 GetPrivateProfileString call, with the section name fixed to "SYSTEM", so
    /// callers pass only a key and the INI file path.
    /// </summary>
    public class Config
    {
        [DllImport("kernel32.dll")]
        private static extern uint GetPrivateProfileString(string lpApplicationName, string lpEntryName, string lpDefault, StringBuilder lpReturnedString, uint nSize, string lpFileName);

        /// <summary>
        /// Uses an empty default, so a missing key or missing file yields "" rather than null.
        /// </summary>
        public static string getValue(string key, string iniFilePath)
        {
            return getValue(key, "", iniFilePath);
        }

        public static string getValue(string key, string defaultValue, string iniFilePath)
        {
            // The buffer capacity of 1024 is passed as nSize, and the API cuts longer values to
            // fit that buffer.
            StringBuilder value = new StringBuilder(1024);
            GetPrivateProfileString("SYSTEM", key, defaultValue, value, (uint)value.Capacity, iniFilePath);
            return value.ToString();
        }
    }

    /// <summary>
    /// Holds the numeric state codes that mark a CSV row as add (0), update (1) or delete (2), plus
    /// size limits, all as public static fields.
    /// </summary>
    public class CSVConst
    {
        public static int MAX_COLUMN_NUM = 11;
        public static int MAX_WORD_SIZE = 255;

        public static int STATE_ADD = 0;
        public static int STATE_UPD = 1;
        public static int STATE_DEL = 2;

        public CSVConst()
        {
        }

        /// <summary>
        /// Runs two checks: IsNumeric accepts anything Double can parse, and int.TryParse then
        /// rejects non-integers. For example, "1.0" and "1e0" pass the first check but fail the
        /// second, so they return false, while "2" returns true. Null fails the first check.
        /// </summary>
        public static bool isValidState(string state)
        {
            if (!StringUtil.IsNumeric(state))
            {
                return false;
            }
            int s;
            if (!int.TryParse(state, out s))
            {
                return false;
            }
            if (s == STATE_ADD || s == STATE_UPD || s == STATE_DEL)
            {
                return true;
            }
            return false;
        }

        public static string getStateName(string state)
        {
            // Starting at -1, a value matching no state, makes non-numeric or non-integer input
            // fall through to the empty-string result.
            int s = -1;
            if (StringUtil.IsNumeric(state))
            {
                if (!int.TryParse(state, out s))
                {
                    s = -1;
                }
            }
            if (s == STATE_ADD) return "追加";
            if (s == STATE_UPD) return "更新";
            if (s == STATE_DEL) return "削除";
            return "";
        }
    }

    public class CSVParser
    {
        public CSVParser()
        {
        }

        /// <summary>
        /// Normal means the scan is between fields. Enter means it is inside a quoted field whose
        /// text contained commas, so the following pieces must be glued back on.
        /// </summary>
        private enum ScanState
        {
            //処理状態
            Normal,
            Enter
        }

        /// <summary>
        /// Returns one element per line, each a string[] from GetTokens, so rows can differ in
        /// length. An empty file gives an empty array. An empty codeName falls back to Shift_JIS,
        /// and an unknown name makes GetEncoding throw before the file is opened. Lines are parsed
        /// one at a time, so a quoted field cannot continue onto the next line.
        /// </summary>
        public static object[] Read(string filename , string codeName)
        {
            //CSVファイルを読み込み、データを２次元配列にして戻す
            ArrayList FieldData = new ArrayList();//CSVファイルから読み込んだデータを格納していくコレクション

            if (codeName == "")
            {
                codeName = "Shift_JIS";
            }

            using (System.IO.StreamReader reader = new System.IO.StreamReader(filename, System.Text.Encoding.GetEncoding(codeName)))
            {
                String line;
                while ((line = reader.ReadLine()) != null)
                {
                    //読み込んだ１行をカンマ毎に分けて配列に格納する
                    String[] Tokens = GetTokens(line);
                    FieldData.Add(Tokens);
                }
                
                //Stremreaderのクローズ
                reader.Close();
            }

            object[] result = FieldData.ToArray();
            
            //フィールドデータを戻す
            return result;
        
        }


        /// <summary>
        /// Splits on every comma first, then rebuilds quoted fields. Example: a,"b,c",d splits into
        /// a, "b, c", and d. The piece "b starts Enter with tmp = b, and c" closes it as b,c,
        /// giving ["a","b,c","d"]. An empty line yields one empty field. If a quote is opened and
        /// never closed on the line, the pieces gathered in tmp are never added.
        /// </summary>
        public static string[] GetTokens(string s)
        {
            //1行のCSVの文字列を引数として与えると，
            // フィールドを要素とした配列に変換して戻す。
            ArrayList Result = new ArrayList();

            string tmp = "";
            ScanState state = ScanState.Normal;

            foreach (string cell in System.Text.RegularExpressions.Regex.Split(s, ","))
            {
                switch (state)
                {
                    case ScanState.Normal:
                        if (cell.IndexOf("\"") == 0)
                        {
                            //最初の「”」で始まって、次の「”」がこの最後であれば
                            //処理状態に関わらず、前後カッコを削除して一時保管
                            if (cell.IndexOf("\"", 1) == cell.Length - 1)
                            {
                                //最初と最後に囲みの"が１個ずつある場合は最初と最後を切り取る
                                Result.Add(cell.Substring(1, cell.Length - 2));
                            }
                            else
                            {
                                // Keeps the text after the opening quote, with no closing quote
                                // yet. The comma lost by the split is put back when the next piece
                                // is appended.
                                tmp = cell.Substring(1, cell.Length - 1);
                                state = ScanState.Enter;
                            }
                        }
                        else
                        {
                            Result.Add(cell);
                        }
                        break;

                    case ScanState.Enter:
                        //終了判定 if 「”」がこのフィールドの最後にあるならば
                        int idx = cell.IndexOf("\"");
                        if (idx >= 0 && idx == cell.Length - 1)
                        {
                            //前後の「”」（一個づつ）を削除し、フィールドとして更新
                            tmp += "," + cell.Substring(0, (cell.Length - 1));
                            Result.Add(tmp);
                            tmp = "";
                            state = ScanState.Normal;//通常に戻す
                        }
                        else
                        {
                            tmp += "," + cell;
                        }
                        break;
                }
            }//foreach
            //分けた「フィールド」の配列を戻す。
            return (string[])Result.ToArray(typeof(string));

        }//GetTokens

        /// <summary>
        /// Overwrites the file, since append is false. Each element of data must be castable to
        /// object[]. Because arrays are covariant, the string[] rows returned by Read can be passed
        /// here unchanged. An empty codeName again means Shift_JIS.
        /// </summary>
        public static void Write(string filename, object[] data, string codeName)
        {
            //CSVファイルを書込みモードで開く
            if (codeName == "")
            {
                codeName = "Shift_JIS";
            }

            using (System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(filename, false, System.Text.Encoding.GetEncoding(codeName)))
            {

                for (int i = 0; i < data.Length; i++)//行数分ループ
                {
                    //１行分のデータを文字列に変換する
                    string buf = JoinData((object[])data[i]);
                    //変換した文字列を書込みする
                    streamWriter.WriteLine(buf);
                }
            
                //Stremwriterのクローズ
                streamWriter.Close();
            }
        }

        /// <summary>
        /// Only fields that contain a comma are wrapped in quotes, which is the case GetTokens
        /// reassembles. Example: ["a","b,c"] becomes a,"b,c". A null element throws when ToString
        /// is called on it.
        /// </summary>
        public static string JoinData(object[] d)
        {
            //配列の要素は，CSVのフィールド

            string cell;
            string[] cellBuf = new string[d.Length];

            for (int i = 0; i < d.Length; i++)
            {
                cell = d[i].ToString();
                //カンマを含んでいれば，カンマを含むようにダブルクォーテーションで囲む。
                if (cell.IndexOf(",") >= 0)
                {
                    cell = "\"" + cell + "\"";
                }
                cellBuf[i]=cell;
            }

            //フィールドを「,」でつなげて戻す。
            string result = string.Join(",", cellBuf);
            return result;
        }
    }

    /// <summary>
    /// Holds up to ten words, all starting as "". DictDAO uses word1 as the key for lookups,
    /// updates and deletes.
    /// </summary>
    public class Dict
    {

        private string word1 = "";
        private string word2 = "";
        private string word3 = "";
        private string word4 = "";
        private string word5 = "";
        private string word6 = "";
        private string word7 = "";
        private string word8 = "";
        private string word9 = "";
        private string word10 = "";

        public Dict()
        {
        }
        /// <summary>
        /// Maps csvData[1..10] onto word1..word10 and trims each one. Indexes past 10 are ignored,
        /// and a short row leaves the rest as "". Example: ["3","x "," y"] gives word1 "x", word2
        /// "y" and eight empty words. The setters below store values without trimming.
        /// </summary>
        public Dict(string[] csvData)
        {
            for (int i = 1; i < csvData.Length; i++) //見出し番号部分を除外
            {
                switch (i)
                {
                    case 1: this.word1 = csvData[i].Trim(); break;
                    case 2: this.word2 = csvData[i].Trim(); break;
                    case 3: this.word3 = csvData[i].Trim(); break;
                    case 4: this.word4 = csvData[i].Trim(); break;
                    case 5: this.word5 = csvData[i].Trim(); break;
                    case 6: this.word6 = csvData[i].Trim(); break;
                    case 7: this.word7 = csvData[i].Trim(); break;
                    case 8: this.word8 = csvData[i].Trim(); break;
                    case 9: this.word9 = csvData[i].Trim(); break;
                    case 10: this.word10 = csvData[i].Trim(); break;
                }
            }
        }

        public void setWord1(string word1)
        {
            this.word1 = word1;
        }
        public void setWord2(string word2)
        {
            this.word2 = word2;
        }
        public void setWord3(string word3)
        {
            this.word3 = word3;
        }
        public void setWord4(string word4)
        {
            this.word4 = word4;
        }
        public void setWord5(string word5)
        {
            this.word5 = word5;
        }
        public void setWord6(string word6)
        {
            this.word6 = word6;
        }
        public void setWord7(string word7)
        {
            this.word7 = word7;
        }
        public void setWord8(string word8)
        {
            this.word8 = word8;
        }
        public void setWord9(string word9)
        {
            this.word9 = word9;
        }
        public void setWord10(string word10)
        {
            this.word10 = word10;
        }
        public string getWord1()
        {
            return this.word1;
        }
        public string getWord2()
        {
            return this.word2;
        }
        public string getWord3()
        {
            return this.word3;
        }
        public string getWord4()
        {
            return this.word4;
        }
        public string getWord5()
        {
            return this.word5;
        }
        public string getWord6()
        {
            return this.word6;
        }
        public string getWord7()
        {
            return this.word7;
        }
        public string getWord8()
        {
            return this.word8;
        }
        public string getWord9()
        {
            return this.word9;
        }
        public string getWord10()
        {
            return this.word10;
        }
    }

    /// <summary>
    /// Every method opens its own connection and closes it in finally. The connection string is
    /// read from the INI once, in the constructor. OLE DB binds ? placeholders by position, so the
    /// order of the AddWithValue calls must match the SQL, and the parameter names have no effect.
    /// </summary>
    public class DictDAO
    {
        private String iniFilePath;
        private String connectionString = null;

        public DictDAO(string iniFilePath)
        {
            this.iniFilePath = iniFilePath;
            connectionString = Config.getValue("ConnectionString", this.iniFilePath);
        }

        /// <summary>
        /// Failures are only written to the console. The caller gets no return value and no
        /// exception.
        /// </summary>
        public void addVersion(string updateDate, string version)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("INSERT INTO Version(UpdateDate, Version) Values(?, ?)");
            Console.WriteLine("SQL string: " + sb.ToString());

            OleDbConnection conn = new OleDbConnection(this.connectionString);
            OleDbCommand cmd = new OleDbCommand(sb.ToString(), conn);
            cmd.Parameters.AddWithValue("@UpdateDate", updateDate);
            cmd.Parameters.AddWithValue("@Version", version);

            try
            {
                conn.Open();
                Int32 cnt = cmd.ExecuteNonQuery();
                Console.WriteLine(cnt + " data updated to Version");
            }
            catch (Exception e)
            {
                Console.Write(e.StackTrace);
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
        }

        /// <summary>
        /// The existence check runs first, on its own connection, and a row already holding the
        /// same Word1 returns code 101. isExist rethrows its errors, and that call sits outside
        /// this method's try, so those exceptions reach the caller instead of becoming a
        /// DictResult.
        /// </summary>
        public DictResult insert(Dict dict, string version)
        {
            string word1 = dict.getWord1();
            string word2 = dict.getWord2();
            string word3 = dict.getWord3();
            string word4 = dict.getWord4();
            string word5 = dict.getWord5();
            string word6 = dict.getWord6();
            string word7 = dict.getWord7();
            string word8 = dict.getWord8();
            string word9 = dict.getWord9();
            string word10 = dict.getWord10();

            if (this.isExist(dict))
            {
                return new DictResult(DictResult.RESULT_ERROR_EXIST);
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("INSERT INTO Dict(Word1, Word2, Word3, Word4, Word5, Word6, Word7, Word8, Word9, Word10, Version) Values(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
            Console.WriteLine("SQL string: " + sb.ToString());

            OleDbConnection conn = new OleDbConnection(this.connectionString);
            OleDbCommand cmd = new OleDbCommand(sb.ToString(), conn);
            cmd.Parameters.AddWithValue("@Word1", word1);
            cmd.Parameters.AddWithValue("@Word2", word2);
            cmd.Parameters.AddWithValue("@Word3", word3);
            cmd.Parameters.AddWithValue("@Word4", word4);
            cmd.Parameters.AddWithValue("@Word5", word5);
            cmd.Parameters.AddWithValue("@Word6", word6);
            cmd.Parameters.AddWithValue("@Word7", word7);
            cmd.Parameters.AddWithValue("@Word8", word8);
            cmd.Parameters.AddWithValue("@Word9", word9);
            cmd.Parameters.AddWithValue("@Word10", word10);
            cmd.Parameters.AddWithValue("@Version", version);
            try
            {
                conn.Open();
                Int32 result = cmd.ExecuteNonQuery();
                // Any affected-row count other than 1 is reported as code 103.
                if (result != 1)
                {
                    return new DictResult(DictResult.RESULT_ERROR_UPDATE_FAILED);
                }
            }
            catch (Exception e)
            {
                Console.Write(e.StackTrace);
                // Errors while opening or executing become code 999, with the exception message
                // appended.
                return new DictResult(e);
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
            return new DictResult(DictResult.RESULT_SUCCESS);
        }

        /// <summary>
        /// Word1 appears only in the WHERE clause, so an update can change Word2 to Word10 and
        /// Version but never the key. A missing key returns code 102 before any SQL runs.
        /// </summary>
        public DictResult update(Dict dict, string version)
        {
            string word1 = dict.getWord1();
            string word2 = dict.getWord2();
            string word3 = dict.getWord3();
            string word4 = dict.getWord4();
            string word5 = dict.getWord5();
            string word6 = dict.getWord6();
            string word7 = dict.getWord7();
            string word8 = dict.getWord8();
            string word9 = dict.getWord9();
            string word10 = dict.getWord10();

            if (!this.isExist(dict))
            {
                return new DictResult(DictResult.RESULT_ERROR_NOT_EXIST);
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE Dict SET Word2 = ?, Word3 = ?, Word4 = ?, Word5 = ?, Word6 = ?, Word7 = ?, Word8 = ?, Word9 = ?, Word10 = ?, Version = ? WHERE Word1 = ?");
            Console.WriteLine("SQL string: " + sb.ToString());

            OleDbConnection conn = new OleDbConnection(this.connectionString);
            OleDbCommand cmd = new OleDbCommand(sb.ToString(), conn);
            cmd.Parameters.AddWithValue("@Word2", word2);
            cmd.Parameters.AddWithValue("@Word3", word3);
            cmd.Parameters.AddWithValue("@Word4", word4);
            cmd.Parameters.AddWithValue("@Word5", word5);
            cmd.Parameters.AddWithValue("@Word6", word6);
            cmd.Parameters.AddWithValue("@Word7", word7);
            cmd.Parameters.AddWithValue("@Word8", word8);
            cmd.Parameters.AddWithValue("@Word9", word9);
            cmd.Parameters.AddWithValue("@Word10", word10);
            cmd.Parameters.AddWithValue("@Version", version);
            // Word1 is added last because its ? comes after the ten SET placeholders.
            cmd.Parameters.AddWithValue("@Word1", word1);
            try
            {
                conn.Open();
                Int32 result = cmd.ExecuteNonQuery();
                if (result != 1)
                {
                    return new DictResult(DictResult.RESULT_ERROR_UPDATE_FAILED);
                }
            }
            catch (Exception e)
            {
                Console.Write(e.StackTrace);
                return new DictResult(e);
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
            return new DictResult(DictResult.RESULT_SUCCESS);
        }

        /// <summary>
        /// Only Word1 is used. The other words in the Dict do not affect which row is removed.
        /// </summary>
        public DictResult delete(Dict dict)
        {
            string word1 = dict.getWord1();

            if (!this.isExist(dict))
            {
                return new DictResult(DictResult.RESULT_ERROR_NOT_EXIST);
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("DELETE FROM Dict WHERE Word1 = ?");
            Console.WriteLine("SQL string: " + sb.ToString());

            OleDbConnection conn = new OleDbConnection(this.connectionString);
            OleDbCommand cmd = new OleDbCommand(sb.ToString(), conn);
            cmd.Parameters.AddWithValue("@Word1", word1);
            try
            {
                conn.Open();
                Int32 result = cmd.ExecuteNonQuery();
                if (result != 1)
                {
                    return new DictResult(DictResult.RESULT_ERROR_UPDATE_FAILED);
                }
            }
            catch (Exception e)
            {
                Console.Write(e.StackTrace);
                return new DictResult(e);
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
            return new DictResult(DictResult.RESULT_SUCCESS);
        }

        /// <summary>
        /// Returns true if at least one row has the given Word1. Unlike the write methods, it
        /// prints and then rethrows errors, so a connection failure is not read as "not found".
        /// </summary>
        private Boolean isExist(Dict dict)
        {
            Boolean result = false;
            string word1 = dict.getWord1();

            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT Word1 FROM Dict WHERE Word1 = ?");
            Console.WriteLine("SQL string: " + sb.ToString());

            OleDbConnection conn = new OleDbConnection(this.connectionString);
            OleDbCommand cmd = new OleDbCommand(sb.ToString(), conn);
            cmd.Parameters.AddWithValue("@Word1", word1);
            OleDbDataReader reader = null;
            try
            {
                conn.Open();
                reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    result = true;
                }

            }
            catch (Exception e)
            {
                Console.Write(e.StackTrace);
                throw;
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                    reader.Close();
                if (conn != null)
                    conn.Close();
            }
            return result;
        }


        /// <summary>
        /// 見出し用CSVファイルを作成
        /// </summary>
        /// <returns>見出し用CSVの内容（1行列）</returns>
        public string[] getDictSource()
        {
            // Builds one line per row with the ten columns joined by commas, writing DBNull as an
            // empty field. Values are written as they are, without the quoting JoinData adds. No
            // ORDER BY is given, so line order is whatever the provider returns. GetString throws
            // if a column does not hold a string.
            ArrayList arrayList = new ArrayList();
            string sql = "SELECT Word1, Word2, Word3, Word4, Word5, Word6, Word7, Word8, Word9, Word10 FROM Dict";

            OleDbConnection conn = new OleDbConnection(this.connectionString);
            OleDbCommand cmd = new OleDbCommand(sql, conn);
            OleDbDataReader reader = null;
            try
            {
                conn.Open();
                reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    StringBuilder sb = new StringBuilder();
                    if (!reader.IsDBNull(0))
                    {
                        sb.Append(reader.GetString(0));
                    }
                    sb.Append(",");
                    if (!reader.IsDBNull(1))
                    {
                        sb.Append(reader.GetString(1));
                    }
                    sb.Append(",");
                    if (!reader.IsDBNull(2))
                    {
                        sb.Append(reader.GetString(2));
                    }
                    sb.Append(",");
                    if (!reader.IsDBNull(3))
                    {
                        sb.Append(reader.GetString(3));
                    }
                    sb.Append(",");
                    if (!reader.IsDBNull(4))
                    {
                        sb.Append(reader.GetString(4));
                    }
                    sb.Append(",");
                    if (!reader.IsDBNull(5))
                    {
                        sb.Append(reader.GetString(5));
                    }
                    sb.Append(",");
                    if (!reader.IsDBNull(6))
                    {
                        sb.Append(reader.GetString(6));
                    }
                    sb.Append(",");
                    if (!reader.IsDBNull(7))
                    {
                        sb.Append(reader.GetString(7));
                    }
                    sb.Append(",");
                    if (!reader.IsDBNull(8))
                    {
                        sb.Append(reader.GetString(8));
                    }
                    sb.Append(",");
                    if (!reader.IsDBNull(9))
                    {
                        sb.Append(reader.GetString(9));
                    }
                    arrayList.Add(sb.ToString());
                }

            }
            catch (Exception e)
            {
                Console.Write(e.StackTrace);
                throw;
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                    reader.Close();
                if (conn != null)
                    conn.Close();
            }
            return (string[])arrayList.ToArray(typeof(string));
        }
    }

    /// <summary>
    /// Pairs a numeric outcome code with a fixed Japanese message. DictDAO returns it from insert,
    /// update and delete.
    /// </summary>
    public class DictResult
    {
        private Int32 resultCd;
        private string resultMessage;

        public static Int32 RESULT_SUCCESS = 0;
        public static Int32 RESULT_ERROR_EXIST = 101;
        public static Int32 RESULT_ERROR_NOT_EXIST = 102;
        public static Int32 RESULT_ERROR_UPDATE_FAILED = 103;
        public static Int32 RESULT_ERROR_NO_ELSE = 999;

        /// <summary>
        /// Leaves resultCd at 0, the same value as RESULT_SUCCESS, and the message null.
        /// </summary>
        public DictResult()
        {
        }

        /// <summary>
        /// An unrecognised code keeps its value but gets the generic message used for 999.
        /// </summary>
        public DictResult(Int32 resultCd)
        {
            this.resultCd = resultCd;
            if (resultCd == RESULT_SUCCESS)
            {
                this.resultMessage = "正常終了。";
            }
            else if (resultCd == RESULT_ERROR_EXIST)
            {
                this.resultMessage = "対象のデータは既に存在します。";
            }
            else if (resultCd == RESULT_ERROR_NOT_EXIST)
            {
                this.resultMessage = "対象のデータが存在しません。";
            }
            else if (resultCd == RESULT_ERROR_UPDATE_FAILED)
            {
                this.resultMessage = "データベースの更新に失敗しました。";
            }
            else
            {
                this.resultMessage = "その他のエラーです。";
            }
        }

        /// <summary>
        /// Always uses code 999. The exception's own message is appended after the generic text so
        /// the cause can be seen.
        /// </summary>
        public DictResult(Exception e)
        {
            this.resultCd = RESULT_ERROR_NO_ELSE;
            this.resultMessage = "その他のエラーです。：" + e.Message;
        }

        public Int32 getResultCd()
        {
            return this.resultCd;
        }

        public string getResultMessage()
        {
            return this.resultMessage;
        }

    }

    /// <summary>
    /// Reads the installation path and result limit from the INI at construction. createIndex is
    /// the only public operation: it exports the Dict table and starts the index batch.
    /// </summary>
    public class GetaManager
    {
        public string getaAbsolutePath;
        public string getaCygwinPath;
        private string iniFilePath;
        /// <summary>
        /// The 99 is replaced in init by the INI value.
        /// </summary>
        private Int32 getaResultMax = 99;

        public GetaManager(string iniFilePath)
        {
            this.iniFilePath = iniFilePath;
            init();
        }

        private void init()
        {
            getaAbsolutePath = Config.getValue("GetaAbsolutePath", this.iniFilePath);
            // Starts out equal to the absolute path. Both fields are public, so they can be
            // changed before the env file is written.
            getaCygwinPath = getaAbsolutePath;
            // A missing GetaResultMax key gives "", which makes Int32.Parse throw FormatException,
            // so the constructor fails.
            getaResultMax = Int32.Parse(Config.getValue("GetaResultMax", this.iniFilePath));
        }

        /// <summary>
        /// The order matters: the rows are read, source.csv is fully written and closed, and only
        /// then is the batch started. Process.Start returns without waiting, so the index may still
        /// be building when this method returns.
        /// </summary>
        public void createIndex()
        {
            DictDAO dictDAO = new DictDAO(this.iniFilePath);
            string[] dictSources = dictDAO.getDictSource();
            createSourceFile(dictSources);
            execBat();
        }

        /// <summary>
        /// Writes env.bat with two set lines separated by "\n". UTF8Encoding(true) only affects
        /// GetPreamble, so GetBytes emits no byte-order mark.
        /// </summary>
        private void createEnvFile()
        {
            string envFile = getaAbsolutePath + "\\bin\\env.bat";
            String content = "set GETAROOT=" + getaCygwinPath + "\nset PATH=" + getaAbsolutePath + "\\bin;%PATH%\n";
            // Up to five attempts, each one second after an IOException. Success breaks out of the
            // loop, and finally closes the stream after every attempt. On the fifth failure the
            // exception is rethrown after the last sleep, so full failure takes about five
            // seconds.
            for (int i = 0; i < 5; i++)
            {
                FileStream fs = null;
                try
                {
                    // バッチファイル作成
                    fs = File.Create(envFile, 1024);
                    Byte[] info = new UTF8Encoding(true).GetBytes(content);
                    fs.Write(info, 0, info.Length);
                    break;
                }
                catch (IOException e)
                {
                    Console.WriteLine(e.StackTrace);
                    System.Threading.Thread.Sleep(1000);
                    if (i == 4) throw;
                }
                finally
                {
                    if (fs != null)
                        fs.Close();
                }
            }
        }

        /// <summary>
        /// Rewrites source.csv from the start in Shift_JIS on every attempt, so a partly written
        /// earlier attempt is replaced. The header line comes first, followed by one line per Dict
        /// row.
        /// </summary>
        private void createSourceFile(string[] dictSources)
        {
            // Source CSVファイル作成
            string sourceFile = getaAbsolutePath + "\\data\\Radiology\\source.csv";
            string firstLine = "#1,1,1,0,0,1,1,1,1,1";
            // Same retry pattern as createEnvFile: five tries one second apart, with the last
            // IOException rethrown to the caller.
            for (int i = 0; i < 5; i++)
            {
                StreamWriter sw = null;
    
                try
                {
                    sw = new StreamWriter(sourceFile, false, System.Text.Encoding.GetEncoding("Shift_JIS"));
                    sw.WriteLine(firstLine);

                    for (int j = 0; j < dictSources.Length; j++)
                    {
                        sw.WriteLine(dictSources[j]);
                    }
                    break;
                }
                catch (IOException e)
                {
                    Console.WriteLine(e.StackTrace);
                    System.Threading.Thread.Sleep(1000);
                    if(i == 4) throw;
                }
                finally
                {
                    if (sw != null)
                        sw.Close();
                }
            }
        }

        /// <summary>
        /// Passes the bin folder path as the command-line argument to make_wam.bat. No working
        /// directory is set.
        /// </summary>
        private void execBat()
        {
            // バッチファイル実行
            string batLoc = this.getaAbsolutePath + "\\bin\\make_wam.bat";
            Process.Start(batLoc, getaAbsolutePath + "\\bin");
        }
    }
    public class StringUtil
    {
        public StringUtil()
        {
        }

        /// <summary>
        /// Replaces every occurrence. An empty StringToReplace makes string.Replace throw
        /// ArgumentException, and a null SourceString throws.
        /// </summary>
        public static string FixString(string SourceString, string StringToReplace, string StringReplacement)
        {
            SourceString = SourceString.Replace(StringToReplace, StringReplacement); 
            return SourceString;
        }

        /// <summary>
        /// 与えられた文字列が数値かどうか調べます。
        /// 以下に該当するものは有効な数値と判定します。
        /// ・NaN
        /// ・正負の無限大を表す記号
        /// ・指数表記が含まれるもの
        /// ・小数点区切り記号が含まれるもの
        /// ・グループ区切り記号が含まれるもの
        /// ・空白文字や制御文字が含まれるもの
        /// ・書式指定子が含まれるもの
        /// </summary>
        /// <param name="stTarget">調べたい文字列</param>
        /// <returns>数値ならばtrue、数値でなければfalse</returns>
        public static bool IsNumeric(string stTarget)
        {
            // A null provider means the current culture's separators and symbols apply, so "1,000"
            // passes where the comma is the group separator. CSVConst relies on this loose check
            // only as a first filter before int.TryParse.
            Double result;
            return Double.TryParse(stTarget,
                System.Globalization.NumberStyles.Any,
                null,
                out result);
        }
    }
}
