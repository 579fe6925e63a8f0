/*
 * Answers state questions for a chart axis and lays out its scales in pixels. CalculateScaleLayout
 * splits the available pixels among the scales by proportion and works out the visible value
 * window (baseOffset to rangeEnd) and marginOffset. It also scrolls the data to match when labels
 * are drawn. HasScroll, ScrollPageSize and ScrollStep read the totalSizeInPixels, labelBreakCount
 * and window fields that this layout pass writes, so they reflect the last layout. Other helpers
 * classify the axis by index and orientation, decide whether labels or a zero break apply, and
 * hit-test the axis and its sections.
 */
namespace ChartFX.WinForms
{
	#region Using directives
	using System;
	using System.Drawing;
	using System.Security.Permissions;
	using ChartFX.WinForms;
	using System.Drawing.Drawing2D;
	using ChartFX.WinForms.Adornments;
	using ChartFX.WinForms.Internal;
	using ChartFX.WinForms.Internal.Highlight;
	using SysaVo.WinForms;
	using SysaVo.WinForms.Internal;
	#endregion

	#region Inherits

	public abstract partial class Axis : AxisSectionBase, IRequiresIndex, IDisposable, IPersistable, ILegendItemCollection,
	IVisualHitTestElement, IScrollBarContainer, IHighlightObject, IChartCommandContext, IUIObjPaint, ITrackableHitTestElement,IPropertyManagerContainer
	{
		#region Methods

		private void ApplyClipping(Rectangle[] rects, AxisLayout layout)
		{

			#region Code

			// At 100 percent no limit applies, so the layout is left as it is.
			if (maxSizePercentage == 100)
			{
				return;
			}

			Rectangle labelsRect = rects[5];

			int maxSize;

			// Visible layouts are capped by the label rectangle's height, others by its width; for
			// example a height of 200 at 25 percent gives maxSize 50.
			if (layout.IsVisible)
			{
				maxSize = labelsRect.Height * maxSizePercentage / 100;
			}
			else
			{
				maxSize = labelsRect.Width * maxSizePercentage / 100;
			}
			if (layout.Size.Width > maxSize)
			{
				layout.Size.Width = maxSize;
				// IsZoomed is set only when the NotClipped style is absent.
				layout.IsZoomed = ( styles & AxisStyles.NotClipped ) == 0;
			}
			// An empty label rectangle requests a repaint through Ambient when one is present.
			if (labelsRect.IsEmpty && Ambient != null)
			{
				Ambient.Repaint(repaintFlags);
			}
			#endregion
		}

		private Boolean HasValidRange()
		{

			#region Code

			// A minValue still at Double.MaxValue or a maxValue still at Double.MinValue means no
			// range was set; hidden axes never count as valid.
			if (minValue != Double.MaxValue
				&& ( styles & AxisStyles.Hide ) == 0)
			{
				return maxValue != double.MinValue;
			}

			return false;

			#endregion

		}
		internal Boolean IsOrientationMatch(ScaleInfoBase scaleInfo)
		{

			#region Code
			// On horizontal charts the main axis matches; otherwise the non-main axis does.
			if (scaleInfo.m_horizontalChart)
			{
				return isMainAxis;
			}

			return !isMainAxis;

			#endregion

		}
		internal Boolean ShouldDrawLabels(bool useXData)
		{

			#region Code


			// The checks run in order: shared X data suppresses labels before the axis kind is
			// considered.
			if (useXData)
			{
				return false;
			}
			if (IsMainXAxis)
			{
				return true;
			}
			if (isMainAxis)
			{
				return false;
			}

			return HasLabels;

			#endregion

		}
		private bool IsMainXAxis
		{
			#region Code

			get
			{
				// True only when the isMainAxis field is false and index is 0, since the
				// IsMainAxis property tests index rather than the field.
				if (!isMainAxis)
				{
					return IsMainAxis;
				}
				else
				{
					return false;
				}

				#endregion

			}

		}
		private Boolean SentToNewPaneVisible
		{

			#region Code

			get
			{
				// True only for Y axes other than the one at index 0.
				if (IsY == false)
				{
					return false;
				}
				return ( index != 0 );
			}



			#endregion

		}
		private Boolean IsPositionReversed(ScaleInfoBase scaleInfo)
		{

			#region Code

			Boolean reversed = ( Position == AxisPosition.Far );
			// Far position means reversed, and this flips again when the orientation does not
			// match and m_zSig is negative.
			if (!IsOrientationMatch(scaleInfo) && ( scaleInfo.m_zSig < 0 ))
			{
				reversed = !reversed;
			}

			return reversed;

			#endregion

		}

		/// <summary>
		/// Gets whether the axis is a Y axis or an X Axis.
		/// </summary>
		internal bool IsY
		{
			#region Code

			get
			{
				return isMainAxis;
			}

			#endregion

		}
		private Boolean IsMainAxis
		{

			#region Code

			get
			{
				return ( index == 0 );
			}



			#endregion

		}

		protected internal virtual Pane GetPaneIfPossible()
		{

			#region Code

			// The base version has no pane; overrides may return one.
			return null;

			#endregion

		}

		internal AxisScaleCollection Scales
		{

			#region Code

			get
			{
				return scales;
			}



			#endregion

		}
		private AxisScale FirstScale
		{

			#region Code

			get
			{
				// Assumes at least one scale; with a single scale FirstScale and LastScale are the
				// same object.
				return scales[0];
			}



			#endregion

		}
		private AxisScale LastScale
		{

			#region Code

			get
			{
				return scales[scales.Count - 1];
			}



			#endregion

		}
		internal Boolean HasFixedMin
		{

			#region Code

			get
			{
				return FirstScale.ShouldSerializeFrom();
			}



			#endregion

		}

		internal Boolean HasFixedMax
		{

			#region Code

			get
			{
				return LastScale.ShouldSerializeTo();
			}



			#endregion

		}

		private Boolean HasLabels
		{

			#region Code

			get
			{
				if (labels != null && labels.Count != 0)
				{
					return true;
				}
				return false;
			}



			#endregion

		}
		private Boolean HasKeyLabels
		{

			#region Code

			get
			{
				if (keyLabels != null && keyLabels.Count != 0)
				{
					return true;
				}
				return false;
			}



			#endregion

		}
		internal static Boolean HasXData(ScaleInfoBase scaleInfo)
		{

			#region Code

			// X data counts only when it is present and shared.
			return scaleInfo.m_data.X.HasData && scaleInfo.m_data.X.Shared;

			#endregion

		}
		/// <summary>
		/// Gets the Index of the object
		/// </summary>
		protected internal int Index
		{
			get
			{
				return index;
			}
		}

		internal Boolean UsesZeroBreak(ScaleInfoBase scaleInfo)
		{

			#region Code

			// A zero break needs the BreakZero style, no labels, and a range strictly straddling
			// the baseline; min -5, max 10 and baseline 0 give true.
			if (( styles & AxisStyles.BreakZero ) != 0 && !ShouldDrawLabels(scaleInfo.m_useXData))
			{
				return ( minValue < baselineValue ) && ( maxValue > baselineValue );
			}

			return false;

			#endregion

		}

		internal double GetBaseValue(ScaleInfoBase scaleInfo)
		{

			#region Code

			if (UsesZeroBreak(scaleInfo))
			{
				return baselineValue;
			}

			return minValue;

			#endregion

		}

		private Boolean IsScrollable(ScaleInfoBase scaleInfo)
		{

			#region Code

			// Scrolling needs the Axis gallery property, either AllowScroll or a zoomed axis, and
			// property 23 set.
			if (( scaleInfo.m_dwTypeProp & GalleryProp.Axis ) == 0)
			{
				return false;
			}
			if (!scaleInfo.IsStyle(ChartStyles.AllowScroll) && !zoomed)
			{
				return false;
			}

			return propertyManager.IsSet(23);

			#endregion

		}

		internal bool FreezeCurrentView
		{

			#region Code

			get
			{
				return freezeView;
			}

			#endregion

		}

		internal int CalculateScaleLayout(ScaleInfoBase scaleInfo, int availableSize, int separationSize)
		{

			#region Code

			// An unknown total size is derived from property 22's pixelsPerUnit; 4 pixels per unit
			// over 0 to 50 gives 200.
			if (totalSizeInPixels == 0 && propertyManager.IsSet(22))
			{
				totalSizeInPixels = (int)( pixelsPerUnit * ( maxValue - minValue ) );
			}

			bool hadScroll = HasScroll;
			// HasScroll compares totalSizeInPixels against this stored available size.
			labelBreakCount = availableSize;
			int size = availableSize;

			// A frozen view keeps the current value window and scales the total so that window
			// fills availableSize; size 400, a 100 pixel window and 300 available give a total of
			// 1200.
			if (freezeView)
			{
				if (totalSizeInPixels != 0)
				{
					size = totalSizeInPixels;
				}

				int startOffset = ValueToOffset(scaleInfo, baseOffset);
				int endOffset = ValueToOffset(scaleInfo, rangeEnd);
				int visibleOffset = Math.Abs(endOffset - startOffset);

				if (visibleOffset > 0)
				{
					TotalSizeInPixels = size * availableSize / visibleOffset;
					marginOffset = propertyManager.Set<int>(Math.Max(0, startOffset * totalSizeInPixels / size), 21);
					size = totalSizeInPixels;
				}
			}
			else if (totalSizeInPixels > availableSize)
			{
				size = totalSizeInPixels;
			}
			else
			{
				// Everything fits, so the window becomes the full range with no margin.
				baseOffset = minValue;
				rangeEnd = maxValue;
				marginOffset = 0;
			}

			// One separation of separationSize plus 10 pixels is removed for each gap between
			// scales.
			ScaleSeparation = separationSize + 10;
			size -= ( scales.Count - 1 ) * ScaleSeparation;

			double scaleOffset = 0.0;
			for (int i = 0; i < scales.Count; i++)
			{
				AxisScale scale = scales[i];
				// Each scale's Size is its full proportional share, but LayoutScale gets that
				// share minus MarginFromMin on the first scale and MarginFromMax on the last;
				// Offset accumulates Size plus separation.
				int scaleSize = (int)( size * ( scale.Proportion / totalProportion ) );
				scale.Size = scaleSize;

				if (i == 0)
				{
					scaleSize -= MarginFromMin;
				}
				if (i == scales.Count - 1)
				{
					scaleSize -= MarginFromMax;
				}

				scale.LayoutScale(scaleInfo, minValue, maxValue, scaleSize);
				scale.Offset = (int)scaleOffset;
				scaleOffset += scale.Size + ScaleSeparation;
			}

			size -= MarginFromMin + MarginFromMax;

			// The margin is clamped so the window never runs past the total. Both window edges are
			// then mapped back to values, and FindScaleByOffset may rewrite the pixel it receives
			// by reference.
			if (!freezeView && totalSizeInPixels > availableSize)
			{
				if (marginOffset + availableSize > totalSizeInPixels)
				{
					marginOffset = totalSizeInPixels - availableSize;
				}

				int pixel = marginOffset + availableSize;
				AxisScale scale = FindScaleByOffset(scaleInfo, ref pixel);
				rangeEnd = scale.GetValue(pixel);

				pixel = marginOffset;
				scale = FindScaleByOffset(scaleInfo, ref pixel);
				baseOffset = scale.GetValue(pixel);
			}

			if (ShouldDrawLabels(scaleInfo.m_useXData))
			{
				if (HasScroll)
				{
					// The scroll target is the position percentage times the point count minus the
					// visible span, rounded to the nearest point.
					scaleInfo.ScrollDataTo((int)Math.Floor(ScrollPositionPercentage * ( scaleInfo.m_pointCount - ( rangeEnd - baseOffset ) ) + 0.5));
				}
				else
				{
					scaleInfo.ScrollDataTo(0);
				}
			}

			// Repaints only when the scroll state changed during this layout.
			if (HasScroll != hadScroll)
			{
				Repaint(repaintFlags);
			}

			return size;

			#endregion

		}

		internal Boolean HasScroll
		{

			#region Code

			get
			{
				return ( totalSizeInPixels > labelBreakCount );
			}



			#endregion

		}
		internal double ScrollPageSize
		{

			#region Code

			get
			{
				// With r as visible over total pixels this returns r/(1-r); 300 of 1200 gives
				// 0.25, then about 0.333.
				double ScrollPosition = ( (double)labelBreakCount / (double)totalSizeInPixels );
				return ScrollPosition / ( 1.0 - ScrollPosition );
			}



			#endregion

		}

		internal double ScrollStep
		{

			#region Code

			get
			{
				Double minorStep;

				// Several scales step one twentieth of a page; a single scale steps one minor
				// step's share of the window, using CurrentStep when the minor step is automatic.
				if (scales.Count != 1)
				{
					return ScrollPageSize / 20.0;
				}
				else
				{
					if (FirstScale.IsAutoMinorStep)
					{
						minorStep = FirstScale.CurrentStep;
					}
					else
					{
						minorStep = FirstScale.CurrentMinorStep;
					}

					return ( minorStep / ( rangeEnd - baseOffset ) ) * ScrollPageSize;
				}

			}
			#endregion

		}

		private LayoutFlags GetHitResult(SeriesPainter painter, AxisLayout layout)
		{

			#region Code

			// Choice0 means outside the axis, Choice11 means on the labels, and Choice10 means
			// inside the axis without a title or off the labels.
			if (!bounds.Contains(painter.m_hitTestPoint))
			{
				return LayoutFlags.Choice0;
			}

			if (title == null)
			{
				return LayoutFlags.Choice10;
			}

			Rectangle labelBounds = ComputeLabelBounds(painter, bounds, layout);
			if (labelBounds.Contains(painter.m_hitTestPoint))
			{
				return LayoutFlags.Choice11;
			}

			return LayoutFlags.Choice10;

			#endregion

		}

		#endregion

		/// <summary>
		/// Gets the axis section for a given mouse coordinates.
		/// </summary>
		private AxisSection GetHitSection(SeriesPainter painter)
		{

			#region Code

			if (sections == null)
			{
				return null;
			}
			// Sections are tested last to first so later ones win. Each one draws a band widened
			// by DragMarkerValue on both sides, paints itself in hit-test mode, and is then
			// checked with HitTestCheck.
			for (int i = sections.Count - 1; i >= 0; i--)
			{
				AxisSection axisSection = sections[i];
				painter.DrawAxisBand( painter.Dummybrush, painter.m_attributesGlobal.color, axisSection.FromNumeric - axisSection.DragMarkerValue, axisSection.ToNumeric + axisSection.DragMarkerValue, this );
				axisSection.Paint( painter, true );
				if (painter.HitTestCheck())
				{
					return axisSection;
				}
			}
			return null;
			#endregion
		}
	}

	#endregion
}
