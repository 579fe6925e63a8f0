using System;
using System.Drawing;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;

namespace ChartFX.WinForms
{
	/// <summary>
	/// What an axis paints its labels, tick marks, grid lines and interlaced bands with while it
	/// walks its marks; axis sections swap parts of it for their own.
	/// </summary>
	internal sealed class AxisDrawState : IDisposable
	{
		/// <summary>
		/// The text painter of the labels and their font.
		/// </summary>
		public DrawText Text;

		public Font TextFont;

		/// <summary>
		/// The pen of the tick marks and grid lines, whether grid lines are painted, and the tick
		/// marks.
		/// </summary>
		public Pen GridLine;

		public bool HasGrid;

		public TickMark TickMark;

		/// <summary>
		/// Paints the grid lines without smoothing (thin solid pens).
		/// </summary>
		public bool NoSmoothing;

		/// <summary>
		/// Whether the bands between marks are painted, and their colour.
		/// </summary>
		public bool Interlaced;

		public Color InterlacedColor;

		/// <summary>
		/// The marks being walked are major ones.
		/// </summary>
		public bool IsMajor;

		public AxisDrawState Clone()
		{
			return (AxisDrawState)MemberwiseClone();
		}

		/// <summary>
		/// Takes the pen, visibility and tick marks of a grid line, in the colour the highlight
		/// state gives it.
		/// </summary>
		public void PrepareLine(SeriesPainter painter, GridLine line, TickMark tickMark, bool mainAxis, HighlightState state)
		{
			if (GridLine != null)
				GridLine.Dispose();
			Color color = line.Color;
			if (painter != null && state != HighlightState.Normal && state != HighlightState.Always)
				color = painter.ApplyHighlight2(color, state);
			GridLine = line.CreatePen(color);
			HasGrid = line.Visible;
			TickMark = tickMark;
			NoSmoothing = GridLine.Width <= 1 && GridLine.DashStyle == System.Drawing.Drawing2D.DashStyle.Solid;
		}

		public void PrepareGridLine(PaintMarkBase painter, GridLine line, HighlightState state, bool mainAxis)
		{
			PrepareLine(painter as SeriesPainter, line, line.TickMark, mainAxis, state);
		}

		public void Dispose()
		{
			if (Text != null)
				Text.Dispose();
			if (TextFont != null)
				TextFont.Dispose();
			if (GridLine != null)
				GridLine.Dispose();
			Text = null;
			TextFont = null;
			GridLine = null;
		}
	}
}
