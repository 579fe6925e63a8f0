/*
 * Declares internal value types that have no behaviour of their own. They are two small enums, a
 * four-coordinate rectangle with an EdgeFlags field, a BorderState record, the FillFlags bits
 * taken by IBorderStyleSource.Format, and the StyleCode table. OuterShape, EdgeFlags and FillFlags
 * start their explicit values at 1, so a zero-initialized field of those types holds none of the
 * named members.
 */
namespace ChartFX.WinForms.Adornments
{
    using ChartFX.WinForms.Adornments;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    internal enum OuterShape
    {
        Primary = 1,
        Secondary = 2
    }

    /// <summary>
    /// Each member is a distinct bit, so values can be OR-ed, for example Fill|Stroke = 3.
    /// </summary>
    internal enum EdgeFlags
    {
        Fill = 1,
        Stroke = 2,
        Gradient = 4,
        Shadow = 8
    }

    /// <summary>
    /// Right and Bottom are stored fields, not computed from a width and height.
    /// </summary>
    internal struct EdgeRect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
        public EdgeFlags Edges;
    }

    internal struct BorderState
    {
        public int Row;
        public int Column;
        public StyleCode Header;
        public StyleCode Footer;
        public StyleCode Title;
        public StyleCode Caption;
        public StyleCode Label;
        public StyleCode Tooltip;
        public StyleCode Legend;
        public StyleCode Note;
        public OuterShape Kind;
        public Color FillColor;
        public Color TextColor;
        public bool Visible;
        public int MinWidth;
        public int MinHeight;
        public int Indent;
        public int Spacing;
    }

    internal enum FillFlags
    {
        Read = 1,
        Write = 2,
        Append = 4
    }

    /// <summary>
    /// There are three groups of values: single bits from 0x100 to 0x10000, small numbers from 1 to
    /// 0x1f, and combinations of the two.
    /// </summary>
    internal enum StyleCode
    {
        Variant1 = 0x100,
        Variant2 = 0x200,
        Variant3 = 0x400,
        Variant4 = 0x800,
        Variant5 = 0x1000,
        Variant6 = 0x2000,
        Variant7 = 0x4000,
        Variant8 = 0x8000,
        Variant9 = 0x10000,
        /// <summary>
        /// This value is the nine high bits OR-ed together: 0x100 through 0x10000 gives 0x1ff00.
        /// </summary>
        Variant10 = 0x1ff00,
        Variant11 = 1,
        Variant12 = 2,
        Variant13 = 3,
        Variant14 = 4,
        Variant15 = 5,
        Variant16 = 6,
        Variant17 = 7,
        Variant18 = 8,
        Variant19 = 9,
        Variant20 = 10,
        Variant21 = 11,
        Variant22 = 12,
        Variant23 = 13,
        Variant24 = 14,
        Variant25 = 15,
        Variant26 = 16,
        Variant27 = 17,
        Variant28 = 18,
        Variant29 = 19,
        Variant30 = 20,
        Variant31 = 21,
        Variant32 = 22,
        Variant33 = 0x17,
        Variant34 = 24,
        Variant35 = 0x19,
        Variant36 = 0x1a,
        Variant37 = 0x1f,
        /// <summary>
        /// From here on, each value joins nonzero high bits to a nonzero low byte. For example,
        /// 0x1101 &amp; 0x1ff00 = 0x1100, and the low byte is 1.
        /// </summary>
        Variant38 = 0x1101,
        Variant39 = 0xa102,
        Variant40 = 0x4103,
        Variant41 = 0x1a04,
        Variant42 = 0x4a05,
        Variant43 = 0x1406,
        Variant44 = 0xa407,
        Variant45 = 0x4408,
        Variant46 = 0x809,
        Variant47 = 0x80a,
        Variant48 = 0x80b,
        Variant49 = 0x800c,
        Variant50 = 0x800d,
        Variant51 = 0x800e,
        Variant52 = 0x1110f,
        Variant53 = 0x14111,
        Variant54 = 0x11414,
        Variant55 = 0x14416,
        Variant56 = 0x1a110,
        Variant57 = 0x11a12,
        Variant58 = 0x14a13,
        Variant59 = 0x1a415,
        Variant60 = 0x1117,
        Variant61 = 0x4118,
        Variant62 = 0x1419,
        Variant63 = 0x441a
    }
}
