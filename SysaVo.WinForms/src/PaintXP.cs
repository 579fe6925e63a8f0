/*
 * Paints toolbar buttons, menu entries, list rows and combo items with highlight gradients, icons
 * taken from one shared image strip, check and drop-down glyphs, separators and text. Measuring
 * goes through OnMeasureItem into MeasureItem, and drawing goes through OnDrawItem into Paint for
 * commands or DrawMenuItem for context menu items. Paint and DrawMenuItem fill the background,
 * draw the icon or invoke the owner-draw callback, add the selector arrow, then draw the text.
 * SetImage must run before icons are painted, because the icon cell size and the strip come from
 * it. GDI objects are created lazily and cached in fields, and Dispose releases the per-instance
 * ones.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace SysaVo.WinForms.Internal
{
	public sealed partial class PaintXP : ICommandPaint, IUIPaint, IMenuItemPaint
	{
		#region Fields

		/// <summary>
		/// Logical sizes; the constructor scales most of them to screen pixels with
		/// GraphicsEx.LogicalToScreen.
		/// </summary>
		private const int MENU_LEFT = 3;
		private const int GAP = 2;
		private const int SEPARATOR = 4;
		private const int DEFAULT_SIZE = 22;
		/// <summary>
		/// Width of the drop-down selector strip; it is used unscaled, both when narrowing
		/// rectangles and in SelectorBox.
		/// </summary>
		private const int SELECTOR = 11;

		private readonly int m_nGap;
		private readonly int m_nSep;
		/// <summary>
		/// Cache of ImageAttributes, indexed by the integer value of ImageVariant and filled on
		/// first use in PaintIcon.
		/// </summary>
		private readonly ImageAttributes[] m_ams;
		private readonly PaintMode m_styleGradient;
		private readonly int m_nMenuLeft;

		/// <summary>
		/// Button cell size. It starts as a DEFAULT_SIZE square and is recomputed from the icon
		/// size and gap in SetImage.
		/// </summary>
		private int m_nWidth;
		private int m_nHeight;
		/// <summary>
		/// Width of the icon column in lists: the button width plus 2 pixels.
		/// </summary>
		private int m_nFullWidth;
		/// <summary>
		/// Size of one icon cell in the strip; icon n starts at source x = n * m_nWidthIcon.
		/// </summary>
		private int m_nWidthIcon;
		private int m_nHeightIcon;

		/// <summary>
		/// Overlay bitmap drawn on top of faded icons; it is built lazily in PaintIcon and dropped
		/// whenever the strip changes.
		/// </summary>
		private Bitmap m_imageAccel;
		private Image m_img;
		internal Bitmap checkBitmap;

		private Font m_fontOverride;
		private CommandPaintStyle m_style;

		private Brush m_brushSel;
		private Brush m_brushButton;
		private Brush m_brushBack;

		private Color m_colorBack;
		private Color m_colorHilite0;
		private Color m_colorHilite1;
		private Color m_colorHilite2;
		private Color m_colorDown0;
		private Color m_colorDown1;
		private Color m_colorDown2;
		private Color m_colorDirty0;
		private Color m_colorDirty1;
		private Color m_colorDirty2;
		private Color m_colorMenuBarTitle;

		private Pen m_pen;
		private bool m_bSynced;

		/// <summary>
		/// The string formats are static, so they are shared by every instance and created on first
		/// use.
		/// </summary>
		private static StringFormat m_sf;
		private static StringFormat m_sf_vert;
		private static StringFormat m_sfText;
		/// <summary>
		/// Shared paint state passed to Paint and DrawMenuItem; OnDrawItem syncs system colors when
		/// its background brush is still null.
		/// </summary>
		private static CommandPaint m_cpx;
		private static int m_nMenuExtra;
		internal static ICommandUI commandUi;

		#endregion Fields

		#region Constructor

		/// <summary>
		/// Scales the gaps to screen pixels and starts with a square default cell until SetImage
		/// supplies real icon dimensions.
		/// </summary>
		public PaintXP()
		{
			m_nMenuLeft = GraphicsEx.LogicalToScreen(MENU_LEFT);
			m_nGap = GraphicsEx.LogicalToScreen(GAP);
			m_nSep = GraphicsEx.LogicalToScreen(SEPARATOR);

			m_nWidth = m_nHeight = GraphicsEx.LogicalToScreen(DEFAULT_SIZE);

			m_nFullWidth = (m_nWidth + 2);

			m_ams = new ImageAttributes[3];

			m_style = CommandPaintStyle.Faded;

			m_styleGradient = PaintMode.Gradient;
		}

		#endregion Constructor

		#region Public Methods

		/// <summary>
		/// Releases the accelerator overlay, the check glyph bitmap and the cached attributes,
		/// brushes and pen; the static string formats are not touched here.
		/// </summary>
		public void Dispose()
		{
			this.DropAccel();

			if (checkBitmap != null)
			{
				checkBitmap.Dispose();
				checkBitmap = null;
			}

			this.DropPaint();
		}

		void DropAccel()
		{
			if (m_imageAccel != null)
			{
				m_imageAccel.Dispose();
				m_imageAccel = null;
			}
		}

		/// <summary>
		/// Disposes each cached ImageAttributes and nulls its slot, so PaintIcon rebuilds it if
		/// painting continues.
		/// </summary>
		void DropPaint()
		{
			for (int i = 0; i < 3; i++)
			{
				if (m_ams[i] != null)
				{
					m_ams[i].Dispose();
					m_ams[i] = null;
				}
			}

			if (m_brushSel != null)
			{
				m_brushSel.Dispose();
			}

			if (m_brushButton != null)
			{
				m_brushButton.Dispose();
			}

			if (m_brushBack != null)
			{
				m_brushBack.Dispose();
			}

			if (m_pen != null)
			{
				m_pen.Dispose();
			}
		}

		Font ICommandPaint.Font
		{
			get
			{
				return m_fontOverride;
			}

			set
			{
				m_fontOverride = value;
			}
		}

		CommandPaintStyle ICommandPaint.Style
		{
			get
			{
				return m_style;
			}

			set
			{
				m_style = value;
			}
		}

		/// <summary>
		/// Paints one icon cell. A highlighted or checked cell gets the highlight background, and
		/// an Off cell is repainted with the normal background. Then the icon from strip index
		/// nImage is drawn, greyed when disabled, followed by a selector arrow for selector-list
		/// commands. An nImage of -1 paints the background only.
		/// </summary>
		void IUIPaint.PaintImage(IGraphicsEx gx, int nImage, HiliteFlags hiliteFlags, CommandStates states, ref Rectangle rFrame, ref CommandPaint cmdPaint)
		{
			bool hilite	= ((hiliteFlags & HiliteFlags.On) != 0);
			bool pushed	= ((hiliteFlags & HiliteFlags.Pushed) != 0);
			bool check	= ((states & CommandStates.Checked) != 0);
			bool disabled	= ((states & CommandStates.Disabled) != 0);

			if (hilite || check)
			{
				if (!m_bSynced)
				{
					this.SyncSystem(false, CommandStyles.None);
				}

				this.PaintBackground(gx, new Rectangle(rFrame.X, rFrame.Y, rFrame.Width, rFrame.Height), hilite, pushed, false, false);
			}
			else if ((hiliteFlags & HiliteFlags.Off) != 0)
			{
				// The frame is grown by one pixel only for the background call and then shrunk
				// again, because rFrame is passed by ref and the caller sees its final value.
				rFrame.Width += 1;
				rFrame.Height += 1;

				cmdPaint.DrawBackground(gx, rFrame);

				rFrame.Width -= 1;
				rFrame.Height -= 1;
			}

			if (nImage == -1)
			{
				return;
			}

			// A negative imageGap in cmdPaint means the default scaled gap is used.
			int nGap = cmdPaint.imageGap;

			if (nGap < 0)
			{
				nGap = m_nGap;
			}

			Rectangle r = new Rectangle(rFrame.X + nGap + 1, rFrame.Y + nGap + 1, m_nWidthIcon, m_nHeightIcon);
			int nx = nImage * m_nWidthIcon;

			ImageVariant variant;

			if (disabled)
			{
				variant = ImageVariant.Grayscale;
			}
			else
			{
				variant = ImageVariant.Normal;
			}

			this.PaintIcon(gx, ref r, nx, variant);

			if ((states & CommandStates.SelectorList) != 0)
			{
				this.PaintSelector(gx, rFrame, hilite, disabled);
			}
		}

		/// <summary>
		/// A negative nExtra keeps the default gap; otherwise nExtra is scaled as a logical gap
		/// around the icon.
		/// </summary>
		Size IUIPaint.CalcSize(int nExtra)
		{
			int n = (nExtra < 0 ? m_nGap : GraphicsEx.LogicalToScreen(nExtra));

			return this.CalcSizeGap(n);
		}

		/// <summary>
		/// The size is the scaled icon size plus the gap on both sides plus a 2 pixel border. For
		/// example, if the scaled icon is 16 and the gap is 2, the size is 16 + 4 + 2 = 22.
		/// </summary>
		Size CalcSizeGap(int nGap)
		{
			return new Size(GraphicsEx.LogicalToScreen(m_nWidthIcon) + 2 * nGap + 2, GraphicsEx.LogicalToScreen(m_nHeightIcon) + 2 * nGap + 2);
		}

		/// <summary>
		/// Installs the icon strip and cell size and then recomputes the button cell. With a 22
		/// pixel cell, m_nFullWidth becomes 24. The overlay is dropped because it was rendered from
		/// the previous strip.
		/// </summary>
		public void SetImage(Image img, int wImg, int hImg)
		{
			m_img = img;
			m_nWidthIcon = wImg;
			m_nHeightIcon = hImg;

			Size size = this.CalcSizeGap(m_nGap);

			m_nWidth = size.Width;
			m_nHeight = size.Height;

			m_nFullWidth = m_nWidth + 2;

			this.DropAccel();
		}

		/// <summary>
		/// A null command measures as a separator, a square of 3 logical pixels. A checked command
		/// with alternate text is measured using that text, so the item fits whichever label is
		/// shown.
		/// </summary>
		public void OnMeasureItem(ICommandCollection cmds, MeasureItemCmdEventArgs e, CommandPaintFlags flags, ICommand cmd, int nCmd)
		{
			if (cmd == null)
			{
				int n;

				e.ItemHeight = n = GraphicsEx.LogicalToScreen(3);
				e.ItemWidth = n;

				return;
			}

			CommandStyles uStyle = cmd.Style;
			string strText = cmd.Text;

			if (cmd.Checked && !string.IsNullOrEmpty(cmd.AlternateText))
			{
				strText = cmd.AlternateText;
			}

			this.MeasureItem(cmds, e, flags, uStyle, strText);
		}

		/// <summary>
		/// Menu items measure with no command style. When a right image is shown, the whole width
		/// of the strip plus the menu inset is added to the text width.
		/// </summary>
		public void OnMeasureItem(MeasureItemCmdEventArgs e, CommandPaintFlags flags, IContextMenuItem menuItem)
		{
			CommandStyles uStyle = CommandStyles.None;
			string strText = menuItem.Text;

			this.MeasureItem((ICommandCollection)null, e, flags, uStyle, strText);

			if (menuItem.RightImageStrip != null && menuItem.RightImageMode != MenuItemRightImageMode.None)
			{
				e.ItemWidth += menuItem.RightImageStrip.Width + m_nMenuLeft;
			}
		}

		/// <summary>
		/// The incoming hiliteFlags is replaced. A selected or highlighted item becomes On, except
		/// a selected item in a list, which becomes Selected. Anything else is Off. Non-combo items
		/// lose one pixel of width before DrawMenuItem paints them.
		/// </summary>
		public void OnDrawItem(DrawItemCmdEventArgs e, CommandPaintFlags flags, HiliteFlags hiliteFlags, IContextMenuItem menuItem)
		{
			Rectangle r = e.Bounds;

			if ((e.State & DrawItemCmdState.Selected) != 0 || (e.State & DrawItemCmdState.Highlighted) != 0)
			{
				if ((flags & CommandPaintFlags.List) == 0)
				{
					hiliteFlags = HiliteFlags.On;
				}
				else if ((e.State & DrawItemCmdState.Selected) != 0)
				{
					hiliteFlags = HiliteFlags.Selected;
				}
				else
				{
					hiliteFlags = HiliteFlags.On;
				}
			}
			else
			{
				hiliteFlags = HiliteFlags.Off;
			}

			if ((flags & CommandPaintFlags.Combo) == 0)
			{
				r.Width -= 1;
			}

			if (m_cpx.brushBack == null)
			{
				this.SyncSystem(true, CommandStyles.None);
			}

			// The wrapper is disposed in finally so it is released even if painting throws.
			IGraphicsEx gx = new GraphicsEx(e.Graphics, false);

			try
			{
				this.DrawMenuItem(e, gx, ref r, flags, menuItem, hiliteFlags, m_cpx);
			}
			finally
			{
				gx.Dispose();
			}
		}

		public bool InsideRightIcon(IContextMenuItem item, Point location)
		{
			return this.GetRightIconBounds(item).Contains(location);
		}

		/// <summary>
		/// Same highlight mapping and width adjustment as the menu-item overload, followed by the
		/// full command painter with the shared m_cpx state.
		/// </summary>
		public void OnDrawItem(ICommandCollection cmds, DrawItemCmdEventArgs e, CommandPaintFlags flags, ICommand cmd, int nCmd)
		{
			Rectangle r = e.Bounds;
			HiliteFlags hiliteFlags;

			if ((e.State & DrawItemCmdState.Selected) != 0 || (e.State & DrawItemCmdState.Highlighted) != 0)
			{
				if ((flags & CommandPaintFlags.List) == 0)
				{
					hiliteFlags = HiliteFlags.On;
				}
				else if ((e.State & DrawItemCmdState.Selected) != 0)
				{
					hiliteFlags = HiliteFlags.Selected;
				}
				else
				{
					hiliteFlags = HiliteFlags.On;
				}
			}
			else
			{
				hiliteFlags = HiliteFlags.Off;
			}

			if ((flags & CommandPaintFlags.Combo) == 0)
			{
				r.Width -= 1;
			}

			if (m_cpx.brushBack == null)
			{
				this.SyncSystem(true, CommandStyles.None);
			}

			IGraphicsEx gx = new GraphicsEx(e.Graphics, false);

			try
			{
				this.Paint(cmds, gx, ref r, flags, cmd, hiliteFlags, ref m_cpx, nCmd, 0);
			}
			finally
			{
				gx.Dispose();
			}
		}

		/// <summary>
		/// Text start offset for list rows: the icon column plus half an icon. For example, 24 + 16
		/// / 2 = 32.
		/// </summary>
		public int ListGapText
		{
			get
			{
				return m_nFullWidth + m_nWidthIcon / 2;
			}
		}

		public Size SizeFull
		{
			get
			{
				return new Size(m_nWidth, m_nHeight);
			}
		}

		public Size SizeGap
		{
			get
			{
				return new Size(m_nGap, m_nGap);
			}
		}

		public int SeparatorGap
		{
			get
			{
				return m_nSep;
			}
		}

		public int SelectorBox
		{
			get
			{
				return SELECTOR;
			}
		}

		#endregion Public Methods

		#region Misc Methods

		/// <summary>
		/// A check counts only when the command is checked and the NoCheck flag is absent.
		/// </summary>
		bool CommandChecked(CommandStates uCommandState, CommandPaintFlags flags)
		{
			return (uCommandState & CommandStates.Checked) != 0 && (flags & CommandPaintFlags.NoCheck) == 0;
		}

		/// <summary>
		/// Disabled either by the command state or forced by the ForceDisabled paint flag.
		/// </summary>
		bool CommandDisabled(CommandStates uCommandState, CommandPaintFlags flags)
		{
			return (uCommandState & CommandStates.Disabled) != 0
				|| (flags & CommandPaintFlags.ForceDisabled) != 0;
		}

		/// <summary>
		/// Focus is drawn for On or Selected highlights, but never for a disabled command.
		/// </summary>
		bool FocusRectange(HiliteFlags hiliteFlags, CommandStates states, CommandPaintFlags flags)
		{
			return ((hiliteFlags & HiliteFlags.On) != 0 || (hiliteFlags & HiliteFlags.Selected) != 0)
				&& !this.CommandDisabled(states, flags);
		}

		bool PushedStyle(HiliteFlags hiliteFlags)
		{
			return (hiliteFlags & HiliteFlags.Pushed) != 0;
		}

		/// <summary>
		/// A selector arrow appears for commands with a control type name or with submenu items,
		/// unless NoSelector is set.
		/// </summary>
		bool Selector(string strControlType, CommandPaintFlags flags, bool fParentMenu)
		{
			return (!string.IsNullOrEmpty(strControlType) || fParentMenu)
				&& (flags & CommandPaintFlags.NoSelector) == 0;
		}

		bool Hilited(HiliteFlags hiliteFlags)
		{
			return (hiliteFlags & HiliteFlags.Selected) != 0;
		}

		bool IsList(CommandPaintFlags flags)
		{
			return (flags & CommandPaintFlags.List) != 0;
		}

		bool IsCombo(CommandPaintFlags flags)
		{
			return (flags & CommandPaintFlags.Combo) != 0;
		}

		bool IsEdit(CommandPaintFlags flags)
		{
			return (flags & CommandPaintFlags.ComboEdit) != 0;
		}

		/// <summary>
		/// True only when Disabled is set without MenuTitle. Disabled together with MenuTitle gives
		/// false, so menu titles keep the normal text brush.
		/// </summary>
		bool Disabled(CommandStates uCommandState)
		{
			return (uCommandState & (CommandStates.Disabled | CommandStates.MenuTitle)) == CommandStates.Disabled;
		}

		#endregion Misc Methods

		#region Paint (Second Chance Owner Draw -- flags determine actual look)

		/// <summary>
		/// Main command painter. It fills the icon column, handles separators, paints the
		/// background, then draws either the owner-draw content or the icon plus selector, and
		/// finally the text and any interactive overlay. Drawing order matters because each later
		/// step paints over the earlier ones.
		/// </summary>
		public void Paint(ICommandCollection cmds, IGraphicsEx gx, ref Rectangle r, CommandPaintFlags flags, ICommand cmd, HiliteFlags hiliteFlags, ref CommandPaint cmdPaint, int nCmd, int nExtra)
		{
			int nx = r.X;
			int ny = r.Y;
			int nWidth = r.Width;
			int nHeight = r.Height;

			// List rows outside a menu bar get the icon column filled first. With MenuFixes the
			// rectangle shifts 4 pixels left and the whole row is filled, one pixel wider.
			if (this.IsList(flags) && (flags & CommandPaintFlags.MenuBar) == 0)
			{
				int nBack = m_nFullWidth;

				if ((flags & CommandPaintFlags.MenuFixes) != 0)
				{
					nx -= 4;
					nWidth += 4;
					nBack = nWidth + 1;
				}

				gx.PaintRectangle(cmdPaint.brushBack, (Pen)null, nx, ny, nBack, nHeight);
			}

			// A null command stands for a separator.
			if (cmd == null)
			{
				this.PaintSeparator(gx, ref r, flags, ref cmdPaint, nx, ny);
				return;
			}

			// Non-combo items keep a 2 pixel margin at the bottom.
			if (!this.IsCombo(flags))
			{
				nHeight -= 2;
			}

			CommandStyles uStyle = cmd.Style;
			CommandStates uCommandState = cmd.State;

			ISubCommandList collSub = cmd.SubCommands;
			bool fParentMenu = cmd.HasMenuSubItems;

			string strControlType = cmd.ControlTypeName;

			bool fSelector = this.Selector(strControlType, flags, fParentMenu);

			bool fDisabled = this.CommandDisabled(uCommandState, flags);

			bool bText = ((flags & CommandPaintFlags.Text) != 0);

			this.PaintBackground(gx, ref r, hiliteFlags, flags, uCommandState, ref cmdPaint, nx, ny, nWidth, nHeight);

			// TextOnly from either the paint state or the command skips image and owner-draw
			// painting entirely.
			if ((((int)cmdPaint.cmdStyle | (int)cmd.Style) & (int)CommandStyles.TextOnly) != 0)
			{
				bText = true;
			}
			else
			{
				if ((uStyle & CommandStyles.OwnerDraw) != 0 || (flags & CommandPaintFlags.ForceOwnerDraw) != 0)
				{
					int id = nCmd;

					DrawItemCmdState s = this.CommandState(flags, hiliteFlags, uCommandState);

					// For ChildImage the value stored at the sub-list's selected index is used.
					// For a virtual list in an edit combo, the selected index itself is used
					// unless NoListSel is set.
					if ((uStyle & CommandStyles.ChildImage) != 0)
					{
						id = collSub[collSub.SelectedIndex];
					}
					else if ((uStyle & CommandStyles.VirtualList) != 0 && this.IsEdit(flags))
					{
						if ((flags & CommandPaintFlags.NoListSel) == 0)
						{
							id = collSub.SelectedIndex;
						}

						s |= DrawItemCmdState.ComboBoxEdit;
					}

					if (fDisabled)
					{
						s |= DrawItemCmdState.Disabled;
					}

					// The selector strip is removed from the width only for the owner-draw
					// callback, then restored, so later steps use the full rectangle.
					if (fSelector)
					{
						nWidth -= SELECTOR;
					}

					cmds.OnDrawItem(gx.Graphics, cmdPaint.fontText, cmd.ID, id, nx, ny, nWidth, nHeight, s, nExtra);

					if (fSelector)
					{
						nWidth += SELECTOR;
					}
				}

				this.PaintItem(gx, flags, uCommandState, new Point(nx, ny), cmd.Style, ref bText, cmd.ImageIndex);

				if (fSelector)
				{
					this.PaintSelector(gx, new Rectangle(nx, ny, nWidth, nHeight), this.FocusRectange(hiliteFlags, uCommandState, flags), fDisabled);
				}
			}

			if (bText)
			{
				string strText;

				// Alternate text replaces the label only when the check is actually shown.
				if (this.CommandChecked(uCommandState, flags) && !string.IsNullOrEmpty(cmd.AlternateText))
				{
					strText = cmd.AlternateText;
				}
				else
				{
					strText = cmd.Text;
				}

				if (this.IsList(flags))
				{
					this.PaintListText(gx, r, flags, cmd.State, cmdPaint, new Point(nx, ny), strText);
				}
				else
				{
					this.PaintItemText(gx, r, flags, hiliteFlags, cmdPaint, new Rectangle(nx, ny, nWidth, nHeight), uCommandState, fParentMenu, strControlType, strText);
				}
			}

			this.PaintInteractive(cmds, gx, cmd, r);
		}

		/// <summary>
		/// Context menu counterpart of Paint. The state is fixed to Dirty, plus MenuTitle when the
		/// Title flag is set, and the style is None, so owner drawing never happens here. A
		/// right-side image is added afterwards.
		/// </summary>
		void DrawMenuItem(DrawItemCmdEventArgs e, IGraphicsEx gx, ref Rectangle r, CommandPaintFlags flags, IContextMenuItem menuItem, HiliteFlags hiliteFlags, CommandPaint cmdPaint)
		{
			int nx = r.X;
			int ny = r.Y;
			int nWidth = r.Width;
			int nHeight = r.Height;

			if (this.IsList(flags) && (flags & CommandPaintFlags.MenuBar) == 0)
			{
				int nBack = m_nFullWidth;

				if ((flags & CommandPaintFlags.MenuFixes) != 0)
				{
					nx -= 4;
					nWidth += 4;
					nBack = nWidth + 1;
				}

				gx.PaintRectangle(cmdPaint.brushBack, (Pen)null, nx, ny, nBack, nHeight);
			}

			if (menuItem == null)
			{
				this.PaintSeparator(gx, ref r, flags, ref cmdPaint, nx, ny);
				return;
			}

			if (!this.IsCombo(flags))
			{
				nHeight -= 2;
			}

			CommandStyles uStyle = CommandStyles.None;
			CommandStates uCommandState = CommandStates.Dirty;

			if ((flags & CommandPaintFlags.Title) != 0)
			{
				uCommandState |= CommandStates.MenuTitle;
			}

			bool fParentMenu = false;
			string strControlType = menuItem.ControlTypeName;

			bool fSelector = this.Selector(strControlType, flags, fParentMenu);

			bool fDisabled = this.CommandDisabled(uCommandState, flags);

			bool bText = ((flags & CommandPaintFlags.Text) != 0);

			this.PaintBackground(gx, ref r, hiliteFlags, flags, uCommandState, ref cmdPaint, nx, ny, nWidth, nHeight);

			if ((((int)cmdPaint.cmdStyle | (int)uStyle) & (int)CommandStyles.TextOnly) != 0)
			{
				bText = true;
			}
			else
			{
				this.PaintItem(gx, flags, uCommandState, new Point(nx, ny), uStyle, ref bText, menuItem.ImageIndex);

				if (fSelector)
				{
					this.PaintSelector(gx, new Rectangle(nx, ny, nWidth, nHeight), this.FocusRectange(hiliteFlags, uCommandState, flags), fDisabled);
				}
			}

			if (bText)
			{
				string strText = menuItem.Text;

				if (this.IsList(flags))
				{
					this.PaintListText(gx, r, flags, uCommandState, cmdPaint, new Point(nx, ny), strText);
				}
				else
				{
					this.PaintItemText(gx, r, flags, hiliteFlags, cmdPaint, new Rectangle(nx, ny, nWidth, nHeight), uCommandState, fParentMenu, strControlType, strText);
				}
			}

			// The right image is drawn only in Always mode, with a strip present, while the item
			// is highlighted.
			if (menuItem.RightImageMode != MenuItemRightImageMode.Always || menuItem.RightImageStrip == null || (e.State & DrawItemCmdState.Highlighted) == 0)
			{
				return;
			}

			Rectangle rImage = this.GetRightIconBounds(menuItem);
			int sx = 0;
			int sy = 0;
			Image img = menuItem.RightImageStrip;
			Size size = menuItem.RightImageSize;
			MouseButtons buttons = Control.MouseButtons;

			// The strip holds frames side by side. The second frame, at source x equal to one
			// frame width, is used while the cursor is over the icon and any mouse button is down.
			if (this.InsideRightIcon(menuItem, menuItem.Menu.PointToClient(Control.MousePosition)) && buttons != MouseButtons.None)
			{
				sx = size.Width;
			}

			gx.DrawImage(img, rImage, sx, sy, size.Width, size.Height, GraphicsUnit.Pixel, (ImageAttributes)null);
		}

		/// <summary>
		/// Right-aligns the image inside the item, inset by the menu margin, and centers it
		/// vertically. For an item at (0, 40) sized 200 by 22 with a 16 by 16 image and a margin of
		/// 3, the result is (181, 43).
		/// </summary>
		Rectangle GetRightIconBounds(IContextMenuItem item)
		{
			Size size = item.RightImageSize;

			int x = item.Width - size.Width + item.Location.X - m_nMenuLeft;
			int y = (item.Height - size.Height) / 2 + item.Location.Y;

			return new Rectangle(new Point(x, y), size);
		}

		/// <summary>
		/// Text items get the cell height plus 1 and a width equal to the start offset plus the
		/// measured text width, truncated to an integer. Non-text items take the button size, or
		/// for owner-draw, whatever the command collection writes into e.
		/// </summary>
		void MeasureItem(ICommandCollection cmds, MeasureItemCmdEventArgs e, CommandPaintFlags flags, CommandStyles uStyle, string strText)
		{
			e.Font = (m_fontOverride != null ? m_fontOverride : commandUi.MenuFont);

			if ((flags & CommandPaintFlags.Text) != 0)
			{
				e.ItemHeight = m_nHeight + 1;

				if ((flags & CommandPaintFlags.MenuBar) == 0)
				{
					e.ItemWidth = m_nFullWidth;
				}
				else
				{
					// Menu bar items start from the list text offset plus 12 logical pixels.
					e.ItemWidth = this.ListGapText;
					e.ItemWidth += GraphicsEx.LogicalToScreen(12);
				}

				e.ItemWidth += (int)e.Graphics.MeasureString(strText, e.Font).Width;

				return;
			}

			Size size;

			if ((uStyle & CommandStyles.OwnerDraw) == 0)
			{
				size = new Size(m_nWidth, m_nHeight);
			}
			else
			{
				if (cmds != null)
				{
					// With no collection the owner-draw size is left as e already holds it.
					cmds.OnMeasureItem(e);
				}

				size = new Size(e.ItemWidth, e.ItemHeight);
			}

			e.ItemWidth = size.Width - m_nMenuExtra - 4;
			e.ItemHeight = size.Height;
		}

		/// <summary>
		/// Translates the focus decision and the toolbar flag into the state bits passed to
		/// owner-draw callbacks.
		/// </summary>
		DrawItemCmdState CommandState(CommandPaintFlags flags, HiliteFlags hiliteFlags, CommandStates uCommandState)
		{
			DrawItemCmdState s = DrawItemCmdState.Default;

			if (this.FocusRectange(hiliteFlags, uCommandState, flags))
			{
				s |= DrawItemCmdState.Selected;
			}

			if ((flags & CommandPaintFlags.Toolbar) != 0)
			{
				s |= DrawItemCmdState.Toolbar;
			}

			return s;
		}

		/// <summary>
		/// Draws the label centered in r, using the vertical-direction format when the Horz flag is
		/// absent. When a selector is present, the text area loses the selector width before
		/// drawing, and the arrow is painted afterwards over the full item rectangle.
		/// </summary>
		void PaintItemText(IGraphicsEx g, Rectangle r, CommandPaintFlags flags, HiliteFlags hiliteFlags, CommandPaint cmdPaint, Rectangle rItem, CommandStates uCommandState, bool fParentMenu, string strControlType, string strText)
		{
			bool bDisabled = this.Disabled(uCommandState);

			if (m_sf == null)
			{
				m_sf = new StringFormat();
				m_sf.LineAlignment = StringAlignment.Center;

				m_sf.Alignment = StringAlignment.Center;
				// Show makes an ampersand in the text underline the following character instead of
				// being printed.
				m_sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;

				m_sf_vert = new StringFormat(m_sf);
				m_sf_vert.FormatFlags |= StringFormatFlags.DirectionVertical;
			}

			if (this.Selector(strControlType, flags, fParentMenu))
			{
				r.Width -= SELECTOR;
			}

			g.DrawString(strText, cmdPaint.fontText, bDisabled ? cmdPaint.brushTextDisabled : cmdPaint.brushText, (RectangleF)r, (flags & CommandPaintFlags.Horz) != 0 ? m_sf : m_sf_vert);

			if (this.Selector(strControlType, flags, fParentMenu))
			{
				this.PaintSelector(g, rItem, this.FocusRectange(hiliteFlags, uCommandState, flags), this.CommandDisabled(uCommandState, flags));
			}
		}

		/// <summary>
		/// Draws a list row label left-aligned at an x offset chosen by row kind, vertically
		/// centered on the middle of r. Menu titles use a temporary bold copy of the font, which is
		/// disposed after drawing.
		/// </summary>
		void PaintListText(IGraphicsEx gx, Rectangle r, CommandPaintFlags flags, CommandStates uCommandState, CommandPaint cmdPaint, Point pt, string strText)
		{
			if (m_sfText == null)
			{
				m_sfText = new StringFormat();
				m_sfText.LineAlignment = StringAlignment.Center;
				m_sfText.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
			}

			int x;

			if (this.IsCombo(flags))
			{
				if (this.IsEdit(flags))
				{
					x = 20;
				}
				else
				{
					x = 21;
				}
			}
			else if ((flags & CommandPaintFlags.MenuBar) != 0)
			{
				x = cmdPaint.xGapText;
			}
			else
			{
				x = m_nFullWidth;
			}

			// IndentText adds 12 pixels to whichever offset was chosen.
			if ((flags & CommandPaintFlags.IndentText) != 0)
			{
				x += 12;
			}

			Font font = cmdPaint.fontText;

			if ((uCommandState & CommandStates.MenuTitle) != 0)
			{
				font = new Font(font, FontStyle.Bold);
			}

			Brush br = this.Disabled(uCommandState) ? cmdPaint.brushTextDisabled : cmdPaint.brushText;

			gx.DrawString(strText, font, br, pt.X + x, pt.Y + r.Height / 2, m_sfText);

			if ((uCommandState & CommandStates.MenuTitle) != 0)
			{
				font.Dispose();
			}
		}

		/// <summary>
		/// Background for one item. A focused or checked item gets highlight rectangles. A checked
		/// list row gets the highlight plus, when no text is shown, a square check box no wider
		/// than the row height. An Off item is repainted with the normal background, leaving out
		/// the icon column in lists.
		/// </summary>
		void PaintBackground(IGraphicsEx gx, ref Rectangle r, HiliteFlags hiliteFlags, CommandPaintFlags flags, CommandStates uCommandState, ref CommandPaint cmdPaint, int nx, int ny, int nWidth, int nHeight)
		{
			bool fChecked = this.CommandChecked(uCommandState, flags);
			bool fFocus = this.FocusRectange(hiliteFlags, uCommandState, flags);
			bool fList = this.IsList(flags);
			bool fCombo = this.IsCombo(flags);
			bool fHilited = this.Hilited(hiliteFlags);
			bool bText = ((flags & CommandPaintFlags.Text) != 0);
			bool fPushed = this.PushedStyle(hiliteFlags);

			if (fFocus || fChecked)
			{
				// Brushes are synced from system colors lazily, the first time a highlight is
				// needed.
				if (m_brushButton == null)
				{
					this.SyncSystem(false, CommandStyles.None);
				}

				if (fChecked && fList)
				{
					if (fFocus)
					{
						this.PaintBackground(gx, new Rectangle(nx + 1, ny, nWidth - 3, nHeight), true, false, fCombo, fHilited);
					}

					if (!bText)
					{
						this.PaintBackground(gx, new Rectangle(nx, ny, Math.Min(nWidth, nHeight), nHeight), fFocus, false, fCombo, false);
					}

					return;
				}

				if (fFocus)
				{
					cmdPaint.DrawBackground(gx, r);
					// The highlight is inset 1 pixel on the left and narrowed by 3, after the area
					// has been cleared with the normal background.
					this.PaintBackground(gx, new Rectangle(nx + 1, ny, nWidth - 3, nHeight), fFocus, fPushed, fCombo, fHilited);
				}
			}
			else if ((hiliteFlags & HiliteFlags.Off) != 0)
			{
				// The background is widened by 1 to cover the pixel removed earlier. For example,
				// with a column of 24 and a row width of 100, the list background starts 24 pixels
				// in and is 77 pixels wide.
				Rectangle rc = new Rectangle(nx, ny, r.Width + 1, r.Height);

				if (fList)
				{
					rc.X += m_nFullWidth;
					rc.Width -= m_nFullWidth;
				}

				cmdPaint.DrawBackground(gx, rc);
			}
		}

		/// <summary>
		/// Draws the icon for nImage, greyed when disabled. With no image (or NoImage), a checked
		/// list row gets a check glyph in the icon cell, and a non-owner-draw item switches bText
		/// on so its label appears instead.
		/// </summary>
		void PaintItem(IGraphicsEx gx, CommandPaintFlags flags, CommandStates uCommandState, Point pt, CommandStyles uStyle, ref bool bText, int nImage)
		{
			if ((flags & CommandPaintFlags.NoImage) != 0)
			{
				nImage = -1;
			}

			if (nImage == -1)
			{
				if (this.IsList(flags) && this.CommandChecked(uCommandState, flags))
				{
					this.PaintCheck(gx, CheckGlyphs.Check, new Rectangle(pt.X, pt.Y, m_nWidth, m_nHeight), this.CommandDisabled(uCommandState, flags));
				}

				if ((uStyle & CommandStyles.OwnerDraw) == 0)
				{
					bText = true;
				}

				return;
			}

			int nx = nImage * m_nWidthIcon;
			int xOffset;
			int yOffset;

			// Normal items inset the icon by gap plus 1. Combo items use a 1 pixel (edit) or 3
			// pixel horizontal inset and no vertical one.
			if (!this.IsCombo(flags))
			{
				xOffset = m_nGap + 1;
				yOffset = m_nGap + 1;
			}
			else
			{
				xOffset = (this.IsEdit(flags) ? 1 : 3);
				yOffset = 0;
			}

			Rectangle rImage = new Rectangle(pt.X + xOffset, pt.Y + yOffset, m_nWidthIcon, m_nHeightIcon);

			ImageVariant variant;

			if (this.CommandDisabled(uCommandState, flags))
			{
				variant = ImageVariant.Grayscale;
			}
			else
			{
				variant = ImageVariant.Normal;
			}

			this.PaintIcon(gx, ref rImage, nx, variant);
		}

		/// <summary>
		/// Creates the separator pens on first use and stores them in cmdPaint; the light pen
		/// exists only in the non-flat style. List separators are drawn only for text rows, from
		/// the text offset to the right edge.
		/// </summary>
		void PaintSeparator(IGraphicsEx gx, ref Rectangle r, CommandPaintFlags flags, ref CommandPaint cmdPaint, int nx, int ny)
		{
			if (cmdPaint.penSeparatorDark == null)
			{
				if (m_styleGradient != PaintMode.Flat)
				{
					cmdPaint.penSeparatorDark = new Pen(ProfessionalColors.SeparatorDark);
					cmdPaint.penSeparatorLight = new Pen(ProfessionalColors.SeparatorLight);
				}
				else
				{
					cmdPaint.penSeparatorDark = new Pen(SystemColors.ControlDark);
				}
			}

			if (this.IsList(flags))
			{
				if ((flags & CommandPaintFlags.Text) != 0)
				{
					gx.DrawLine(cmdPaint.penSeparatorDark, nx + cmdPaint.xGapText, ny, r.Right, ny);
				}

				return;
			}

			if ((flags & CommandPaintFlags.Horz) != 0)
			{
				// Horizontal bars get a vertical line centered in the separator gap, inset 3
				// pixels at the top and 5 pixels from the cell height.
				int x = nx + m_nSep / 2;

				this.PaintSeparatorLine(gx, x, ny + 3, x, ny + m_nHeight - 5, ref cmdPaint);
			}
			else
			{
				int y = ny + m_nSep / 2;

				this.PaintSeparatorLine(gx, nx, y, nx + m_nWidth, y, ref cmdPaint);
			}
		}

		/// <summary>
		/// In gradient mode a light line is added one pixel right and down from the dark one.
		/// </summary>
		void PaintSeparatorLine(IGraphicsEx gx, int x1, int y1, int x2, int y2, ref CommandPaint cmdPaint)
		{
			gx.DrawLine(cmdPaint.penSeparatorDark, x1, y1, x2, y2);

			if (m_styleGradient == PaintMode.Gradient)
			{
				x1++;
				x2++;
				y1++;
				y2++;

				gx.DrawLine(cmdPaint.penSeparatorLight, x1, y1, x2, y2);
			}
		}

		/// <summary>
		/// Only interactive collections get this pass. It renders the toolbar command, overlays a
		/// transparent rectangle, then clears the current object.
		/// </summary>
		void PaintInteractive(ICommandCollection cmds, IGraphicsEx gx, ICommand cmd, Rectangle r)
		{
			if (!cmds.Interactive)
			{
				return;
			}

			gx.RenderToolBarCommand(cmd.ID, null, r);
			gx.PaintRectangle(Brushes.Transparent, (Pen)null, r);
			gx.CurrentObject = null;
		}

		/// <summary>
		/// Draws the drop-down glyph in a SELECTOR-wide strip at the right edge of r. When hilite
		/// is set, a vertical line marks the strip's left edge.
		/// </summary>
		void PaintSelector(IGraphicsEx gx, Rectangle r, bool hilite, bool disabled)
		{
			int x = r.X + r.Width - SELECTOR;

			this.PaintCheck(gx, CheckGlyphs.DropDown, new Rectangle(x, r.Y, SELECTOR, r.Height), disabled);

			if (hilite)
			{
				gx.DrawLine(m_pen, x, r.Y, x, r.Y + r.Height);
			}
		}

		/// <summary>
		/// The check bitmap is loaded on first use from the embedded resource next to Command.
		/// Glyph cells are 7 by 6 pixels side by side, so glyph value times 7 gives the source x.
		/// Each glyph is centered in r; for an 11 by 22 rectangle the offset is (2, 8).
		/// </summary>
		void PaintCheck(IGraphicsEx gx, CheckGlyphs glyph, Rectangle r, bool disabled)
		{
			if (checkBitmap == null)
			{
				checkBitmap = new Bitmap(typeof(Command), "Commands.Check.png");
			}

			if (disabled)
			{
				ImageAttributes ams = new ImageAttributes();
				ColorMatrix clm = new ColorMatrix();

				Color color = SystemColors.GrayText;

				// Starting from an identity matrix, the fifth row adds the GrayText components to
				// the red, green and blue channels, tinting the glyph for the disabled look.
				clm.Matrix40 = color.R / 255.0F;
				clm.Matrix41 = color.G / 255.0F;
				clm.Matrix42 = color.B / 255.0F;

				ams.SetColorMatrix(clm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

				gx.DrawImage((Image)checkBitmap, new Rectangle(r.X + (r.Width - 7)/2, r.Y + (r.Height - 6)/2,  7, 6), 7 * (int)glyph, 0, 7, 6, GraphicsUnit.Pixel, ams);
				ams.Dispose();
			}
			else
			{
				gx.DrawImage((Image)checkBitmap, r.X + (r.Width - 7)/2, r.Y + (r.Height - 6)/2,  new Rectangle(7 * (int)glyph, 0, 7, 6));
			}
		}

		/// <summary>
		/// Builds a vertical or horizontal gradient from c to e. When d is not empty, d is placed
		/// at the midpoint as a three-stop blend. The caller owns and disposes the returned brush.
		/// </summary>
		static Brush ButtonGradient(bool vertical, int nX, int nY, int wImage, int hImage, Color c, Color d, Color e)
		{
			Rectangle r = new Rectangle(nX, nY, wImage, hImage);

			LinearGradientBrush lgb = new LinearGradientBrush(r, c, e, vertical ? LinearGradientMode.Vertical : LinearGradientMode.Horizontal);

			if (!d.IsEmpty)
			{
				ColorBlend blend = new ColorBlend(3);

				blend.Colors = new Color[]{ c, d, e };
				blend.Positions = new float[]{0.0f, 0.5f, 1.0f};

				lgb.InterpolationColors = blend;
			}

			return lgb;
		}

		/// <summary>
		/// Fills one highlight rectangle. In flat mode it uses the cached brushes, which are not
		/// disposed here. Otherwise it picks a color set by priority: pushed, then the fSep
		/// outline, then highlighted, then the menu-bar title color. It builds a gradient when the
		/// third color is set, or a solid brush otherwise, and disposes that brush at the end.
		/// </summary>
		void PaintBackground(IGraphicsEx g, Rectangle r, bool fTop, bool fBottom, bool fAlt, bool fSep)
		{
			Brush br;
			bool fDispose = false;

			if (m_styleGradient == PaintMode.Flat)
			{
				if (!fTop)
				{
					br = m_brushBack;
				}
				else if (!fBottom)
				{
					br = m_brushSel;
				}
				else
				{
					br = m_brushButton;
				}
			}
			else
			{
				Color a;
				Color b;
				Color c;

				if (fBottom)
				{
					a = m_colorDown0;
					b = m_colorDown1;
					c = m_colorDown2;
				}
				else if (fSep)
				{
					a = ProfessionalColors.MenuStripGradientBegin;
					b = Color.Empty;
					c = Color.Empty;
				}
				else if (fTop)
				{
					a = m_colorHilite0;
					b = m_colorHilite1;
					c = m_colorHilite2;
				}
				else
				{
					a = m_colorMenuBarTitle;
					b = Color.Empty;
					c = Color.Empty;
				}

				fDispose = true;

				if (!c.IsEmpty)
				{
					br = ButtonGradient(true, r.X, r.Y, r.Width, r.Height, a, b, c);
				}
				else
				{
					br = new SolidBrush(a);
				}
			}

			if (fSep)
			{
				// The outline variant draws a dark frame 2 pixels wider, then an inner frame. For
				// r = (10, 20, 30, 22), the inner frame becomes (11, 21, 33, 20) after Inflate(0,
				// -1) and the one pixel shift.
				Rectangle rFrame = new Rectangle(r.X, r.Y, r.Width + 2, r.Height);

				using (Pen pen = new Pen(SystemColors.ControlDark))
				{
					g.PaintRectangle(br, pen, rFrame);
				}

				rFrame.Inflate(0, -1);

				rFrame.Width += 1;
				rFrame.X += 1;

				using (Pen penGradient = new Pen(ProfessionalColors.MenuStripGradientBegin))
				{
					g.PaintRectangle(br, penGradient, rFrame);
				}
			}
			else
			{
				// Alternate rectangles are filled without the border pen.
				g.PaintRectangle(br, (fAlt ? null : m_pen), r.X, r.Y, r.Width, r.Height);
			}

			if (fDispose)
			{
				br.Dispose();
			}
		}

		/// <summary>
		/// Renders the whole strip width at icon height into a new bitmap through the given
		/// attributes. The caller owns the result.
		/// </summary>
		Bitmap GetImage(Image rgb, ImageAttributes bmp)
		{
			int wImgWidth = m_img.Size.Width;
			Rectangle rect = new Rectangle(0, 0, wImgWidth, m_nHeightIcon);

			Bitmap bmz = new Bitmap(wImgWidth, m_nHeightIcon);
			Graphics g = Graphics.FromImage((Image)bmz);

			g.DrawImage(rgb, rect, 0, 0, wImgWidth, m_nHeightIcon, GraphicsUnit.Pixel, bmp);

			g.Dispose();

			return bmz;
		}

		/// <summary>
		/// Sets a single-entry remap table that swaps colorSrc for colorDest when drawing with
		/// imgAtt.
		/// </summary>
		static void CreateColorMap(ImageAttributes imgAtt, Color colorSrc, Color colorDest)
		{
			ColorMap[] remapTable = new ColorMap[1];

			remapTable[0] = new ColorMap();
			remapTable[0].OldColor = colorSrc;
			remapTable[0].NewColor = colorDest;

			imgAtt.SetRemapTable(remapTable);
		}

		/// <summary>
		/// Draws one icon from the strip at source x nImage, scaling the destination to screen
		/// size. The ImageAttributes for the variant are built once and cached. Faded icons also
		/// get the accelerator overlay drawn on top.
		/// </summary>
		void PaintIcon(IGraphicsEx gx, ref Rectangle r, int nImage, ImageVariant variant)
		{
			// The faded variant is used only when the current style includes Faded; otherwise the
			// icon is drawn normally.
			if (variant == ImageVariant.Faded && (m_style & CommandPaintStyle.Faded) == 0)
			{
				variant = ImageVariant.Normal;
			}

			ImageAttributes image = m_ams[(int)variant];

			if (image == null)
			{
				ColorMatrix clm = null;

				image = new ImageAttributes();

				switch (variant)
				{
					case ImageVariant.Faded:
					{
						clm = new ColorMatrix();

						clm.Matrix00 = 1F;
						clm.Matrix11 = 1F;
						clm.Matrix22 = 1F;
						// Keeps the colors and scales alpha to 0.75, so the icon is partly
						// transparent.
						clm.Matrix33 = 0.75F;
						clm.Matrix44 = 1F;

						break;
					}

					case ImageVariant.Grayscale:
					{
						float[][] matrix = new Single[6][];

						// Each output channel takes the same weighted sum of red 0.3, green 0.59
						// and blue 0.11, turning the icon grey. Alpha is halved below.
						matrix[0] = new Single[]{ 0.3F , 0.3F , 0.3F , 0F, 0F};
						matrix[1] = new Single[]{ 0.59F, 0.59F, 0.59F, 0F, 0F};
						matrix[2] = new Single[]{ 0.11F, 0.11F, 0.11F, 0F, 0F};

						matrix[3] = new Single[]{ 0F, 0F, 0F, 1F, 0F, 0F};
						matrix[4] = new Single[]{ 0F, 0F, 0F, 0F, 1F, 0F};
						matrix[5] = new Single[]{ 0F, 0F, 0F, 0F, 0F, 1F};

						clm = new ColorMatrix(matrix);

						clm.Matrix33 = 0.5F;

						break;
					}
				}

				if (clm != null)
				{
					image.SetColorMatrix(clm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

					// The Normal slot is filled too, because the faded overlay below is drawn with
					// m_ams[0].
					if (m_ams[0] == null)
					{
						m_ams[0] = new ImageAttributes();
					}
				}

				m_ams[(int)variant] = image;
			}

			Rectangle rLarge = r;

			rLarge.Width = GraphicsEx.LogicalToScreen(r.Width);
			rLarge.Height = GraphicsEx.LogicalToScreen(r.Height);

			gx.DrawImage(m_img, rLarge, nImage, 0, m_nWidthIcon, m_nHeightIcon, GraphicsUnit.Pixel, image);

			if (variant != ImageVariant.Faded)
			{
				return;
			}

			if (m_imageAccel == null)
			{
				ImageAttributes ams = new ImageAttributes();

				// SetColorKey makes every color between the two bounds transparent in the overlay
				// bitmap.
				ams.SetColorKey(Color.Black, Color.FromArgb(255, 255, 248));

				m_imageAccel = GetImage(m_img, ams);

				ams.Dispose();
			}

			gx.DrawImage((Image)m_imageAccel, rLarge, nImage, 0, m_nWidthIcon, m_nHeightIcon, GraphicsUnit.Pixel, m_ams[0]);
		}

		/// <summary>
		/// Mixes a color toward white. Each channel becomes c * where / 255 + (255 - where), so 255
		/// keeps the color and 0 gives white. For example, red 100 with where = 128 gives 50 + 127
		/// = 177.
		/// </summary>
		static Color blend(Color colorBack, int where)	//0..255
		{
			colorBack = Color.FromArgb(((colorBack.R * where) / 255) + (255 - where), ((colorBack.G * where) / 255) + (255 - where), ((colorBack.B * where) / 255) + (255 - where));

			return colorBack;
		}

		static SolidBrush colorToBrush(Color colorBack, int where)
		{
			return new SolidBrush(blend(colorBack, where));
		}

		/// <summary>
		/// Rebuilds the color from its red, green and blue values alone, which makes it fully
		/// opaque.
		/// </summary>
		static Color FixOpacity(Color colorCurrent)
		{
			int r = colorCurrent.R;
			int g = colorCurrent.G;
			int b = colorCurrent.B;

			return Color.FromArgb(r, g, b);
		}

		#endregion Paint (Second Chance Owner Draw -- flags determine actual look)

		/// <summary>
		/// Variant values double as indexes into m_ams.
		/// </summary>
		private enum ImageVariant
		{
			Normal = 0,
			Faded = 1,
			Grayscale = 2,
			Pressed = 3,
		}
	}
}
