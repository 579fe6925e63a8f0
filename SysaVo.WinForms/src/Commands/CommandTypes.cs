using System;

namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// State bits of a command. Disabled together with MenuTitle marks a menu title: it takes no
	/// clicks but its text is not greyed.
	/// </summary>
	[Flags]
	public enum CommandStates
	{
		Checked      = 0x0001,
		Disabled     = 0x0002,
		MenuTitle    = 0x0004,
		SelectorList = 0x0008,
		// Set when a property of the command changed since the bars last painted it.
		Dirty        = 0x0100,
		// Set when the sub-command list changed.
		DirtyList    = 0x0200,
	}

	[Flags]
	public enum CommandStyles
	{
		None        = 0x0000,
		TextOnly    = 0x0001,
		OwnerDraw   = 0x0002,
		// The command shows the image of its selected sub-command.
		ChildImage  = 0x0004,
		// The sub-commands are the indexes 0..n-1 of an owner-drawn list (SubCommands.Reinitialize).
		VirtualList = 0x0008,
	}

	/// <summary>
	/// How a command or menu item is painted (see PaintXP.Paint).
	/// </summary>
	[Flags]
	public enum CommandPaintFlags
	{
		Toolbar        = 0x0001,
		Text           = 0x0002,
		Combo          = 0x0004,
		List           = 0x0008,
		NoSelector     = 0x0010,
		Horz           = 0x0020,
		ComboEdit      = 0x0040,
		NoListSel      = 0x0080,
		MenuFixes      = 0x0100,
		MenuBar        = 0x0200,
		NoCheck        = 0x0400,
		ForceDisabled  = 0x0800,
		ForceOwnerDraw = 0x1000,
		IndentText     = 0x2000,
		NoImage        = 0x4000,
		Title          = 0x8000,
	}

	[Flags]
	public enum CommandPaintStyle
	{
		Faded = 0x0001,
	}

	public enum PaintMode
	{
		Gradient,
		Flat,
	}

	[Flags]
	public enum CommandMenuFlags
	{
		// Menu choices go only to the given handler, not to the collection's CommandEvent.
		ExternalHandler = 0x0001,
	}

	public enum CommandEventNotify
	{
		Click = 0,
	}

	/// <summary>
	/// The bits shared with System.Windows.Forms.DrawItemState keep its values, so list-box draw
	/// states cast straight across (ComboDrawHelper).
	/// </summary>
	[Flags]
	public enum DrawItemCmdState
	{
		Selected     = 0x0001,
		Disabled     = 0x0004,
		Default      = 0x0020,
		ComboBoxEdit = 0x1000,
		Toolbar      = 0x2000,
		Highlighted  = 0x4000,
	}

	[Flags]
	public enum HiliteFlags
	{
		On       = 0x0001,
		Off      = 0x0002,
		Selected = 0x0004,
		Pushed   = 0x0008,
	}

	/// <summary>
	/// Column of the glyph in the check strip (Commands.Check.png, 7x6 pixels per glyph).
	/// </summary>
	public enum CheckGlyphs
	{
		Check    = 0,
		DropDown = 1,
	}

	public enum MenuItemRightImageMode
	{
		None   = 0,
		// Shown while the item is highlighted.
		Always = 1,
		Image  = 2,
	}

	public delegate void CommandEventHandler(object sender, CommandsEventArgs e);

	public delegate void DrawItemCmdEventHandler(object sender, DrawItemCmdEventArgs e);

	public delegate void MeasureItemCmdEventHandler(object sender, MeasureItemCmdEventArgs e);
}
