/*
 * A Panel that paints itself and, when enabled, draws a border of one color, width and
 * ButtonBorderStyle on all four sides of its client area. The border stays hidden until
 * SetShowBorder(true) is called. The setters only store values, so changes appear at the next
 * repaint.
 */
using System.Drawing;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal.UI
{
    internal class HighlightBorderPanel : System.Windows.Forms.Panel
    {

        /// <summary>
        /// Defaults to false, so the constructor's color, style and width have no effect until this
        /// is set.
        /// </summary>
        private bool showBorder;

        private Color borderColor;

        private int borderWidth;

        private System.Windows.Forms.ButtonBorderStyle borderStyle;

        public HighlightBorderPanel()
        {
            // The control paints itself entirely in OnPaint, with double buffering.
            this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint | 
                System.Windows.Forms.ControlStyles.AllPaintingInWmPaint | 
                System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true);
            this.SetBorderColor(MenuColors.MenuBorderHighlighted);
            this.SetBorderStyle(System.Windows.Forms.ButtonBorderStyle.Solid);
            this.SetBorderWidth(1);
        }

        protected override System.Windows.Forms.CreateParams CreateParams
        {
            get
            {
                System.Windows.Forms.CreateParams createParams = base.CreateParams;
                // Adds one extended window style bit to the parameters the window handle is
                // created with.
                createParams.ExStyle |= 33554432; /*0x2000000*/
                return createParams;
            }
        }

        public bool GetShowBorder()
        {
            return this.showBorder;
        }

        public void SetShowBorder(bool value)
        {
            this.showBorder = value;
        }

        public Color GetBorderColor()
        {
            return this.borderColor;
        }

        public void SetBorderColor(Color value)
        {
            this.borderColor = value;
        }

        public int GetBorderWidth()
        {
            return this.borderWidth;
        }

        public void SetBorderWidth(int value)
        {
            this.borderWidth = value;
        }

        public System.Windows.Forms.ButtonBorderStyle GetBorderStyle()
        {
            return this.borderStyle;
        }

        public void SetBorderStyle(System.Windows.Forms.ButtonBorderStyle value)
        {
            this.borderStyle = value;
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            // The base panel is still painted when the border is off.
            if (!this.GetShowBorder())
                return;
            Color c = this.GetBorderColor();
            int e1 = this.GetBorderWidth();
            System.Windows.Forms.ButtonBorderStyle b = this.GetBorderStyle();
            // The same color, width and style are passed for the left, top, right and bottom
            // edges, drawn inside ClientRectangle.
            System.Windows.Forms.ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, c, e1, b, c, e1, b, c, e1, b, c, e1, b);
        }
    }
}
