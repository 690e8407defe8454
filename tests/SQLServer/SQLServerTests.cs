/*
 * Runs the version programs through the sqlserver provider on SQLite files and checks both what
 * they print and their exit codes, including how each DBMS failure is mapped to a code before it
 * is answered.
 */
using System;
using System.IO;
using GeneXus.Application;
using GeneXus.Data.NTier;
using GeneXus.Security.API;
using Xunit;

// The SQLite stand-in plays SQL Server.
public class SQLServerTests
{
	/// <summary>Runs Main on a database made by the SQL, or on a missing file where it is null.</summary>
	static string Main(string sql, out int code)
	{
		// GetTempFileName creates its file, so the added suffix names a file that does not exist;
		// FailIfMissing turns that into CantOpen, which maps to code 4060.
		string file = sql == null ? Path.GetTempFileName() + ".missing" : Support.SqliteFile(sql);
		string[] args = { "\\config:" + Support.Config("sqlserver", "Data Source=" + file) };
		// An out parameter cannot be set inside a lambda, so the exit code passes through this
		// local.
		int exit = 1;
		string output = Support.Run(() => exit = agamgetversion.Main(args));
		code = exit;
		return output;
	}

	[Fact]
	public void MainPrintsTheStampedVersionOrZeroWithoutTheRow()
	{
		Assert.Equal("version:6\n", Main(Support.SysPar(" 6 "), out int code));
		Assert.Equal(0, code);
		Assert.Equal("version:0\n", Main(Support.SysPar("6") + "DELETE FROM SysPar;", out code));
	}

	[Fact]
	public void TheStampXPrintsThisBuildsVersion()
	{
		Assert.Equal("version:" + typeof(agamgetversion).Assembly.GetName().Version + "\n", Main(Support.SysPar("x"), out _));
	}

	[Theory]
	[InlineData("CREATE TABLE Other (Id INT);", "version:0\n")]                      // 208, no SysPar table
	[InlineData(null, "version:0\n")]                                                 // 4060, no database file
	[InlineData("CREATE TABLE SysPar (SysParId VARCHAR(30));", "error 1: no such column: SysParVal\n")]
	public void TheErrorHandlerAnswersOnceAndEndsTheProcedure(string sql, string expected)
	{
		// A missing column is neither 4060 nor 208, so SQLite's own code 1 and the last line of
		// its message are expected in the output.
		Assert.Equal(expected, Main(sql, out int code));
		Assert.Equal(0, code);
	}

	[Fact]
	public void AnExceptionThatIsNoDbmsFailureIsReportedWithANonZeroExit()
	{
		// A configuration with no connection strings makes the data store lookup throw
		// KeyNotFoundException, which is no DbException; HandleException reports it on standard
		// error and returns 1.
		string config = Path.GetTempFileName();
		File.WriteAllText(config, "<configuration/>");
		TextWriter error = Console.Error;
		StringWriter report = new StringWriter();
		Console.SetError(report);
		int code;
		try { code = agamgetversion.Main(new[] { "\\config:" + config }); } finally { Console.SetError(error); }
		Assert.NotEqual(0, code);
		Assert.Contains("KeyNotFoundException", report.ToString());
	}

	[Fact]
	public void GamgetversionAndTheQueuedComponentRunTheReport()
	{
		GeneXus.Configuration.Config.ConfigFileName = Support.Config("sqlserver", "Data Source=" + Support.SqliteFile(Support.SysPar("2")));
		Assert.Equal("version:2\n", Support.Run(() => new gamgetversion().execute()));
		GxContext context = new GxContext();
		DataStoreUtil.LoadDataStores(context);
		Assert.Equal("version:2\n", Support.Run(() => new gamgetversion(context).execute()));
		Assert.Equal("version:2\n", Support.Run(() => new agamgetversionQC().execute()));
		Assert.Contains("KeyNotFoundException", Support.RunWithoutStores(() => new agamgetversionQC().execute()).log);
	}
}
