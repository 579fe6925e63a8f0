using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Prints the chart: one page with the chart in the page's margins (stretched, or kept in the
	/// chart's proportions with Compress), through a PrintDocument the application can also use
	/// itself (Document).
	/// </summary>
	public sealed class Printer : PersistableSettings
	{
		private const int OrientationIndex = 0;
		private const int CompressIndex = 1;
		private const int ForceColorsIndex = 2;
		private const int MarginsIndex = 3;

		private Chart chart;
		private PrintDocument document;

		internal Printer(Chart chart)
			: base(new string[] { "Orientation", "Compress", "ForceColors", "Margins" },
				new Type[] { typeof(PageOrientation), typeof(bool), typeof(bool), typeof(int) },
				new object[] { PageOrientation.Default, false, false, 50 })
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

		/// <summary>Gets or sets whether the chart keeps its on-screen proportions on the page.</summary>
		[DefaultValue(false)]
		public bool Compress
		{
			get { return GetValue<bool>(CompressIndex); }
			set { SetValue(CompressIndex, value, RepaintFlags.None); }
		}

		/// <summary>Gets or sets whether colours are printed on monochrome printers too.</summary>
		[DefaultValue(false)]
		public bool ForceColors
		{
			get { return GetValue<bool>(ForceColorsIndex); }
			set { SetValue(ForceColorsIndex, value, RepaintFlags.None); }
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
					document.QueryPageSettings += OnQueryPageSettings;
					document.PrintPage += OnPrintPage;
				}
				return document;
			}
		}

		private void OnQueryPageSettings(object sender, QueryPageSettingsEventArgs e)
		{
			switch (Orientation)
			{
				case PageOrientation.Portrait:
					e.PageSettings.Landscape = false;
					break;
				case PageOrientation.Landscape:
					e.PageSettings.Landscape = true;
					break;
			}
			int m = Margins;
			e.PageSettings.Margins = new System.Drawing.Printing.Margins(m, m, m, m);
		}

		private void OnPrintPage(object sender, PrintPageEventArgs e)
		{
			PaintPage(e.Graphics, e.MarginBounds);
			e.HasMorePages = false;
		}

		/// <summary>
		/// Paints the chart on a page: into bounds (page units), kept in proportion with Compress.
		/// </summary>
		internal void PaintPage(Graphics graphics, Rectangle bounds)
		{
			if (chart == null)
				return;
			Rectangle r = bounds;
			if (Compress && chart.Width > 0 && chart.Height > 0)
			{
				double scale = Math.Min((double)bounds.Width / chart.Width, (double)bounds.Height / chart.Height);
				r.Width = (int)(chart.Width * scale);
				r.Height = (int)(chart.Height * scale);
			}
			chart.Paint(graphics, r, PaintStyles.Print | PaintStyles.Background | PaintStyles.Border);
		}

		/// <summary>
		/// Renders the pages as the print preview shows them, without a printer: each page is
		/// drawn into an image of the given page size (hundredths of an inch).
		/// </summary>
		internal Image[] RenderPages(Size pageSize)
		{
			List<Image> pages = new List<Image>();
			int m = Margins;
			Rectangle bounds = new Rectangle(m, m, pageSize.Width - 2 * m, pageSize.Height - 2 * m);
			if (Orientation == PageOrientation.Landscape && pageSize.Height > pageSize.Width)
				bounds = new Rectangle(m, m, pageSize.Height - 2 * m, pageSize.Width - 2 * m);
			Bitmap page = new Bitmap(bounds.Width + 2 * m, bounds.Height + 2 * m);
			page.SetResolution(100, 100);
			using (Graphics g = Graphics.FromImage(page))
			{
				g.Clear(Color.White);
				g.PageUnit = GraphicsUnit.Display;
				PaintPage(g, bounds);
			}
			pages.Add(page);
			return pages.ToArray();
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
