/*
 * Element bit flags 0x02, 0x04 and 0x20, which combine freely.
 */
using System;
namespace ChartFX.WinForms {
	[Flags]
	internal enum ElementFlags {
		Flag1 = 0x02,
		Flag2 = 0x04,
		Flag3 = 0x20
	}
}
