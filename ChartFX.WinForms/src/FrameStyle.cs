/*
 * Holds the border thickness, border color and margin of a frame; FloatingHostPanel uses the
 * thickness to size itself and inset its hosted control.
 */
using System.Drawing;
using ChartFX.WinForms.Adornments;

namespace ChartFX.WinForms
{
    internal class FrameStyle
    {
        int _borderThickness;
        Color _borderColor;
        int _margin;

        /// <summary>
        /// Defaults are a black border two pixels thick and a margin of four.
        /// </summary>
        public FrameStyle()
        {
            BorderColor=Color.FromArgb(255, 0, 0, 0);
            BorderThickness=2;
            Margin=4;
        }

        public int BorderThickness
        {
            get { return _borderThickness; }
            set { _borderThickness=value; }
        }

        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor=value; }
        }

        public int Margin
        {
            get { return _margin; }
            set { _margin=value; }
        }
    }
}
