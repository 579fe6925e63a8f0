/*
 * Event data for command notifications. CommandsEventArgs names a command and a sub-command by id,
 * and the second constructor also gives their positions and the source control. Both constructors
 * set nNotify to Click, and a handler can write bContinue, repaintRequired, size and context back
 * to the raiser. FillCommandMenuSubItemsArgs gives a handler a menu item list and a context
 * object.
 */
namespace SysaVo.WinForms.Internal
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;

  /// <exclude />
  public sealed class CommandsEventArgs : EventArgs
  {
    public const int ClickCommandId = -1;

    public CommandEventNotify nNotify;
    public int nPos;
    public int nID;
    public int nPos2;
    public int nID2;
    public object control;
    public Size size;
    public ICommandContext context;
    /// <summary>
    /// Starts false, so a handler has to set it explicitly.
    /// </summary>
    public bool bContinue = false;
    public bool repaintRequired = false;
    /// <summary>
    /// Both positions become -1 and control becomes null, so only the two ids identify the command.
    /// </summary>
    public CommandsEventArgs(int commandId, int subCommandIdex)
    {
      nNotify = CommandEventNotify.Click;
      nID = commandId;
      nID2 = subCommandIdex;
      nPos = nPos2 = -1;
      control = null;
    }
    public CommandsEventArgs(object source, int commandPosition, int commandId, int subCommandPosition, int subCommandId)
    {
      nNotify = CommandEventNotify.Click;
      nID = commandId;
      nID2 = subCommandId;
      nPos = commandPosition;
      nPos2 = subCommandPosition;
      control = source;
    }
  }
  /// <exclude />
  public sealed class FillCommandMenuSubItemsArgs : EventArgs
  {
    public IList<IContextMenuItem> MenuItems
    {
      get;
      private set;
    }

    public object Context
    {
      get;
      private set;
    }

    public FillCommandMenuSubItemsArgs(IList<IContextMenuItem> menuItems, object context)
    {
      // The caller's list is kept by reference, so items a handler adds show up in that same list.
      MenuItems = menuItems;
      Context = context;
    }
  }

}
