/*
 * Render option bits with composite masks: Flag5 (0xE0) combines Flag2, Flag3 and Flag4, Flag8
 * (0xFFF) spans the low twelve bits, and Flag25 (0x7FFFFFFF) sets every non-sign bit. Standard is
 * zero, meaning no options.
 */
using System;
namespace ChartFX.WinForms {
	[Flags]
	internal enum RenderOptions {
		Flag1 = 0x00000001,
		Flag2 = 0x00000020,
		Flag3 = 0x00000040,
		Flag4 = 0x00000080,
		Flag5 = 0x000000E0,
		Flag6 = 0x00000200,
		Flag7 = 0x00000400,
		Flag8 = 0x00000FFF,
		Flag9 = 0x00001000,
		Flag10 = 0x00002000,
		Flag11 = 0x00004000,
		Flag12 = 0x00008000,
		Flag13 = 0x00010000,
		Flag14 = 0x00020000,
		Flag15 = 0x00040000,
		Flag16 = 0x00080000,
		Flag17 = 0x00100000,
		Flag18 = 0x00200000,
		Flag19 = 0x00400000,
		Flag20 = 0x00800000,
		Flag21 = 0x01000000,
		Flag22 = 0x02000000,
		Flag23 = 0x04000000,
		Flag24 = 0x08000000,
		Flag25 = 0x7FFFFFFF,
		Standard = 0
	}
}
