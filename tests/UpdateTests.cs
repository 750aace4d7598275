/*
 * Drives frmUpdate the way a user would. RunUpdate writes the CSV in Shift_JIS, shows the form and
 * redirects its private iniFilePath to the test's ini file. It then fills txtFile and clicks
 * btnUpdate, and the tests read the result back from private labels and buttons via reflection. A
 * WinForms timer closes any other form that opens, and boxes counts how many it closed. Other
 * tests check the database rows, the error file, the GETA source file, and DictDAO.insert and
 * CSVParser on their own.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Update;
using Xunit;

public class UpdateTests
{
	static readonly Encoding ShiftJis = Encoding.GetEncoding("Shift_JIS");

	/// <summary>Message boxes that the update showed; each is closed at once.</summary>
	int boxes;

	/// <summary>Chooses the CSV and presses アップデート on the form, made as Main makes it.</summary>
	frmUpdate RunUpdate(TestPlace place, string csv)
	{
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
		// On each tick, the first open form that is not frmUpdate is closed and counted.
		timer.Tick += delegate
		{
			foreach (Form open in Application.OpenForms)
			{
				if (!(open is frmUpdate)) { boxes++; open.Close(); break; }
			}
		};
		timer.Start();
		string csvFile = Path.Combine(place.Dir, "words.csv");
		File.WriteAllText(csvFile, csv, ShiftJis);
		frmUpdate form = new frmUpdate();
		form.Show();
		// frmUpdate_Load reads Radiology.ini beside the test host; this one is the test's.
		typeof(frmUpdate).GetField("iniFilePath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, place.Ini);
		Control<TextBox>(form, "txtFile").Text = csvFile;
		Control<Button>(form, "btnUpdate").PerformClick();
		timer.Stop();
		return form;
	}

	static T Control<T>(frmUpdate form, string name)
	{
		return (T)typeof(frmUpdate).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
	}

	/// <summary>
	/// The first line is the version. Flag 0 adds four words, flag 1 replaces 胸部's English with a
	/// quoted value that keeps its comma, and flag 2 deletes 心臓: six successes in total.
	/// </summary>
	const string Words = "1.0\n0,心臓造影,しんぞうぞうえい,cardiac angiography\n0,造影剤,ぞうえいざい,contrast medium\n0,胸部,きょうぶ,chest\n0,心臓,しんぞう,heart\n1,胸部,きょうぶ,\"chest, updated\"\n2,心臓\n";

	[Fact]
	public void UpdateAddsUpdatesAndDeletesAndWritesEachBadLineToTheErrorFile()
	{
		TestPlace place = new TestPlace();
		frmUpdate form = RunUpdate(place, Words + "3,腹部,ふくぶ\n0,,x\n0,a,b,c,d,e,f,g,h,i,j,k\n0,造影剤,dup\n1,肺,はい\n2,肺\n\n1.5,肺\n");

		string message = Control<Label>(form, "lblMessage2").Text;
		// The label reads エラー内容を + path + に出力しました。, so cutting off both fixed parts leaves the
		// error file path.
		string errorFile = message.Substring("エラー内容を".Length, message.Length - "エラー内容を".Length - "に出力しました。".Length);
		string[] errors = File.ReadAllLines(errorFile, ShiftJis);
		File.Delete(errorFile);

		Assert.Equal(0, boxes);
		Assert.Equal("成功6件　失敗7件", Control<Label>(form, "lblMessage3").Text);
		// Each row holds ten word columns followed by the version. The updated 胸部 keeps its place,
		// and the deleted 心臓 is gone.
		Assert.Equal(new[] { "心臓造影|しんぞうぞうえい|cardiac angiography||||||||1.0", "造影剤|ぞうえいざい|contrast medium||||||||1.0", "胸部|きょうぶ|chest, updated||||||||1.0" },
			place.Rows("SELECT * FROM Dict ORDER BY rowid"));
		Assert.Equal(new[] { DateTime.Now.ToString("yyyy/MM/dd") + "|1.0" }, place.Rows("SELECT UpdateDate, Version FROM Version"));

		// After the file name, each error line holds the CSV line number, the action name (empty
		// when the flag is bad) and the message.
		Assert.Equal(new[] {
			"8,,処理フラグの値が不正です。",
			"9,追加,辞書の1項目目が入力されていません。",
			"10,追加,項目数オーバー。",
			"11,追加,対象のデータは既に存在します。",
			"12,更新,対象のデータが存在しません。",
			"13,削除,対象のデータが存在しません。",
			"15,,処理フラグの値が不正です。" },
			errors.Select(line => line.Substring(line.IndexOf("words.csv,") + "words.csv,".Length)));
		form.Close();
	}

	[Fact]
	public void UpdateRebuildsTheIndexThatGetaSearches()
	{
		TestPlace place = new TestPlace();
		frmUpdate form = RunUpdate(place, Words);

		Assert.Equal("正常に更新されました。", Control<Label>(form, "lblMessage1").Text);
		string[] source = File.ReadAllLines(Path.Combine(place.Geta, "data", "Radiology", "source.csv"), ShiftJis);
		Assert.Equal("#1,1,1,0,0,1,1,1,1,1", source[0]);
		Assert.Contains("心臓造影,しんぞうぞうえい,cardiac angiography,,,,,,,", source);
		// One header line plus the three words left after the delete.
		Assert.Equal(4, source.Length);

		// make_wam.bat runs on after createIndex returns.
		Search.ResultDict[] results = new Search.ResultDict[0];
		// The search is polled for up to 100 × 100 ms, until the index is there.
		for (int i = 0; i < 100 && results.Length == 0; i++)
		{
			Thread.Sleep(100);
			results = new Search.GetaManager(place.Ini).exec("心臓 造影");
		}
		Assert.Equal(new[] { "心臓造影", "造影剤" }, results.Select(result => result.getWord(0)));
		form.Close();
	}

	[Fact]
	public void UpdateThatThrowsIsReportedAndTheButtonsWorkAgain()
	{
		TestPlace place = new TestPlace();
		// Without Dict the update throws. Exactly one box must appear, and both buttons must be
		// enabled again afterwards.
		place.Execute("DROP TABLE Dict");
		frmUpdate form = RunUpdate(place, Words);

		Assert.Equal(1, boxes);
		Assert.True(Control<Button>(form, "btnUpdate").Enabled);
		Assert.True(Control<Button>(form, "btnExit").Enabled);
		form.Close();
	}

	[Fact]
	public void InsertReportsADatabaseFailureAsOtherError()
	{
		TestPlace place = new TestPlace();
		// A Dict table with only Word1 makes the insert fail inside the database rather than in
		// validation.
		place.Execute("DROP TABLE Dict; CREATE TABLE Dict (Word1 TEXT)");

		DictResult result = new DictDAO(place.Ini).insert(new Dict(new[] { "0", "心臓" }), "1.0");

		Assert.Equal(DictResult.RESULT_ERROR_NO_ELSE, result.getResultCd());
		Assert.StartsWith("その他のエラーです。：", result.getResultMessage());
	}

	[Fact]
	public void CsvFieldsInQuotesKeepTheirCommas()
	{
		Assert.Equal(new[] { "0", "a,b,c", "d", "e" }, CSVParser.GetTokens("0,\"a,b,c\",d,\"e\""));
		Assert.Equal(new[] { "0", "a,,b", "c" }, CSVParser.GetTokens("0,\"a,,b\",c"));
		// JoinData quotes only the field that contains a comma.
		Assert.Equal("0,\"a,b\",c", CSVParser.JoinData(new object[] { "0", "a,b", "c" }));
	}
}
