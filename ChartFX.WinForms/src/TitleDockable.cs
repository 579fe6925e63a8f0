using System.ComponentModel;
using System.Drawing;
using ChartFX.WinForms.Adornments;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// A chart title: docked to one side of the chart, it takes its space from the margin of that
	/// side when the chart measures its margins.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class TitleDockable : Title
	{
		public TitleDockable()
		{
			DefaultSeparation = 4;
		}

		public TitleDockable(string text)
			: base(text)
		{
			DefaultSeparation = 4;
		}

		/// <summary>
		/// Measuring pass: adds the thickness of the title to the margin of its dock side in
		/// margins (X left, Y top, Width right, Height bottom) when that side is being measured,
		/// remembering how far from the plot area it goes; total sums what the titles took.
		/// </summary>
		internal void Paint(IGraphicsEx graphics, RepaintFlags flags, ref Rectangle margins, ref int total)
		{
			RepaintFlags side = DockToMargin(Dock);
			if ((flags & side) == 0)
				return;
			int thickness = GetThickness(graphics);
			if (thickness == 0)
				return;
			DockOffset = GetSide(margins, side);
			ChartRectangles.AdjustForMargin(ref margins, side, thickness);
			total += thickness;
		}

		private static int GetSide(Rectangle margins, RepaintFlags side)
		{
			switch (side)
			{
				case RepaintFlags.LeftMargin:
					return margins.X;
				case RepaintFlags.TopMargin:
					return margins.Y;
				case RepaintFlags.RightMargin:
					return margins.Width;
				default:
					return margins.Height;
			}
		}

		private static RepaintFlags DockToMargin(DockArea dock)
		{
			switch (dock)
			{
				case DockArea.Left:
					return RepaintFlags.LeftMargin;
				case DockArea.Right:
					return RepaintFlags.RightMargin;
				case DockArea.Bottom:
					return RepaintFlags.BottomMargin;
				default:
					return RepaintFlags.TopMargin;
			}
		}
	}
}
