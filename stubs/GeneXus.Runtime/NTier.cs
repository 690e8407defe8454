// Stand-in for the generator's runtime, which no registry serves: cursors and the provider that
// runs them, written from what the programs call.
using System;
using System.Data.Common;
using System.Xml.Linq;
using GeneXus.Application;
using GeneXus.Data.ADO;

namespace GeneXus.Data.NTier
{
	public static class DataStoreUtil
	{
		/// <summary>Registers each connection string of the configuration as a data store, its providerName the DBMS.</summary>
		public static void LoadDataStores(IGxContext context)
		{
			string file = GeneXus.Configuration.Config.ConfigFileName ?? AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
			foreach (XElement add in XDocument.Load(file).Root.Elements("connectionStrings").Elements("add"))
			{
				((GxContext)context).DataStores[(string)add.Attribute("name")] = new GxDataStore
				{
					Db = GxDataRecord.ForDbms((string)add.Attribute("providerName")),
					ConnectionString = (string)add.Attribute("connectionString")
				};
			}
		}
	}

	public interface IDataStoreHelper
	{
		ICursor[] getCursors();
		void getResults(int cursor, IFieldGetter rslt, Object[] buf);
		void setParameters(int cursor, IFieldSetter stmt, Object[] parms);
		string getDataStoreName();
	}

	public abstract class DataStoreHelperBase
	{
		public virtual string getDataStoreName()
		{
			return "Default";
		}

		public virtual void setParameters(int cursor, IFieldSetter stmt, Object[] parms)
		{
		}
	}

	public class CursorDef
	{
		internal readonly string Name;
		internal readonly string Sql;

		public CursorDef(string name, string sql, bool hasNestedCursor, int errorMask, bool hold, IDataStoreHelper parent, Object[] parameters, int blockSize, int cacheFrequency, bool isForFirst, bool isForUpdate)
		{
			Name = name;
			Sql = sql;
		}
	}

	public interface IDataStoreProvider
	{
		void execute(int cursor);
		int getStatus(int cursor);
		void close(int cursor);
		void setErrorHandler(GxErrorHandler handler);
	}

	/// <summary>Ends a procedure once its error handler has run.</summary>
	public class ReturnInErrorHandlerException : Exception
	{
	}

	/// <summary>
	/// Runs the helper's cursors on their data store and hands the first row to getResults; status
	/// 101 is no row. A DBMS failure sets the context's Gx_dbe and Gx_dbt and goes to the error
	/// handler; with none, it is thrown inside an exception whose InnerException is the
	/// GxADODataException.
	/// </summary>
	public class DataStoreProvider : IDataStoreProvider
	{
		readonly IGxContext context;
		readonly IDataStoreHelper helper;
		readonly Object[][] buffers;
		readonly ICursor[] cursors;
		GxErrorHandler errorHandler;

		public DataStoreProvider(IGxContext context, IDataStoreHelper helper, Object[][] buffers)
		{
			this.context = context;
			this.helper = helper;
			this.buffers = buffers;
			cursors = helper.getCursors();
		}

		public void execute(int cursor)
		{
			ADO.Cursor current = (ADO.Cursor)cursors[cursor];
			GxDataStore store = (GxDataStore)context.GetDataStore(helper.getDataStoreName());
			helper.setParameters(cursor, current, new Object[0]);
			try
			{
				current.Open(store.ExecuteReader(current.Def.Sql));
			}
			catch (DbException e)
			{
				GxADODataException error = new GxADODataException(store.Db.ErrorCode(e), store.Db.ErrorText(e), " (" + current.Def.Name + ")");
				context.Gx_dbe = error.DBMSErrorCode;
				context.Gx_dbt = error.DBMSErrorInfo;
				if (errorHandler == null)
				{
					throw new InvalidOperationException(error.Message, error);
				}
				if (errorHandler.EndsProcedure())
				{
					throw new ReturnInErrorHandlerException();
				}
			}
			if (current.Status == 0)
			{
				helper.getResults(cursor, current, buffers[cursor]);
			}
		}

		public int getStatus(int cursor)
		{
			return ((ADO.Cursor)cursors[cursor]).Status;
		}

		public void close(int cursor)
		{
			((ADO.Cursor)cursors[cursor]).Close();
		}

		public void setErrorHandler(GxErrorHandler handler)
		{
			errorHandler = handler;
		}
	}
}

namespace GeneXus.Data.NTier.ADO
{
	public class Cursor : ICursor, IFieldGetter, IFieldSetter
	{
		internal readonly CursorDef Def;
		internal int Status = 101;
		DbDataReader reader;

		public Cursor(CursorDef def)
		{
			Def = def;
		}

		internal void Open(DbDataReader rows)
		{
			reader = rows;
			Status = reader.Read() ? 0 : 101;
		}

		/// <summary>The column's text (column counted from 1), cut to length.</summary>
		public string getString(int column, int length)
		{
			string text = Convert.ToString(reader.GetValue(column - 1));
			return text.Length > length ? text.Substring(0, length) : text;
		}

		internal void Close()
		{
			reader?.Close();
			reader = null;
			Status = 101;
		}
	}

	public class ForEachCursor : Cursor
	{
		public ForEachCursor(CursorDef def) : base(def)
		{
		}
	}
}
