using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// A ContextMenu row for one sub-command of a command (or a separator, or an entry of a
	/// virtual list). Choosing it raises the collection's CommandEvent and/or the menu's handler.
	/// </summary>
	public sealed class CommandMenuItem : IContextMenuItem
	{
		private const CommandPaintFlags ItemFlags = CommandPaintFlags.Text | CommandPaintFlags.List | CommandPaintFlags.Horz | CommandPaintFlags.MenuFixes;

		private static CommandStyles menuStyle;

		private readonly ICommandCollection commands;
		private readonly ICommand parent;
		private readonly ICommand command;
		private readonly int position;
		private readonly bool virtualEntry;
		private readonly CommandEventHandler handler;
		private readonly bool externalHandler;
		private readonly ICommandContext context;

		private Point location;
		private int width;
		private int height;
		private bool visible;
		private bool selected;
		private bool forceList;
		private DrawItemCmdState state;
		private ContextMenu menu;

		private CommandMenuItem(ICommandCollection commands, ICommand parent, ICommand command, int position, bool virtualEntry, CommandEventHandler handler, bool externalHandler, ICommandContext context)
		{
			this.commands = commands;
			this.parent = parent;
			this.command = command;
			this.position = position;
			this.virtualEntry = virtualEntry;
			this.handler = handler;
			this.externalHandler = externalHandler;
			this.context = context;

			Measure();
		}

		/// <summary>
		/// Keeps the style of the command whose menu is being built; its TextOnly bit drops the
		/// icons of the items.
		/// </summary>
		public static void EnsureStyle(ICommandCollection cmdBar, CommandStyles style)
		{
			menuStyle = style;
		}

		/// <summary>
		/// Adds one item per sub-command of cmd. Hidden sub-commands are left out; handlerSetup,
		/// when given, is called for each item before it is added, so states can be updated.
		/// </summary>
		public static void GetItems(ICommandCollection cmds, ICommand cmd, IList<IContextMenuItem> menuItems, CommandEventHandler handler, bool externalHandler, CommandEventHandler handlerSetup, ICommandContext context)
		{
			SubCommandCollection subCommands = cmd.SubCommands;
			bool isVirtual = (cmd.Style & CommandStyles.VirtualList) != 0;

			for (int n = 0; n < subCommands.Count; n++)
			{
				int id = subCommands[n];
				ICommand sub = null;

				if (!isVirtual && id != -1)
				{
					sub = ((CommandCollection)cmds)[id];

					if (sub == null || !sub.Visible)
						continue;
				}

				if (handlerSetup != null)
				{
					CommandsEventArgs e = new CommandsEventArgs(cmds, n, id, -1, -1);
					e.context = context;
					handlerSetup(cmds, e);
				}

				menuItems.Add(new CommandMenuItem(cmds, cmd, sub, n, isVirtual, handler, externalHandler, context));
			}
		}

		private void Measure()
		{
			using (Bitmap bitmap = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				MeasureItemCmdEventArgs e = new MeasureItemCmdEventArgs(g, null, PaintId, position);
				Size size = commands.Painter.SizeFull;

				// Owner-drawn entries start from the cell size; MeasureItem handlers may change it.
				e.ItemWidth = size.Width;
				e.ItemHeight = size.Height;
				commands.Painter.OnMeasureItem(commands, e, Flags, PaintCommand, position);

				width = e.ItemWidth;
				height = e.ItemHeight;
			}
		}

		private ICommand PaintCommand
		{
			get { return virtualEntry ? parent : command; }
		}

		private int PaintId
		{
			get { return (PaintCommand == null) ? -1 : PaintCommand.ID; }
		}

		private CommandPaintFlags Flags
		{
			get
			{
				CommandPaintFlags flags = ItemFlags;

				if (virtualEntry)
					flags = (flags & ~CommandPaintFlags.Text) | CommandPaintFlags.ForceOwnerDraw | CommandPaintFlags.NoImage | CommandPaintFlags.NoSelector;
				else if ((menuStyle & CommandStyles.TextOnly) != 0)
					flags |= CommandPaintFlags.NoImage;

				return flags;
			}
		}

		private bool IsEnabled
		{
			get { return virtualEntry ? parent.Enabled : (command != null && command.Enabled); }
		}

		#region IContextMenuItem members

		int IContextMenuItem.ID
		{
			get { return virtualEntry ? position : PaintId; }
		}

		string IContextMenuItem.Text
		{
			get { return virtualEntry || command == null ? null : command.Text; }
		}

		string IContextMenuItem.AlternateText
		{
			get { return virtualEntry || command == null ? null : command.AlternateText; }
		}

		int IContextMenuItem.ImageIndex
		{
			get { return virtualEntry || command == null ? -1 : command.ImageIndex; }
		}

		bool IContextMenuItem.Checked
		{
			get { return virtualEntry ? parent.SubCommands.SelectedIndex == position : (command != null && command.Checked); }
		}

		/// <summary>
		/// Separators, disabled commands and items that show a menu control keep the menu open.
		/// </summary>
		bool IContextMenuItem.CloseOnClick
		{
			get { return IsEnabled && !HasMenuControl; }
		}

		private bool HasMenuControl
		{
			get { return !String.IsNullOrEmpty(((IContextMenuItem)this).ControlTypeName); }
		}

		bool IContextMenuItem.AfterSeparator
		{
			get { return false; }
		}

		string IContextMenuItem.ControlTypeName
		{
			get { return virtualEntry || command == null ? null : command.ControlTypeName; }
		}

		MenuItemRightImageMode IContextMenuItem.RightImageMode
		{
			get { return MenuItemRightImageMode.None; }
		}

		Size IContextMenuItem.RightImageSize
		{
			get { return Size.Empty; }
		}

		Image IContextMenuItem.RightImageStrip
		{
			get { return null; }
		}

		Point IContextMenuItem.Location
		{
			get { return location; }
			set { location = value; }
		}

		int IContextMenuItem.Width
		{
			get { return width; }
			set { width = value; }
		}

		int IContextMenuItem.Height
		{
			get { return height; }
			set { height = value; }
		}

		bool IContextMenuItem.Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		bool IContextMenuItem.Selected
		{
			get { return selected; }
			set { selected = value; }
		}

		bool IContextMenuItem.ForceList
		{
			get { return forceList; }
			set { forceList = value; }
		}

		DrawItemCmdState IContextMenuItem.State
		{
			get { return state; }
			set { state = value; }
		}

		ContextMenu IContextMenuItem.Menu
		{
			get { return menu; }
			set { menu = value; }
		}

		/// <summary>
		/// A virtual entry reports its parent with the entry index as sub-command; a sub-command
		/// reports itself. The handler gets the chosen ID (the index for a virtual entry); with
		/// externalHandler the collection's CommandEvent is not raised. An item with a menu control
		/// raises nothing: the menu shows its control.
		/// </summary>
		void IContextMenuItem.OnClick(MouseEventArgs e)
		{
			if (!IsEnabled || HasMenuControl)
				return;

			object source = (menu != null) ? menu.Owner : null;
			int id = ((IContextMenuItem)this).ID;

			if (handler != null)
			{
				CommandsEventArgs args = new CommandsEventArgs(source, position, id, -1, parent.ID);
				args.context = context;
				handler(source, args);
			}

			if (externalHandler)
				return;

			CommandCollection collection = (CommandCollection)commands;

			if (virtualEntry)
				collection.RaiseCommand(source, position, parent.ID, position, position, context);
			else
				collection.RaiseCommand(source, position, id, -1, -1, context);
		}

		void IContextMenuItem.OnPaint(PaintEventArgs e)
		{
			Rectangle bounds = new Rectangle(location, new Size(width, height));
			DrawItemCmdEventArgs args = new DrawItemCmdEventArgs(e.Graphics, null, bounds, PaintId, DrawItemCmdState.Default, position, 0);

			if ((state & DrawItemCmdState.Highlighted) != 0 && IsEnabled)
				args.State |= DrawItemCmdState.Highlighted;

			commands.Painter.OnDrawItem(commands, args, Flags, PaintCommand, position);
		}

		#endregion
	}
}
