// Stand-in for the generator's runtime, which no registry serves: the context, its data stores
// and the configuration, written from what the programs call.
using System;
using System.Collections.Generic;
using GeneXus.Data;
using GeneXus.Data.ADO;

namespace GeneXus.Configuration
{
	public static class Config
	{
		/// <summary>The configuration file to read; null reads the program's own .config.</summary>
		public static string ConfigFileName;
	}
}

namespace GeneXus.Application
{
	public interface IGxContext
	{
		IGxDataStore GetDataStore(string name);
		void SetDefaultTheme(string theme);
		void StatusMessage(string text);
		string GetMessage(string id, string language);
		void CloseConnections();
		short Gx_err { get; set; }
	}

	public class GxContext : IGxContext
	{
		internal readonly Dictionary<string, GxDataStore> DataStores = new Dictionary<string, GxDataStore>(StringComparer.OrdinalIgnoreCase);

		public IGxDataStore GetDataStore(string name)
		{
			return DataStores[name];
		}

		public void SetDefaultTheme(string theme)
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
	}
}
