using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Grants the Chart its licence. A licence set through Chart.SetLicenseString (CurrentLicense)
	/// is used as it is; otherwise the key is looked for in the application's manifest resources
	/// (a licence file stored for the Chart type) and checked by LicenseHelper.GetLicense, which
	/// throws a LicenseException when there is none.
	/// </summary>
	public sealed class ChartLicenseProvider : LicenseProvider, ITextMeasurer
	{
		private static SubscriptionLicense currentLicense;

		/// <summary>
		/// The licence every new Chart takes, once one was set.
		/// </summary>
		internal static SubscriptionLicense CurrentLicense
		{
			get { return currentLicense; }
			set { currentLicense = value; }
		}

		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			SubscriptionLicense license = currentLicense;
			if (license != null)
				return license;
			return LicenseHelper.GetLicense(context, type, instance, allowExceptions, this);
		}

		/// <summary>
		/// The key stored for the type in the entry assembly's manifest resources (a resource named
		/// after the type ending in ".lic", whose key follows the first empty line); null when there
		/// is none.
		/// </summary>
		string ITextMeasurer.MeasureType(Type type, ref RenderFlags flags)
		{
			Assembly assembly = Assembly.GetEntryAssembly();
			if (assembly == null || type == null)
				return null;
			string suffix = type.FullName + ".lic";
			foreach (string name in assembly.GetManifestResourceNames())
			{
				if (!name.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
					continue;
				using (Stream stream = assembly.GetManifestResourceStream(name))
				{
					if (stream == null)
						continue;
					SubscriptionLicense stored = new SubscriptionLicense(type);
					stored.LoadFromStream(stream);
					return stored.LicenseKey;
				}
			}
			return null;
		}

		void ITextMeasurer.Reset()
		{
			currentLicense = null;
		}
	}
}
