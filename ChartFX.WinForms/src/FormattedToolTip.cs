/*
 * Owner-drawn tooltip whose text comes from a FormatStringExpander set through Formatter. Popup
 * asks the formatter to measure the text in a lazily created Segoe UI 9 font and pads the result.
 * Draw then paints either the themed tooltip background or the standard background and border, and
 * has the formatter paint the text at a fixed inset in the chosen color. TryGetBackColor is shared
 * with FloatingHostPanel.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;


namespace ChartFX.WinForms
{
    internal sealed class FormattedToolTip : ToolTip
    {
        const int PAD1=4;
        const int PAD2=2;

        public FormattedToolTip()
        {
            // OwnerDraw must be on for the Draw handler to be raised; ShowAlways keeps the tooltip
            // showing when the owner form is inactive.
            OwnerDraw=true;
            base.Draw+=new DrawToolTipEventHandler(Draw);
            base.Popup+=new PopupEventHandler(Popup);
            ShowAlways=true;
            UseFading=true;
        }

        Font _tooltipFont=null;
        Font TooltipFont
        {
            get
            {
                if (_tooltipFont==null)
                    _tooltipFont=new Font("Segoe UI", 9f);
                return _tooltipFont;
            }
        }
        
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (_tooltipFont!=null)
            {
                _tooltipFont.Dispose();
            }
        }

        void Popup(object sender, PopupEventArgs e)
        {
            if (_pointer!=null)
            {
                Size me=_pointer.Measure(TooltipFont);
                // Example: a measured 120x15 text becomes a 128x19 tooltip, padding both sides
                // horizontally and one side vertically.
                me.Height+=PAD1;
                me.Width+=PAD1+PAD1;
                e.ToolTipSize=me;
            }
        }

        void Draw(object sender, DrawToolTipEventArgs e)
        {
            Color c=Color.Empty;
            // The themed background is used only when a color is transparent and the theme defines
            // the tooltip element; then c is the theme's text color, otherwise ForeColor.
            if (!((ForeColor==Color.Transparent || BackColor==Color.Transparent) &&
                TryGetBackColor(e.Graphics, e.Bounds, out c)))
            {
                c=ForeColor;
                e.DrawBackground();
                e.DrawBorder();
            }
            if (_pointer!=null)
                _pointer.Paint(new SysaVo.WinForms.Internal.GraphicsEx(e.Graphics), TooltipFont, c, new PointF(PAD1, PAD2));
        }
        
        FormatStringExpander _pointer;
        internal FormatStringExpander Formatter
        {
            get { return _pointer; }
            set { _pointer=value; }
        }

        /// <summary>
        /// Draws the themed tooltip background into r and returns its text color; returns false
        /// with SystemColors.InfoText when the theme has no tooltip element.
        /// </summary>
        internal static bool TryGetBackColor(Graphics g, Rectangle r, out Color c)
        {
            if (VisualStyleRenderer.IsElementDefined(VisualStyleElement.ToolTip.Standard.Normal))
            {
                VisualStyleRenderer vsr=new VisualStyleRenderer(VisualStyleElement.ToolTip.Standard.Normal);
                vsr.DrawBackground(g, r);
                c=vsr.GetColor(ColorProperty.TextColor);
                return true;
            }
            c=SystemColors.InfoText;
            return false;
        }
    }
}
