/*
 * Edit actions with explicit values, None at 0 and Commit at 6.
 */
namespace ChartFX.WinForms.Internal.UI {
	internal enum EditAction {
		None = 0,
		Commit = 6
	}
}
