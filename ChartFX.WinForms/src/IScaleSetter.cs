/*
 * Accepts a single double as the new scale value.
 */
namespace ChartFX.WinForms {
	internal interface IScaleSetter {
		void SetScale(double value);
	}
}
