using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Search;
using Xunit;

public class SearchTests
{
	static TestPlace Dictionary()
	{
		TestPlace place = new TestPlace();
		place.Execute("INSERT INTO Dict (Word1, Word2, Word3, Word4) VALUES"
			+ " ('造影剤', 'ぞうえいざい', 'contrast', ''), ('造影', 'ぞうえい', 'contrast study', ''),"
			+ " ('心臓造影', 'しんぞうぞうえい', 'cardiac', ''), ('胸部', 'きょうぶ', '造影', ''),"
			+ " ('冠動脈造影法', 'かんどうみゃく', 'CAG', ''), ('腹部', 'ふくぶ', 'abdomen', '造影');"
			+ " INSERT INTO Version (UpdateDate, Version) VALUES ('2026/01/01', '1.0'), ('2026/02/01', '1.1')");
		return place;
	}

	static string[] FirstWords(ResultDict[] results)
	{
		return results.Select(result => result.getWord(0)).ToArray();
	}

	[Fact]
	public void LatestVersionIsTheNewestRow()
	{
		Assert.Equal("1.1", new DictDAO(Dictionary().Ini).getLatestVersion());
	}

	[Fact]
	public void DirectSearchGivesExactThenPrefixThenPartialMatches()
	{
		ResultDict[] results = new DictDAO(Dictionary().Ini).directSearch("造影");

		// Whole-column matches come first (胸部 through its Word3, then 造影), then the prefix match
		// 造影剤, then the partial matches; each group is in first-word order. 腹部 is missing because
		// only its Word4 holds the key.
		Assert.Equal(new[] { "胸部", "造影", "造影剤", "冠動脈造影法", "心臓造影" }, FirstWords(results));
		// Take(4) compares only the four stored words, since getWord() can return more entries
		// than that.
		Assert.Equal(new[] { "造影", "ぞうえい", "contrast study", "" }, results[1].getWord().Take(4));
	}

	[Fact]
	public void IndexSearchMatchesTheStartOfWord1Only()
	{
		// 胸部 is left out even though its Word3 equals the key.
		Assert.Equal(new[] { "造影", "造影剤" }, FirstWords(new DictDAO(Dictionary().Ini).indexSearch("造影")));
	}

	[Fact]
	public void ExecReadsGetaOutputBestMatchFirstAndNoResultsAsNone()
	{
		TestPlace place = new TestPlace();
		File.WriteAllText(Path.Combine(place.Geta, "data", "Radiology", "source.csv"),
			"#1,1,1,0,0,1,1,1,1,1\n造影剤,ぞうえいざい,,,,,,,,\n心臓,しんぞう,,,,,,,,\n心臓造影,しんぞうぞうえい,,,,,,,,\n胸部,,,造影,,,,,,\n", Encoding.GetEncoding("Shift_JIS"));
		// make_wam.bat builds the index from source.csv, so the test waits for it to exit before
		// the search.
		Process.Start(Path.Combine(place.Geta, "bin", "make_wam.bat")).WaitForExit();
		GetaManager geta = new GetaManager(place.Ini);

		ResultDict[] results = geta.exec("心臓 造影");

		Assert.Equal(new[] { "心臓造影", "造影剤", "心臓" }, FirstWords(results));
		// Numbers are the data lines of source.csv counted after the header: 造影剤 is 1, 心臓 is 2 and
		// 心臓造影 is 3. 心臓造影 comes first because it holds both keywords.
		Assert.Equal(new[] { 3, 1, 2 }, results.Select(result => result.getNo()));
		Assert.True(results[0].getWeight() > results[1].getWeight());
		// A keyword that matches nothing gives an empty array.
		Assert.Empty(geta.exec("肺"));
	}

	[Fact]
	public void ResultsSortOnTheirFirstWord()
	{
		// Each line is number, weight and then words, separated by tabs. "x\ty\ta" has neither a
		// numeric number nor a numeric weight, and after sorting it reads back with number 0.
		ResultDict[] results = { new ResultDict("1\t0.5\tb"), new ResultDict("x\ty\ta"), new ResultDict("2\t0.7\tc") };
		System.Array.Sort(results);

		Assert.Equal(new[] { "a", "b", "c" }, FirstWords(results));
		Assert.Equal(0, results[0].getNo());
	}
}
