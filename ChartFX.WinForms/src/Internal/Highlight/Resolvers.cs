/*
 * Decides how chart items look while a value on an axis is highlighted. GetState marks series,
 * points, axis labels, sections and grid lines as highlighted, dimmed or normal. CanHighlight
 * reports which item types can start such a highlight and fills the passed AxisValue with this
 * resolver's axis and value. The Shift key is read at construction and again in OnKey; when held,
 * it swaps a greater-than or less-than test. CustomGridLineResolver applies the same rules for a
 * grid line, filtering series by the line's series index and highlighting only that line among
 * grid lines.
 */
using System.Windows.Forms;

namespace ChartFX.WinForms.Internal.Highlight
{
	public class AxisValueResolver: IHighlightResolver
	{
		#region Variables

		private Axis				axis;
		private double				value;
		private Chart				chart;

		/// <summary>
		/// Set from the Shift key at construction and changed only by OnKey. Equals compares it, so
		/// two resolvers for the same axis and value are unequal if their Shift states differ.
		/// </summary>
		protected bool		ShiftHeld;
		private HighlightCondition	valuesTest;
		/// <summary>
		/// When not null, series drawn in another pane are left Normal rather than tested.
		/// </summary>
		private Pane				axisPane;
		private bool				showAxisValue;
		#endregion

		public AxisValueResolver(Chart chart, Axis axis, double value, HighlightCondition valuesTest, bool showAxisValue)
		{
			this.chart = chart;
			this.axis = axis;
			this.value = value;
			this.valuesTest = valuesTest;
			this.showAxisValue = showAxisValue;
			this.ShiftHeld = (Control.ModifierKeys & Keys.Shift) != Keys.None;
			this.axisPane = this.axis.GetPaneIfPossible();
		}

		public override bool Equals(object obj)
		{
			AxisValueResolver r = obj as AxisValueResolver;
			if (r == null)
				return false;
			if (this.axis != r.axis)
				return false;
			if (this.value != r.value)
				return false;
			return this.ShiftHeld == r.ShiftHeld;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		#region Utility Methods

		/// <summary>
		/// Swaps GreaterThan and LessThan and returns any other condition unchanged. OnKey relies
		/// on that to tell when Shift has no effect.
		/// </summary>
		private static HighlightCondition ReverseCondition(HighlightCondition condition)
		{
			switch (condition)
			{
				case HighlightCondition.GreaterThan:
					return HighlightCondition.LessThan;
				case HighlightCondition.LessThan:
					return HighlightCondition.GreaterThan;
			}
			return condition;
		}

		#endregion

		/// <summary>
		/// A value equal to the target always stays Highlighted. Any condition other than
		/// GreaterThan uses the less-than branch. Example: with a target of 10 and GreaterThan, 8
		/// is Dimmed while 10 and 12 are Highlighted. With Shift held the test becomes LessThan, so
		/// 12 is Dimmed.
		/// </summary>
		protected virtual HighlightState CheckDataValue(double value)
		{
			HighlightCondition condition = this.valuesTest;
			if (ShiftHeld)
			{
				condition = ReverseCondition(condition);
			}
			if (condition == HighlightCondition.GreaterThan)
			{
				if (value < this.value)
					return HighlightState.Dimmed;
			}
			else
			{
				if (value > this.value)
					return HighlightState.Dimmed;
			}
			return HighlightState.Highlighted;
		}

		#region IHighlightResolver Members

		/// <summary>
		/// Series checks run in this order. A negative series index gives Normal. A series other
		/// than a set Series filter is dimmed. A series in another pane is left Normal. A series on
		/// a different axis of this orientation is dimmed. Only point items with data and a
		/// condition reach the value test.
		/// </summary>
		public virtual HighlightState GetState(HighlightType itemType, object item)
		{
			HighlightType type = itemType;
			switch (type)
			{
				case HighlightType.Series:
				case HighlightType.SeriesPoint:
					{
						SeriesPointInfo info = (SeriesPointInfo)item;
						int series = info.Series;
						if (series < 0)
							return HighlightState.Normal;
						if (this.Series >= 0 && series != this.Series)
							return HighlightState.Dimmed;
						SeriesAttributes at = this.chart.Series[series];
						if (this.axisPane != null && this.axisPane != at.Pane)
							return HighlightState.Normal;
						Axis seriesAxis;
						IDataElement yValues;
						// The data matching the axis orientation is tested, X values for an X axis
						// and Y values for a Y axis.
						if (axis.IsY)
						{
							seriesAxis = at.AxisY;
							yValues = (IDataElement)this.chart.Data.Y;
						}
						else
						{
							seriesAxis = at.AxisX;
							yValues = (IDataElement)this.chart.Data.X;
						}
						if (seriesAxis != this.axis)
							return HighlightState.Dimmed;
						if (!yValues.HasData)
							return HighlightState.Normal;
						if (valuesTest == HighlightCondition.None)
							return HighlightState.Normal;
						if (itemType != HighlightType.SeriesPoint)
							return HighlightState.Normal;
						int point = info.Point;
						if (point < 0)
							return HighlightState.Highlighted;
						HighlightState highlightState = CheckDataValue(yValues[series, point]);
						// Between two connected markers, the next point must also pass. With a
						// target of 10 and GreaterThan, a segment from 12 down to 8 is dimmed. The
						// last point has no next point and keeps its own result.
						if (info.InBetween && info.ConnectedMarkers && highlightState == HighlightState.Highlighted)
						{
							int next = point + 1;
							if (next < this.chart.Data.Points)
								highlightState = CheckDataValue(yValues[series, next]);
						}
						return highlightState;
					}
				case HighlightType.Axis:
				case HighlightType.AxisValue:
					{
						AxisValue axisValue = (AxisValue)item;
						Axis itemAxis = axisValue.Axis;
						// The highlighted axis itself is Highlighted. Among its labels, only the
						// one exactly at the target is Highlighted and the rest are Dimmed; all
						// are left Normal when showAxisValue is false.
						if (this.axis == itemAxis)
						{
							if (itemType != HighlightType.AxisValue)
								return HighlightState.Highlighted;
							if (!showAxisValue)
								return HighlightState.Normal;
							if (this.value == axisValue.Value)
								return HighlightState.Highlighted;
							return HighlightState.Dimmed;
						}
						// Other axes with the same orientation and pane are dimmed. Axes that
						// differ in either are left Normal.
						if (this.axis.IsY != itemAxis.IsY || this.axis.GetPaneIfPossible() != itemAxis.GetPaneIfPossible())
							return HighlightState.Normal;
						return HighlightState.Dimmed;
					}
				case HighlightType.Attributes:
					return HighlightState.Normal;
				case HighlightType.AxisSectionText:
					{
						AxisSectionTest axisSectionText = (AxisSectionTest)item;
						if (axisSectionText.Axis == this.axis)
							return HighlightState.Normal;
						return HighlightState.Dimmed;
					}
				case HighlightType.CustomGridLine:
					{
						CustomGridLine cgl = (CustomGridLine)item;
						if (cgl.Axis.GetPaneIfPossible() == this.axis.GetPaneIfPossible())
							return HighlightState.Dimmed;
						return HighlightState.Normal;
					}
				case HighlightType.AxisSection:
					{
						if (showAxisValue)
							return HighlightState.Dimmed;
						return HighlightState.Normal;
					}
				case HighlightType.Point:
					return HighlightState.Normal;
			}
			return HighlightState.Normal;
		}

		/// <summary>
		/// -1 means no series filter.
		/// </summary>
		protected virtual int Series
		{
			get{return -1;}
		}

		/// <summary>
		/// A series can start a highlight only when there is no value condition or a series filter
		/// is set. A point can start one only when there is a condition. For axes and labels, the
		/// target axis and value are written back into the passed AxisValue.
		/// </summary>
		public Highlightable CanHighlight(HighlightType itemType, object item)
		{
			switch (itemType)
			{
				case HighlightType.Series:
					if (this.valuesTest == HighlightCondition.None)
						return Highlightable.Yes | Highlightable.Unknown;
					if (this.Series >= 0)
						return Highlightable.Yes | Highlightable.Unknown;
					return Highlightable.No;
				case HighlightType.SeriesPoint:
					if (this.valuesTest != HighlightCondition.None)
						return Highlightable.Yes | Highlightable.Unknown;
					return Highlightable.No;
				case HighlightType.Axis:
				case HighlightType.AxisValue:
					{
						if (itemType == HighlightType.AxisValue && !this.showAxisValue)
							return Highlightable.No;
						AxisValue axisValue = (AxisValue)item;
						axisValue.Axis = this.axis;
						axisValue.Value = this.value;
						return Highlightable.Yes;
					}
			}
			return Highlightable.No;
		}

		/// <summary>
		/// Returns true, after storing the new state, only when Shift changed and the condition can
		/// be swapped. Otherwise nothing changes.
		/// </summary>
		bool IHighlightResolver.OnKey()
		{
			bool shift = (Control.ModifierKeys & Keys.Shift) != Keys.None;
			if (ShiftHeld == shift)
				return false;
			if (valuesTest == ReverseCondition(valuesTest))
				return false;
			ShiftHeld = shift;
			return true;
		}

		HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs()
		{
			return new HighlightingEventArgs(this.axis);
		}

		#endregion
	}

	public sealed class CustomGridLineResolver : AxisValueResolver, IHighlightResolver
	{
		#region Variables

		private CustomGridLine customGridLine;

		#endregion

		/// <summary>
		/// Passes false for showAxisValue, so axis labels and axis sections stay Normal.
		/// </summary>
		public CustomGridLineResolver(Chart chart, CustomGridLine gridLine)
			: base(chart, gridLine.Axis, gridLine.NumericValue, gridLine.Highlight.Condition, false)
		{
			this.customGridLine = gridLine;
		}

		#region IHighlightResolver Members

		/// <summary>
		/// Among grid lines, only this resolver's own line, compared by reference, is highlighted.
		/// Every other item type goes through the base rules.
		/// </summary>
		HighlightState IHighlightResolver.GetState(HighlightType itemType, object item)
		{
			if (itemType == HighlightType.CustomGridLine)
			{
				if (item == this.customGridLine)
					return HighlightState.Highlighted;
				return HighlightState.Dimmed;
			}
			return base.GetState(itemType, item);
		}

		/// <summary>
		/// The event args carry the grid line instead of the axis.
		/// </summary>
		HighlightingEventArgs IHighlightResolver.GetHighlightingEventArgs()
		{
			return new HighlightingEventArgs(this.customGridLine);
		}

		#endregion

		protected override int Series
		{
			get
			{
				return this.customGridLine.Series.SeriesIndex;
			}
		}
	}
}
