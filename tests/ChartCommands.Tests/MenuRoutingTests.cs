/*
 * Builds context menus and a combo control from a CommandCollection made by CommandFixture. It
 * clicks entries directly with OnClick and checks where each choice goes: to the collection's
 * CommandEvent, to a handler passed to CreateMenu, or to the combo's selection. Each test creates
 * a Form to own the menus and closes every menu it opens before the form is disposed.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;
using Xunit;
using ContextMenu = SysaVo.WinForms.Internal.ContextMenu;

namespace ChartCommands.Tests
{
    public class MenuRoutingTests
    {
        private static ContextMenu FillMenu(Form form, CommandCollection commands, int id, CommandEventHandler handler, CommandMenuFlags flags)
        {
            // Builds the menu for the command with this id, leaving the last three arguments null.
            // PrepareLayout runs before the tests count or click items.
            ContextMenu menu = CommandUI.CreateMenu(form, commands, commands[id], handler, flags, null, null, null);
            menu.PrepareLayout();
            return menu;
        }

        [Fact]
        public void AVirtualListEntryIsReportedAsItsParentWithTheIndex()
        {
            CommandCollection commands = CommandFixture.Create();
            List<CommandsEventArgs> events = new List<CommandsEventArgs>();
            ((ICommandCollection)commands).CommandEvent += delegate(object sender, CommandsEventArgs e) { events.Add(e); };

            using (Form form = new Form())
            {
                ContextMenu menu = FillMenu(form, commands, CommandFixture.Colors, null, 0);

                // The Colors list shows 8 entries.
                Assert.Equal(8, menu.MenuItems.Count);
                menu.MenuItems[6].OnClick(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                menu.Close();
            }

            // The click reports the list command itself as nID and the entry's position 6 as nID2.
            Assert.Equal(CommandFixture.Colors, events[0].nID);
            Assert.Equal(6, events[0].nID2);
        }

        [Fact]
        public void AComboOpensItsListAgainAfterAPick()
        {
            CommandCollection commands = CommandFixture.Create();
            using (Form form = new Form())
            {
                // The combo takes the command's position relative to CommandFixture.First, not its
                // id.
                CommandComboImage combo = new CommandComboImage(commands, CommandFixture.Colors - CommandFixture.First, 0);
                form.Controls.Add(combo);
                form.Show();
                // OnMouseDown is protected, so it is invoked through reflection to simulate a
                // press.
                System.Reflection.MethodInfo press = typeof(Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                press.Invoke(combo, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0) });
                ContextMenu first = ContextMenu.GetMenu(combo, false);
                first.MenuItems[2].OnClick(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                first.Close();
                Assert.Equal(2, combo.SelectedIndex);

                press.Invoke(combo, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0) });
                ContextMenu second = ContextMenu.GetMenu(combo, false);
                // The second press opens a new, visible menu instead of reusing the one closed
                // after the pick.
                Assert.NotSame(first, second);
                Assert.True(second.Visible);
                second.Close();
            }
        }

        [Fact]
        public void AnExternalHandlerTakesTheChoiceAlone()
        {
            CommandCollection commands = CommandFixture.Create();
            int raised = 0;
            List<int> chosen = new List<int>();
            ((ICommandCollection)commands).CommandEvent += delegate { raised++; };

            using (Form form = new Form())
            {
                // With ExternalHandler the handler receives the choice, here nID 2, and
                // CommandEvent is not raised at all.
                ContextMenu menu = FillMenu(form, commands, CommandFixture.Colors,
                    delegate(object sender, CommandsEventArgs e) { chosen.Add(e.nID); }, CommandMenuFlags.ExternalHandler);

                menu.MenuItems[2].OnClick(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                menu.Close();
            }

            Assert.Equal(new int[] { 2 }, chosen.ToArray());
            Assert.Equal(0, raised);
        }

        [Fact]
        public void HiddenSubCommandsAreLeftOutAndDisabledOnesKeepTheMenuOpen()
        {
            CommandCollection commands = CommandFixture.Create();
            // The hidden command is left out, so More shows 3 entries. The disabled one stays
            // listed, and clicking it does not close the menu.
            commands[CommandFixture.AlignCenter].Visible = false;
            commands[CommandFixture.AlignRight].Enabled = false;

            using (Form form = new Form())
            {
                ContextMenu menu = FillMenu(form, commands, CommandFixture.More, null, 0);

                Assert.Equal(3, menu.MenuItems.Count);
                Assert.Equal("Right", menu.MenuItems[2].Text);
                Assert.False(menu.MenuItems[2].CloseOnClick);
                menu.Close();
            }
        }
    }
}
