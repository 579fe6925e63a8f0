/*
 * Helpers for owner-drawn combo controls. They copy WinForms draw and measure event data into
 * command event args, paint a bordered drop-down button, and size a near-square grid.
 * DrawDropButton returns the area left for content, which callers paint into.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SysaVo.WinForms.Internal
{
	internal static class ComboDrawHelper
	{
		/// <summary>
		/// The draw state is cast straight to DrawItemCmdState, and the trailing argument is passed
		/// as zero.
		/// </summary>
		internal static DrawItemCmdEventArgs CreateDrawItemArgs(DrawItemEventArgs de, Font font, int nID)
		{
			// forward to command function
			return new DrawItemCmdEventArgs(de.Graphics, font, de.Bounds, de.Index, (DrawItemCmdState)de.State, nID, 0);
		}

		internal static MeasureItemCmdEventArgs CreateMeasureItemArgs(MeasureItemEventArgs me, Font font, int nHeight, int nWidth)
		{
			return new MeasureItemCmdEventArgs(me.Graphics, font, nHeight, nWidth);
		}

		/// <summary>
		/// Draws a flat border and shrinks one pixel per side. It then takes a right-hand strip as
		/// wide as a scroll-bar arrow for the button and returns the rest. The classic fallback
		/// draws the button 16 pixels wide.
		/// </summary>
		internal static Rectangle DrawDropButton(Graphics g, Rectangle rBox, bool bEnabled)
		{
			int			nButtonSize;
			Rectangle	rPaint;

			nButtonSize = SystemInformation.HorizontalScrollBarArrowWidth;

			// let's draw it ourselves
			ControlPaint.DrawBorder3D(g, rBox, Border3DStyle.Flat);
			rBox.Inflate(-1, -1);
			rPaint = rBox;

			rPaint.Width -= nButtonSize;

			// button
			rBox.X      = rPaint.Right;
			rBox.Width  = nButtonSize;
			if (ComboBoxRenderer.IsSupported)
				ComboBoxRenderer.DrawDropDownButton(g, rBox, (bEnabled) ? (System.Windows.Forms.VisualStyles.ComboBoxState.Normal) : (System.Windows.Forms.VisualStyles.ComboBoxState.Disabled));
			else
				ControlPaint.DrawComboButton(g, rBox.Left, rBox.Top, 16, rBox.Height, (bEnabled) ? (ButtonState.Normal) : (ButtonState.Inactive));

			return rPaint;
		}

		/// <summary>
		/// For n=10, sqrt is about 3.16, giving 3 rows and 4 columns, and 12 cells cover 10. For
		/// n=7, 2×3=6 is too few, so columns become 4. For n=0, both are 0.
		/// </summary>
		public static void ComputeSquareSides(int n, out int nRows, out int nCols)
		{
			double	fSqrt;

			fSqrt = Math.Sqrt(n);

			nRows = (int)Math.Floor(fSqrt);
			nCols = (int)Math.Ceiling(fSqrt);

			if (nRows * nCols < n)
				nCols++;
		}
	}
}
