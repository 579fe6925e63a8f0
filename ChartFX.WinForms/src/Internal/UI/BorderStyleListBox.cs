using System;
using System.Drawing;
using System.Windows.Forms;
using ChartFX.WinForms.Adornments;

namespace ChartFX.WinForms.Internal.UI
{
	/// <summary>
	/// A list of the border styles a docked bar can have, each drawn as a small sample.
	/// </summary>
	internal sealed class BorderStyleListBox : ListBox
	{
		private int tileInset = 2;

		public BorderStyleListBox()
		{
			DrawMode = DrawMode.OwnerDrawFixed;
		}

		/// <summary>Sets the space left around each sample tile.</summary>
		internal void SetTileSize(int inset)
		{
			tileInset = Math.Max(0, inset);
			Invalidate();
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index >= 0 && e.Index < Items.Count)
			{
				DockBorder border = (DockBorder)Items[e.Index];
				Rectangle sample = new Rectangle(e.Bounds.X + tileInset, e.Bounds.Y + tileInset, Math.Min(24, e.Bounds.Width / 3), Math.Max(1, e.Bounds.Height - 2 * tileInset));
				using (Pen pen = new Pen(e.ForeColor))
				{
					if (border != DockBorder.None)
						e.Graphics.DrawRectangle(pen, sample);
				}
				Rectangle text = new Rectangle(sample.Right + 4, e.Bounds.Y, e.Bounds.Width - sample.Width - 6, e.Bounds.Height);
				TextRenderer.DrawText(e.Graphics, border.ToString(), e.Font, text, e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
			}
			e.DrawFocusRectangle();
			base.OnDrawItem(e);
		}
	}
}
