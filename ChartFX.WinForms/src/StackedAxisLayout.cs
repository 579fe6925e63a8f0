/*
 * Lays out axis labels by stepping through data values, counting the points inside each label
 * interval and skipping hidden values. GetLabelOffset resets the cursor, finds the first visible
 * value and lays out the first step. LayoutStackedValue keeps the data index and the next boundary
 * in fields between calls. When no visible data remains, the methods fall back to the plain
 * interval or the axis minimum.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;

using ChartFX.WinForms.Internal;

using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	internal abstract class StackedAxisLayout
	{
		protected abstract double ConvertValue(double distance);
		protected double BaseOffset
		{
			get
			{
				return this.baseOffset;
			}
			set
			{
				this.baseOffset = value;
			}
		}
		protected Axis OwnerAxis
		{
			get
			{
				return this.axis;
			}
			private set
			{
				this.axis = value;
			}
		}
		protected AxisScale Scale
		{
			get
			{
				return this.scale;
			}
			set
			{
				this.scale = value;
			}
		}
		public StackedAxisLayout(Axis axis, IDataElement data, int count)
		{
			this.data = data;
			this.OwnerAxis = axis;
			this.count = count;
			Init();
		}
		/// <summary>
		/// Returns the points passed before a visible value exceeds the next boundary. Example:
		/// data 0,1,3,4, boundary 0, interval 2: the boundary becomes 2, 3 exceeds it at the third
		/// step, so from moves to 2 and the result is 1 with validPoints.
		/// </summary>
		protected double LayoutStackedValue(bool validPoints, double interval, ref double value, ref double realValue)
		{
			if (!hasData) {
				return interval;
			}

			int count = this.count;
			if (from >= count) {
				value = prevValue = nextValue;
				return Math.Max(interval, 1);
			}

			double dataValue = nextValue;
			int steps = 0;
			value = nextValue;
			nextValue += interval;
			bool reachedEnd = false;
			while (true) {
				double current = data[from + steps];
				if (!DataUnit.IsValueHidden(current)) {
					dataValue = current;
					if (dataValue > nextValue) {
						// A first value already past the boundary pushes the boundary on through
						// ConvertValue instead of ending the step empty.
						if (steps != 0) {
							break;
						}
						while (dataValue > nextValue) {
							nextValue = Math.Max(ConvertValue(nextValue), dataValue - interval);
						}
					}
				}
				steps++;
				if (from + steps >= count) {
					reachedEnd = true;
					break;
				}
			}

			// Past the end, from exceeds count so later calls take the early return.
			if (reachedEnd) {
				from++;
				nextValue = dataValue;
			}
			from += steps;
			prevValue = nextValue;

			// -1 means no count is wanted.
			if (realValue != -1) {
				realValue = 0;
				for (int index = 0; index < Math.Min(from, count); index++) {
					if (!DataUnit.IsValueHidden(data[index])) {
						realValue++;
					}
				}
			}

			return validPoints ? steps - 1 : steps;
		}

		void Init()
		{
			from = 0;
			hasData = data != null && data.HasData;
		}
		protected double ComputeStart(double start, double interval, out double point)
		{
			point = 0;
			if (!hasData) {
				return start;
			}

			from = (int)(Math.Ceiling(start) - interval);
			nextValue = data[from];
			int count = this.count;
			// Distance from start to the next whole number, e.g. 0.7 for 2.3.
			point = Math.Ceiling(start) - start;
			while (DataUnit.IsValueHidden(nextValue)) {
				from++;
				if (from >= count) {
					hasData = false;
					BaseOffset = 1;
					return OwnerAxis.Min;
				}
				nextValue = data[from];
			}
			return nextValue;
		}
		protected double ResolveOffset(double minValue)
		{
			if (!hasData) {
				return minValue;
			}
			return prevValue;
		}
		public bool IsDataAvailable
		{
			get
			{
				return this.hasData;
			}
		}
		protected virtual double NormalizeValue(double value, AxisScale scale, ref bool endLabel, ref double startValueCorrection)
		{
			Scale = scale;

			// -1 means no correction; the base version returns 0 in every case.
			if (startValueCorrection == -1) {
				return 0;
			}

			if (!hasData) {
				startValueCorrection = (value - scale.MinValue) / BaseOffset;
			}

			return 0;
		}
		public virtual double GetLabelOffset(double minValue, double maxValue, double interval, AxisScale scale, ref bool endLabel, ref double startPointCorrection)
		{
			Init();
			BaseOffset = Math.Abs(interval);
			if ((OwnerAxis.Style & AxisStyles.AutoFirstLabel) == 0) {
				return 0;
			}
			double point;
			minValue = ComputeStart(minValue, maxValue, out point);
			double pos = NormalizeValue(minValue, scale, ref endLabel, ref startPointCorrection);
			if (startPointCorrection != -1 && !hasData) {
				startPointCorrection = pos / BaseOffset;
			}
			// Points in the first step plus the fraction to the next whole position.
			return LayoutStackedValue(true, pos - minValue, ref pos, ref startPointCorrection) + point;
		}

		IDataElement data;
		double prevValue;
		int from;
		double nextValue;
		bool hasData;
		int count;
		double baseOffset;
		Axis axis;
		AxisScale scale;
	}
}
