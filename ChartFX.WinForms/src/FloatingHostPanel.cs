/*
 * Hosts one child control inside a bordered floating element that is sized to fit it and kept on
 * screen. Assigning Control adds it to the element's children, sizes the element to the control
 * plus the frame border and moves the element up or left if it would pass the virtual screen's
 * bottom or right edge. Painting fills the bounds and draws a one-pixel outline in the hosted
 * control's colors, unless FormattedToolTip.TryGetBackColor has already drawn a themed tooltip
 * background. Control must be set before bounds are computed or visibility changes, because those
 * steps read it without a null check.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Adornments;
using ChartFX.WinForms.Internal;


namespace ChartFX.WinForms
{
    /// <summary>
    /// Internal implementation of a floating tooltip.
    /// </summary>
    internal class FloatingHostPanel : ElementBase
    {
        public FloatingHostPanel(ElementOwner owner) : base(owner)
        {
            try
            {
                BackColor=Color.Transparent;
                ForeColor=SystemColors.InfoText;
                Font=SystemFonts.SmallCaptionFont;
            }
            catch (System.Security.SecurityException)
            {
                BackColor=Color.FromArgb(255, 255, 255, 225);
                ForeColor=Color.FromArgb(255, 0, 0, 0);
                Font=new Font("Segoe UI", 9);
            }
        }

        Control _control=null;
        public Control Control
        {
            get { return _control; }
            set
            {
                // A null or unchanged value leaves the children as they are, but bounds are still
                // recomputed.
                if (value!=null && _control!=value)
                {
                    if (_control!=null)
                        Controls.Remove(_control);
                    _control=value;
                    Controls.Add(_control);
                }
                ComputeBounds();
            }
        }

        protected override Rectangle ComputeBounds()
        {
            // Example: a 100x50 control with BorderThickness 2 gives a 106x56 rectangle, since
            // each side adds the border plus one pixel.
            Rectangle relative=new Rectangle(HostContainer.Location, Control.Size);
            relative.Width+=HostContainer.Frame.BorderThickness*2+2;
            relative.Height+=HostContainer.Frame.BorderThickness*2+2;
            int t=HostContainer.Frame.BorderThickness;
            Control.Location=new Point(t, t);

            Rectangle full=SystemInformation.VirtualScreen;
            // Only the bottom and right edges are checked, so a rectangle ending at 1090 on a
            // screen ending at 1080 moves up by 10, and top or left overflow is not corrected.
            if (relative.Bottom>full.Bottom)
                relative.Y-=relative.Bottom-full.Bottom;
            if (relative.Right>full.Right)
                relative.X-=relative.Right-full.Right;
            SetDesktopBounds(relative.X, relative.Y, relative.Width, relative.Height);
            if (FormBorderStyle==FormBorderStyle.FixedSingle)
                Size=PreferredSize;
            return relative;
        }

        protected override void PaintContent(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds)
        {
            PointToScreen(bounds.Location);
            Color c2=Control!=null ? Control.BackColor : BackColor;
            Color c=Control!=null ? Control.ForeColor : ForeColor;
            graphics.TextRenderingHint=System.Drawing.Text.TextRenderingHint.SystemDefault;
            PaintFrame(graphics, bounds, HostContainer.Frame, c, c2);
        }

        void PaintFrame(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, FrameStyle ap, Color border, Color ctrl)
        {
            Color tc;
            bool opaque=ForeColor!=Color.Transparent && BackColor!=Color.Transparent;
            // The plain fill and outline are drawn when both colors are opaque, when a child
            // control is hosted, or when no themed tooltip element could be drawn.
            if (opaque || Controls.Count!=0 ||
                !FormattedToolTip.TryGetBackColor(graphics, bounds, out tc))
            {
                SolidBrush b=new SolidBrush(ctrl);
                Pen p=new Pen(border, (float) 1);
                graphics.FillRectangle(b, bounds);
                // Width and height shrink by one so the outline's right and bottom edges stay
                // inside the bounds.
                bounds.Width-=1;
                bounds.Height-=1;
                graphics.DrawRectangle(p, bounds);
                b.Dispose();
                p.Dispose();
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // Mirrors this element's visibility onto the hosted control.
            Control.Visible=Visible;
            base.OnVisibleChanged(e);
        }
    }
}
