using System;
using System.IO;
using System.Threading;
using GeneXus.Application;
using GeneXus.Data.NTier;
using Jalnora.Security.API.MySQL;
using MySqlConnector;
using Xunit;

// Runs against the MariaDB that test.sh starts, as the user gam that it creates.
public class MySQLTests : IDisposable
{
	const string Server = "Server=127.0.0.1;Port=3306;User ID=gam;Password=gam;Pooling=false;";
	readonly string database = "gam_test_" + Guid.NewGuid().ToString("N").Substring(0, 8);

	public MySQLTests()
	{
		Sql("CREATE DATABASE " + database, "");
	}

	public void Dispose()
	{
		Sql("DROP DATABASE " + database, "");
	}

	long Sql(string sql, string db)
	{
		using (var connection = new MySqlConnection(Server + "Database=" + db))
		{
			connection.Open();
			return Convert.ToInt64(new MySqlCommand(sql, connection).ExecuteScalar());
		}
	}

	void Stamp(string version)
	{
		Sql(File.ReadAllText("../../../../../src/SysPar.sql").Replace("'1'", "'" + version + "'"), database);
	}

	static string Config(string connection)
	{
		string file = Path.GetTempFileName();
		File.WriteAllText(file, "<configuration><connectionStrings>" +
			"<add name='GAM' providerName='mysql' connectionString='" + connection + "'/>" +
			"<add name='Default' providerName='mysql' connectionString='" + connection + "'/>" +
			"</connectionStrings></configuration>");
		return file;
	}

	static string Run(Action job)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try { job(); } finally { Console.SetOut(console); }
		return output.ToString();
	}

	[Fact]
	public void MainPrintsTheStampedVersionOrZeroWithoutTheRow()
	{
		Stamp(" 7 ");
		string config = "\\config:" + Config(Server + "Database=" + database);
		int code = 1;
		Assert.Equal("version:7\n", Run(() => code = agamgetversion.Main(new[] { config })));
		Assert.Equal(0, code);
		Sql("DELETE FROM SysPar", database);
		Assert.Equal("version:0\n", Run(() => agamgetversion.Main(new[] { config })));
	}

	[Theory]
	[InlineData("Database={0}", "version:0\n")]               // 1146, no SysPar table
	[InlineData("Database={0}_none", "version:0\n")]          // 1049, unknown database
	[InlineData("Database={0};Password=wrong", "version:0\n")] // 1045, access denied
	[InlineData("Port=1;Database={0}", "error 1042: ")]        // no server
	public void DbmsFailuresAreAnsweredByTheCatchBlock(string connection, string expected)
	{
		string config = "\\config:" + Config(Server + string.Format(connection, database));
		Assert.StartsWith(expected, Run(() => agamgetversion.Main(new[] { config })));
	}

	long Connections()
	{
		for (int i = 0; i < 50 && Sql("SELECT COUNT(*) - 1 FROM information_schema.PROCESSLIST WHERE DB = '" + database + "'", database) > 0; i++)
		{
			Thread.Sleep(100);
		}
		return Sql("SELECT COUNT(*) - 1 FROM information_schema.PROCESSLIST WHERE DB = '" + database + "'", database);
	}

	[Fact]
	public void GamgetversionRunsTheProcedureOnItsContextAndItsCleanupClosesTheConnections()
	{
		Stamp("3");
		GeneXus.Configuration.Config.ConfigFileName = Config(Server + "Database=" + database);
		Assert.Equal("version:3\n", Run(() => new gamgetversion().execute()));
		Assert.Equal(0, Connections());
		GxContext context = new GxContext();
		DataStoreUtil.LoadDataStores(context);
		Assert.Equal("version:3\n", Run(() => new gamgetversion(context).execute()));
		Assert.Equal(1, Sql("SELECT COUNT(*) FROM information_schema.PROCESSLIST WHERE DB = '" + database + "'", database) - 1);
		context.CloseConnections();
		Assert.Equal(0, Connections());
	}

	[Fact]
	public void QueuedComponentRunsTheReportAndWritesAFailureInsteadOfThrowingIt()
	{
		Stamp("5");
		GeneXus.Configuration.Config.ConfigFileName = Config(Server + "Database=" + database);
		Assert.Equal("version:5\n", Run(() => new agamgetversionQC().execute()));
		GeneXus.Configuration.Config.ConfigFileName = Path.GetTempFileName();
		File.WriteAllText(GeneXus.Configuration.Config.ConfigFileName, "<configuration/>");
		string log = Path.Combine(Path.GetTempPath(), database);
		Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + log);
		Assert.Contains("KeyNotFoundException", Run(() => new agamgetversionQC().execute()));
		Assert.Contains("KeyNotFoundException", File.ReadAllText(Directory.GetFiles(log, "*.log", SearchOption.AllDirectories)[0]));
	}
}
