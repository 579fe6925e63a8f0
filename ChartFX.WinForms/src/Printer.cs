using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Prints the chart: one page with the chart in the page's margins, through a PrintDocument the
	/// application can also use itself (Document).
	/// </summary>
	public sealed class Printer : PersistableSettings
	{
		private const int OrientationIndex = 0;
		private const int MarginsIndex = 1;

		private Chart chart;
		private PrintDocument document;

		internal Printer(Chart chart)
			: base(new string[] { "Orientation", "Margins" },
				new Type[] { typeof(PageOrientation), typeof(int) },
				new object[] { PageOrientation.Default, 50 })
		{
			this.chart = chart;
		}

		/// <summary>Gets or sets the orientation of the page.</summary>
		[DefaultValue(PageOrientation.Default)]
		public PageOrientation Orientation
		{
			get { return GetValue<PageOrientation>(OrientationIndex); }
			set { SetValue(OrientationIndex, value, RepaintFlags.None); }
		}

		/// <summary>Gets or sets the page margins, in hundredths of an inch.</summary>
		[DefaultValue(50)]
		public int Margins
		{
			get { return GetValue<int>(MarginsIndex); }
			set { SetValue(MarginsIndex, value, RepaintFlags.None); }
		}

		internal void AttachChart(Chart chart)
		{
			this.chart = chart;
		}

		/// <summary>Gets the document the chart prints through.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PrintDocument Document
		{
			get
			{
				if (document == null)
				{
					document = new PrintDocument();
					document.DocumentName = chart == null ? "Chart" : chart.ClientID;
					document.BeginPrint += OnBeginPrint;
					document.PrintPage += OnPrintPage;
				}
				return document;
			}
		}

		// Set on the document's own page settings: Mono sizes the printer's page from these, not from
		// the ones QueryPageSettings hands out.
		private void OnBeginPrint(object sender, PrintEventArgs e)
		{
			switch (Orientation)
			{
				case PageOrientation.Portrait:
					document.DefaultPageSettings.Landscape = false;
					break;
				case PageOrientation.Landscape:
					document.DefaultPageSettings.Landscape = true;
					break;
			}
			int m = Margins;
			document.DefaultPageSettings.Margins = new System.Drawing.Printing.Margins(m, m, m, m);
		}

		private void OnPrintPage(object sender, PrintPageEventArgs e)
		{
			Rectangle r = e.MarginBounds;
			// Chart.Paint turns the bounds into printer pixels with Graphics.TransformPoints, which
			// libgdiplus lacks: on a printer (hundredths of an inch) they go in as pixels already.
			if (!document.PrintController.IsPreview)
			{
				e.Graphics.PageUnit = GraphicsUnit.Pixel;
				float x = e.Graphics.DpiX / 100, y = e.Graphics.DpiY / 100;
				r = Rectangle.Round(new RectangleF(r.X * x, r.Y * y, r.Width * x, r.Height * y));
			}
			if (chart != null)
				chart.Paint(e.Graphics, r, PaintStyles.Print | PaintStyles.Background | PaintStyles.Border);
			e.HasMorePages = false;
		}

		/// <summary>Prints the chart on the default printer.</summary>
		public void Print()
		{
			Document.Print();
		}

		/// <summary>Shows the print dialog and prints when the user accepts it.</summary>
		public void PrintDialog()
		{
			using (System.Windows.Forms.PrintDialog dialog = new System.Windows.Forms.PrintDialog())
			{
				dialog.Document = Document;
				dialog.UseEXDialog = true;
				if (dialog.ShowDialog(chart) == DialogResult.OK)
					Document.Print();
			}
		}

		/// <summary>Shows the chart's pages in a print preview window.</summary>
		public void PrintPreview()
		{
			using (PrintPreviewDialog dialog = new PrintPreviewDialog())
			{
				dialog.Document = Document;
				dialog.ShowDialog(chart);
			}
		}

		/// <summary>Shows the page setup dialog for the chart's document.</summary>
		public void PageSetup()
		{
			using (PageSetupDialog dialog = new PageSetupDialog())
			{
				dialog.Document = Document;
				dialog.ShowDialog(chart);
			}
		}
	}
}
