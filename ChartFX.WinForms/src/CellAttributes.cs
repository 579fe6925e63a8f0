/*
 * Stores the painting settings of data grid cells in the slot store of PersistableSettings. The
 * constructor passes parallel arrays of names, types and defaults, and each property reads or
 * writes its slot by a fixed index, requesting Invalidate on every write. Covers decides whether
 * an entry applies to a cell. ApplyTo copies only values set explicitly, so
 * CellAttributesCollection.FindData can layer every covering entry in list order, with later
 * entries overwriting earlier ones.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// How data grid cells are painted: a cell (Series and Point set), a whole series row
	/// (Point -1), a whole point column (Series -1) or every cell (both -1).
	/// </summary>
	public sealed class CellAttributes : PersistableSettings
	{
		/// <summary>
		/// Each index must match the position of its name, type and default in the constructor's
		/// arrays.
		/// </summary>
		private const int SeriesIndex = 0;
		private const int PointIndex = 1;
		private const int BackColorIndex = 2;
		private const int TextColorIndex = 3;
		private const int BorderColorIndex = 4;
		private const int BorderWidthIndex = 5;
		private const int FontStyleIndex = 6;

		/// <summary>
		/// The defaults are -1 for Series and Point, empty colours, border width 1 and a regular
		/// font.
		/// </summary>
		public CellAttributes()
			: base(new string[] { "Series", "Point", "BackColor", "TextColor", "BorderColor", "BorderWidth", "FontStyle" },
				new Type[] { typeof(int), typeof(int), typeof(Color), typeof(Color), typeof(Color), typeof(int), typeof(FontStyle) },
				new object[] { -1, -1, Color.Empty, Color.Empty, Color.Empty, 1, FontStyle.Regular })
		{
		}

		/// <summary>
		/// The arguments come in series-then-point order, the reverse of Covers.
		/// </summary>
		public CellAttributes(int series, int point)
			: this()
		{
			Series = series;
			Point = point;
		}

		[DefaultValue(-1)]
		public int Series
		{
			get { return GetValue<int>(SeriesIndex); }
			set { SetValue(SeriesIndex, value, RepaintFlags.Invalidate); }
		}

		[DefaultValue(-1)]
		public int Point
		{
			get { return GetValue<int>(PointIndex); }
			set { SetValue(PointIndex, value, RepaintFlags.Invalidate); }
		}

		public Color BackColor
		{
			get { return GetValue<Color>(BackColorIndex); }
			set { SetValue(BackColorIndex, value, RepaintFlags.Invalidate); }
		}

		public Color TextColor
		{
			get { return GetValue<Color>(TextColorIndex); }
			set { SetValue(TextColorIndex, value, RepaintFlags.Invalidate); }
		}

		public Color BorderColor
		{
			get { return GetValue<Color>(BorderColorIndex); }
			set { SetValue(BorderColorIndex, value, RepaintFlags.Invalidate); }
		}

		[DefaultValue(1)]
		public int BorderWidth
		{
			get { return GetValue<int>(BorderWidthIndex); }
			set { SetValue(BorderWidthIndex, value, RepaintFlags.Invalidate); }
		}

		[DefaultValue(FontStyle.Regular)]
		public FontStyle FontStyle
		{
			get { return GetValue<FontStyle>(FontStyleIndex); }
			set { SetValue(FontStyleIndex, value, RepaintFlags.Invalidate); }
		}

		/// <summary>
		/// -1 matches any index. For example, Series 2 with Point -1 covers (point 5, series 2) but
		/// not (point 5, series 3).
		/// </summary>
		internal bool Covers(int point, int series)
		{
			return (Series == -1 || Series == series) && (Point == -1 || Point == point);
		}

		/// <summary>Copies the values set here onto target.</summary>
		internal void ApplyTo(CellAttributes target)
		{
			// Series and Point are not copied, so the target keeps the cell it describes. A value
			// not set here leaves the target's value in place.
			if (IsValueSet(BackColorIndex)) target.BackColor = BackColor;
			if (IsValueSet(TextColorIndex)) target.TextColor = TextColor;
			if (IsValueSet(BorderColorIndex)) target.BorderColor = BorderColor;
			if (IsValueSet(BorderWidthIndex)) target.BorderWidth = BorderWidth;
			if (IsValueSet(FontStyleIndex)) target.FontStyle = FontStyle;
		}
	}
}
