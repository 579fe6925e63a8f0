/*
 * Bit flags on a long base, one per point or series attribute such as shape, size, border, colour,
 * label text and style, axis, visibility and order. The highest values pass 32 bits, so the enum
 * needs its long base, and a set of several attributes is the OR of their bits.
 */
namespace ChartFX.WinForms.Internal
{
    [
    System.Flags
    ]
    public enum MultiFlag : long
    {
        BarShape = 0x0000000000000002,
        MarkerShape = 0x0000000000000004,
        MarkerSize = 0x0000000000000008,

        Picture = 0x0000000000000010,
        Volume = 0x0000000000000020,

        BorderWidth = 0x0000000000000040,
        BorderStyle = 0x0000000000000080,
        BorderColor = 0x0000000000000100,
        PointLabelAlignment = 0x0000000000000200,
        PointLabelAngle = 0x0000000000000400,
        FillMode = 0x0000000000000800,
        BorderEffect = 0x0000000000001000,

        /// <summary>
        /// Color and BkColor are adjacent bits, so Color | BkColor is 0x6000.
        /// </summary>
        Color = 0x0000000000002000,
        BkColor = 0x0000000000004000,

        Link = 0x0000000000008000,
        MarkerStep = 0x0000000000010000,
        Stacked = 0x0000000000020000,
        AxisY = 0x0000000000040000,
        Gallery = 0x0000000000080000,
        Pattern = 0x0000000000100000,
        Visible = 0x0000000000200000,
        Border = 0x0000000000400000,
        PointLabels = 0x0000000000800000,
        SeparateSlice = 0x0000000001000000,
        PointLabelTextColor = 0x0000000002000000,
        PointLabelBackColor = 0x0000000004000000,
        PointLabelBorderColor = 0x0000000008000000,
        PointLabelBorderWidth = 0x0000000010000000,
        PointLabelFont = 0x0000000020000000,
        Tag = 0x0000000040000000,
        Text = 0x0000000080000000,
        /// <summary>
        /// AxisX is 2^32, the first value that does not fit in an int.
        /// </summary>
        AxisX = 0x0000000100000000,
        LineCap = 0x0000000200000000,
        MarkerFont = 0x0000000400000000,
        InternalBorder = 0x0000001000000000,
        SeriesOrder = 0x0000002000000000,

        MarkerWidth = 0x0000004000000000,
        MarkerStyle = 0x0000008000000000
    }
}
