using System;
using System.Drawing;
using System.Windows.Forms;

namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// A toolbar of commands painted on an owner control (the bar that hosts it passes paint and
	/// mouse input on). Buttons raise the collection's CommandEvent; commands with sub-commands or
	/// a menu control open their menu, and owner-drawn virtual lists show as combos.
	/// </summary>
	public sealed class CommandToolBar : IToolBar
	{
		private const int Padding = 2;

		private ICommandCollection commands;
		private int[] items;
		private Rectangle[] itemRects;
		private Rectangle bounds;
		private Control owner;
		private bool horizontal = true;
		private bool showImages = true;
		private int hotItem = -1;
		private int pressedItem = -1;

		#region IToolBar members

		public ICommandCollection Commands
		{
			get { return commands; }
			set
			{
				if (commands is CommandCollection)
					((CommandCollection)commands).Changed -= new EventHandler(OnCommandsChanged);

				commands = value;

				if (commands is CommandCollection)
					((CommandCollection)commands).Changed += new EventHandler(OnCommandsChanged);

				itemRects = null;
				Invalidate();
			}
		}

		public bool HasItems
		{
			get { return items != null && items.Length > 0; }
		}

		public void Init(int[] commandIds)
		{
			items = (int[])commandIds.Clone();
			itemRects = null;
			hotItem = pressedItem = -1;
			Invalidate();
		}

		#endregion

		#region Properties

		/// <summary>
		/// The control the bar is painted on; its coordinates are used for Bounds and the mouse,
		/// and menus open from it.
		/// </summary>
		public Control Owner
		{
			get { return owner; }
			set { owner = value; }
		}

		public Rectangle Bounds
		{
			get { return bounds; }
			set
			{
				if (bounds != value)
					itemRects = null;

				bounds = value;
			}
		}

		public bool Horizontal
		{
			get { return horizontal; }
			set { horizontal = value; itemRects = null; }
		}

		/// <summary>
		/// Without images the commands show their text (a menu bar).
		/// </summary>
		public bool ShowImages
		{
			get { return showImages; }
			set { showImages = value; itemRects = null; }
		}

		public int ItemCount
		{
			get { return (items == null) ? 0 : items.Length; }
		}

		/// <summary>The command ID of an item, -1 for a separator.</summary>
		public int GetItemId(int index)
		{
			return items[index];
		}

		#endregion

		#region Layout

		/// <summary>
		/// Size the bar needs for its visible items, padding included.
		/// </summary>
		public Size GetSize(Graphics g)
		{
			Size[] sizes = MeasureItems(g);
			int length = 0;
			int thickness = 0;

			foreach (Size size in sizes)
			{
				length += horizontal ? size.Width : size.Height;
				thickness = Math.Max(thickness, horizontal ? size.Height : size.Width);
			}

			if (thickness == 0)
				thickness = commands.Painter.SizeFull.Height;

			length += 2 * Padding;
			thickness += 2 * Padding;

			return horizontal ? new Size(length, thickness) : new Size(thickness, length);
		}

		/// <summary>
		/// Bounds of an item in owner coordinates; empty for a hidden command.
		/// </summary>
		public Rectangle GetItemRect(int index)
		{
			EnsureLayout();
			return itemRects[index];
		}

		/// <summary>
		/// Index of the item at the point (owner coordinates), or -1.
		/// </summary>
		public int HitTest(Point point)
		{
			if (!HasItems || commands == null || !bounds.Contains(point))
				return -1;

			EnsureLayout();

			for (int n = 0; n < itemRects.Length; n++)
			{
				if (itemRects[n].Contains(point))
					return n;
			}

			return -1;
		}

		private void EnsureLayout()
		{
			if (itemRects != null && itemRects.Length == ItemCount)
				return;

			using (Bitmap bitmap = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				Size[] sizes = MeasureItems(g);
				int x = bounds.X + Padding;
				int y = bounds.Y + Padding;

				itemRects = new Rectangle[sizes.Length];

				for (int n = 0; n < sizes.Length; n++)
				{
					if (sizes[n].IsEmpty)
						continue;

					if (horizontal)
					{
						itemRects[n] = new Rectangle(x, y, sizes[n].Width, bounds.Height - 2 * Padding);
						x += sizes[n].Width;
					}
					else
					{
						itemRects[n] = new Rectangle(x, y, bounds.Width - 2 * Padding, sizes[n].Height);
						y += sizes[n].Height;
					}
				}
			}
		}

		private Size[] MeasureItems(Graphics g)
		{
			Size[] sizes = new Size[ItemCount];
			ICommandPaint painter = commands.Painter;
			Size cell = painter.SizeFull;

			for (int n = 0; n < sizes.Length; n++)
			{
				ICommand cmd = GetCommand(n);

				if (items[n] == -1)
				{
					sizes[n] = horizontal ? new Size(painter.SeparatorGap, cell.Height) : new Size(cell.Width, painter.SeparatorGap);
					continue;
				}

				if (cmd == null || !cmd.Visible)
					continue;

				MeasureItemCmdEventArgs e = new MeasureItemCmdEventArgs(g, null, cmd.ID, cmd.SubCommands.SelectedIndex);

				// Owner-drawn commands start from the cell size; MeasureItem handlers may change it.
				e.ItemWidth = cell.Width;
				e.ItemHeight = cell.Height;

				if (IsCombo(cmd))
				{
					commands.OnMeasureItem(e);
					sizes[n] = new Size(e.ItemWidth + SystemInformation.HorizontalScrollBarArrowWidth + 4, cell.Height);
					continue;
				}

				painter.OnMeasureItem(commands, e, GetFlags(cmd), cmd, e.SubIndex);

				Size size = new Size(Math.Max(e.ItemWidth, cell.Width), Math.Max(e.ItemHeight, cell.Height));

				if (HasDropDown(cmd))
					size.Width += painter.SelectorBox;

				sizes[n] = size;
			}

			return sizes;
		}

		#endregion

		#region Painting

		public void Paint(Graphics g)
		{
			if (!HasItems || commands == null)
				return;

			EnsureLayout();

			ICommandPaint painter = commands.Painter;
			CommandPaint cp = new CommandPaint();

			cp.brushText = SystemBrushes.ControlText;
			cp.brushTextDisabled = new SolidBrush(SystemColors.GrayText);
			cp.fontText = (painter.Font != null) ? painter.Font : SystemInformation.MenuFont;
			cp.cmdStyle = showImages ? CommandStyles.None : CommandStyles.TextOnly;
			cp.imageGap = -1;

			IGraphicsEx gx = new GraphicsEx(g, false);

			try
			{
				for (int n = 0; n < items.Length; n++)
				{
					Rectangle r = itemRects[n];

					if (r.IsEmpty)
						continue;

					ICommand cmd = GetCommand(n);

					if (items[n] == -1)
					{
						painter.Paint(commands, gx, ref r, horizontal ? CommandPaintFlags.Horz : 0, null, HiliteFlags.Off, ref cp, -1, 0);
						continue;
					}

					HiliteFlags hilite = HiliteFlags.Off;

					// A checked button shows pressed; the painter draws no checked look of its own
					// outside lists.
					if (cmd.Enabled && (n == pressedItem || cmd.Checked))
						hilite = HiliteFlags.On | HiliteFlags.Pushed;
					else if (cmd.Enabled && n == hotItem)
						hilite = HiliteFlags.On;

					if (IsCombo(cmd))
					{
						Rectangle rPaint = ComboDrawHelper.DrawDropButton(g, r, cmd.Enabled);

						rPaint.Width--;
						rPaint.Inflate(-1, -1);
						painter.Paint(commands, gx, ref rPaint, CommandPaintFlags.NoSelector | CommandPaintFlags.NoListSel | CommandPaintFlags.ComboEdit | CommandPaintFlags.Combo, cmd, hilite, ref cp, cmd.SubCommands.SelectedIndex, 0);
						continue;
					}

					painter.Paint(commands, gx, ref r, GetFlags(cmd), cmd, hilite, ref cp, cmd.SubCommands.SelectedIndex, 0);
				}
			}
			finally
			{
				gx.Dispose();
				cp.Dispose();
			}
		}

		private CommandPaintFlags GetFlags(ICommand cmd)
		{
			CommandPaintFlags flags = CommandPaintFlags.Toolbar;

			if (horizontal)
				flags |= CommandPaintFlags.Horz;

			// Commands without an image show their text instead.
			if (!showImages || (cmd.Style & CommandStyles.TextOnly) != 0 || cmd.ImageIndex == -1)
				flags |= CommandPaintFlags.Text;

			if (!showImages)
				flags |= CommandPaintFlags.MenuBar | CommandPaintFlags.NoSelector;

			return flags;
		}

		#endregion

		#region Mouse

		public void OnMouseMove(MouseEventArgs e)
		{
			int item = HitTest(e.Location);

			if (item >= 0 && (items[item] == -1 || !GetCommand(item).Enabled))
				item = -1;

			if (item != hotItem)
			{
				hotItem = item;
				Invalidate();
			}
		}

		public void OnMouseLeave()
		{
			if (hotItem == -1 && pressedItem == -1)
				return;

			hotItem = pressedItem = -1;
			Invalidate();
		}

		/// <summary>
		/// Disabled commands take no press. A command with a drop-down opens its menu below (or
		/// beside) the item at once; other commands are raised when the button is released.
		/// </summary>
		public void OnMouseDown(MouseEventArgs e)
		{
			int item = HitTest(e.Location);

			if (e.Button != MouseButtons.Left || item < 0 || items[item] == -1)
				return;

			ICommand cmd = GetCommand(item);

			if (!cmd.Enabled)
				return;

			pressedItem = item;
			Invalidate();

			if (IsCombo(cmd) || HasDropDown(cmd))
			{
				Rectangle r = itemRects[item];
				Point pt = horizontal ? new Point(r.Left, r.Bottom) : new Point(r.Right, r.Top);

				try
				{
					commands.PushCommand(owner, item, cmd, pt, r, null, (CommandMenuFlags)0, null, null);
				}
				finally
				{
					pressedItem = -1;
					Invalidate();
				}
			}
		}

		public void OnMouseUp(MouseEventArgs e)
		{
			int item = pressedItem;

			if (item < 0)
				return;

			pressedItem = -1;
			Invalidate();

			if (HitTest(e.Location) == item)
				((CommandCollection)commands).RaiseCommand(owner, item, items[item], -1, -1, null);
		}

		#endregion

		private ICommand GetCommand(int index)
		{
			int id = items[index];

			return (id == -1 || commands == null) ? null : ((CommandCollection)commands)[id];
		}

		private static bool HasDropDown(ICommand cmd)
		{
			return cmd.HasMenuSubItems || !String.IsNullOrEmpty(cmd.ControlTypeName);
		}

		/// <summary>
		/// Owner-drawn virtual lists show as a combo with the selected entry.
		/// </summary>
		private static bool IsCombo(ICommand cmd)
		{
			return (cmd.Style & (CommandStyles.VirtualList | CommandStyles.OwnerDraw)) == (CommandStyles.VirtualList | CommandStyles.OwnerDraw)
				&& (cmd.Style & CommandStyles.ChildImage) == 0;
		}

		private void OnCommandsChanged(object sender, EventArgs e)
		{
			itemRects = null;
			Invalidate();
		}

		private void Invalidate()
		{
			if (owner != null && !bounds.IsEmpty)
				owner.Invalidate(bounds);
		}
	}
}
