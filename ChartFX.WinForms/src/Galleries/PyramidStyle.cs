/*
 * Shape options: an upright or inverted pyramid, an upright or inverted cone, or a funnel.
 */
namespace ChartFX.WinForms.Galleries {
	public enum PyramidStyle {
		UprightPyramid,
		InvertedPyramid,
		UprightCone,
		InvertedCone,
		Funnel
	}
}
