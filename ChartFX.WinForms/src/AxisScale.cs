/*
 * Two axis scale calculators built on StackedAxisLayout. LabelAxisScale maps axis values to
 * indices in a label collection. When the GroupLabels style finds runs of repeated labels, it
 * widens ticks so each run takes one span. ExpandRange must run first to set that flag.
 * GetLabelOffset must run before FormatValue or the grouped ComputeTicks, because it stores the
 * scale, step and start they read. CustomIntervalScale steps ticks through a repeating array of
 * spacings, keeping its place in m_spaceIndex across calls, and hands range work and label text to
 * a wrapped IScaleCalculator.
 */
using System;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms
{
	internal sealed class LabelAxisScale: StackedAxisLayout, IScaleCalculator
	{
		#region Private Members

		//	Best fit labels
		private ChartFX.WinForms.Internal.ILabelCollection m_labels;
		//	Start value
		private double m_start;
		/// <summary>
		/// Set by ExpandRange when some run of identical consecutive labels is longer than one; it
		/// switches GetLabelOffset and ComputeTicks to run-aware stepping.
		/// </summary>
		private bool m_largerSpaceNeeded;

		#endregion Private Members

		#region Constructors

		public LabelAxisScale(Axis axis, ChartFX.WinForms.Internal.ILabelCollection labels) : base(axis, null, 0)
		{
			m_labels = labels;
		}

		#endregion Constructors

		#region IScaleCalculator Implementation

		void IScaleCalculator.NormalizeRange(ref double min, ref double max)
		{
			GetValidatedMinMax(ref min, ref max);
		}

		/// <summary>
		/// With ForceZero the range is stretched to include zero, e.g. 5..9 becomes 0..9 and -8..-2
		/// becomes -8..0; the return value tells whether ForceZero applied.
		/// </summary>
		private bool GetValidatedMinMax(ref double min, ref double max)
		{
			#region Check
			bool forceZero = (OwnerAxis.Style & AxisStyles.ForceZero) != 0;
			if (forceZero)
			{
				if (min > 0)
					min = 0;
				if (max < 0)
					max = 0;
			}
			return forceZero;
			#endregion Check
		}

		#region Initialization

		public void ExpandRange(double rangeMin, ref double min, ref double max)
		{
			if ((OwnerAxis.Style & AxisStyles.GroupLabels) == 0)
				return;

			#region Extrema
			// Measures runs of equal consecutive labels, with i counting the current run from
			// label 0: for A,A,B,C,C,C the runs are 2,1,3, so minGroup ends at 1 and maxGroup at
			// 3.
			int minGroup = int.MaxValue;
			int maxGroup = 0;

			int i = 1;
			string previousLabel = m_labels[0];

			int labelsCount = m_labels.Count;

			for (int j = 1; j < labelsCount; j ++)
			{
				if (previousLabel != m_labels[j])
				{
					previousLabel = m_labels[j];
					if (i < minGroup)
						minGroup = i;
					if (i > maxGroup)
						maxGroup = i;
					i = 1;
				}
				else
				{
					i ++;
				}
			}

			// The loop records a run only when the label changes, so the last run is closed here.
			if (i < minGroup)
				minGroup = i;
			if (i > maxGroup)
				maxGroup = i;

			// A minimum at or below the shortest run is raised to 1.
			if (min <= minGroup)
				min = 1;

			m_largerSpaceNeeded = maxGroup > 1;
			#endregion Extrema
		}

		protected override double NormalizeValue(double value, AxisScale scaleInfo, ref bool expanded, ref double baseValue)
		{
			base.NormalizeValue(value, scaleInfo, ref expanded, ref baseValue);

			// A value the scale converts to something else yields 0; otherwise it is rounded up to
			// a multiple of BaseOffset, e.g. 7 with BaseOffset 3 gives 9.
			double converted = scaleInfo.ConvertValue(value);
			if (value != converted)
				return 0;

			return Math.Ceiling(converted / BaseOffset) * BaseOffset;
		}

		public override double GetLabelOffset(double value, double start, double interval, AxisScale scaleInfo, ref bool expanded, ref double labelCount)
		{
			// GetLabelNumberForDisplay reads these stored values, so FormatValue and the grouped
			// path of ComputeTicks depend on this call having run.
			base.Scale = scaleInfo;
			BaseOffset = Math.Abs(interval);
			m_start = start;

			if (!m_largerSpaceNeeded)
				return base.GetLabelOffset(value, start, interval, scaleInfo, ref expanded, ref labelCount);

			// Offset moves value to its nearest whole number: 2.2 gives -0.2, while 2.7 gives -0.7
			// and so switches to 3 - 2.7 = 0.3.
			double offset = Math.Floor(value) - value;
			if (offset <= -0.5)
				offset = Math.Ceiling(value) - value;

			expanded = true;
			int nStart = GetLabelNumberForDisplay(value + offset);
			// nEnd is the last label index of the run that starts at nStart.
			int nEnd = GetLabelValueForDisplay(nStart);

			// -1 means no count is wanted; otherwise this counts label changes from the label at
			// ValidatedMin up to nEnd.
			if (labelCount != -1)
			{
				int j = GetLabelNumberForDisplay(scaleInfo.ValidatedMin);
				labelCount = 0;

				for (; j != nEnd; j ++)
				{
					if (m_labels[j] != m_labels[j + 1])
						labelCount += 1;
				}
			}

			// The returned distance spans the whole run plus the rounding offset.
			return nEnd - nStart + offset;
		}

		public double ComputeTicks(double rangeMin, double rangeMax, out bool expanded, out bool concentricLabels, ref double concentricity)
		{
			expanded   = false;
			concentricLabels = true;

			if (m_largerSpaceNeeded)
			{
				// The step covers the run after label nLabel but never falls below BaseOffset.
				int nLabel = GetLabelNumberForDisplay(concentricity);
				return System.Math.Max((double) (GetLabelValueForDisplay(nLabel + 1) - nLabel), BaseOffset);
			}
			else
			{
				return BaseOffset;
			}
		}

		#endregion Initialization

		#region Protected Methods

		/// <summary>
		/// Advances k while the label is non-empty and equals the next one, returning the last
		/// index of that run; for A,A,B starting at 0 it returns 1.
		/// </summary>
		private int GetLabelValueForDisplay(int k)
		{
			while (!string.IsNullOrEmpty(m_labels[k]) && m_labels[k] == m_labels[k + 1])
			{
				k ++;
			}
			return k;
		}

		protected override double ConvertValue(double value)
		{
			return value + BaseOffset;
		}

		#endregion Protected Methods

		#region Public Methods

		#region Label routines

		//	Returns label text for specified value
		public string FormatValue(double value, ValueFormat valueFormat)
		{
			return m_labels[GetLabelNumberForDisplay(value)];
		}

		private int GetLabelNumberForDisplay(double value)
		{
			// Turns an axis value into a label index: scale it by ScaleUnit, subtract the stored
			// start, divide by LabelValue and floor with tolerance.
			value = value * Scale.ScaleUnit;
			int result = (int) GeometryHelper.FloorWithTolerance((value - m_start) / (double) Scale.LabelValue);

			return result;
		}

		#endregion Label routines

		#endregion Public Methods

		#endregion IScaleCalculator Implementation
	}

	internal sealed class CustomIntervalScale: StackedAxisLayout, IScaleCalculator
	{
		#region Private Members

		//	Spaces array
		private double[] m_spaces;
		//	Spaces array offsets
		private double[] m_offsets;

		/// <summary>
		/// Index of the next spacing to use; ConvertValue and GetLabelOffset advance it and
		/// FormatValue reads it.
		/// </summary>
		private int m_spaceIndex;
		private IScaleCalculator m_scaleInfo;

		//	Cycle range (spaces sum)
		private double m_cycleRange;
		/// <summary>
		/// When true the spacings repeat cyclically; otherwise stepping stops at the second-to-last
		/// spacing.
		/// </summary>
		private bool m_reverse;

		//	Start value
		private double m_start;

		//	Fractional offset of the start value
		private double m_offset;

		#endregion Private Members

		#region Constructors

		public CustomIntervalScale(Axis axis, double[] spaces, IScaleCalculator axisScale): base(axis, null, 0)
		{
			m_spaces = spaces;
			m_cycleRange = 0;

			int j = 0;
			m_offsets = new double[spaces.Length];

			// Prefix sums: spacings 1,2,3 give offsets 0,1,3 and a cycle range of 6.
			foreach (double i in spaces)
			{
				double value = (j == 0 ? 0 : m_offsets[j - 1] + spaces[j - 1]);
				m_offsets[j ++] = value;
				m_cycleRange += i;
			}

			m_scaleInfo = axisScale;

			// Arrays of up to two spacings, or whose last spacing is not negative, repeat.
			if (m_spaces.Length <= 2)
				m_reverse = true;
			else
				m_reverse = (spaces[spaces.Length - 1] >= 0);
		}

		#endregion Constructors

		#region IScaleCalculator Members

		#region Protected members

		//	Returns next snap value greater than specified
		protected override double ConvertValue(double value)
		{
			if (m_spaces != null)
			{
				// Takes the current spacing but keeps the sign BaseOffset already had, so a
				// descending axis keeps stepping down; the index then advances, so repeated calls
				// walk through the spacings.
				BaseOffset = (BaseOffset < 0 ? -m_spaces[m_spaceIndex] : m_spaces[m_spaceIndex]);

				if (m_reverse)
				{
					m_spaceIndex = (m_spaceIndex + 1) % m_spaces.Length;
				}
				else
				{
					m_spaceIndex = Math.Min(m_spaceIndex + 1, m_spaces.Length - 2);
				}
			}

			return value + BaseOffset;
		}

		#region Initialization

		public double ComputeTicks(double start, double end, out bool expanded, out bool concentricLabels, ref double concentricity)
		{
			concentricLabels = true;
			expanded = true;

			// The step is the current spacing, and getting it also advances m_spaceIndex.
			if (m_spaces != null)
				return ConvertValue(start) - start;

			return m_scaleInfo.ComputeTicks(start, end, out expanded, out concentricLabels, ref concentricity);
		}

		#endregion Initialization

		#endregion Protected members

		#region Public Methods

		#region Initialization

		public override double GetLabelOffset(double value, double start, double interval, AxisScale scaleInfo, ref bool expanded, ref double labelCount)
		{
			m_start = start;

			if (m_spaces == null)
				return m_scaleInfo.GetLabelOffset(value, m_start, interval, scaleInfo, ref expanded, ref labelCount);

			// The inner call runs for its effect on expanded and labelCount; its return value is
			// replaced below.
			m_scaleInfo.GetLabelOffset(value, m_start, interval, scaleInfo, ref expanded, ref labelCount);

			//	Fractional part of the start value
			m_offset = Math.Ceiling(m_start) - m_start;

			//	Offset in spaces
			double range = value - start;

			//	Offset in cycles
			double pos = range / m_cycleRange;

			//	Start of the current cycle
			double position = Math.Floor(pos) * m_cycleRange;

			//	Set zero-offsets
			m_spaceIndex = 0;
			// Walks the spacings from the start of the current cycle until they pass range. With
			// spacings 1,2,3, start 0 and value 8: range is 8 and the cycle starts at 6. 7 <= 8
			// moves to index 1; 9 > 8 stops, so interval becomes 1.
			interval = m_spaces[m_spaceIndex];
			position += interval;

			while (position <= range)
			{
				m_spaceIndex ++;
				interval = m_spaces[m_spaceIndex];
				position += interval;
			}

			interval = position - range;

			// Counts ticks passed; in the example, 1 full cycle of 3 plus index 1 gives 4.
			if (labelCount != -1)
				labelCount = Math.Floor(pos) * m_spaces.Length + m_spaceIndex;

			// The index moves past the spacing just found, as ConvertValue does, and the returned
			// step subtracts the start's fractional part.
			if (m_reverse)
			{
				m_spaceIndex = (m_spaceIndex + 1) % m_spaces.Length;
			}
			else
			{
				m_spaceIndex = Math.Min(m_spaceIndex + 1, m_spaces.Length - 2);
			}

			return interval - m_offset;
		}

		public void NormalizeRange(ref double min, ref double max)
		{
			m_scaleInfo.NormalizeRange(ref min, ref max);
		}

		public void ExpandRange(double rangeMin, ref double min, ref double max)
		{
			m_scaleInfo.ExpandRange(rangeMin, ref min, ref max);
		}

		#endregion Initialization

		#region Label routines

		//	Returns label text for specified value
		public string FormatValue(double value, ValueFormat valueFormat)
		{
			#region Checks

			if (m_spaces != null)
			{
				double range = value - m_start;
				double pos = range / m_cycleRange;

				// Off a cycle boundary, value snaps to the end of the spacing two places behind
				// m_spaceIndex, wrapping below zero. Index 0 with three spacings uses index 1,
				// giving the cycle start plus 1 + 2.
				if (!pos.Equals(Math.Floor(pos)))
				{
					double position = Math.Floor(pos) * m_cycleRange;

					int i = m_spaceIndex - 2;
					if (i < 0)
						i = m_spaces.Length + i;

					value = position + m_spaces[i] + m_offsets[i];
				}
			}

			return m_scaleInfo.FormatValue(value, valueFormat);
			#endregion Checks
		}

		#endregion Label routines

		#endregion Public Methods

		#endregion IScaleCalculator Members
	}
}
