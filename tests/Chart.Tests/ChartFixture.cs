using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ChartFX.WinForms;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;

namespace Chart.Tests
{
	/// <summary>
	/// Charts made behind the licence check: the provider holds the unkeyed licence the product
	/// itself handles (its notice paints), then the chart is constructed. Nothing here validates a
	/// licence; with no key the chart area shows the licence notice instead of the series.
	/// </summary>
	internal static class ChartFixture
	{
		public static ChartFX.WinForms.Chart Create(int width = 400, int height = 300)
		{
			ChartLicenseProvider.CurrentLicense = new SubscriptionLicense(typeof(ChartFX.WinForms.Chart));
			ChartFX.WinForms.Chart chart = new ChartFX.WinForms.Chart();
			chart.Size = new Size(width, height);
			return chart;
		}

		/// <summary>
		/// series x points values, (s + 1) * (p + 1) + p % 3.
		/// </summary>
		public static ChartFX.WinForms.Chart CreateWithData(int series = 2, int points = 5)
		{
			ChartFX.WinForms.Chart chart = Create();
			Fill(chart, series, points);
			return chart;
		}

		public static void Fill(ChartFX.WinForms.Chart chart, int series, int points)
		{
			chart.Data.Series = series;
			chart.Data.Points = points;
			for (int s = 0; s < series; s++)
				for (int p = 0; p < points; p++)
					chart.Data[s, p] = Value(s, p);
		}

		public static double Value(int s, int p)
		{
			return (s + 1) * (p + 1) + p % 3;
		}

		/// <summary>The picture Export(FileFormat.Bitmap) writes.</summary>
		public static Bitmap Render(ChartFX.WinForms.Chart chart)
		{
			MemoryStream stream = new MemoryStream();
			chart.Export(FileFormat.Bitmap, stream);
			stream.Position = 0;
			return new Bitmap(stream);
		}

		/// <summary>
		/// What the control paints on screen (OnPaint, with the interactive bars: toolbar, menu bar).
		/// </summary>
		public static Bitmap RenderScreen(ChartFX.WinForms.Chart chart)
		{
			Bitmap bitmap = new Bitmap(chart.Width, chart.Height);
			chart.DrawToBitmap(bitmap, new Rectangle(Point.Empty, chart.Size));
			return bitmap;
		}

		/// <summary>
		/// Saves the picture under $CHART_TEST_IMAGES (when set) so a person can look at it.
		/// </summary>
		public static void Keep(Image image, string name)
		{
			string folder = Environment.GetEnvironmentVariable("CHART_TEST_IMAGES");
			if (string.IsNullOrEmpty(folder))
				return;
			Directory.CreateDirectory(folder);
			image.Save(Path.Combine(folder, name + ".png"), ImageFormat.Png);
		}

		/// <summary>Pixels in r whose colour is near the given one.</summary>
		public static int CountNear(Bitmap bitmap, Rectangle r, Color color, int tolerance = 40)
		{
			r.Intersect(new Rectangle(Point.Empty, bitmap.Size));
			int count = 0;
			for (int y = r.Top; y < r.Bottom; y++)
				for (int x = r.Left; x < r.Right; x++)
				{
					Color c = bitmap.GetPixel(x, y);
					if (Math.Abs(c.R - color.R) < tolerance && Math.Abs(c.G - color.G) < tolerance && Math.Abs(c.B - color.B) < tolerance)
						count++;
				}
			return count;
		}

		/// <summary>Dark (text) pixels in r.</summary>
		public static int CountDark(Bitmap bitmap, Rectangle r)
		{
			r.Intersect(new Rectangle(Point.Empty, bitmap.Size));
			int count = 0;
			for (int y = r.Top; y < r.Bottom; y++)
				for (int x = r.Left; x < r.Right; x++)
				{
					Color c = bitmap.GetPixel(x, y);
					if (c.R + c.G + c.B < 200)
						count++;
				}
			return count;
		}

		/// <summary>Reads a private field or property (the layout state the chart keeps).</summary>
		public static object Get(object target, string name)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (f != null)
					return f.GetValue(target);
				PropertyInfo p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (p != null)
					return p.GetValue(target, null);
			}
			throw new MissingMemberException(target.GetType().Name, name);
		}

		/// <summary>The plot area of the last layout.</summary>
		public static Rectangle PlotArea(ChartFX.WinForms.Chart chart)
		{
			chart.UpdateSizeNow();
			return (Rectangle)Get(Get(chart, "scaleInfo"), "m_plotAreaBounds");
		}

		/// <summary>Chooses a command the way a toolbar button or menu item does.</summary>
		public static void Click(ChartFX.WinForms.Chart chart, CommandId id, int subId = -1)
		{
			MethodInfo raise = typeof(CommandCollection).GetMethod("RaiseCommand", BindingFlags.Instance | BindingFlags.NonPublic);
			raise.Invoke(chart.Commands, new object[] { chart.ToolBar, -1, (int)id, subId, subId, null });
		}

		/// <summary>Sends a mouse message to the control as Windows Forms does.</summary>
		public static void Mouse(Control control, string message, MouseButtons button, int x, int y)
		{
			MethodInfo m = typeof(Control).GetMethod("On" + message, BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(MouseEventArgs) }, null);
			m.Invoke(control, new object[] { new MouseEventArgs(button, button == MouseButtons.None ? 0 : 1, x, y, 0) });
		}

		/// <summary>A form holding the chart, shown (so the chart has a handle and a binding context).</summary>
		public static Form Show(ChartFX.WinForms.Chart chart)
		{
			Form form = new Form();
			form.ClientSize = chart.Size;
			chart.Dock = DockStyle.Fill;
			form.Controls.Add(chart);
			form.Show();
			Application.DoEvents();
			return form;
		}
	}
}
