/*
 * Tests the embedded scroll bar with the test class itself as its container, logging each position
 * the bar reports through UpdateScrollPosition. Paint builds a bar, initialises it with DrawBox
 * added to the flags and paints it once into a bitmap. The tests then drive it with BeginTrack,
 * Track and EndTrack at pixel coordinates.
 */
using System.Collections.Generic;
using System.Drawing;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;
using Xunit;

namespace ChartCommands.Tests
{
    public class EmbeddedScrollBarTests : IScrollBarContainer
    {
        private readonly List<double> positions = new List<double>();

        void IScrollBarContainer.UpdateScrollPosition(EmbeddedScrollBar scrollBar)
        {
            positions.Add(scrollBar.Position);
        }

        /// <summary>
        /// A horizontal bar 108 wide and 8 thick: arrows 8 wide at each end, a 92 pixel track and,
        /// with a third of the range visible (page 0.5), a 30 pixel thumb.
        /// </summary>
        private EmbeddedScrollBar Paint(EmbeddedScrollBar.Flags flags, double position)
        {
            EmbeddedScrollBar bar = new EmbeddedScrollBar(this);
            bar.Position = position;
            bar.Initialize(108, 0.5, 0.1, flags | EmbeddedScrollBar.Flags.DrawBox);

            using (Bitmap bitmap = new Bitmap(120, 20))
            using (Graphics g = Graphics.FromImage(bitmap))
            using (IGraphicsEx gx = new GraphicsEx(g, false))
            {
                Rectangle r = new Rectangle(0, 0, 108, 8);
                bar.Paint(gx, Color.White, Color.Black, ref r);
            }

            return bar;
        }

        [Fact]
        public void ArrowsStepAndTheTrackPagesWithinTheRange()
        {
            EmbeddedScrollBar bar = Paint(EmbeddedScrollBar.Flags.Horz, 0.0);

            // x = 104 is on the right arrow (100..108), which steps by 0.1 and starts no drag.
            Assert.Equal(UITrackDirection.None, bar.BeginTrack(104, 4));
            Assert.Equal(0.1, bar.Position, 6);
            bar.BeginTrack(2, 4);
            bar.BeginTrack(2, 4);
            Assert.Equal(0.0, bar.Position, 6);
            // x = 90 is on the track past the thumb (8..38 at position 0), so the bar pages by
            // 0.5.
            bar.BeginTrack(90, 4);
            Assert.Equal(0.5, bar.Position, 6);

            // The second press on the left arrow changed nothing, so it was not reported.
            Assert.Equal(3, positions.Count);
        }

        [Fact]
        public void DraggingTheThumbFollowsTheMouseAndInvertedBarsRunBackwards()
        {
            EmbeddedScrollBar bar = Paint(EmbeddedScrollBar.Flags.Horz, 0.0);

            Assert.Equal(UITrackDirection.Horizontal, bar.BeginTrack(10, 4));
            // The thumb is grabbed at 10 and moved 31 pixels, which is half of the 62 pixels of
            // free travel (92 - 30), hence position 0.5.
            bar.Track(41, 4);
            bar.EndTrack();
            Assert.Equal(0.5, bar.Position, 6);

            EmbeddedScrollBar inverted = Paint(EmbeddedScrollBar.Flags.Horz | EmbeddedScrollBar.Flags.Inverted, 0.0);
            // Inverted, position 0 puts the thumb at the right end (70..100); moving it 31 pixels
            // left gives the same 0.5.
            Assert.Equal(UITrackDirection.Horizontal, inverted.BeginTrack(95, 4));
            inverted.Track(64, 4);
            Assert.Equal(0.5, inverted.Position, 6);
            // y = 4 lies within the bar's 8 pixel thickness, and y = 12 lies below it.
            Assert.True(inverted.IsHit(50, 4));
            Assert.False(inverted.IsHit(50, 12));
        }
    }
}
