/*
 * Plain value describing a point label: visibility, angle, alignments, font, colours, border
 * width, offset, format and rich-text flag. Assignment copies the value fields, while copies share
 * the Font.
 */
using System.Drawing;

namespace ChartFX.WinForms.Internal
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Legacy")]
    public struct PointLabelAttributesBase
    {
        public bool visible;
        public short angle;
        public StringAlignment alignment;
        public StringAlignment lineAlignment;
        public Font font;
        public Color textColor;
        public Color backColor;
        public Color borderColor;
        public short borderWidth;
        public Point offset;
		public string format;
		public bool richText;
    }
}
