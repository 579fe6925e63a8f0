/*
 * Five list parts with consecutive values, Header at 0 through Help at 4.
 */
namespace ChartFX.WinForms.Internal.UI {
	internal enum ListPart {
		Header = 0,
		Body = 1,
		Down = 2,
		Scroll = 3,
		Help = 4
	}
}
