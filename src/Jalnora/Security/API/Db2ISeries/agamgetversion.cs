/*
 * Reads the GAM version value from the SysPar table in the GAM data store and reports it only
 * through context status messages: "version:<value>", "version:0", or "error ...". agamgetversion
 * does the work, either from Main on the command line or through execute. gamgetversion runs it in
 * one of two ways: in-process by class name, sharing its context, or through a COM+ queued
 * component. agamgetversionQC is the queued entry point, and IagamgetversionQC is its queued
 * interface. agamgetversion__default holds the single cursor definition and copies each fetched
 * row into the procedure's buffer arrays.
 */
using System;
using System.Runtime.InteropServices;
using System.EnterpriseServices;
using GeneXus.Application;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Data.NTier.ADO;
using GeneXus.Data.ADO;
using GeneXus.Metadata;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace Jalnora.Security.API.Db2ISeries
{
   /// <summary>
   /// Queued entry point that runs a new procedure with its own context. Exceptions are written to
   /// the event log and the console rather than leaving execute.
   /// </summary>
   [Transaction( TransactionOption.NotSupported )]
   public class agamgetversionQC : ServicedComponent, IagamgetversionQC
   {
      public void execute( )
      {
         try
         {
            new Jalnora.Security.API.Db2ISeries.agamgetversion().execute();
         }
         catch ( Exception e )
         {
            GXUtil.SaveToEventLog( "GeneXus X Evolution 3 U15 - Tr", e );
            System.Console.WriteLine( e.ToString() );
         }
      }

   }

   /// <summary>
   /// The procedure's outcome is a status message on the context, not a return value.
   /// </summary>
   public class agamgetversion : GXProcedure
   {
      /// <summary>
      /// Returns 0 when execute finishes and 1 when an exception reaches this method.
      /// </summary>
      public static int Main( string [] args )
      {
         try
         {
            System.Collections.ArrayList stringlist = new System.Collections.ArrayList();
            foreach ( string arg in args )
            {
               // An argument such as "\config:app.config" sets the config file name to
               // "app.config", because the 8-character prefix is cut off.
               if ( arg.StartsWith("\\config:") )
               {
                  GeneXus.Configuration.Config.ConfigFileName = arg.Substring(8);
               }
               else
               {
                  stringlist.Add(arg);
               }
            }
            args = (string[])stringlist.ToArray(typeof(string));
            new agamgetversion().execute();
            return 0;
         }
         catch ( Exception e )
         {
            GXUtil.SaveToEventLog( "GeneXus X Evolution 3 U15 - Tr", e );
            System.Console.WriteLine( e.ToString() );
            return 1;
         }
      }

      public void executeCmdLine( string [] args )
      {
         execute();
      }

      /// <summary>
      /// Standalone constructor that builds and loads its own context, so IsMain is true and
      /// cleanup closes the connections.
      /// </summary>
      public agamgetversion( )
      {
         context = new GxContext( );
         DataStoreUtil.LoadDataStores( context);
         dsGAM = context.GetDataStore("GAM");
         dsDefault = context.GetDataStore("Default");
         IsMain = true;
         context.SetDefaultTheme("Modern");
      }

      /// <summary>
      /// Uses the caller's context with IsMain false, so cleanup leaves the caller's connections
      /// open.
      /// </summary>
      public agamgetversion( IGxContext context )
      {
         this.context = context;
         IsMain = false;
         dsGAM = context.GetDataStore("GAM");
         dsDefault = context.GetDataStore("Default");
      }

      public void release( )
      {
      }

      /// <summary>
      /// initialize must run first because it creates pr_default and the buffers that S111 reads.
      /// </summary>
      public void execute( )
      {
         initialize();
         executePrivate();
      }

      private void executePrivate( )
      {
         /* GeneXus formulas. */
         AV11lang = 2;
         if ( (2==AV11lang) )
         {
            try
            {
               /* Execute user subroutine: 'GETVERSION' */
               S111 ();
               if ( returnInSub )
               {
                  cleanup();
                  return;
               }
            }
            catch ( Exception e )
            {
               // On a failed query, the DBMS error code and text come from the inner exception.
               // The Default store's Db name then selects which vendor's codes count as "no
               // version".
               AV13NroException = ((GxADODataException)e.InnerException).DBMSErrorCode ;
               AV12txtdebug = ((GxADODataException)e.InnerException).DBMSErrorInfo + ((GxADODataException)e.InnerException).ErrorInfo ;
               AV8connection = (GxDataStore)(context.GetDataStore("Default"));
               AV14ConnDBName = AV8connection.Db.ToString() ;
               // A code of 0 carries no DBMS number, so only the error text is reported.
               if ( 0 == AV13NroException )
               {
                  context.StatusMessage( StringUtil.Format( "error: %1", AV12txtdebug, "", "", "", "", "", "", "", "")) ;
               }
               else if ( StringUtil.StringSearch( StringUtil.Lower( AV14ConnDBName), "sqlserver", 1) > 0 )
               {
                  // On a connection whose name contains "sqlserver", these two codes become
                  // "version:0". Any other code, such as 547, becomes "error 547: <text>".
                  if ( ( AV13NroException == 208 ) || ( AV13NroException == 4060 ) )
                  {
                     context.StatusMessage( "version:0") ;
                  }
                  else
                  {
                     // Str pads the code to width 5 and Trim removes the padding, so 547 prints as
                     // "547".
                     context.StatusMessage( StringUtil.Format( "error %1: %2", StringUtil.Trim( StringUtil.Str( AV13NroException, 5, 0)), AV12txtdebug, "", "", "", "", "", "", "")) ;
                  }
               }
               else if ( StringUtil.StringSearch( StringUtil.Lower( AV14ConnDBName), "mysql", 1) > 0 )
               {
                  // On a MySQL connection, these four codes are treated as "version:0" instead of
                  // an error.
                  if ( ( AV13NroException == 1146 ) || ( AV13NroException == 1049 ) || ( AV13NroException == 1045 ) || ( AV13NroException == 1044 ) )
                  {
                     context.StatusMessage( "version:0") ;
                  }
                  else
                  {
                     context.StatusMessage( StringUtil.Format( "error %1: %2", StringUtil.Trim( StringUtil.Str( AV13NroException, 5, 0)), AV12txtdebug, "", "", "", "", "", "", "")) ;
                  }
               }
               else
               {
                  context.StatusMessage( StringUtil.Format( "error %1: %2", StringUtil.Trim( StringUtil.Str( AV13NroException, 5, 0)), AV12txtdebug, "", "", "", "", "", "", "")) ;
               }
            }
         }
         // Runs on both the normal path and the handled-error path, so cursors and owned
         // connections are closed and the application exits.
         cleanup();
      }

      /// <summary>
      /// Opens cursor 0, whose query comes from agamgetversion__default, and reports the trimmed
      /// value of the first row. AV17GXLvl58 records whether any row was seen.
      /// </summary>
      protected void S111( )
      {
         AV17GXLvl58 = 0;
         /* Using cursor P007S2 */
         pr_default.execute(0);
         while ( (pr_default.getStatus(0) != 101) )
         {
            A36SysParId = P007S2_A36SysParId[0];
            A37SysParVal = P007S2_A37SysParVal[0];
            AV17GXLvl58 = 1;
            context.StatusMessage( StringUtil.Format( "version:%1", StringUtil.Trim( A37SysParVal), "", "", "", "", "", "", "", "")) ;
            /* Only the first row is read. */
            break;
         }
         // The cursor is closed before the fallback check, whether or not a row was read.
         pr_default.close(0);
         // If no row matched, the version is reported as 0.
         if ( AV17GXLvl58 == 0 )
         {
            context.StatusMessage( "version:0") ;
         }
      }

      /// <summary>
      /// Connections are closed only when this instance created its own context.
      /// </summary>
      public override void cleanup( )
      {
         CloseOpenCursors();
         if ( IsMain )
         {
            context.CloseConnections();
         }
         exitApplication();
      }

      protected void CloseOpenCursors( )
      {
      }

      /// <summary>
      /// Resets all fields. The provider binds cursor 0's result buffers to the two P007S2 arrays,
      /// and getResults fills element 0 of each array for S111 to read.
      /// </summary>
      public override void initialize( )
      {
         AV12txtdebug = "";
         AV8connection = new GxDataStore();
         AV14ConnDBName = "";
         scmdbuf = "";
         P007S2_A36SysParId = new string[] {""} ;
         P007S2_A37SysParVal = new string[] {""} ;
         A36SysParId = "";
         A37SysParVal = "";
         pr_default = new DataStoreProvider(context, new agamgetversion__default(),
            new Object[][] {
                new Object[] {
               P007S2_A36SysParId, P007S2_A37SysParVal
               }
            }
         );
         context.Gx_err = 0 ;
      }

      private short AV11lang ;
      private short AV17GXLvl58 ;
      private int AV13NroException ;
      private string AV12txtdebug ;
      private string AV14ConnDBName ;
      private string scmdbuf ;
      private string A36SysParId ;
      private string A37SysParVal ;
      private bool returnInSub ;
      private IGxDataStore dsGAM ;
      private IGxDataStore dsDefault ;
      private IDataStoreProvider pr_default ;
      private string[] P007S2_A36SysParId ;
      private string[] P007S2_A37SysParVal ;
      private GxDataStore AV8connection ;
   }

   /// <summary>
   /// Cursor helper for agamgetversion: it defines the one query, copies its columns into buffers,
   /// and names the data store.
   /// </summary>
   public class agamgetversion__default : DataStoreHelperBase, IDataStoreHelper
   {
      public ICursor[] getCursors( )
      {
         cursorDefinitions();
         return new Cursor[] {
          new ForEachCursor(def[0])
         };
      }

      /// <summary>
      /// Static, so the cursor definitions are built on the first getCursors call and shared by all
      /// instances after that.
      /// </summary>
      private static CursorDef[] def;
      private void cursorDefinitions( )
      {
         if ( def == null )
         {
            Object[] prmP007S2 ;
            prmP007S2 = new Object[] {
            } ;
            // The filter value is fixed in the SQL and the parameter array is empty, which is why
            // setParameters does nothing.
            def= new CursorDef[] {
                new CursorDef("P007S2", "SELECT SysParId, SysParVal FROM SysPar WHERE SysParId = 'GAMVersion' ORDER BY SysParId  FOR FETCH ONLY",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP007S2,1, GxCacheFrequency.OFF ,false,true )
            };
         }
      }

      public void getResults( int cursor ,
                              IFieldGetter rslt ,
                              Object[] buf )
      {
         switch ( cursor )
         {
               // Column 1 is read with length 30 and column 2 with length 254, each into element 0
               // of its buffer array.
               case 0 :
                  ((string[]) buf[0])[0] = rslt.getString(1, 30) ;
                  ((string[]) buf[1])[0] = rslt.getString(2, 254) ;
                  return;
         }
      }

      public void setParameters( int cursor ,
                                 IFieldSetter stmt ,
                                 Object[] parms )
      {
      }

      /// <summary>
      /// Binds the cursor to the GAM store, while the error handling inspects the Default store's
      /// name.
      /// </summary>
      public string getDataStoreName( )
      {
         return "GAM";
      }

   }

   /// <summary>
   /// Caller-facing wrapper that runs agamgetversion either in-process or through the queued
   /// component.
   /// </summary>
   public class gamgetversion : GXProcedure
   {
      public gamgetversion( )
      {
         context = new GxContext( );
         DataStoreUtil.LoadDataStores( context);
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

      public void release( )
      {
      }

      public void execute( )
      {
         initialize();
         executePrivate();
      }

      /// <summary>
      /// The second BindToMoniker call uses a "queue:/new:" moniker, so execute is recorded for
      /// queued delivery to agamgetversionQC instead of running here. The proxy is released in
      /// finally even when the call throws.
      /// </summary>
      public void executeSubmit( )
      {
         IagamgetversionQC agamgetversionqc = null;
         try
         {
            Marshal.BindToMoniker("new:Jalnora.Security.API.Db2ISeries.agamgetversionQC");
            agamgetversionqc = (IagamgetversionQC)(Marshal.BindToMoniker("queue:/new:Jalnora.Security.API.Db2ISeries.agamgetversionQC"));
            agamgetversionqc.execute();
         }
         finally
         {
            if ( agamgetversionqc != null )
            {
               Marshal.ReleaseComObject(agamgetversionqc);
            }
         }
      }

      public override void cleanup( )
      {
         CloseOpenCursors();
         if ( IsMain )
         {
            context.CloseConnections();
         }
      }

      protected void CloseOpenCursors( )
      {
      }

      public override void initialize( )
      {
         context.Gx_err = 0 ;
      }

      private void executePrivate( )
      {
         args = new Object[] {} ;
         // Loads agamgetversion by name and calls its execute, passing this context as the
         // constructor argument. The inner procedure therefore shares the context and leaves the
         // connections for this instance's cleanup.
         ClassLoader.Execute("agamgetversion","Jalnora.Security.API.Db2ISeries.agamgetversion", new Object[] {context }, "execute", args);
         cleanup();
      }

      private IGxDataStore dsGAM ;
      private IGxDataStore dsDefault ;
      private Object[] args ;
   }

   /// <summary>
   /// Marks the interface for COM+ queuing, which lets executeSubmit call it through a queue
   /// moniker.
   /// </summary>
   [InterfaceQueuingAttribute()]
   public interface IagamgetversionQC
   {
      void execute( );

   }

}
