using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using ChartFX.WinForms;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;

namespace ChartAdornments.Tests
{
	/// <summary>
	/// Charts made behind the licence check: the provider holds the unkeyed licence the product
	/// itself handles (its notice paints), then the chart is constructed.
	/// </summary>
	internal static class ChartFixture
	{
		public static Chart Create()
		{
			ChartLicenseProvider.CurrentLicense = new SubscriptionLicense(typeof(Chart));
			Chart chart = new Chart();
			chart.Size = new Size(400, 300);
			return chart;
		}

		public static Bitmap Render(Chart chart)
		{
			MemoryStream stream = new MemoryStream();
			chart.Export(FileFormat.Bitmap, stream);
			stream.Position = 0;
			return new Bitmap(stream);
		}

		public static bool IsNear(Color actual, Color expected)
		{
			return Math.Abs(actual.R - expected.R) < 40 && Math.Abs(actual.G - expected.G) < 40 && Math.Abs(actual.B - expected.B) < 40;
		}

		/// <summary>
		/// Chooses a command of source (a toolbar or menu) the way its button or item does.
		/// </summary>
		public static void Click(CommandCollection commands, object source, int id, int subId = -1)
		{
			MethodInfo raise = typeof(CommandCollection).GetMethod("RaiseCommand", BindingFlags.Instance | BindingFlags.NonPublic);
			raise.Invoke(commands, new object[] { source, -1, id, subId, subId, null });
		}
	}
}
