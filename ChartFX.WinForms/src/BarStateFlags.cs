/*
 * Internal bar state bits; Flag1 (0x14) is Flag4 | Flag6 together.
 */
using System;
namespace ChartFX.WinForms {
	[Flags]
	internal enum BarStateFlags {
		Flag1 = 0x14,
		None = 0,
		Flag2 = 0x01,
		Flag3 = 0x02,
		Flag4 = 0x04,
		Flag5 = 0x08,
		Flag6 = 0x10
	}
}
