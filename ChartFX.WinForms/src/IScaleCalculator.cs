/*
 * Axis scale arithmetic: min and max are adjusted in place through ref, ticks and label offsets
 * are computed, and values are formatted. ComputeTicks may update step and reports through out
 * flags whether min or max moved.
 */
namespace ChartFX.WinForms {
	internal interface IScaleCalculator {
		void NormalizeRange(ref double min, ref double max);
		void ExpandRange(double value, ref double min, ref double max);
		double GetLabelOffset(double value, double min, double max, AxisScale scale, ref bool changed, ref double offset);
		double ComputeTicks(double min, double max, out bool adjustMin, out bool adjustMax, ref double step);
		string FormatValue(double value, ValueFormat format);
		bool IsDataAvailable
		{ get; }
	}
}
