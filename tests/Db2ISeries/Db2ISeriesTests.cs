/*
 * Checks the version programs against a SQLite database opened through the db2iseries provider:
 * each test builds a database from the shipped SysPar SQL, writes a config naming it and compares
 * what the programs print.
 */
using GeneXus.Application;
using GeneXus.Data.NTier;
using Jalnora.Security.API.Db2ISeries;
using Xunit;

// The SQLite stand-in plays Db2 for i.
public class Db2ISeriesTests
{
	static string Config(string sql)
	{
		return Support.Config("db2iseries", "Data Source=" + Support.SqliteFile(sql));
	}

	[Fact]
	public void MainPrintsTheStampedVersionOrZeroWithoutTheRow()
	{
		// Starts at 1, so the check below proves that Main itself returned 0.
		int code = 1;
		string config = "\\config:" + Config(Support.SysPar(" 8 "));
		Assert.Equal("version:8\n", Support.Run(() => code = agamgetversion.Main(new[] { config })));
		Assert.Equal(0, code);
		config = "\\config:" + Config(Support.SysPar("8") + "DELETE FROM SysPar;");
		Assert.Equal("version:0\n", Support.Run(() => agamgetversion.Main(new[] { config })));
	}

	[Fact]
	public void ADbmsFailurePrintsItsCodeAndText()
	{
		string config = "\\config:" + Config("CREATE TABLE Other (Id INT);");
		// This provider maps no codes, so SQLite's code 1 passes through, with the last line of
		// the message as its text.
		Assert.StartsWith("error 1: no such table: SysPar", Support.Run(() => agamgetversion.Main(new[] { config })));
	}

	[Fact]
	public void GamgetversionAndTheQueuedComponentRunTheReport()
	{
		GeneXus.Configuration.Config.ConfigFileName = Config(Support.SysPar("4"));
		Assert.Equal("version:4\n", Support.Run(() => new gamgetversion().execute()));
		GxContext context = new GxContext();
		DataStoreUtil.LoadDataStores(context);
		Assert.Equal("version:4\n", Support.Run(() => new gamgetversion(context).execute()));
		Assert.Equal("version:4\n", Support.Run(() => new agamgetversionQC().execute()));
		// An empty configuration has no data stores, so the lookup by name throws
		// KeyNotFoundException, which is expected both printed and in the event log.
		var (output, log) = Support.RunWithoutStores(() => new agamgetversionQC().execute());
		Assert.Contains("KeyNotFoundException", output);
		Assert.Contains("KeyNotFoundException", log);
	}
}
