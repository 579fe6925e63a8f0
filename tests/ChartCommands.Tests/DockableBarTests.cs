/*
 * Tests a dockable toolbar by doing the frame's layout step by hand. CreateToolBar attaches a
 * collection and a Save/separator/Bold layout. Layout runs RecalcLayout over a 400 by 300 area
 * with a measuring graphics and returns the area left over. The tests check docking on each side,
 * hit testing, a click through IDockableBarMouse, the dock commands and print exclusion.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ChartFX.WinForms;
using ChartFX.WinForms.Adornments.Internal;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;
using Xunit;

namespace ChartCommands.Tests
{
    public class DockableBarTests
    {
        private static readonly Rectangle Area = new Rectangle(0, 0, 400, 300);

        private static DockableToolBar CreateToolBar(CommandCollection commands)
        {
            DockableToolBar bar = new DockableToolBar();
            bar.Commands = commands;
            bar.InnerToolBar.Init(new int[] { CommandFixture.Save, -1, CommandFixture.Bold });
            // Made visible here, before any test hooks VisibleChanged, so that only later changes
            // are counted.
            bar.Visible = true;
            return bar;
        }

        /// <summary>
        /// Does the frame's part: lays the bar out in the area and returns what is left.
        /// </summary>
        private static Rectangle Layout(IDockableBar bar)
        {
            Rectangle area = Area;

            using (IGraphicsEx gx = GraphicsEx.CreateMeasuringGraphics())
            {
                // The area is passed by ref and the bar takes its strip from it; afterwards m_rect
                // holds the remainder.
                BarLayoutEventArgs e = new BarLayoutEventArgs(null, null, ref area, gx, LayoutFlag.None);
                bar.RecalcLayout(e);
                return e.m_rect;
            }
        }

        [Fact]
        public void AToolBarDocksToEachSideAndReportsItsHitElement()
        {
            DockableToolBar bar = CreateToolBar(CommandFixture.Create());

            foreach (DockArea side in new DockArea[] { DockArea.Top, DockArea.Left, DockArea.Bottom, DockArea.Right })
            {
                // The same bar is docked to each side in turn. Its rectangle must touch that side
                // of the area, and the remaining area must start exactly where the bar ends.
                bar.Dock = side;
                Rectangle rest = Layout(bar);
                Rectangle r = bar.ClientRectangle;

                switch (side)
                {
                    case DockArea.Top: Assert.Equal(Area.Top, r.Top); Assert.Equal(r.Bottom, rest.Top); break;
                    case DockArea.Left: Assert.Equal(Area.Left, r.Left); Assert.Equal(r.Right, rest.Left); break;
                    case DockArea.Bottom: Assert.Equal(Area.Bottom, r.Bottom); Assert.Equal(r.Top, rest.Bottom); break;
                    case DockArea.Right: Assert.Equal(Area.Right, r.Right); Assert.Equal(r.Left, rest.Right); break;
                }

                // A point one pixel inside the bar's corner hits the bar itself as HitType.Other,
                // while the centre of the remaining area belongs to no element.
                IHitTestElement hit = ((IHitTest)bar).HitTest(new Point(r.X + 1, r.Y + 1));
                Assert.Equal(HitType.Other, hit.HitType);
                Assert.Same(bar, hit.Context);
                Assert.Null(((IHitTest)bar).HitTest(new Point(rest.X + rest.Width / 2, rest.Y + rest.Height / 2)));
            }
        }

        [Fact]
        public void AClickOnTheDockedToolBarRaisesTheCommand()
        {
            CommandCollection commands = CommandFixture.Create();
            List<int> ids = new List<int>();
            ((ICommandCollection)commands).CommandEvent += delegate(object sender, CommandsEventArgs e) { ids.Add(e.nID); };
            DockableToolBar bar = CreateToolBar(commands);
            // Docked left, Save is the item three pixels in from the corner, so the press and
            // release raise only Save.
            bar.Dock = DockArea.Left;
            Layout(bar);

            Rectangle r = bar.ClientRectangle;
            MouseEventArgs m = new MouseEventArgs(MouseButtons.Left, 1, r.X + 3, r.Y + 3, 0);
            ((IDockableBarMouse)bar).OnMouseDown(m);
            ((IDockableBarMouse)bar).OnMouseUp(m);

            Assert.Equal(new int[] { CommandFixture.Save }, ids.ToArray());
        }

        [Fact]
        public void TheDockMenuMovesTheBarAndVisibilityIsReported()
        {
            DockableToolBar bar = CreateToolBar(CommandFixture.Create());
            int changes = 0;
            bar.VisibleChanged += delegate { changes++; };
            bool handled = false;

            // The dock commands are one radio group: ToolLeft with the side as nID2.
            CommandsEventArgs e = new CommandsEventArgs((int)CommandId.ToolLeft, (int)DockArea.Right);
            ((ICommandContext)bar).OnCommandEvent(null, e, ref handled);
            // The bar does not claim Zoom, so bContinue stays true for other handlers.
            CommandsEventArgs other = new CommandsEventArgs((int)CommandId.Zoom, -1);
            ((ICommandContext)bar).OnCommandEvent(null, other, ref handled);
            // Hiding the bar after CreateToolBar showed it is the one VisibleChanged counted.
            bar.Visible = false;

            Assert.Equal(DockArea.Right, bar.Dock);
            Assert.True(other.bContinue);
            Assert.Equal(1, changes);
        }

        [Fact]
        public void ToolBarsAreLeftOutOfPrinting()
        {
            DockableToolBar bar = CreateToolBar(CommandFixture.Create());

            Assert.True(bar.PaintTest(PaintBar.Normal));
            // The print pass returns false, so toolbars are not drawn into printed output.
            Assert.False(bar.PaintTest(PaintBar.Print));
        }
    }
}
