using System;
using System.IO;
using Mono.Data.Sqlite;

static class Support
{
	/// <summary>What the job writes on standard output.</summary>
	public static string Run(Action job)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try { job(); } finally { Console.SetOut(console); }
		return output.ToString();
	}

	/// <summary>A config file whose data stores GAM and Default are the DBMS at the connection.</summary>
	public static string Config(string dbms, string connection)
	{
		string file = Path.GetTempFileName();
		File.WriteAllText(file, "<configuration><connectionStrings>" +
			"<add name='GAM' providerName='" + dbms + "' connectionString='" + connection + "'/>" +
			"<add name='Default' providerName='" + dbms + "' connectionString='" + connection + "'/>" +
			"</connectionStrings></configuration>");
		return file;
	}

	/// <summary>The shipped SQL file, stamping the version given.</summary>
	public static string SysPar(string version)
	{
		return File.ReadAllText("../../../../../src/SysPar.sql").Replace("'1'", "'" + version + "'");
	}

	/// <summary>A new SQLite file with the SQL run in it.</summary>
	public static string SqliteFile(string sql)
	{
		string file = Path.GetTempFileName();
		using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
		{
			connection.Open();
			new SqliteCommand(sql, connection).ExecuteNonQuery();
		}
		return file;
	}

	/// <summary>Runs the job on a configuration with no data stores: what it writes on standard output, and to the event log.</summary>
	public static (string output, string log) RunWithoutStores(Action job)
	{
		GeneXus.Configuration.Config.ConfigFileName = Path.GetTempFileName();
		File.WriteAllText(GeneXus.Configuration.Config.ConfigFileName, "<configuration/>");
		string log = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + log);
		string output = Run(job);
		return (output, Directory.Exists(log) ? File.ReadAllText(Directory.GetFiles(log, "*.log", SearchOption.AllDirectories)[0]) : "");
	}
}
