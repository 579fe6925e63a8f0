/*
 * Dock option values, each a single bit; 0x08 is skipped.
 */
namespace ChartFX.WinForms {
	internal enum DockFlags {
		Flag1 = 0x01,
		Flag2 = 0x02,
		Flag3 = 0x04,
		Flag4 = 0x10
	}
}
