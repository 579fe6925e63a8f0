/*
 * Reloads item 106 with an extra field that names a control type, with {0} placeholders, then
 * shows the More menu on a form and clicks that item through the menu's protected OnMouseUp. The
 * test checks that the menu starts without child controls and that the click hosts an
 * AxisGridlinesCtrl beside the items while the menu stays open. Close then hides the menu.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;
using Xunit;
using ContextMenu = SysaVo.WinForms.Internal.ContextMenu;

namespace ChartCommands.Tests
{
    public class MenuControlTests
    {
        [Fact]
        public void AnItemWithAMenuControlShowsItsDropDownFormBesideTheItems()
        {
            // The menu finds the control's assembly among the loaded ones.
            Assert.NotNull(typeof(ChartFX.WinForms.DockableToolBar).Assembly);

            CommandCollection commands = CommandFixture.Create();
            ((ICommandCollection)commands).Init(CommandFixture.Resources(
                "106", "Grid lines|0|-1||ChartFX.{0}.Internal.UI.AxisGridlinesCtrl, ChartFX.{0}"), -1, -1, -1, -1);

            using (Form form = new Form())
            {
                form.Show();
                ((ICommandCollection)commands).ShowCommandMenu(null, CommandFixture.More - CommandFixture.First, form, new Point(5, 5), null, 0, null, null, null, null);
                // ShowCommandMenu takes the command's index, More - First = 4, not its ID; GetMenu
                // then returns the menu opened on the form.
                ContextMenu menu = ContextMenu.GetMenu(form, false);
                Assert.Empty(menu.Controls);

                // Choosing the item shows its control and keeps the menu open.
                IContextMenuItem item = menu.GetItem(106);
                typeof(ContextMenu).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(menu, new object[] { new MouseEventArgs(MouseButtons.Left, 1, item.Location.X + 2, item.Location.Y + 2, 0) });

                Assert.True(menu.Visible);
                Control container = menu.Controls[0].Controls[0];
                Assert.Equal("AxisGridlinesCtrl", container.GetType().Name);
                Assert.Equal(2, container.Controls[0].Controls.Count);
                // The menu must have grown wider than an item plus the hosted control, allowing 2
                // pixels of overlap.
                Assert.True(menu.Width > menu.MenuItems[0].Width + container.Width - 2);

                menu.Close();
                Assert.False(menu.Visible);
            }
        }
    }
}
