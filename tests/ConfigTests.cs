/*
 * Checks that Update.Config and Search.Config both read GetaResultMax as "7", which comes from the
 * lower-case, space-padded key in [system] rather than the 1 in [other]. For a missing key,
 * Update.Config returns "" and Search.Config returns the default it is given.
 */
using System.IO;
using Xunit;

public class ConfigTests
{
	[Fact]
	public void BothConfigsReadAKeyAndGiveTheDefaultForAMissingOne()
	{
		string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
		string ini = dir + "\\Radiology.ini";
		File.WriteAllText(Path.Combine(dir, "Radiology.ini"), "[other]\nGetaResultMax=1\n[system]\n  getaresultmax =  7 \n");
		Assert.Equal("7", Update.Config.getValue("GetaResultMax", ini));
		Assert.Equal("7", Search.Config.getValue("GetaResultMax", ini));
		Assert.Equal("", Update.Config.getValue("ConnectionString", ini));
		Assert.Equal("none", Search.Config.getValue("ConnectionString", "none", ini));
	}
}
