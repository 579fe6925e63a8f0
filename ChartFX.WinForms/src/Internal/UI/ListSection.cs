/*
 * Two list sections with explicit values, Top at 0 and Bottom at 3.
 */
namespace ChartFX.WinForms.Internal.UI {
	internal enum ListSection {
		Top = 0,
		Bottom = 3
	}
}
