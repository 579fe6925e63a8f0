/*
 * Tests the command toolbar outside any docking frame. CreateBar lays out Save, a separator, Bold,
 * Gone, Colors and More, and sizes the bar from GetSize measured on a 1 by 1 bitmap. Click sends a
 * press and release at an item's centre. The tests cover raising commands, item geometry and hit
 * testing, painting of the checked state and the combo's selected entry, and More's menu, closed
 * by a choice or by Escape.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;
using Xunit;
using ContextMenu = SysaVo.WinForms.Internal.ContextMenu;

namespace ChartCommands.Tests
{
    public class ToolBarTests
    {
        /// <summary>
        /// GetItemRect and Click take indexes into this layout: 0 Save, 1 the -1 separator, 2 Bold,
        /// 3 Gone, 4 Colors, 5 More.
        /// </summary>
        private static readonly int[] Layout = new int[] { CommandFixture.Save, -1, CommandFixture.Bold, CommandFixture.Gone, CommandFixture.Colors, CommandFixture.More };

        private static CommandToolBar CreateBar(CommandCollection commands, Control owner)
        {
            CommandToolBar bar = new CommandToolBar();
            bar.Commands = commands;
            bar.Init(Layout);
            bar.Owner = owner;

            // The 1 by 1 bitmap only supplies a Graphics for measuring; the bar is placed at the
            // origin with the measured size.
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bitmap))
                bar.Bounds = new Rectangle(new Point(0, 0), bar.GetSize(g));

            return bar;
        }

        private static void Click(CommandToolBar bar, int item)
        {
            Rectangle r = bar.GetItemRect(item);
            // The press and release share one point, so both land on the same item.
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0);
            bar.OnMouseDown(e);
            bar.OnMouseUp(e);
        }

        [Fact]
        public void ClickingAButtonRaisesItsCommandAndDisabledButtonsRefuse()
        {
            CommandCollection commands = CommandFixture.Create();
            List<int> ids = new List<int>();
            ((ICommandCollection)commands).CommandEvent += delegate(object sender, CommandsEventArgs e) { ids.Add(e.nID); };
            // Gone is disabled, so the click on item 3 raises nothing and the recorded IDs follow
            // the clicks on items 0 and 2.
            commands[CommandFixture.Gone].Enabled = false;

            using (Form form = new Form())
            {
                CommandToolBar bar = CreateBar(commands, form);

                Click(bar, 0);
                Click(bar, 3);
                Click(bar, 2);
            }

            Assert.Equal(new int[] { CommandFixture.Save, CommandFixture.Bold }, ids.ToArray());
        }

        [Fact]
        public void ItemsAreLaidOutAsButtonsComboAndDropDown()
        {
            CommandCollection commands = CommandFixture.Create();

            using (Form form = new Form())
            {
                CommandToolBar bar = CreateBar(commands, form);
                Rectangle button = bar.GetItemRect(0);
                Rectangle separator = bar.GetItemRect(1);
                Rectangle combo = bar.GetItemRect(4);
                Rectangle dropDown = bar.GetItemRect(5);

                // The separator is narrower than a button, while the Colors combo and the More
                // drop-down are wider.
                Assert.True(separator.Width < button.Width);
                Assert.True(combo.Width > button.Width);
                Assert.True(dropDown.Width > button.Width);
                Assert.Equal(0, bar.HitTest(new Point(button.X + 1, button.Y + 1)));
                // A point 5 pixels right of the bar hits no item and gives -1.
                Assert.Equal(-1, bar.HitTest(new Point(bar.Bounds.Right + 5, 1)));
            }
        }

        [Fact]
        public void CheckedStatePaintsAndTheComboDrawsItsSelectedEntry()
        {
            CommandCollection commands = CommandFixture.Create();
            List<int> drawn = new List<int>();
            ((ICommandCollection)commands).DrawItem += delegate(object sender, DrawItemCmdEventArgs e) { drawn.Add(e.SubIndex); };
            // Selecting entry 4 before painting makes the combo draw that entry, which DrawItem
            // reports as SubIndex 4.
            commands[CommandFixture.Colors].SubCommands.SelectedIndex = 4;

            using (Form form = new Form())
            {
                CommandToolBar bar = CreateBar(commands, form);
                Rectangle bold = bar.GetItemRect(2);

                // The pixel 3 pixels inside Bold's corner must change colour once Bold is checked.
                Color before = PaintAt(bar, new Point(bold.X + 3, bold.Y + 3));
                commands[CommandFixture.Bold].Checked = true;
                Color after = PaintAt(bar, new Point(bold.X + 3, bold.Y + 3));

                Assert.NotEqual(before.ToArgb(), after.ToArgb());
            }

            Assert.Contains(4, drawn);
        }

        /// <summary>
        /// Paints the whole bar on a white background and returns one pixel's colour. The bitmap
        /// has the bar's size, so any point inside an item rectangle falls within it.
        /// </summary>
        private static Color PaintAt(CommandToolBar bar, Point point)
        {
            using (Bitmap bitmap = new Bitmap(bar.Bounds.Width, bar.Bounds.Height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    bar.Paint(g);
                }

                return bitmap.GetPixel(point.X, point.Y);
            }
        }

        [Fact]
        public void ADropDownOpensTheCommandsMenuAndAChoiceClosesIt()
        {
            CommandCollection commands = CommandFixture.Create();
            List<CommandsEventArgs> events = new List<CommandsEventArgs>();
            ((ICommandCollection)commands).CommandEvent += delegate(object sender, CommandsEventArgs e) { events.Add(e); };

            using (Form form = new Form())
            {
                // The form is shown before the click so the menu can become visible on it.
                form.Show();
                CommandToolBar bar = CreateBar(commands, form);

                Click(bar, 5);

                ContextMenu menu = ContextMenu.GetMenu(form, false);
                Assert.True(menu.Visible);
                // More lists 105, -1, 106 and 107, so the menu has four entries with Center third.
                Assert.Equal(4, menu.MenuItems.Count);
                Assert.Equal("Center", menu.MenuItems[2].Text);

                IContextMenuItem center = menu.MenuItems[2];
                Point p = new Point(center.Location.X + 2, center.Location.Y + 2);
                typeof(ContextMenu).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(menu, new object[] { new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0) });

                // The choice closes the menu. Center is position 1 in Group0, so its single event
                // is reported as AlignLeft with nID2 1.
                Assert.False(menu.Visible);
            }

            Assert.Single(events);
            Assert.Equal(CommandFixture.AlignLeft, events[0].nID);
            Assert.Equal(1, events[0].nID2);
        }

        [Fact]
        public void EscapeClosesTheMenuWithoutAChoice()
        {
            CommandCollection commands = CommandFixture.Create();
            int raised = 0;
            ((ICommandCollection)commands).CommandEvent += delegate { raised++; };

            using (Form form = new Form())
            {
                form.Show();
                ((ICommandCollection)commands).ShowCommandMenu("Align", CommandFixture.More - CommandFixture.First, form, new Point(5, 5), null, 0, null, null, null, null);

                ContextMenu menu = ContextMenu.GetMenu(form, false);
                Assert.True(menu.Visible);

                // Escape goes through the menu's protected ProcessDialogKey; it hides the menu
                // without raising any command, so raised stays 0.
                typeof(ContextMenu).GetMethod("ProcessDialogKey", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(menu, new object[] { Keys.Escape });

                Assert.False(menu.Visible);
            }

            Assert.Equal(0, raised);
        }
    }
}
