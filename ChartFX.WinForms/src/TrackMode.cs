/*
 * Tracking direction: off, horizontal, vertical, both, or custom.
 */
namespace ChartFX.WinForms {
	internal enum TrackMode {
		Off,
		Horizontal,
		Vertical,
		Both,
		Custom
	}
}
