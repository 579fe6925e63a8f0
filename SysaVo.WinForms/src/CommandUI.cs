/*
 * Shows command menus and drop-down forms for a WinForms control by turning an ICommand into a
 * ContextMenu. ShowMenu builds the menu through CreateMenu, places it in screen coordinates
 * relative to the source control, attaches the close handlers and shows it. CreateMenu fills the
 * items from the command and hooks the owning form's clicks and moves to the menu. The source
 * object is cast to Control throughout, so it must be one.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace SysaVo.WinForms.Internal
{
    /// <summary>
    /// Implements <c>ICommandUI</c> using the menu control.
    /// </summary>
    public sealed class CommandUI : ICommandUI
    {
        // ICommandUI

        void ICommandUI.ShowMenu(object objSource, Point ptLocation,
            ICommandCollection cmdBar, ICommand cmd, CommandEventHandler handler,
            CommandMenuFlags flags, CommandEventHandler handlerSetup, ICommandContext context, EventHandler handlerClosed, EventHandler handlerClosing, string title)
        {
            ContextMenu menu;

            // A source that is itself a command context becomes the context only when the caller
            // passed none; an explicit context always wins.
            if (objSource is ICommandContext && context == null)
                context = (ICommandContext)objSource;

            menu = CreateMenu(objSource, cmdBar, cmd, handler, flags, handlerSetup, context, title);
            // ptLocation is in the source control's client coordinates; PointToScreen turns it
            // into the screen position the menu is placed at.
            menu.Location = ((Control)objSource).PointToScreen(ptLocation);
            menu.PrepareLayout();

            // handlerClosed is attached here, before the menu is shown, and runs when the menu
            // closes.
            if (handlerClosed != null)
                menu.Closed += handlerClosed;

            menu.Show((Control)objSource);
            menu.Closed += handlerClosing;
        }

        void ICommandUI.ShowDropDownForm(object objSource, Point ptLocation, Rectangle rc, object objForm)
        {
            if (objForm == null)
                return;

            // The form is placed at the screen point matching ptLocation in the source control; rc
            // contributes only its size, which goes to a fixed tool-window owner form with no
            // control box.
            Form form = (Form)objForm;

            Control ctl = (Control)objSource;
            form.Location = ctl.PointToScreen(ptLocation);
            Form formOwner = new Form();
            formOwner.ControlBox = false;
            formOwner.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            formOwner.Size = rc.Size;
            form.Show(formOwner);
        }

        Font ICommandUI.MenuFont
        {
            get { return SystemInformation.MenuFont; }
        }

        Size ICommandUI.MenuCheckSize
        {
            get { return SystemInformation.MenuCheckSize; }
        }

        bool ICommandUI.IsClient
        {
            get { return true; }
        }

        // Public helper

        public static ContextMenu CreateMenu(object objSource, ICommandCollection cmdBar, ICommand cmd, CommandEventHandler handler, CommandMenuFlags flags, CommandEventHandler handlerSetup, ICommandContext context, string title)
        {
            ContextMenu menu = ContextMenu.GetMenu(objSource);
            menu.FixedSize = cmd.FixedMenuSize;
            menu.Command = cmd;
            menu.Title = title;
            menu.MenuContext = context;

            CommandMenuItem.EnsureStyle(cmdBar, cmd.Style);
            // Only the ExternalHandler bit of flags is passed on, reduced to a bool.
            cmd.FillMenuSubItems(cmdBar, menu.MenuItems, handler, (flags & CommandMenuFlags.ExternalHandler) != 0, handlerSetup, context);

            Form form = ((Control)objSource).FindForm();
            form.MouseClick += new MouseEventHandler(menu.OnOutsideClick);
            form.Move += new EventHandler(menu.OnFormMove);
            ((Control)objSource).MouseClick += new MouseEventHandler(menu.OnOutsideClick);

            return menu;
        }
    }
}
