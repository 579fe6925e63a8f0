// The Chart control checks its licence when it is constructed ([LicenseProvider] with
// ChartLicenseProvider, LicenseManager.Validate in the constructor). No key exists on this
// machine, so constructing a chart fails with LicenseException; nothing here can make it pass.
// Run: examples/ChartExample/run.sh (under Xvfb; exit code 0 when the licence check refused the chart).
using System;
using System.ComponentModel;
using ChartFX.WinForms;

namespace ChartExample
{
	internal static class Program
	{
		private static int Main()
		{
			try
			{
				using (Chart chart = new Chart())
				{
					Console.WriteLine("Unexpected: the chart was created without a licence key.");
					return 1;
				}
			}
			catch (LicenseException e)
			{
				Console.WriteLine("new Chart() threw LicenseException: " + e.Message);
				Console.WriteLine("Licensed type: " + e.LicensedType);
				return 0;
			}
		}
	}
}
