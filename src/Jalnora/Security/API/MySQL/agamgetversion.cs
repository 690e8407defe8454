/*
 * Reads the GAM version from the SysPar row whose SysParId is 'GAMVersion' and reports it through
 * the context status message as "version:<value>", or "version:0" when no row is found.
 * agamgetversion runs the query through pr_default, and agamgetversion__default supplies the SQL
 * and copies each fetched row into arrays shared with the procedure. If the query throws, certain
 * DBMS error codes also report "version:0", and others report an error message. Callers can reach
 * it through Main, the queued COM class agamgetversionQC, or gamgetversion, which either loads
 * agamgetversion by name in its own context or submits it to the queue.
 */
using System;
using System.EnterpriseServices;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using GeneXus.Application;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Data.NTier.ADO;
using GeneXus.Utils;

namespace Jalnora.Security.API.MySQL
{
	/// <summary>
	/// Queued-component entry point that runs agamgetversion with a fresh context. Exceptions are
	/// logged to the event log and console and are not rethrown, so the queued caller sees no
	/// failure.
	/// </summary>
	[Transaction(TransactionOption.NotSupported)]

	public class agamgetversionQC : ServicedComponent , IagamgetversionQC
	{
		public void execute()
		{
			try
			{
				new agamgetversion().execute();
			}
			catch(Exception ex)
			{
				GeneXus.Utils.GXUtil.SaveToEventLog("GeneXus X Evolution 3 U15 - Tr", ex);
				Console.WriteLine(ex.ToString());
			}
		}
	}

	public class agamgetversion : GeneXus.Procedure.GXProcedure
	{
		/// <summary>
		/// Removes each argument starting with the 8-character prefix \config: and uses the rest as
		/// the config file name, so "\config:app.config" sets "app.config". Returns 0 on success
		/// and 1 on an exception. The remaining arguments are not passed on to execute.
		/// </summary>
		public static int Main( string[] args )
		{
			try
			{
				System.Collections.ArrayList filteredArgs = new System.Collections.ArrayList();
				foreach (string arg in args)
				{
					if (arg.StartsWith(@"\config:"))
						GeneXus.Configuration.Config.ConfigFileName = arg.Substring(8);
					else
						filteredArgs.Add(arg);
				}
				args = (string[])filteredArgs.ToArray(typeof(string));
				new agamgetversion().execute();
				return 0;
			}
			catch(Exception ex)
			{
				GeneXus.Utils.GXUtil.SaveToEventLog("GeneXus X Evolution 3 U15 - Tr", ex);
				Console.WriteLine(ex.ToString());
				return 1;
			}
		}

		public void executeCmdLine(string[] args)
		{
			execute();
		}

		/// <summary>
		/// Owns its context and loads the data stores itself, and IsMain true makes cleanup close
		/// the connections.
		/// </summary>
		public agamgetversion()
		{
			context = new GeneXus.Application.GxContext();
			GeneXus.Data.NTier.DataStoreUtil.LoadDataStores( context);
				dsGAM = context.GetDataStore("GAM");
				dsDefault = context.GetDataStore("Default");
			IsMain = true;
			context.SetDefaultTheme("Modern");
		}

		/// <summary>
		/// Shares the caller's context, and IsMain false makes cleanup leave the caller's
		/// connections open.
		/// </summary>
		public agamgetversion( IGxContext context )
		{
			this.context = context;
			IsMain = false;
				dsGAM = context.GetDataStore("GAM");
				dsDefault = context.GetDataStore("Default");
		}

		GeneXus.Data.IGxDataStore dsGAM ;
		GeneXus.Data.IGxDataStore dsDefault ;
		public void release( )
		{
		}

		/// <summary>
		/// initialize must run first, because it builds pr_default and the row buffers that S111
		/// reads.
		/// </summary>
		public  void execute()
		{
			initialize();
			executePrivate();
		}

		private void executePrivate()
		{
			AV11lang = 2;
			if ( ( AV11lang == 2 ) )
			{
				try
				{
					S111 ();
					if (returnInSub)
					{
						cleanup();
						return;
					}
				}
				catch( Exception ex )
				{
					// The DBMS code and text are read from the inner exception. The Default
					// store's Db name, lowercased, then decides which codes count as "no version
					// yet".
					AV13NroException = ((GeneXus.Data.GxADODataException)(ex.InnerException)).DBMSErrorCode;
					AV12txtdebug = ((GeneXus.Data.GxADODataException)(ex.InnerException)).DBMSErrorInfo + (((GeneXus.Data.GxADODataException)(ex.InnerException)).ErrorInfo);
					AV8connection = (GeneXus.Data.ADO.GxDataStore)( context.GetDataStore( context.GetMessage( "Default", "")));
					AV14ConnDBName = AV8connection.Db.ToString();
					// A zero code gives "error: <text>" without a number.
					if ( 0 == AV13NroException )
					{
						context.StatusMessage( StringUtil.Format( "error: %1", AV12txtdebug, "", "", "", "", "", "", "", ""));
					}
					else
					{
						if ( StringUtil.StringSearch( StringUtil.Lower( AV14ConnDBName), context.GetMessage( "sqlserver", ""), 1) > 0 )
						{
							// On a store whose name contains "sqlserver", codes 208 or 4060 report
							// version:0. Any other code gives "error <code>: <text>", with the
							// 5-wide number trimmed, so 515 gives "error 515: ...".
							if ( ( AV13NroException == 208 ) || ( AV13NroException == 4060 ) )
							{
								context.StatusMessage( context.GetMessage( "version:0", ""));
							}
							else
							{
								context.StatusMessage( StringUtil.Format( "error %1: %2", StringUtil.Trim( StringUtil.Str( AV13NroException, 5, 0)), AV12txtdebug, "", "", "", "", "", "", ""));
							}
						}
						else
						{
							if ( StringUtil.StringSearch( StringUtil.Lower( AV14ConnDBName), context.GetMessage( "mysql", ""), 1) > 0 )
							{
								// On a store whose name contains "mysql", these four codes report
								// version:0, and other codes fall through to the error message.
								if ( ( AV13NroException == 1146 ) || ( AV13NroException == 1049 ) || ( AV13NroException == 1045 ) || ( AV13NroException == 1044 ) )
								{
									context.StatusMessage( context.GetMessage( "version:0", ""));
								}
								else
								{
									context.StatusMessage( StringUtil.Format( "error %1: %2", StringUtil.Trim( StringUtil.Str( AV13NroException, 5, 0)), AV12txtdebug, "", "", "", "", "", "", ""));
								}
							}
							else
							{
								context.StatusMessage( StringUtil.Format( "error %1: %2", StringUtil.Trim( StringUtil.Str( AV13NroException, 5, 0)), AV12txtdebug, "", "", "", "", "", "", ""));
							}
						}
					}
				}
			}
			// Runs after both success and a handled error, and exitApplication is called from
			// cleanup.
			cleanup();
		}

		/// <summary>
		/// Fetches with cursor 0 but uses only the first row, reporting its trimmed value, so a
		/// value of "3  " gives "version:3". AV17GXLvl58 stays 0 when the cursor is empty, which
		/// leads to "version:0".
		/// </summary>
		protected void S111( )
		{
			/* 'GETVERSIONDB' Routine */
			AV17GXLvl58 = 0;
			/* Using cursor P007S2 */
			pr_default.execute(0);
			while ( (pr_default.getStatus(0) != 101) )
			{
				A36SysParId = P007S2_A36SysParId[0];
				A37SysParVal = P007S2_A37SysParVal[0];
				AV17GXLvl58 = 1;
				context.StatusMessage( StringUtil.Format( "version:%1", StringUtil.Trim( A37SysParVal), "", "", "", "", "", "", "", "")) ;
				/* Exiting from a For First loop. */
				if (true) break;
			}
			// Closes the cursor even after the early break.
			pr_default.close(0);
			if ( AV17GXLvl58 == 0 )
			{
				context.StatusMessage( "version:0");
			}
		}

		/// <summary>
		/// Closes connections only when this instance created its own context, then calls
		/// exitApplication.
		/// </summary>
		public override void cleanup( )
		{
			CloseOpenCursors();
			if (IsMain)
			{
				context.CloseConnections();
			}
			exitApplication();
		}

		protected void CloseOpenCursors( )
		{
		}

		public override void initialize( )
		{
			AV12txtdebug = "";
			AV8connection = new GeneXus.Data.ADO.GxDataStore();
			AV14ConnDBName = "";
			scmdbuf = "";
			// Single-element arrays that getResults fills for each fetch. The same instances are
			// handed to pr_default, so S111 reads index 0 after each fetch.
			P007S2_A36SysParId = new string[] {""} ;
			P007S2_A37SysParVal = new string[] {""} ;
			A36SysParId = "";
			A37SysParVal = "";
			pr_default = new GeneXus.Data.NTier.DataStoreProvider(context, new agamgetversion__default(),
				new Object[][] {
					new Object[] {
					P007S2_A36SysParId, P007S2_A37SysParVal
					}
				}
			);
			/* Execute Start event if defined. */
			context.Gx_err = 0;
		}

		private short AV11lang ;
		private short AV17GXLvl58 ;
		private int AV13NroException ;
		private String AV12txtdebug ;
		private String AV14ConnDBName ;
		private String scmdbuf ;
		private String A36SysParId ;
		private String A37SysParVal ;
		private bool returnInSub ;
		private GeneXus.Data.ADO.GxDataStore AV8connection ;
		private GeneXus.Data.NTier.IDataStoreProvider pr_default ;
		private String[] P007S2_A36SysParId ;
		private String[] P007S2_A37SysParVal ;
	}

	/// <summary>
	/// Defines the one cursor for the GAM data store and maps its columns into the procedure's
	/// buffers.
	/// </summary>
	public class agamgetversion__default : GeneXus.Data.NTier.DataStoreHelperBase, GeneXus.Data.NTier.IDataStoreHelper
		{
		public ICursor[] getCursors( )
		{
			cursorDefinitions();
			return new Cursor[] {
			new ForEachCursor(def[0])
			};
		}

		private static CursorDef[] def;
		private void cursorDefinitions( )
		{
			// def is static, so the definitions are built once and reused by every instance.
			if ( def == null )
			{
				Object[] prmP007S2;
				prmP007S2 = new Object[] {
				};
				def= new CursorDef[] {
					new CursorDef("P007S2", "SELECT `SysParId`, `SysParVal` FROM `SysPar` WHERE `SysParId` = 'GAMVersion' ORDER BY `SysParId` ", false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP007S2, 1,GxCacheFrequency.OFF,false,true )
				};
			}
		}

		public void getResults( int cursor ,
                                IFieldGetter rslt ,
                                Object[] buf )
		{
			switch ( cursor )
			{
				// Copies column 1 (up to 30 characters) into buf[0] and column 2 (up to 254) into
				// buf[1], in the order of the array given in initialize.
				case 0 :
					((String[]) buf[0])[0] = rslt.getString(1, 30);
					((String[]) buf[1])[0] = rslt.getString(2, 254);
					return;
			}
		}

		public void setParameters( int cursor ,
                                   IFieldSetter stmt ,
                                   Object[] parms )
		{
			// No case is needed, because the query takes no parameters.
			switch ( cursor )
			{
			}
		}

		public String getDataStoreName( )
		{
			return "GAM";
		}

	}

	/// <summary>
	/// Runs agamgetversion, either in-process through the class loader or through the COM queue.
	/// </summary>
	public class gamgetversion : GeneXus.Procedure.GXProcedure
	{
		public gamgetversion()
		{
			context = new GeneXus.Application.GxContext();
			GeneXus.Data.NTier.DataStoreUtil.LoadDataStores( context);
				dsGAM = context.GetDataStore("GAM");
				dsDefault = context.GetDataStore("Default");
			IsMain = true;
		}

		public gamgetversion( IGxContext context )
		{
			this.context = context;
			IsMain = false;
				dsGAM = context.GetDataStore("GAM");
				dsDefault = context.GetDataStore("Default");
		}

		GeneXus.Data.IGxDataStore dsGAM ;
		GeneXus.Data.IGxDataStore dsDefault ;
		public void release( )
		{
		}

		public  void execute()
		{
			initialize();
			executePrivate();
		}

		/// <summary>
		/// Binds the queued component through "new:" and "queue:/new:" monikers and calls execute
		/// through the queued proxy. The finally block releases the COM reference even if execute
		/// throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoOptimization)]
		public  void executeSubmit()
		{
			IagamgetversionQC agamgetversionqc = null;
			try
			{
				Marshal.BindToMoniker("new:Jalnora.Security.API.MySQL.agamgetversionQC") ;
				agamgetversionqc = (IagamgetversionQC) Marshal.BindToMoniker("queue:/new:Jalnora.Security.API.MySQL.agamgetversionQC") ;
				agamgetversionqc.execute();
			}
			finally
			{
				if (agamgetversionqc != null) Marshal.ReleaseComObject(agamgetversionqc);
			}
		}

		private void executePrivate()
		{
									args= new Object[] {};
				// The instance is built with this context, so agamgetversion takes its
				// shared-context constructor and leaves the connections open. cleanup below then
				// closes them if this object is the main one.
				GeneXus.Metadata.ClassLoader.Execute("agamgetversion","Jalnora.Security.API.MySQL.agamgetversion", new Object[] {context}, "execute",  args);
			cleanup();
		}

		public override void cleanup( )
		{
			CloseOpenCursors();
			if (IsMain)
			{
				context.CloseConnections();
			}
		}

		protected void CloseOpenCursors( )
		{
		}

		public override void initialize( )
		{
			/* Execute Start event if defined. */
			context.Gx_err = 0;
		}

		private Object[] args ;
	}

	/// <summary>
	/// Queuing is enabled for this interface, so execute calls through the queue moniker are
	/// recorded and delivered later rather than run in-line.
	/// </summary>
	[InterfaceQueuing]
	public interface IagamgetversionQC 
	{
		void  execute();
	}
}
