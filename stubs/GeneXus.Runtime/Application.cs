// Stand-in for the generator's runtime, which no registry serves: the context, its data stores
// and the configuration, written from what the programs call.
using System;
using System.Collections.Generic;
using GeneXus.Data;
using GeneXus.Data.ADO;

namespace GX
{
	public static class GXRuntime
	{
		/// <summary>What the program's Main returns.</summary>
		public static int ExitCode;
	}
}

namespace GeneXus.Configuration
{
	public static class Config
	{
		/// <summary>The configuration file to read; null reads the program's own .config.</summary>
		public static string ConfigFileName;

		/// <summary>Takes each \config:FILE argument out of args; FILE becomes the configuration.</summary>
		public static void ParseArgs(ref string[] args)
		{
			List<string> rest = new List<string>();
			foreach (string arg in args)
			{
				if (arg.StartsWith(@"\config:"))
				{
					ConfigFileName = arg.Substring(8);
				}
				else
				{
					rest.Add(arg);
				}
			}
			args = rest.ToArray();
		}
	}
}

namespace GeneXus.Application
{
	public interface IGxContext
	{
		IGxDataStore GetDataStore(string name);
		void SetDefaultTheme(string theme, bool flag = true);
		void StatusMessage(string text);
		string GetMessage(string id, string language);
		void CloseConnections();
		short Gx_err { get; set; }
		int Gx_dbe { get; set; }
		string Gx_dbt { get; set; }
		int Gx_eop { get; set; }
		string Gx_ope { get; set; }
		string Gx_etb { get; set; }
		GxErrorHandlerInfo ErrorHandlerInfo { get; }
	}

	public class GxContext : IGxContext
	{
		internal readonly Dictionary<string, GxDataStore> DataStores = new Dictionary<string, GxDataStore>(StringComparer.OrdinalIgnoreCase);

		public IGxDataStore GetDataStore(string name)
		{
			return DataStores[name];
		}

		public void SetDefaultTheme(string theme, bool flag = true)
		{
		}

		/// <summary>The program's output: one line on standard output.</summary>
		public void StatusMessage(string text)
		{
			Console.WriteLine(text);
		}

		/// <summary>There are no message files, so a message is its own id.</summary>
		public string GetMessage(string id, string language)
		{
			return id;
		}

		public void CloseConnections()
		{
			foreach (GxDataStore store in DataStores.Values)
			{
				store.Close();
			}
		}

		public short Gx_err { get; set; }
		public int Gx_dbe { get => ErrorHandlerInfo.Gx_dbe; set => ErrorHandlerInfo.Gx_dbe = value; }
		public string Gx_dbt { get => ErrorHandlerInfo.Gx_dbt; set => ErrorHandlerInfo.Gx_dbt = value; }
		public int Gx_eop { get => ErrorHandlerInfo.Gx_eop; set => ErrorHandlerInfo.Gx_eop = value; }
		public string Gx_ope { get; set; }
		public string Gx_etb { get; set; }
		public GxErrorHandlerInfo ErrorHandlerInfo { get; } = new GxErrorHandlerInfo();
	}
}
