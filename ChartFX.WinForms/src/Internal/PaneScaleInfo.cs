/*
 * Plain value giving a pane's series count, depth, side-by-side count, bounds and whether it has
 * several scales; assignment copies it whole.
 */
namespace ChartFX.WinForms.Internal
{
	using System.Drawing;

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Legacy")]
    public struct PaneScaleInfo
	{
		public int seriesCount;

		public int depth;

		public int sideBySide;

		public Rectangle bounds;

		public bool multipleScales;
	}
}
