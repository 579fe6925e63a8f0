using System;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// One command of a command collection, as toolbars, menus and the chart see it.
	/// </summary>
	public interface ICommand
	{
		int ID { get; }
		string Text { get; set; }
		/// <summary>Text shown instead of Text while the command is checked.</summary>
		string AlternateText { get; }
		CommandStyles Style { get; set; }
		CommandStates State { get; set; }
		bool Enabled { get; set; }
		bool Checked { get; set; }
		bool Visible { get; set; }
		int ImageIndex { get; set; }
		/// <summary>ID of the menu item whose sub-control the command's menu shows.</summary>
		int SelectedItemIndex { get; set; }
		/// <summary>Number of rows the command's menu shows before it scrolls; -1 shows all.</summary>
		int FixedMenuSize { get; set; }
		/// <summary>Type of the IMenuControl the menu shows for this command, as a format string.</summary>
		string ControlTypeName { get; set; }
		SubCommandCollection SubCommands { get; }
		ICommandCollection Commands { get; }
		Action<FillCommandMenuSubItemsArgs> FillMenuSubItemsDelegate { get; set; }
		bool HasMenuSubItems { get; }
		void FillMenuSubItems(ICommandCollection cmdBar, IList<IContextMenuItem> menuItems, CommandEventHandler handler, bool externalHandler, CommandEventHandler handlerSetup, ICommandContext context);
	}

	/// <summary>
	/// The command collection behind the toolbars and menus.
	/// </summary>
	public interface ICommandCollection
	{
		event CommandEventHandler CommandEvent;
		event DrawItemCmdEventHandler DrawItem;
		event MeasureItemCmdEventHandler MeasureItem;

		int Count { get; }
		/// <summary>While set, command changes leave the Dirty state bits alone.</summary>
		bool IgnoreDirty { get; set; }
		/// <summary>Painted commands are also reported to the graphics as toolbar items (RenderToolBarCommand).</summary>
		bool Interactive { get; set; }
		ICommandPaint Painter { get; }

		/// <summary>The command with ID firstId + index (firstId as given to Init).</summary>
		ICommand GetCommandFromIndex(int index);
		/// <summary>
		/// Sets the resources and the ID range the commands load from; -1 keeps the earlier value.
		/// The load itself happens on first use or through DelayedInit.
		/// </summary>
		void Init(ResourceSet resources, int groupCount, int firstId, int lastId, int reservedId);
		bool DelayedInit(bool load);
		/// <summary>Returns the first of count new command IDs, taken from reservedId on.</summary>
		int ReserveCommands(int count);
		void Remove(int id);

		void OnDrawItem(Graphics g, Font font, int commandId, int subId, int x, int y, int width, int height, DrawItemCmdState state, int param);
		void OnMeasureItem(MeasureItemCmdEventArgs e);
		/// <summary>Tells the bars that commands changed; -1 stands for all.</summary>
		void OnCommandChange(object source, int commandId, int position, int subCommandId, int subPosition, bool layout);
		/// <summary>Opens the drop-down of a command at ptLocation (source coordinates).</summary>
		void PushCommand(object source, int position, ICommand cmd, Point ptLocation, Rectangle rcItem, CommandEventHandler handler, CommandMenuFlags flags, CommandEventHandler handlerSetup, ICommandContext context);
		/// <summary>Opens the menu of the command at the given index (see GetCommandFromIndex).</summary>
		void ShowCommandMenu(string title, int index, object source, Point ptLocation, CommandEventHandler handler, CommandMenuFlags flags, CommandEventHandler handlerSetup, ICommandContext context, EventHandler handlerClosed, EventHandler handlerClosing);
	}

	/// <summary>
	/// An object a command or menu acts on: it names the menu it shows and handles its commands.
	/// </summary>
	public interface ICommandContext
	{
		/// <summary>Returns the ID of the command whose sub-commands form the object's menu.</summary>
		int GetCommandMenu(out string title);
		/// <summary>Sets e.bContinue to pass the command on after its own handling.</summary>
		void OnCommandEvent(object sender, CommandsEventArgs e, ref bool handled);
	}

	public interface ICommandUI
	{
		void ShowMenu(object objSource, Point ptLocation, ICommandCollection cmdBar, ICommand cmd, CommandEventHandler handler, CommandMenuFlags flags, CommandEventHandler handlerSetup, ICommandContext context, EventHandler handlerClosed, EventHandler handlerClosing, string title);
		void ShowDropDownForm(object objSource, Point ptLocation, Rectangle rc, object objForm);
		Font MenuFont { get; }
		Size MenuCheckSize { get; }
		bool IsClient { get; }
	}

	public interface ISubCommandList
	{
		int this[int n] { get; }
		int SelectedIndex { get; }
	}

	/// <summary>
	/// A row of a ContextMenu.
	/// </summary>
	public interface IContextMenuItem
	{
		int ID { get; }
		string Text { get; }
		string AlternateText { get; }
		int ImageIndex { get; }
		bool Checked { get; }
		bool CloseOnClick { get; }
		bool AfterSeparator { get; }
		string ControlTypeName { get; }
		MenuItemRightImageMode RightImageMode { get; }
		Size RightImageSize { get; }
		Image RightImageStrip { get; }

		Point Location { get; set; }
		int Width { get; set; }
		int Height { get; set; }
		bool Visible { get; set; }
		bool Selected { get; set; }
		bool ForceList { get; set; }
		DrawItemCmdState State { get; set; }
		ContextMenu Menu { get; set; }

		void OnClick(MouseEventArgs e);
		void OnPaint(PaintEventArgs e);
	}

	/// <summary>
	/// A control a ContextMenu shows beside its items (a UserControl).
	/// </summary>
	public interface IMenuControl
	{
		object Owner { get; set; }
		ContextMenu ContextMenu { get; set; }
		IContextMenuItem MenuItem { get; set; }
		int CommandId { get; set; }
		Size RequiredSize { get; }
		bool HasDependantWindows { get; }

		bool ShouldShow(object context);
		void InitializeSubControls();
		void Reset();
		void LoadContext(object context);
		void SetLocation(Point location);
		void OnClosed(EventArgs e);
	}

	public interface IToolBar
	{
		ICommandCollection Commands { get; set; }
		bool HasItems { get; }
		/// <summary>Lays out the given command IDs; -1 is a separator.</summary>
		void Init(int[] commandIds);
	}

	/// <summary>
	/// Paints commands for toolbars, combos and menus (PaintXP).
	/// </summary>
	public interface ICommandPaint
	{
		Font Font { get; set; }
		CommandPaintStyle Style { get; set; }
		Size SizeFull { get; }
		int SeparatorGap { get; }
		int SelectorBox { get; }

		void SetImage(Image img, int wImg, int hImg);
		void Paint(ICommandCollection cmds, IGraphicsEx gx, ref Rectangle r, CommandPaintFlags flags, ICommand cmd, HiliteFlags hiliteFlags, ref CommandPaint cmdPaint, int nCmd, int nExtra);
		void OnMeasureItem(ICommandCollection cmds, MeasureItemCmdEventArgs e, CommandPaintFlags flags, ICommand cmd, int nCmd);
		void OnDrawItem(ICommandCollection cmds, DrawItemCmdEventArgs e, CommandPaintFlags flags, ICommand cmd, int nCmd);
	}

	public interface IUIPaint
	{
		void PaintImage(IGraphicsEx gx, int nImage, HiliteFlags hiliteFlags, CommandStates states, ref Rectangle rFrame, ref CommandPaint cmdPaint);
		Size CalcSize(int nExtra);
	}

	/// <summary>
	/// Paints ContextMenu items that are not commands.
	/// </summary>
	public interface IMenuItemPaint
	{
		void SetImage(Image img, int wImg, int hImg);
		void OnMeasureItem(MeasureItemCmdEventArgs e, CommandPaintFlags flags, IContextMenuItem menuItem);
		void OnDrawItem(DrawItemCmdEventArgs e, CommandPaintFlags flags, HiliteFlags hiliteFlags, IContextMenuItem menuItem);
		bool InsideRightIcon(IContextMenuItem item, Point location);
	}
}
