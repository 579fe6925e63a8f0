/*
 * Selects which value array clipping applies to: YValues or YFromValues.
 */
namespace ChartFX.WinForms.Internal {
	public enum ClippingMember	{
		YValues, 
		YFromValues
	}
}
