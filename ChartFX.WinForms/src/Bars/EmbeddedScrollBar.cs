/*
 * Paints a scroll bar into a rectangle it is given and turns presses and drags on it into a
 * clamped position between 0 and 1. Paint stores the rectangle, and BeginTrack, Track and IsHit
 * measure against it, so a bar must be painted before it can take input. BeginTrack either moves
 * the bar at once (arrows, track) or starts a drag that Track follows until EndTrack. Every move
 * goes through MoveTo, which tells the container only when the clamped position really changed.
 */
using System;
using System.Drawing;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal
{
    /// <summary>
    /// A scroll bar painted inside the chart (axes, data grid). Position is the scrolled fraction
    /// 0..1; moving it reports to the container through UpdateScrollPosition.
    /// </summary>
    public sealed class EmbeddedScrollBar
    {
        [Flags]
        public enum Flags
        {
            Horz     = 0x01,
            /// <summary>
            /// Position 0 puts the thumb at the far (right or bottom) end.
            /// </summary>
            Inverted = 0x02,
            // Draws a frame round the bar.
            DrawBox  = 0x04,
        }

        private readonly IScrollBarContainer container;
        private Flags flags;
        private double pageSize;
        private double step;
        private double position;
        /// <summary>
        /// The rectangle of the last Paint; hit tests and drags are measured against it.
        /// </summary>
        private Rectangle bounds;
        private bool tracking;
        /// <summary>
        /// Pixel along the bar where the drag began, and the position at that moment; Track
        /// measures each move from these, so rounding does not build up.
        /// </summary>
        private int trackOffset;
        private double trackPosition;

        public EmbeddedScrollBar(IScrollBarContainer container)
        {
            this.container = container;
        }

        /// <summary>
        /// pageSize is the visible part divided by the part that can be scrolled (0.25 shown gives
        /// 1/3); step is the fraction one arrow click moves.
        /// </summary>
        public void Initialize(int total, double pageSize, double step, Flags flags)
        {
            this.pageSize = pageSize;
            this.step = step;
            this.flags = flags;
        }

        public double Position
        {
            get { return position; }
            // Setting the property only clamps; it does not notify the container, unlike MoveTo.
            set { position = Math.Max(0.0, Math.Min(1.0, value)); }
        }

        public bool Horizontal
        {
            get { return (flags & Flags.Horz) != 0; }
        }

        private bool Inverted
        {
            get { return (flags & Flags.Inverted) != 0; }
        }

        private int Thickness
        {
            get { return Horizontal ? bounds.Height : bounds.Width; }
        }

        private int Length
        {
            get { return Horizontal ? bounds.Width : bounds.Height; }
        }

        /// <summary>
        /// Track between the two arrow boxes, along the bar.
        /// </summary>
        private int TrackLength
        {
            get { return Math.Max(0, Length - 2 * Thickness); }
        }

        private int ThumbLength
        {
            get
            {
                // The visible share of the whole range: pageSize 1/3 gives 0.25. With a 200x20
                // horizontal bar, TrackLength is 160 and the thumb is 40, never thinner than the
                // bar or longer than the track.
                double visible = pageSize / (1.0 + pageSize);
                return Math.Min(TrackLength, Math.Max(Thickness, (int)(TrackLength * visible)));
            }
        }

        /// <summary>
        /// Offset of the thumb from the start of the track; an inverted bar runs from the far end.
        /// </summary>
        private int ThumbOffset
        {
            get
            {
                double p = Inverted ? 1.0 - position : position;
                // The thumb moves over the track minus its own length: 160 - 40 = 120, so position
                // 0.5 gives offset 60.
                return (int)Math.Round(p * (TrackLength - ThumbLength));
            }
        }

        private Rectangle Along(int offset, int length)
        {
            return Horizontal
                ? new Rectangle(bounds.X + offset, bounds.Y, length, bounds.Height)
                : new Rectangle(bounds.X, bounds.Y + offset, bounds.Width, length);
        }

        public void Paint(IGraphicsEx gx, Color backColor, Color color, ref Rectangle r)
        {
            bounds = r;

            using (Brush back = new SolidBrush(backColor))
            using (Brush fore = new SolidBrush(color))
            using (Pen pen = new Pen(color))
            {
                gx.PaintRectangle(back, (Pen)null, bounds);

                // The frame is one pixel narrower and shorter than the bar.
                if ((flags & Flags.DrawBox) != 0)
                    gx.PaintRectangle((Brush)null, pen, new Rectangle(bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1));

                int t = Thickness;
                Rectangle first = Along(0, t);
                Rectangle last = Along(Length - t, t);

                gx.PaintPolygon(fore, (Pen)null, Arrow(first, false));
                gx.PaintPolygon(fore, (Pen)null, Arrow(last, true));

                Rectangle thumb = Along(t + ThumbOffset, ThumbLength);
                // Leaves a one-pixel gap on each side across the bar.
                thumb.Inflate(Horizontal ? 0 : -1, Horizontal ? -1 : 0);
                gx.PaintRectangle(fore, (Pen)null, thumb);
            }
        }

        private Point[] Arrow(Rectangle r, bool forward)
        {
            int cx = r.X + r.Width / 2;
            int cy = r.Y + r.Height / 2;
            // A third of the arrow box's smaller side, at least 1 pixel; forward triangles point
            // right or down, backward ones left or up.
            int d = Math.Max(1, Math.Min(r.Width, r.Height) / 3);

            if (Horizontal)
                return forward
                    ? new Point[] { new Point(cx - d, cy - d), new Point(cx + d, cy), new Point(cx - d, cy + d) }
                    : new Point[] { new Point(cx + d, cy - d), new Point(cx - d, cy), new Point(cx + d, cy + d) };

            return forward
                ? new Point[] { new Point(cx - d, cy - d), new Point(cx + d, cy - d), new Point(cx, cy + d) }
                : new Point[] { new Point(cx - d, cy + d), new Point(cx + d, cy + d), new Point(cx, cy - d) };
        }

        public bool IsHit(int x, int y)
        {
            return bounds.Contains(x, y);
        }

        /// <summary>
        /// A press on an arrow moves one step, on the track one page; a press on the thumb starts
        /// dragging it, and the direction of the drag is returned.
        /// </summary>
        public UITrackDirection BeginTrack(int x, int y)
        {
            if (!IsHit(x, y))
                return UITrackDirection.None;

            int t = Thickness;
            int along = (Horizontal ? x - bounds.X : y - bounds.Y);
            int thumbStart = t + ThumbOffset;
            // On an inverted bar the first arrow and the track before the thumb raise the
            // position, matching the flipped thumb.
            int sign = Inverted ? -1 : 1;

            // Arrow boxes are tested first, so they win over the track; whatever lies between the
            // thumb's ends starts a drag.
            if (along < t)
                MoveTo(position - sign * step);
            else if (along >= Length - t)
                MoveTo(position + sign * step);
            else if (along < thumbStart)
                MoveTo(position - sign * PageFraction);
            else if (along >= thumbStart + ThumbLength)
                MoveTo(position + sign * PageFraction);
            else
            {
                tracking = true;
                trackOffset = along;
                trackPosition = position;
                return Horizontal ? UITrackDirection.Horizontal : UITrackDirection.Vertical;
            }

            // Arrow and track presses have already moved the bar and start no drag.
            return UITrackDirection.None;
        }

        public void Track(int x, int y)
        {
            if (!tracking)
                return;

            int room = TrackLength - ThumbLength;

            // A thumb that fills the track leaves nothing to scroll, and this also keeps room from
            // being a zero divisor.
            if (room <= 0)
                return;

            int delta = (Horizontal ? x - bounds.X : y - bounds.Y) - trackOffset;
            // Pixels dragged over free room: 30 px over 120 px of room moves a quarter of the
            // range.
            double moved = (double)delta / room;

            MoveTo(trackPosition + (Inverted ? -moved : moved));
        }

        public void EndTrack()
        {
            tracking = false;
        }

        /// <summary>
        /// One page as a fraction of the scroll range.
        /// </summary>
        private double PageFraction
        {
            get { return pageSize; }
        }

        private void MoveTo(double value)
        {
            double old = position;

            Position = value;

            // At an end the clamped value does not change (a forward arrow at 1.0), so the
            // container is not called.
            if (position != old && container != null)
                container.UpdateScrollPosition(this);
        }
    }
}
