using GeneXus.Application;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Security.API
{
	/// <summary>
	/// Answers the stamp "x", which stands for this build's version: writes "version:" and the
	/// version that the project file gives this assembly.
	/// </summary>
	public class gamreorgevalversionx : GXProcedure
	{
		public gamreorgevalversionx( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		public void execute( )
		{
			initialize();
			executePrivate();
		}

		void executePrivate( )
		{
			context.StatusMessage( StringUtil.Format( "version:%1", typeof(gamreorgevalversionx).Assembly.GetName().Version.ToString(), "", "", "", "", "", "", "", "") );
			cleanup();
		}

		public override void cleanup( )
		{
			ExitApp();
		}

		public override void initialize( )
		{
		}
	}
}
