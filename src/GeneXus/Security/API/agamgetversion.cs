/*
 * Reads the GAM version from the SysPar row whose id is 'GAMVersion' and reports it as a status
 * message of the form "version:<value>". If the stored value is exactly "x", it runs
 * gamreorgevalversionx on the same context instead. Database errors during the read go to S111,
 * which reports either "version:0" or an error text. gamgetversion is a wrapper that loads
 * agamgetversion by name. Its executeSubmit sends the call through the queued COM+ component
 * agamgetversionQC, which writes any exception to the event log.
 */
using System;
using System.EnterpriseServices;
using GeneXus.Application;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Data.NTier.ADO;
using GeneXus.Metadata;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Security.API
{
	/// <summary>
	/// Queued entry point: each execute creates a standalone agamgetversion with its own context,
	/// and exceptions are logged rather than rethrown.
	/// </summary>
	[Transaction(TransactionOption.NotSupported)]
	public class agamgetversionQC : ServicedComponent, IagamgetversionQC
	{
		public void execute( )
		{
			try
			{
				new agamgetversion().execute();
			}
			catch(Exception e)
			{
				GeneXus.Utils.GXUtil.SaveToEventLog("GeneXus 18 U4 - Trunk", e);
			}
		}

	}
	public class agamgetversion : GXProcedure
	{
		/// <summary>
		/// Command-line entry: configuration arguments are parsed first, and any exception is
		/// turned into a return code by HandleException.
		/// </summary>
		public static int Main( string[] args )
		{
			try
			{
				GeneXus.Configuration.Config.ParseArgs(ref args);
				return new agamgetversion().executeCmdLine(args);
			}
			catch( Exception ex )
			{
				return GeneXus.Utils.GXUtil.HandleException(ex, "agamgetversion", args);
			}
		}

		public int executeCmdLine( string[] args )
		{
			execute();
			// The process exit code comes from the runtime after execute, not from the procedure's
			// result.
			return GX.GXRuntime.ExitCode;
		}

		/// <summary>Initializes a new instance of the <see cref="agamgetversion"/> class.</summary>
		public agamgetversion( )
		{
			// The standalone constructor owns its context, so IsMain is true and cleanup closes
			// its connections.
			context = new GxContext();
			DataStoreUtil.LoadDataStores(context);
			dsGAM = context.GetDataStore("GAM");
			dsDefault = context.GetDataStore("Gam");
			IsMain = true;
			this.context.SetDefaultTheme("Modern", false);
		}

		/// <summary>
		/// This constructor shares the caller's context, so IsMain is false and the caller's
		/// connections stay open after cleanup.
		/// </summary>
		public agamgetversion( IGxContext context )
		{
			this.context = context;
			IsMain = false;
			dsGAM = context.GetDataStore("GAM");
			dsDefault = context.GetDataStore("Gam");
		}

		public void execute( )
		{
			// initialize must run first, because it builds pr_default and installs S111 as the
			// error handler that the cursor uses.
			initialize();
			try
			{
				executePrivate();
			}
			catch ( ReturnInErrorHandlerException )
			{
				// When the error handler aborts the routine, cleanup still runs here.
				cleanup();
			}
		}

		private void executePrivate( )
		{
			/* Execute user event: S121 */
			S121 ();
			if (returnInSub)
			{
				cleanup();
				return;
			}
			cleanup();
		}

		/// <summary>
		/// S111 is the database error handler; it picks a message from Gx_dbe. Zero gives "error: "
		/// plus Gx_dbt, and the listed codes give "version:0". Any other code, such as 515, becomes
		/// "error 515: &lt;text&gt;" after Str and Trim.
		/// </summary>
		protected void S111( )
		{
			/* 'SHOW MSG' Routine */
			returnInSub = false;
			if ( context.Gx_dbe == 0 )
			{
				context.StatusMessage( StringUtil.Format( "error: %1", context.Gx_dbt, "", "", "", "", "", "", "", "") );
			}
			else if ( context.Gx_dbe == 208 || context.Gx_dbe == 4060 )
			{
				context.StatusMessage( context.GetMessage( "version:0", ""));
			}
			else if ( context.Gx_dbe == 1146 || context.Gx_dbe == 1049 || context.Gx_dbe == 1045 || context.Gx_dbe == 1044 )
			{
				context.StatusMessage( context.GetMessage( "version:0", ""));
			}
			else if ( context.Gx_dbe == 2 || context.Gx_dbe == 259 )
			{
				context.StatusMessage( context.GetMessage( "version:0", ""));
			}
			else
			{
				context.StatusMessage( StringUtil.Format( "error %1: %2", StringUtil.Trim( StringUtil.Str( context.Gx_dbe, 5, 0)), context.Gx_dbt, "", "", "", "", "", "", "") );
			}
			context.Gx_eop = 2;
		}

		protected void S121( )
		{
			returnInSub = false;
			// This default makes the procedure report "version:0" when no matching row exists.
			AV16SysParVal = "0";
			/* Using cursor P007S2 */
			context.Gx_ope = "Fetch";
			context.Gx_etb = "SysPar";
			pr_default.execute(0);
			// Status 101 ends the cursor; the loop keeps only the first row and then breaks.
			while ( (pr_default.getStatus(0) != 101) )
			{
				A36SysParId = P007S2_A36SysParId[0];
				A37SysParVal = P007S2_A37SysParVal[0];
				// The value is trimmed so that the comparison with "x" and the message ignore
				// surrounding spaces.
				AV16SysParVal = StringUtil.Trim( A37SysParVal);
				/* Exit For each command. Update data (if necessary), close cursors & exit. */
				if (true) break;
			}
			pr_default.close(0);
			if ( StringUtil.StrCmp(AV16SysParVal, "x") == 0 )
			{
				new gamreorgevalversionx(context ).execute( ) ;
			}
			else
			{
				context.StatusMessage( StringUtil.Format( "version:%1", StringUtil.Trim( AV16SysParVal), "", "", "", "", "", "", "", "") );
			}
		}

		public override void cleanup( )
		{
			// ExitApp runs on both standalone and nested calls.
			CloseOpenCursors();
			if ( IsMain )
			{
				context.CloseConnections();
			}
			ExitApp();
		}

		protected void CloseOpenCursors()
		{
		}

		/// <summary>Initializes the variables or attributes.</summary>
		public override void initialize( )
		{
			AV16SysParVal = "";
			scmdbuf = "";
			P007S2_A36SysParId = new string[] {""} ;
			P007S2_A37SysParVal = new string[] {""} ;
			A36SysParId = "";
			A37SysParVal = "";
			// Cursor 0 writes into index 0 of the single-element arrays P007S2_*, and the loop in
			// S121 copies them into the A fields.
			pr_default = new DataStoreProvider(context, new agamgetversion__default(),
				new Object[][] {
				new Object[] {
				P007S2_A36SysParId, P007S2_A37SysParVal
				}
			}
			);
			pr_default.setErrorHandler(new GeneXus.Data.GxErrorHandler(new GeneXus.Data.ErrorHandler(S111),context.ErrorHandlerInfo));
		}

		private string AV16SysParVal ;
		private string scmdbuf ;
		private string[] P007S2_A36SysParId ;
		private string[] P007S2_A37SysParVal ;
		private string A36SysParId ;
		private string A37SysParVal ;
		private bool returnInSub ;
		private IGxDataStore dsGAM ;
		private IGxDataStore dsDefault ;
		private IDataStoreProvider pr_default ;
		private GeneXus.Data.GxErrorHandler ErrorHandler;
	}

	public class agamgetversion__default : DataStoreHelperBase, IDataStoreHelper
	{
		/// <summary>
		/// Cursor definitions are built lazily before the cursor array is returned.
		/// </summary>
		public ICursor[] getCursors( )
		{
			cursorDefinitions();
			return new Cursor[] {
				new ForEachCursor(def[0])
			};
		}

		/// <summary>
		/// The static definitions are shared by all instances and created once, on first use.
		/// </summary>
		private static CursorDef[] def;
		private void cursorDefinitions( )
		{
			if ( def == null )
			{
				Object[] prmP007S2;
				prmP007S2 = new Object[] {
				};
				// The query has no parameters; the id filter is a literal in the SQL.
				def= new CursorDef[] {
					new CursorDef("P007S2", "SELECT [SysParId], [SysParVal] FROM gam.[SysPar] WITH (NOLOCK) WHERE [SysParId] = 'GAMVersion' ORDER BY [SysParId] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP007S2,1,GxCacheFrequency.OFF ,false,true)
				};
			}
		}

		public void getResults( int cursor ,
												 IFieldGetter rslt ,
												 Object[] buf )
		{
			switch ( cursor )
			{
				// Column 1 goes to buf[0] with at most 30 characters, and column 2 goes to buf[1]
				// with at most 254.
				case 0 :
					((string[]) buf[0])[0] = rslt.getString(1, 30);
					((string[]) buf[1])[0] = rslt.getString(2, 254);
					return;
			}
		}

		public override string getDataStoreName( )
		{
			return "GAM";
		}

		public void setParameters( int cursor ,
														  IFieldSetter stmt ,
														  Object[] parms )
		{
			base.setParameters( cursor, stmt, parms);
		}

	}

	public class gamgetversion : GXProcedure
	{
		public gamgetversion( )
		{
			context = new GxContext();
			DataStoreUtil.LoadDataStores(context);
			dsGAM = context.GetDataStore("GAM");
			dsDefault = context.GetDataStore("Gam");
			IsMain = true;
		}

		public gamgetversion(IGxContext context)
		{
			this.context = context;
			IsMain = false;
			dsGAM = context.GetDataStore("GAM");
			dsDefault = context.GetDataStore("Gam");
		}

		public void execute( )
		{
			initialize();
			executePrivate();
		}

		/// <summary>
		/// The first BindToMoniker result is discarded. The second returns a queued proxy whose
		/// execute call is recorded for later delivery, and the finally block always releases that
		/// proxy.
		/// </summary>
		public void executeSubmit( )
		{
			IagamgetversionQC agamgetversionqc;
			agamgetversionqc = null;
			try
			{
				System.Runtime.InteropServices.Marshal.BindToMoniker("new:GeneXus.Security.API.agamgetversionQC");
				agamgetversionqc = (IagamgetversionQC)System.Runtime.InteropServices.Marshal.BindToMoniker("queue:/new:GeneXus.Security.API.agamgetversionQC");
				agamgetversionqc.execute();
			}
			finally
			{
				if (agamgetversionqc != null)
				{
					System.Runtime.InteropServices.Marshal.ReleaseComObject(agamgetversionqc);
				}
			}
		}

		void executePrivate( )
		{
			args = new Object[] {};
			// The procedure is loaded by name, built with the constructor that takes the current
			// context, and then execute is called on it.
			ClassLoader.Execute("agamgetversion","GeneXus.Security.API","agamgetversion", new Object[] {context}, "execute", args);
			cleanup();
		}

		/// <summary>
		/// Unlike agamgetversion.cleanup, this one does not call ExitApp.
		/// </summary>
		public override void cleanup( )
		{
			CloseOpenCursors();
			if ( IsMain )
			{
				context.CloseConnections();
			}
		}

		protected void CloseOpenCursors()
		{
		}

		/// <summary>Initializes the variables or attributes.</summary>
		public override void initialize( )
		{
		}

		private IGxDataStore dsGAM;
		private IGxDataStore dsDefault;
		private Object[] args;
	}
	/// <summary>
	/// Interface queuing is what lets execute be called through the queue moniker in executeSubmit.
	/// </summary>
	[System.EnterpriseServices.InterfaceQueuing]
	public interface IagamgetversionQC
	{
		void execute();
	}

}
