using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SysaVo.WinForms.Internal.UI
{
    public enum ButtonStyles
    {
        /// <summary>Flat, no border: the button shows only its background image.</summary>
        None,
        Standard,
        /// <summary>The pressed look of a drop-down button whose panel is open.</summary>
        Checked,
    }

    /// <summary>
    /// The shared look of the drop-down forms and their buttons.
    /// </summary>
    public static class ControlStyleUtils
    {
        public static Font UIFont
        {
            get { return Control.DefaultFont; }
        }

        public static Color BorderHoverColor
        {
            get { return ProfessionalColors.ButtonSelectedBorder; }
        }

        public static Color BorderHighlightColor
        {
            get { return MenuColors.MenuBorderHighlighted; }
        }

        public static Color BorderInactiveColor
        {
            get { return SystemColors.Control; }
        }

        public static Color HighlightColor
        {
            get { return SystemColors.Highlight; }
        }

        public static Color HighlightBackgroundColor
        {
            get { return ProfessionalColors.ButtonSelectedHighlight; }
        }

        /// <summary>
        /// With gradient a new brush over r, which the caller disposes; otherwise the shared
        /// system brush of the menu background, which must not be disposed.
        /// </summary>
        public static Brush CreateBackgroundBrush(Rectangle r, bool gradient)
        {
            if (!gradient)
                return SystemBrushes.Control;

            if (r.Width <= 0 || r.Height <= 0)
                r = new Rectangle(r.X, r.Y, 1, 1);

            return new LinearGradientBrush(r, ProfessionalColors.ToolStripGradientBegin, ProfessionalColors.ToolStripGradientEnd, LinearGradientMode.Vertical);
        }

        public static void ApplyButtonStyles(Button button, ButtonStyles style)
        {
            button.FlatStyle = FlatStyle.Flat;
            button.FlatAppearance.MouseOverBackColor = HighlightBackgroundColor;
            button.FlatAppearance.MouseDownBackColor = MenuColors.MenuBackHighlighted;

            switch (style)
            {
                case ButtonStyles.None:
                    button.FlatAppearance.BorderSize = 0;
                    button.BackColor = Color.Transparent;
                    break;

                case ButtonStyles.Standard:
                    button.FlatAppearance.BorderColor = BorderHoverColor;
                    button.BackColor = SystemColors.Control;
                    break;

                case ButtonStyles.Checked:
                    button.FlatAppearance.BorderColor = BorderHighlightColor;
                    button.BackColor = HighlightBackgroundColor;
                    break;
            }
        }

        /// <summary>
        /// Gives the control (and with recursive its children) the UI font, and buttons the
        /// standard button look.
        /// </summary>
        public static void ApplyStandardControlStyles(Control control, bool recursive)
        {
            control.Font = UIFont;

            Button button = control as Button;

            if (button != null)
                ApplyButtonStyles(button, ButtonStyles.Standard);

            if (!recursive)
                return;

            foreach (Control child in control.Controls)
                ApplyStandardControlStyles(child, true);
        }
    }
}
