/*
 * Shows one option of a drop-down panel as a small owner-drawn control. The constructor sizes it
 * to the option's image, or to its measured text, plus a gap and a one-pixel border. Mouse enter
 * and leave toggle the hover flag and call Invalidate, and OnPaint then draws the highlighted or
 * plain look. Value passes the option's value through.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SysaVo.WinForms.Internal.UI
{
    /// <summary>
    /// One option of a DropDownImageButton's panel: its image, or its text when it has none,
    /// highlighted under the mouse.
    /// </summary>
    [ToolboxItem(false)]
    public class DropDownButtonItem : Control
    {
        private const int Gap = 2;

        private readonly DropDownButtonOption option;
        private bool hover;

        public DropDownButtonItem(DropDownButtonOption option)
        {
            this.option = option;

            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
            Font = ControlStyleUtils.UIFont;

            Size content = (option.Image != null)
                ? option.Image.Size
                : TextRenderer.MeasureText(option.Text ?? string.Empty, Font);

            // A 16 by 16 image gives 16 + 2*2 + 2 = 22 by 22: a gap and a border pixel on each
            // side.
            Size = new Size(content.Width + 2 * Gap + 2, content.Height + 2 * Gap + 2);
        }

        public object Value
        {
            get { return option.Value; }
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            hover = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            hover = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // DrawRectangle covers one pixel more than the rectangle's size, so shrinking by one
            // keeps the hover outline inside the control.
            Rectangle r = new Rectangle(0, 0, Width - 1, Height - 1);

            using (Brush back = new SolidBrush(hover ? MenuColors.MenuBackHighlighted : MenuColors.MenuBackNotSelected))
                g.FillRectangle(back, ClientRectangle);

            if (hover)
            {
                using (Pen pen = new Pen(MenuColors.MenuBorderHighlighted))
                    g.DrawRectangle(pen, r);
            }

            // The content is placed past the border pixel and the gap, matching the size computed
            // in the constructor.
            if (option.Image != null)
                g.DrawImage(option.Image, Gap + 1, Gap + 1, option.Image.Width, option.Image.Height);
            else if (!string.IsNullOrEmpty(option.Text))
                TextRenderer.DrawText(g, option.Text, Font, new Point(Gap + 1, Gap + 1), SystemColors.ControlText);
        }
    }
}
