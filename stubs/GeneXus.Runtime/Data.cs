// Stand-in for the generator's runtime, which no registry serves: data stores, their DBMS and the
// errors they raise, written from what the programs call.
using System;
using System.Data.Common;
using Mono.Data.Sqlite;
using MySqlConnector;

namespace GeneXus.Data
{
	public interface IGxDataStore
	{
	}

	public interface ICursor
	{
	}

	public interface IFieldGetter
	{
		string getString(int column, int length);
	}

	public interface IFieldSetter
	{
	}

	public delegate void ErrorHandler();

	/// <summary>The error state that the context shares with its error handlers.</summary>
	public class GxErrorHandlerInfo
	{
		public int Gx_dbe;
		public string Gx_dbt = "";
		public int Gx_eop;
	}

	/// <summary>Runs the procedure's handler on a DBMS failure; Gx_eop 2 asks to end the procedure.</summary>
	public class GxErrorHandler
	{
		readonly ErrorHandler handler;
		readonly GxErrorHandlerInfo info;

		public GxErrorHandler(ErrorHandler handler, GxErrorHandlerInfo info)
		{
			this.handler = handler;
			this.info = info;
		}

		internal bool EndsProcedure()
		{
			info.Gx_eop = 0;
			handler();
			return info.Gx_eop == 2;
		}
	}

	public static class GxCacheFrequency
	{
		public const int OFF = 0;
	}

	public static class GxErrorMask
	{
		public const int GX_NOMASK = 0;
		public const int GX_MASKLOOPLOCK = 1;
	}

	/// <summary>A DBMS failure with the DBMS's own code and text.</summary>
	public class GxADODataException : Exception
	{
		public GxADODataException(int code, string text, string errorInfo) : base(text)
		{
			DBMSErrorCode = code;
			DBMSErrorInfo = text;
			ErrorInfo = errorInfo;
		}

		public int DBMSErrorCode { get; }
		public string DBMSErrorInfo { get; }
		/// <summary>Where it failed: the cursor's name.</summary>
		public string ErrorInfo { get; }
	}
}

namespace GeneXus.Data.ADO
{
	/// <summary>A data store of the configuration: its DBMS, and its connection, opened once.</summary>
	public class GxDataStore : IGxDataStore
	{
		public GxDataRecord Db;
		internal string ConnectionString;
		DbConnection connection;

		internal DbDataReader ExecuteReader(string sql)
		{
			if (connection == null)
			{
				connection = Db.Connect(ConnectionString);
			}
			DbCommand command = connection.CreateCommand();
			command.CommandText = Db.Prepare(sql);
			return command.ExecuteReader();
		}

		internal void Close()
		{
			connection?.Close();
			connection = null;
		}
	}

	/// <summary>What one DBMS does its own way; its type name names the DBMS.</summary>
	public abstract class GxDataRecord
	{
		internal static GxDataRecord ForDbms(string dbms)
		{
			switch (dbms.ToLowerInvariant())
			{
				case "mysql": return new GxMySql();
				case "db2iseries": return new GxDb2ISeries();
				case "sqlserver": return new GxSqlServer();
				default: throw new NotSupportedException("DBMS " + dbms);
			}
		}

		internal abstract DbConnection Connect(string connectionString);

		internal virtual string Prepare(string sql)
		{
			return sql;
		}

		internal abstract int ErrorCode(DbException exception);

		internal virtual string ErrorText(DbException exception)
		{
			return exception.Message;
		}
	}

	public class GxMySql : GxDataRecord
	{
		internal override DbConnection Connect(string connectionString)
		{
			MySqlConnection connection = new MySqlConnection(connectionString);
			connection.Open();
			return connection;
		}

		internal override int ErrorCode(DbException exception)
		{
			return ((MySqlException)exception).Number;
		}
	}

	/// <summary>What the SQLite stand-ins share: the SQLite file of the connection string plays the database.</summary>
	public abstract class GxSqliteRecord : GxDataRecord
	{
		internal override DbConnection Connect(string connectionString)
		{
			SqliteConnection connection = new SqliteConnection(connectionString);
			connection.Open();
			return connection;
		}

		internal override int ErrorCode(DbException exception)
		{
			return (int)((SqliteException)exception).ErrorCode;
		}

		/// <summary>SQLite's own text: the last line of the message, whose first names the code.</summary>
		internal override string ErrorText(DbException exception)
		{
			string[] lines = exception.Message.Split('\n');
			return lines[lines.Length - 1].Trim();
		}
	}

	/// <summary>Stand-in for Db2 for i, which cannot be had here; SQLite lacks only its read hint.</summary>
	public class GxDb2ISeries : GxSqliteRecord
	{
		internal override string Prepare(string sql)
		{
			return sql.Replace("FOR FETCH ONLY", "");
		}
	}

	/// <summary>
	/// Stand-in for SQL Server, which cannot be had here: the file is also schema gam, and a missing
	/// table or database file gets SQL Server's code. SQLite lacks only its read hint.
	/// </summary>
	public class GxSqlServer : GxSqliteRecord
	{
		internal override DbConnection Connect(string connectionString)
		{
			DbConnection connection = base.Connect(connectionString + ";FailIfMissing=True");
			SqliteCommand attach = new SqliteCommand("ATTACH DATABASE @file AS gam", (SqliteConnection)connection);
			attach.Parameters.AddWithValue("@file", new SqliteConnectionStringBuilder(connectionString).DataSource);
			attach.ExecuteNonQuery();
			return connection;
		}

		internal override string Prepare(string sql)
		{
			return sql.Replace("WITH (NOLOCK)", "");
		}

		internal override int ErrorCode(DbException exception)
		{
			if (((SqliteException)exception).ErrorCode == SQLiteErrorCode.CantOpen)
			{
				return 4060;
			}
			return exception.Message.Contains("no such table") ? 208 : base.ErrorCode(exception);
		}
	}
}
