/*
 * Selects which items are exploded: none, all, only the first, or only the last.
 */
namespace ChartFX.WinForms.Galleries {
	public enum ExplodingMode {
		None,
		All,
		First,
		Last
	}
}
