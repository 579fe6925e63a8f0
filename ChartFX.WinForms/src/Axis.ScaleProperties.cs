using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Defines an axis.
	/// </summary>
	public abstract partial class Axis : AxisSectionBase, Internal.IRequiresIndex, IDisposable, SysaVo.WinForms.Internal.IPersistable, ChartFX.WinForms.Internal.ILegendItemCollection, ChartFX.WinForms.Internal.IVisualHitTestElement, ChartFX.WinForms.Internal.IScrollBarContainer, ChartFX.WinForms.Internal.Highlight.IHighlightObject, IChartCommandContext, ChartFX.WinForms.Internal.IUIObjPaint, ChartFX.WinForms.Internal.ITrackableHitTestElement, SysaVo.WinForms.Internal.IPropertyManagerContainer
	{
		/// <summary>
		/// Gets or sets a value that indicates if the axis should inverts its direction or not.
		/// </summary>
		/// <value><b>true</b> if the axis must be inverted; otherwise, <b>false</b>.</value>
		/// <remarks>By default the axes grows from left to right if it is an horizontal axis or from
		/// bottom to top if it is a vertical axis. When this property is set to true
		/// the axis will grow in the opposite direction.</remarks>
		[NotifyParentProperty(true), SysaVo.WinForms.Internal.XmlDescription("Axis.Inverted")]
		[DefaultValue(false)]
		public bool Inverted
		{
			get { return HasStyle(AxisStyles.Inverted); }
			set
			{
				propertyManager.Set(value, 6);
				SetStyleFlag(AxisStyles.Inverted, value);
				Repaint(ChartFX.WinForms.Internal.RepaintFlags.LeftMargin|ChartFX.WinForms.Internal.RepaintFlags.TopMargin|ChartFX.WinForms.Internal.RepaintFlags.RightMargin|ChartFX.WinForms.Internal.RepaintFlags.BottomMargin|ChartFX.WinForms.Internal.RepaintFlags.Invalidate|ChartFX.WinForms.Internal.RepaintFlags.ReloadDesignTimeData);
			}
		}

		/// <summary>
		/// Gets or sets the amount (in pixels) of extra space between the axes of a chart.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public int Separation
		{
			get { return separation; }
			set
			{
				separation = propertyManager.Set(value, 13);
				Repaint(repaintFlags | ChartFX.WinForms.Internal.RepaintFlags.Invalidate);
			}
		}

		/// <summary>
		/// Gets the <see cref="ChartFX.WinForms.Line"/> instance which defines the style of the axis line.
		/// </summary>
		[NotifyParentProperty(true), SysaVo.WinForms.Internal.XmlDescription("Axis.Line")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Line Line { get { return axisLine; } }

		/// <summary>
		/// Gets or sets the current scrolling position of an axis using a percentage between 0 and 1.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public double ScrollPositionPercentage
		{
			get
			{
				// The divisor is the scrollable pixel span, total size minus labelBreakCount; it
				// reads as 0..1 only while marginOffset stays within that span. When total size
				// equals labelBreakCount the division yields Infinity or NaN rather than throwing,
				// since it is done in double.
				return (double)marginOffset / ((double)totalSizeInPixels - (double)labelBreakCount);
			}
			set
			{
				// Inverse of the getter: for example 0.25 with totalSizeInPixels 1000 and
				// labelBreakCount 200 gives pixel 200. The cast truncates toward zero and
				// negatives are clamped to 0, but values above 1 are not clamped at the top.
				int pixel = (int)(value * (totalSizeInPixels - labelBreakCount));
				if (pixel < 0)
					pixel = 0;
				// Unchanged positions skip both the property store and the repaint, so setting the
				// same scroll value repeatedly costs nothing.
				if (pixel != marginOffset)
				{
					marginOffset = propertyManager.Set(pixel, 21);
					Repaint(ChartFX.WinForms.Internal.RepaintFlags.SizeChanged|ChartFX.WinForms.Internal.RepaintFlags.Invalidate);
				}
			}
		}
		/// <summary>
		/// Gets or sets the current scrolling position of an axis in pixels.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int ScrollPositionPixel
		{
			get { return marginOffset; }
			set
			{
				if (value < 0)
					value = 0;
				if (value != marginOffset)
				{
					// Shares property slot 21 with ScrollPositionPercentage, so both setters write
					// the same stored offset.
					marginOffset = propertyManager.Set(value, 21);
					Repaint(ChartFX.WinForms.Internal.RepaintFlags.SizeChanged|ChartFX.WinForms.Internal.RepaintFlags.Invalidate);
				}
			}
		}

		/// <summary>
		/// Gets or sets the current scrolling position of an axis. Use this property to know the
		/// current zooming position of an axis that uses a <see cref="ChartFX.WinForms.Zooming.FixedTimeZoomingStrategy"/>.
		/// </summary>
		[Obsolete("Use ScrollPositionPercentage or ScrollPositionPixel")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int ScrollPosition
		{
			// Scales the 0..1 position by ScrollStep times the visible range width; for example
			// 0.5 * 0.1 * (200 - 0) gives 10.
			get { return (int)(ScrollPositionPercentage * ScrollStep * (rangeEnd - baseOffset)); }
			set
			{
				// The divisor must be non-zero; a zero ScrollStep or an empty range gives Infinity
				// or NaN, which then flows into the percentage setter.
				ScrollPositionPercentage = value / (ScrollStep * (rangeEnd - baseOffset));
			}
		}

		/// <summary>
		/// Gets the size of the zoom window.
		/// </summary>
		[Obsolete("Use GetScrollView")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int ScrollSize
		{
			get
			{
				// Scale info is refreshed first so ScrollStep reflects the current layout; with
				// ScrollStep 0.3 the result is Ceiling(3.33) = 4.
				Ambient.UpdateScaleInfo(null, false, Rectangle.Empty);
				return (int)Math.Ceiling(1d / ScrollStep);
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates if the axis must enable scrolling or not.
		/// </summary>
		/// <value><b>true</b> if the axis can be scrolled; otherwise, <b>false</b>.</value>
		[SysaVo.WinForms.Internal.XmlDescription("Axis.AutoScroll")]
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool AutoScroll
		{
			// Scrolling counts as enabled whenever PixelsPerUnit has been explicitly set, so
			// setting PixelsPerUnit directly also turns AutoScroll on.
			get { return propertyManager.IsSet(22); }
			set
			{
				// Enabling scrolling picks a fixed density of 40 pixels per unit; disabling clears
				// it so the axis fits its size again.
				if (value)
					PixelsPerUnit = 40;
				else
					ResetPixelsPerUnit();
				// The total pixel size depends on pixels per unit, so it must be recomputed after
				// either branch.
				ResetTotalSizeInPixels();
				Repaint(ChartFX.WinForms.Internal.RepaintFlags.SizeChanged | ChartFX.WinForms.Internal.RepaintFlags.Invalidate);
			}
		}
		/// <summary>
		/// Gets or sets a value specifing how many pixels the axis must
		/// address in one unit.
		/// </summary>
		[DefaultValue(0)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double PixelsPerUnit
		{
			get { return pixelsPerUnit; }
			set
			{
				// Scale info is refreshed before storing so the new density applies to current
				// scale data.
				Ambient.UpdateScaleInfo(null, false, Rectangle.Empty);
				// Zero means automatic: the value is reset rather than stored, which also turns
				// AutoScroll off.
				if (value == 0)
					ResetPixelsPerUnit();
				else
					pixelsPerUnit = propertyManager.Set(value, 22);
				ResetTotalSizeInPixels();
				Repaint(ChartFX.WinForms.Internal.RepaintFlags.SizeChanged|ChartFX.WinForms.Internal.RepaintFlags.Invalidate);
			}
		}

		/// <summary>
		/// Gets a value that indicates if the axis is horizontal or not.
		/// </summary>
		/// <value><b>true</b> if the axis is horizontal; otherwise, <b>false</b>.</value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public bool Horizontal
		{
			get
			{
				// Without an owning chart the orientation falls back to the main-axis flag: the
				// main axis is vertical and any other axis horizontal.
				if (Ambient == null)
					return !isMainAxis;
				return IsOrientationMatch(Ambient.ScaleInfo);
			}
		}

		/// <summary>
		/// Gets or sets a value that defines the space between lines in axis labels.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue(1.5)]
		public double LineSpacing
		{
			get { return lineSpacing; }
			set
			{
				lineSpacing = propertyManager.Set(value, 14);
				Repaint(repaintFlags | ChartFX.WinForms.Internal.RepaintFlags.Invalidate);
			}
		}

		/// <summary>
		/// Gets or sets the maximum percentage of space in the chart that an axis can occupy.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		[DefaultValue(100)]
		public int MaxSizePercentage
		{
			get { return maxSizePercentage; }
			set
			{
				maxSizePercentage = propertyManager.Set(value, 15);
				Repaint(repaintFlags | ChartFX.WinForms.Internal.RepaintFlags.Invalidate);
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates how to trim a label.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public StringTrimming LabelTrimming
		{
			get { return labelTrimming; }
			set
			{
				labelTrimming = propertyManager.Set(value, 16);
				Repaint(ChartFX.WinForms.Internal.RepaintFlags.Invalidate);
			}
		}

		/// <summary>
		/// Gets a collection of <see cref="CustomGridLine"/> instances defining lines to be drawn in absolute positions.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[SysaVo.WinForms.Internal.XmlDescription("Axis.CustomGridLines"), TypeConverter(typeof(SysaVo.WinForms.Internal.CollectionTypeConverter))]
		[Editor("ChartFX.Designer.CfxCollectionEditor,ChartFX.Designer.8, Version=8.0.5128.33636, Culture=neutral, PublicKeyToken=a1878e2052c08dce", typeof(System.Drawing.Design.UITypeEditor))]
		public Collection<CustomGridLine> CustomGridLines
		{
			get
			{
				// Created on first access so the collection is bound to the current Ambient; an
				// axis whose grid lines are never read keeps this field null.
				if (customGridLines == null)
					customGridLines = new CustomGridLineCollection(Ambient, this);
				return customGridLines;
			}
		}

		/// <summary>
		/// Gets a collection of <see cref="AxisSection"/> instances related to this axis.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[SysaVo.WinForms.Internal.XmlDescription("Axis.Sections")]
		[Editor("ChartFX.Designer.CfxCollectionEditor,ChartFX.Designer.8, Version=8.0.5128.33636, Culture=neutral, PublicKeyToken=a1878e2052c08dce", typeof(System.Drawing.Design.UITypeEditor))]
		[TypeConverter(typeof(SysaVo.WinForms.Internal.CollectionTypeConverter))]
		public Collection<AxisSection> Sections
		{
			get
			{
				// Lazily created like CustomGridLines; the null check matters to
				// ShouldSerializeSections, which treats null as nothing to save.
				if (sections == null)
					sections = new AxisSectionCollection(Ambient, this);
				return sections;
			}
		}

		/// <summary>
		/// Gets or sets the margin that an axis must preserve from its minimum extremity.
		/// </summary>
		[SysaVo.WinForms.Internal.XmlDescription("Axis.MarginFromMin")]
		[NotifyParentProperty(true)]
		public int MarginFromMin
		{
			// Stored values may be negative, but the getter always reports the magnitude.
			get { return Math.Abs(marginFromMin); }
			set
			{
				marginFromMin = propertyManager.Set(value, 27);
				Repaint(ChartFX.WinForms.Internal.RepaintFlags.SizeChanged|ChartFX.WinForms.Internal.RepaintFlags.Invalidate);
			}
		}

		/// <summary>
		/// Gets or sets a value that determines how many pixels the axis will always preserve
		/// from its maximum extremity.
		/// </summary>
		[SysaVo.WinForms.Internal.XmlDescription("Axis.MarginFromMax")]
		[NotifyParentProperty(true)]
		public int MarginFromMax
		{
			get { return Math.Abs(marginFromMax); }
			set
			{
				marginFromMax = propertyManager.Set(value, 28);
				Repaint(ChartFX.WinForms.Internal.RepaintFlags.SizeChanged|ChartFX.WinForms.Internal.RepaintFlags.Invalidate);
			}
		}

		#region Methods

		/// <summary>
		/// Updates the scales according to the data and their scale relation.
		/// </summary>
		public void AdjustScale()
		{
			// double.MaxValue in Min marks an axis with no data range yet, so there is nothing to
			// fit.
			if (Min == (DataUnit)double.MaxValue)
				return;

			ResetScale2();
			double minValue = (double)Min;
			double maxValue = (double)Max;
			// A range given high-to-low is swapped so the scale always fits with min not greater
			// than max.
			bool inverted = minValue > maxValue;

			if (inverted)
				BorderColors.Swap(ref minValue, ref maxValue);

			// The scale may widen the pair in place; the fitted ends go to the first and last
			// scales, so a multi-scale axis keeps its inner boundaries.
			// A logarithmic scale is widened to whole powers of its base instead.
			LogarithmicAxisScale logScale = FirstScale as LogarithmicAxisScale;
			if (logScale != null)
				logScale.NormalizeRange(ref minValue, ref maxValue);
			else
				GetOrCreateScale(Ambient.ScaleInfo).NormalizeRange(ref minValue, ref maxValue);
			FirstScale.MinValue = minValue;
			LastScale.MaxValue = maxValue;
			Repaint(this.AffectedMargins | ChartFX.WinForms.Internal.RepaintFlags.Invalidate);
		}

		/// <summary>
		/// Converts a <see cref="ChartFX.WinForms.DataUnit"/> into a pixel according to the <see cref="ChartFX.WinForms.Axis"/> scales.
		/// </summary>
		/// <param name="value">Value to be converted.</param>
		/// <returns>Returns the conversion of <i>value</i> parameter into a pixel based on the <see cref="ChartFX.WinForms.Axis"/> populated scales.</returns>
		public int ValueToPixel(DataUnit value)
		{
			return ValueToAbsolute(Ambient.ScaleInfo, FirstScale, (double)value);
		}

		#region IUnitaryMapping Members

		/// <summary>
		/// Converts a pixel into a <see cref="ChartFX.WinForms.DataUnit"/> according to the <see cref="ChartFX.WinForms.Axis"/> scales.
		/// </summary>
		/// <param name="pixel">Pixel to be converted.</param>
		/// <returns>Returns the conversion of <i>pixel</i> parameter into a <see cref="ChartFX.WinForms.DataUnit"/> according to the <see cref="ChartFX.WinForms.Axis"/> populated scales.</returns>
		public DataUnit PixelToValue(int pixel)
		{
			return (DataUnit)PixelToValue2(Ambient.ScaleInfo, pixel);
		}

		#endregion

		/// <summary>
		/// Resets the maximum or minimum values.
		/// </summary>
		public void ResetScale()
		{
			ResetScale(true);
		}

		/// <summary>
		/// Resets the maximum or minimum values.
		/// </summary>
		/// <param name="force">Forces chart reseting.</param>
		public void ResetScale(bool force)
		{
			// The data range is always cleared, even when the fixed scale ends below are left
			// untouched.
			ResetDataRange(ref dataMin, ref dataMax);
			if (!force)
			{
				// A non-forced reset leaves the scale alone when both ends are fixed or the axis
				// carries DoNotReset.
				if (HasFixedMin && HasFixedMax)
					return;
				if ((styles & AxisStyles.DoNotReset) != 0)
					return;
			}
			// Forced resets clear even fixed ends; otherwise only the ends not fixed are
			// recomputed.
			if (force || !HasFixedMin)
				FirstScale.ResetFrom();
			if (force || !HasFixedMax)
				LastScale.ResetTo();
			Repaint(repaintFlags|ChartFX.WinForms.Internal.RepaintFlags.SizeChanged|ChartFX.WinForms.Internal.RepaintFlags.Invalidate|ChartFX.WinForms.Internal.RepaintFlags.CommandsAxis);
		}

		/// <summary>
		/// Sets minimum and maximum values of an axis wiew in a MinMax range and may initiate
		/// a reload of data according to that MinMax range.
		/// </summary>
		/// <param name="min">The minimum value of the scroll view.</param>
		/// <param name="max">The maximum value of the scroll view.</param>
		public void SetScrollView(DataUnit min, DataUnit max)
		{
			this.SetRange((double)min, (double)max);
		}

		/// <summary>
		/// Gets minimum and maximum values from an axis wiew in a MinMax range.
		/// </summary>
		/// <param name="min">Reference to where the chart will store the MinValue.</param>
		/// <param name="max">Reference to where the chart will store the MaxValue.</param>
		public void GetScrollView(out DataUnit min, out DataUnit max)
		{
			min = (DataUnit)baseOffset;
			max = (DataUnit)rangeEnd;
		}

		/// <summary>
		/// Zooms the specified axis within  and entry range.
		/// </summary>
		/// <remarks>Calling this method will initiate a reload of data.</remarks>
		/// <param name="min">The minimum value of the axis.</param>
		/// <param name="max">The maximum value of the axis.</param>
		public void Zoom(DataUnit min, DataUnit max)
		{
			// The pre-zoom total pixel size is saved only on the first zoom, and only if it was
			// set explicitly; 0 means it was automatic. Nested zooms keep the first saved value so
			// ZoomOff returns to the unzoomed state.
			if (!zoomed)
			{
				Zoomed = true;
				minorTickCount = propertyManager.IsSet(23)? totalSizeInPixels:0;
			}
			this.SetRange((double)min, (double)max);
		}

		/// <summary>
		/// Turns off zooming on the axis.
		/// </summary>
		public void ZoomOff()
		{
			if (!zoomed)
				return;

			// Restores the size saved by Zoom, or recomputes it when it was automatic.
			if (minorTickCount != 0)
				totalSizeInPixels = minorTickCount;
			else
				ResetTotalSizeInPixels();

			ResetZoomed();
			ChartFX.WinForms.Internal.RepaintFlags repaint = ChartFX.WinForms.Internal.RepaintFlags.SizeChanged | ChartFX.WinForms.Internal.RepaintFlags.Invalidate | ChartFX.WinForms.Internal.RepaintFlags.ApplyToAll;
			// Only the main X axis forces a layout recalculation when zoom ends.
			if (IsMainXAxis)
				repaint |= ChartFX.WinForms.Internal.RepaintFlags.RecalcLayout;
			Repaint(repaint);
		}
		#endregion

		#region Accessors
		#region LogBase

		/// <summary>
		/// Gets or sets a value that indicates the logarithmic base used by the code to calculate the
		/// scale of a logarithmic axis. By setting this to 0 the axis will work in a linear way.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[Obsolete("Use LogarithmicAxisScale")]
		public double LogBase
		{
			get
			{
				// Only the first scale is consulted; a non-logarithmic scale reports 0, meaning
				// linear.
				LogarithmicAxisScale scale = Scales[0] as LogarithmicAxisScale;
				if (scale != null)
					return scale.Base;
				return 0;
			}
			set
			{
				// Any non-zero base replaces the first scale with a new logarithmic scale,
				// dropping settings held by the old scale object.
				if (value != 0)
				{
					LogarithmicAxisScale scale = new LogarithmicAxisScale();
					scale.Base = value;
					Scales[0] = scale;
					return;
				}

				// Zero replaces the first scale with a fresh linear scale.
				Scales[0] = new LinearAxisScale();
			}
		}

		#endregion

		#region CustomSteps

		/// <summary>
		/// Sets a list of custom step values.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double[] CustomSteps
		{
			get { return Scales[0].CustomSteps; }
			set { Scales[0].CustomSteps = value; }
		}

		#endregion

		#region FirstLabel

		/// <summary>
		/// Sets the first label to be displayed in zero based index notation.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int FirstLabel
		{
			get { return Scales[0].FirstLabel; }
			set { Scales[0].FirstLabel = value; }
		}

		#endregion

		#region Step

		/// <summary>
		/// Sets the distance between major (labeled) ticks.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DataUnit Step
		{
			get { return Scales[0].Step; }
			set { Scales[0].Step = value; }
		}

		#endregion

		#region ScaleUnit

		/// <summary>
		/// Gets or sets a fixed point where major ticks will be placed from.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DataUnit ScaleUnit
		{
			get { return (DataUnit)Scales[0].ScaleUnit; }
			set { Scales[0].ScaleUnit = (double)value; }
		}
		#endregion

		#region LabelValue

		/// <summary>
		/// Sets the start point of this axis.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DataUnit LabelValue
		{
			get { return Scales[0].LabelValue; }
			set { Scales[0].LabelValue = value; }
		}
		#endregion

		#region MinorStep

		/// <summary>
		/// Gets or sets the distance between minor (not labeled) ticks.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DataUnit MinorStep
		{
			get { return Scales[0].MinorStep; }
			set { Scales[0].MinorStep = value; }
		}
		#endregion
		#endregion
		#region ShouldSerialize & Reset
		internal bool ShouldSerializeSections()
		{
			if (null != sections && sections.Count > 0)
				return Ambient == null || !Ambient.HasExtensions;
			return false;
		}
		internal bool ShouldSerializeCustomGridLines()
		{
			// Follows the same serialization rule as Sections.
			if (null != customGridLines && customGridLines.Count != 0)
				return Ambient == null || !Ambient.HasExtensions;
			return false;
		}
		#endregion
		#region Virtual Methods
		virtual protected SysaVo.WinForms.Data.DataField GetDataFieldInternal()
		{
			// The base axis has no data field; derived axes override this method.
			return null;
		}

		virtual internal void ApplyCollectionState(System.Collections.ICollection collection, CollectionState state) {}

		virtual protected void SetDataFieldInternal(SysaVo.WinForms.Data.DataField dataField, SysaVo.WinForms.Data.IDataAnalysisTransformer dataAnalysisTransformer)
		{
		}
		#endregion
	}
}
