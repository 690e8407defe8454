/*
 * Runs the version programs against a live MySQL server. Each test gets its own database, which
 * the constructor creates and Dispose drops, stamps SysPar in it through Sql and writes a config
 * naming it. Connection counts read from the server's process list check which runs close their
 * connections.
 */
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
	/// <summary>
	/// Pooling is off so that a closed connection actually leaves the server, which the connection
	/// counts rely on.
	/// </summary>
	const string Server = "Server=127.0.0.1;Port=3306;User ID=gam;Password=gam;Pooling=false;";
	/// <summary>
	/// Eight hex digits of a new GUID, so each test instance gets a database of its own.
	/// </summary>
	readonly string database = "gam_test_" + Guid.NewGuid().ToString("N").Substring(0, 8);

	public MySQLTests()
	{
		Sql("CREATE DATABASE " + database, "");
	}

	public void Dispose()
	{
		Sql("DROP DATABASE " + database, "");
	}

	/// <summary>
	/// Connects to db, or to no database when db is empty, and returns the first column of the
	/// first row; a statement with no rows gives null, which Convert turns into 0.
	/// </summary>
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
		Sql(Support.SysPar(version), database);
	}

	[Fact]
	public void MainPrintsTheStampedVersionOrZeroWithoutTheRow()
	{
		Stamp(" 7 ");
		string config = "\\config:" + Support.Config("mysql", Server + "Database=" + database);
		int code = 1;
		Assert.Equal("version:7\n", Support.Run(() => code = agamgetversion.Main(new[] { config })));
		Assert.Equal(0, code);
		Sql("DELETE FROM SysPar", database);
		Assert.Equal("version:0\n", Support.Run(() => agamgetversion.Main(new[] { config })));
	}

	[Theory]
	[InlineData("Database={0}", "version:0\n")]               // 1146, no SysPar table
	[InlineData("Database={0}_none", "version:0\n")]          // 1049, unknown database
	[InlineData("Database={0};Password=wrong", "version:0\n")] // 1045, access denied
	[InlineData("Port=1;Database={0}", "error 1042: ")]        // no server
	public void DbmsFailuresAreAnsweredByTheCatchBlock(string connection, string expected)
	{
		// The later Password replaces the earlier one; Port=1 finds no server, and that failure is
		// expected printed as an error rather than answered with version 0.
		string config = "\\config:" + Support.Config("mysql", Server + string.Format(connection, database));
		Assert.StartsWith(expected, Support.Run(() => agamgetversion.Main(new[] { config })));
	}

	/// <summary>This database's connections, asked from a connection to no database.</summary>
	long Connections()
	{
		return Sql("SELECT COUNT(*) FROM information_schema.PROCESSLIST WHERE DB = '" + database + "'", "");
	}

	/// <summary>The connections once the closed ones have left the server.</summary>
	long ConnectionsLeft()
	{
		// Polls up to 50 times, 100 ms apart, about five seconds in all, because a closed
		// connection can still be listed for a short while.
		for (int i = 0; i < 50 && Connections() > 0; i++)
		{
			Thread.Sleep(100);
		}
		return Connections();
	}

	[Fact]
	public void GamgetversionRunsTheProcedureOnItsContextAndItsCleanupClosesTheConnections()
	{
		Stamp("3");
		GeneXus.Configuration.Config.ConfigFileName = Support.Config("mysql", Server + "Database=" + database);
		Assert.Equal("version:3\n", Support.Run(() => new gamgetversion().execute()));
		Assert.Equal(0, ConnectionsLeft());
		GxContext context = new GxContext();
		DataStoreUtil.LoadDataStores(context);
		Assert.Equal("version:3\n", Support.Run(() => new gamgetversion(context).execute()));
		// A context passed in by the caller keeps its connection open after the run, so exactly
		// one is counted at once, with no wait.
		Assert.Equal(1, Connections());
		context.CloseConnections();
		Assert.Equal(0, ConnectionsLeft());
	}

	[Fact]
	public void QueuedComponentRunsTheReportAndWritesAFailureInsteadOfThrowingIt()
	{
		Stamp("5");
		GeneXus.Configuration.Config.ConfigFileName = Support.Config("mysql", Server + "Database=" + database);
		Assert.Equal("version:5\n", Support.Run(() => new agamgetversionQC().execute()));
		var (output, log) = Support.RunWithoutStores(() => new agamgetversionQC().execute());
		Assert.Contains("KeyNotFoundException", output);
		Assert.Contains("KeyNotFoundException", log);
	}
}
