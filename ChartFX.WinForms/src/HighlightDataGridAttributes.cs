using System;
using System.ComponentModel;
using System.Drawing;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Highlighting settings of the data grid: which cells follow the chart's highlight
	/// (DataCells) and whether a cell under the mouse highlights at once (Immediate).
	/// </summary>
	public sealed class HighlightDataGridAttributes : HighlightLegendAttributes
	{
		private const int DataCellsIndex = 1;
		private const int ImmediateIndex = 2;
		private const int BackColorIndex = 3;
		private const int TextColorIndex = 4;

		internal HighlightDataGridAttributes(IHighlightListener listener)
			: base(listener,
				new string[] { "Enabled", "DataCells", "Immediate", "BackColor", "TextColor" },
				new Type[] { typeof(bool), typeof(DataGridHighlightStyle), typeof(bool), typeof(Color), typeof(Color) },
				new object[] { true, DataGridHighlightStyle.Auto, false, Color.Empty, Color.Empty })
		{
		}

		/// <summary>Gets or sets which cells highlight with the chart.</summary>
		[DefaultValue(DataGridHighlightStyle.Auto)]
		public DataGridHighlightStyle DataCells
		{
			get { return GetValue<DataGridHighlightStyle>(DataCellsIndex); }
			set { SetValue(DataCellsIndex, value, RepaintFlags.Invalidate); }
		}

		/// <summary>Gets or sets whether a cell highlights as soon as the mouse is over it.</summary>
		[DefaultValue(false)]
		public bool Immediate
		{
			get { return GetValue<bool>(ImmediateIndex); }
			set { SetValue(ImmediateIndex, value, RepaintFlags.None); }
		}

		/// <summary>Gets or sets the background of highlighted cells (empty: a light tone of the
		/// highlight).</summary>
		public Color BackColor
		{
			get { return GetValue<Color>(BackColorIndex); }
			set { SetValue(BackColorIndex, value, RepaintFlags.Invalidate); }
		}

		/// <summary>Gets or sets the text colour of highlighted cells.</summary>
		public Color TextColor
		{
			get { return GetValue<Color>(TextColorIndex); }
			set { SetValue(TextColorIndex, value, RepaintFlags.Invalidate); }
		}

		/// <summary>Highlights the series / point of the cell being edited.</summary>
		internal void HighlightCell(Chart chart, int series, int point)
		{
			IHighlightManager manager = HighlightManager;
			if (manager == null || chart == null)
				return;
			HighlightEventArgs args = new HighlightEventArgs(HighlightModes.On);
			args.Resolver = new SeriesPointResolver(chart, series, point);
			manager.HighlightItem(this, args);
		}

		/// <summary>Removes the highlight set by HighlightCell.</summary>
		internal void ClearCellHighlight()
		{
			IHighlightManager manager = HighlightManager;
			if (manager != null)
				manager.ClearHighlight(this);
		}

		/// <summary>Fills the style highlighted cells are painted with.</summary>
		internal void FillCellStyle(CellStyle style)
		{
			Color back = BackColor;
			if (back.IsEmpty)
				back = Color.FromArgb(64, SystemColors.Highlight);
			style.backBrush = new SolidBrush(back);
			style.borderPen = new Pen(SystemColors.Highlight);
			Color text = TextColor;
			style.textColor = text.IsEmpty ? SystemColors.ControlText : text;
			style.dimOthers = (style.manager.Mode & HighlightModes.Dimmed) != 0;
		}
	}

	/// <summary>
	/// How the data grid paints a highlighted cell: font, text colour, background, border and
	/// whether other cells dim, for the highlight manager.
	/// </summary>
	internal sealed class CellStyle : IDisposable
	{
		internal IHighlightManager manager;
		internal Font font;
		internal Color textColor;
		internal Brush backBrush;
		internal Pen borderPen;
		internal bool dimOthers;

		internal CellStyle(IHighlightManager manager)
		{
			this.manager = manager;
		}

		public void Dispose()
		{
			if (backBrush != null)
			{
				backBrush.Dispose();
				backBrush = null;
			}
			if (borderPen != null)
			{
				borderPen.Dispose();
				borderPen = null;
			}
		}
	}
}
