/*
 * Reads the file version of an assembly, by default the one running this code, from the file on
 * disk and returns it as text or parsed into a Version. Parsing needs a dotted numeric string such
 * as 1.2.3.4.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace Brabefen.DiagnosticManager
{
	public sealed class DiagnosticManagerWeb
	{
	
		public static Version GetDiagnosticManagerVersion()
		{
			return new Version(GetDiagnosticManagerVersionAsString());
		}

		public static string GetDiagnosticManagerVersionAsString()
		{
			return GetDiagnosticManagerVersionAsString(Assembly.GetExecutingAssembly());
		}

		public static string GetDiagnosticManagerVersionAsString(Assembly Assembly)
		{
			// This is the Win32 file-version resource of the file at Assembly.Location, which can
			// differ from the assembly's own AssemblyName version.
			return FileVersionInfo.GetVersionInfo(Assembly.Location).FileVersion;
		}

		public static Version GetDiagnosticManagerVersion(Assembly Assembly)
		{
			return new Version(GetDiagnosticManagerVersionAsString(Assembly));
		}

	}
}
