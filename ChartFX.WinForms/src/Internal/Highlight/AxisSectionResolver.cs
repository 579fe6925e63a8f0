/*
 * Decides which chart items to highlight or dim from the numeric range of one axis section. The
 * constructor turns the section bounds into m_from and m_to. When the scale is not using X data
 * but X values exist, the bounds are read as 1-based positions into the X data; otherwise they are
 * used as they are. CheckDataValue and the series-point branch of GetState test for a value inside
 * the inclusive range, then invert the result when Shift is held and invert it again for the
 * Outside condition. Shift together with Outside therefore cancel out. Two resolvers are equal
 * when they refer to the same section.
 */
namespace ChartFX.WinForms.Internal.Highlight
{
	public class AxisSectionResolver : AxisValueResolver, IHighlightResolver
	{
		private double m_from;

		private double m_to;

		private AxisSection m_axisSection;

		public override bool Equals(object obj)
		{
			if (obj is AxisSectionResolver axisSectionResolver)
			{
				return axisSectionResolver.m_axisSection == m_axisSection;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return m_axisSection.GetHashCode();
		}

		public AxisSectionResolver(Chart chart, Axis axis, AxisSection section)
			: base(chart, axis, 0.0, HighlightCondition.GreaterThan, showAxisValue: false)
		{
			ScaleInfoBase scaleInfo = axis.Ambient.ScaleInfo;

			if (!scaleInfo.m_useXData && scaleInfo.m_data.X.HasData)
			{
				// Bounds are truncated and then shifted to 0-based positions; for example, a
				// FromNumeric of 2.7 becomes 2 and reads X[1].
				int num = (int)section.FromNumeric;
				int num2 = (int)section.ToNumeric;
				m_from = scaleInfo.m_data.X[num - 1];
				m_to = scaleInfo.m_data.X[num2 - 1];
			}
			else
			{
				m_from = section.FromNumeric;
				m_to = section.ToNumeric;
			}
			m_axisSection = section;
		}

		protected override HighlightState CheckDataValue(double value)
		{
			bool flag;
			// The range is inclusive at both ends: with from 10 and to 20, a value of 20 is
			// highlighted and 20.5 is dimmed.
			if (value >= m_from)
			{
				flag = value <= m_to;
			}
			else
			{
				flag = false;
			}
			if (ShiftHeld)
			{
				flag = !flag;
			}
			if (m_axisSection.Highlight.Condition == AxisSectionCondition.Outside)
			{
				flag = !flag;
			}
			if (flag)
			{
				return HighlightState.Highlighted;
			}
			return HighlightState.Dimmed;
		}

		public override HighlightState GetState(HighlightType itemType, object item)
		{
			bool flag;
			if (itemType == HighlightType.AxisSection)
			{
				AxisSectionTest axisSectionTest = (AxisSectionTest)item;
				if (axisSectionTest.Section == m_axisSection)
				{
					return HighlightState.Highlighted;
				}
				return HighlightState.Dimmed;
			}
			if (itemType == HighlightType.SeriesPoint)
			{
				// Series points are compared by point index only on a non-Y axis with no X data;
				// every other case falls through to the base resolver.
				if (!m_axisSection.Axis.IsY && !m_axisSection.Ambient.ScaleInfo.m_data.X.HasData)
				{
					SeriesPointInfo seriesPointInfo = (SeriesPointInfo)item;
					if (seriesPointInfo.Point >= m_from)
					{
						flag = seriesPointInfo.Point <= m_to;
					}
					else
					{
						flag = false;
					}
					if (ShiftHeld)
					{
						flag = !flag;
					}
					if (m_axisSection.Highlight.Condition == AxisSectionCondition.Outside)
					{
						flag = !flag;
					}
					if (!flag)
					{
						return HighlightState.Dimmed;
					}
					return HighlightState.Highlighted;
				}
			}
			else if (itemType == HighlightType.AxisSectionText)
			{
				AxisSectionTest axisSectionTest2 = (AxisSectionTest)item;
				if (axisSectionTest2.Section == m_axisSection)
				{
					return HighlightState.Highlighted;
				}
				return HighlightState.Dimmed;
			}
			else if (itemType == HighlightType.Axis)
			{
				// Axis items are always dimmed while a section is highlighted.
				return HighlightState.Dimmed;
			}
			return base.GetState(itemType, item);
		}

		HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs()
		{
			return new HighlightingEventArgs(m_axisSection);
		}
	}
}
