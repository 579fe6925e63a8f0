/*
 * A control that paints one command from a command collection as a combo box, using the
 * collection's painter. A mouse press opens that command's list through PushCommand. The chosen id
 * comes back through OnCommandSelect, is stored as the current index, and raises
 * SelectionChangeCommitted. The index is -1 until the first selection, and the painter receives it
 * on every paint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SysaVo.WinForms.Internal
{
	public sealed class CommandComboImage: Control
	{
		private ICommandCollection				gc;
		private ICommand						cmd;
		private int								nGroup;
		private bool							bListOpen;
		private int								nCurIndex;
		private int								nParam;

		public event EventHandler				SelectionChangeCommitted;

		/// <summary>
		/// nCmd serves both to look up the command and as the group later passed to PushCommand.
		/// </summary>
		public CommandComboImage(ICommandCollection cmds, int nCmd, int nParam)
		{
			gc         = cmds;
			this.cmd   = cmds.GetCommandFromIndex(nCmd);
			this.nGroup = nCmd;
			this.nCurIndex = -1;
			this.nParam = nParam;
		}

		private void PaintComboBox(Graphics gObject)
		{
			HiliteFlags		flags;
			CommandPaint	cp;
			Rectangle		rClient;
			Rectangle		rPaint;

			rClient = ClientRectangle;

			rPaint = ComboDrawHelper.DrawDropButton(gObject, rClient, Enabled);

			// start editing focus rectangle
			if (Focused)
				flags = HiliteFlags.On;
			else
				flags = HiliteFlags.Off;

			cp = new CommandPaint();	// clear

			cp.brushBack = (this.Enabled) ? (SystemBrushes.Window) : (SystemBrushes.Control);

			// move it over one so the focus rectangle will fit
			rPaint.Width--;
			rPaint.Inflate(-1, -1);

			IGraphicsEx gEx;

			gEx = new GraphicsEx(gObject);
			gc.Painter.Paint(gc, gEx, ref rPaint, CommandPaintFlags.NoSelector | CommandPaintFlags.NoListSel | CommandPaintFlags.ComboEdit | CommandPaintFlags.Combo, cmd, flags, ref cp, nCurIndex, nParam);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			PaintComboBox(e.Graphics);
		}

		private void OnCommandSelect(Object a, CommandsEventArgs b)
		{
			// The chosen command id becomes the selected index and the list counts as closed; the
			// repaint runs before listeners hear of the change.
			nCurIndex = b.nID;
			bListOpen = false;
			Refresh();
			OnSelectionChangeCommitted(EventArgs.Empty);
		}

		/// <summary>
		/// Each press toggles bListOpen. Only a press that sets it true takes focus and opens the
		/// list below the control, at its bottom-left. A second press just clears the flag, as a
		/// selection does.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			bListOpen = !bListOpen;

			if (!bListOpen)
				return;

			try {
				Focus();
			}
			catch (System.Security.SecurityException) {}	// we can't give it the focus, so fine

			gc.PushCommand(this, nGroup, cmd, new Point(0, ClientSize.Height), ClientRectangle, new CommandEventHandler(OnCommandSelect), (CommandMenuFlags)0, null, null);
		}

		/// <summary>
		/// Focus changes repaint at once on a temporary Graphics, which is disposed afterwards.
		/// </summary>
		private void UpdateFocusRectangle()
		{
			Graphics		g;

			g = CreateGraphics();
			PaintComboBox(g);
			g.Dispose();
		}

		protected override void OnLostFocus(EventArgs evArgs)
		{
			UpdateFocusRectangle();
		}

		protected override void OnGotFocus(EventArgs evArgs)
		{
			UpdateFocusRectangle();
		}

		/// <summary>
		/// Stays -1 until a command is chosen from the list.
		/// </summary>
		public int SelectedIndex
		{
			get { return nCurIndex; }
		}

		public int Param
		{
			get { return nParam; }
		}

		private void OnSelectionChangeCommitted(EventArgs e)
		{
			if (SelectionChangeCommitted != null)
				SelectionChangeCommitted(this, e);
		}
	}
}
