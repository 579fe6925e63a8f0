/*
 * Three combinable value-mode bits; None (0) means no bit is set.
 */
using System;
namespace ChartFX.WinForms {
	[Flags]
	internal enum ValueMode {
		None = 0,
		Flag1 = 1,
		Flag2 = 2,
		Flag3 = 4
	}
}
