// Stand-in for the generator's runtime, which no registry serves: procedures, loading them by
// name, and the text and logging utilities, written from what the programs call.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using GeneXus.Application;

namespace GeneXus.Procedure
{
	public abstract class GXProcedure
	{
		protected IGxContext context;
		/// <summary>True when the procedure made its own context, and so owns its connections.</summary>
		protected bool IsMain;

		public abstract void cleanup();

		public abstract void initialize();

		/// <summary>Ends the procedure's run; the process goes on, for Main or the calling procedure.</summary>
		protected void exitApplication()
		{
		}

		protected void ExitApp()
		{
			exitApplication();
		}
	}
}

namespace GeneXus.Metadata
{
	public static class ClassLoader
	{
		/// <summary>Loads the assembly by name, makes the class with ctorArgs and calls method with args.</summary>
		public static object Execute(string assemblyName, string className, Object[] ctorArgs, string method, Object[] args)
		{
			Type type = Assembly.Load(assemblyName).GetType(className, true);
			object instance = Activator.CreateInstance(type, ctorArgs);
			return type.GetMethod(method).Invoke(instance, args);
		}

		public static object Execute(string assemblyName, string nameSpace, string className, Object[] ctorArgs, string method, Object[] args)
		{
			return Execute(assemblyName, nameSpace + "." + className, ctorArgs, method, args);
		}
	}
}

namespace GeneXus.Utils
{
	public static class GXUtil
	{
		public static void SaveToEventLog(string source, Exception exception)
		{
			EventLog.WriteEntry(source, exception.ToString(), EventLogEntryType.Error);
		}

		/// <summary>Reports a failure that nothing handled, on standard error; Main returns what this returns.</summary>
		public static int HandleException(Exception exception, string program, string[] args)
		{
			Console.Error.WriteLine(program + " " + string.Join(" ", args) + ": " + exception);
			return 1;
		}
	}

	public static class StringUtil
	{
		/// <summary>Puts the arguments in place of %1 to %9.</summary>
		public static string Format(string format, string a1, string a2, string a3, string a4, string a5, string a6, string a7, string a8, string a9)
		{
			string[] values = { a1, a2, a3, a4, a5, a6, a7, a8, a9 };
			return Regex.Replace(format, "%([1-9])", m => values[m.Groups[1].Value[0] - '1']);
		}

		public static string Trim(string text)
		{
			return text.Trim();
		}

		/// <summary>The number with decimals decimals, right-aligned in length characters.</summary>
		public static string Str(decimal number, int length, int decimals)
		{
			return Math.Round(number, decimals).ToString("F" + decimals, CultureInfo.InvariantCulture).PadLeft(length);
		}

		/// <summary>Where what starts in text, from position start; both counted from 1, 0 is not found.</summary>
		public static int StringSearch(string text, string what, int start)
		{
			return text.IndexOf(what, start - 1, StringComparison.Ordinal) + 1;
		}

		public static int StrCmp(string a, string b)
		{
			return string.CompareOrdinal(a, b);
		}

		public static string Lower(string text)
		{
			return text.ToLowerInvariant();
		}
	}
}
