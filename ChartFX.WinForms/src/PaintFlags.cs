/*
 * Painting bits; AllMask (0xF000) covers the top nibble, and Flag13 (0x3000) equals Flag10 |
 * Flag11.
 */
using System;
namespace ChartFX.WinForms {
	[Flags]
	internal enum PaintFlags {
		None = 0,
		Flag1 = 0x0001,
		Flag2 = 0x0002,
		Flag3 = 0x0004,
		Flag4 = 0x0010,
		Flag5 = 0x0020,
		Flag6 = 0x0040,
		Flag7 = 0x0080,
		Flag8 = 0x0100,
		Flag9 = 0x0200,
		Flag10 = 0x1000,
		Flag11 = 0x2000,
		Flag12 = 0x4000,
		AllMask = 0xF000,
		Flag13 = 0x3000
	}
}
