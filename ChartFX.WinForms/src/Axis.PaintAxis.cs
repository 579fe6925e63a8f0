/*
 * Paints one axis: it sets the label margin, then walks the axis values from a start mark to the
 * maximum, drawing tick marks, grid lines, interlaced bands and labels at each mark. When the
 * minor step differs from the major step, the walk runs twice, first for minor ticks and then for
 * major ticks with labels. When a zero break applies, the walk starts at the baseline, goes up to
 * the maximum, then reverses and goes down to the minimum. The AxisLayout object carries per-mark
 * state (offsets, margins, baseline shift) between this method and the helpers it calls. Smoothing
 * and the axis style are restored before it returns.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Resources;
using ChartFX.WinForms;
using ChartFX.WinForms.Adornments;
using SysaVo.WinForms;
using SysaVo.WinForms.Data;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;

namespace ChartFX.WinForms {
/// <summary>
/// Defines the common properties and methods needed to create a specific axis.
/// </summary>
	public abstract partial class Axis
	{
	#region Paint Internals
	
	private void PaintAxis(
			ChartFX.WinForms.Internal.PaintMarkBase pm,
			AxisLayout av,
			AxisScale scale,
			Rectangle[] areaToUpdate,
			ChartFX.WinForms.Internal.RepaintFlags rf,
			LayoutFlags ch,
			AxisDrawState colors)
	{
			SeriesPainter gd;
			SysaVo.WinForms.Internal.IGraphicsEx gx;
			ChartFX.WinForms.Internal.ScaleInfoBase scaleInfo;
			bool show3D;
			// A zero step means there are no marks to place, and the real-time shift below divides
			// by this value.
			if (scale.CurrentStep == 0d) return;
			gd = pm as SeriesPainter;
			gx = gd.m_gx;
			scaleInfo = gd.m_scaleInfo;
			show3D = gd.IsFlag(ChartFX.WinForms.Internal.AttributesFlags.Show3D);
			SysaVo.WinForms.Internal.SmoothFlags sfOldFlags = gx.Smooth;

			// Margin ticks are always repainted when there is no axes style, or with the math
			// style in 3D. Otherwise only the repaint flags for the relevant margin can require
			// it.
			bool isMarginRepaintRequired = gd.m_axesStyle == AxesStyle.None || (show3D && gd.m_axesStyle == AxesStyle.Math);
			if (av.IsVisible) {
				if (av.IsStaggered) {
					if ((rf & ChartFX.WinForms.Internal.RepaintFlags.TopMargin) != 0) isMarginRepaintRequired = true;
				}
				else if ((rf & ChartFX.WinForms.Internal.RepaintFlags.BottomMargin) != 0) isMarginRepaintRequired = true;

				// MarginMin is the label start plus either the tick length or, in 3D with a title
				// off the wall plane, the value index.
				av.MarginMin = av.LabelStart;
				if (show3D && av.PageSize != scaleInfo.m_zWall && av.HasTitle && av.ValueIndex != 0)
					av.MarginMin += av.ValueIndex;
				else av.MarginMin += av.LabelEnd;
			}
			else {
				if (av.IsStaggered) {
					if ((rf & ChartFX.WinForms.Internal.RepaintFlags.RightMargin) != 0) isMarginRepaintRequired = true;
				}
				else if ((rf & ChartFX.WinForms.Internal.RepaintFlags.LeftMargin) != 0) isMarginRepaintRequired = true;

				// Same as the branch above, except the 3D value index is subtracted and scaled by
				// the 3D sign.
				av.MarginMin = av.LabelStart;
				if (show3D && av.PageSize != scaleInfo.m_zWall && av.HasTitle && av.ValueIndex != 0)
					av.MarginMin -= scaleInfo.m_x3DSig * av.ValueIndex;
				else av.MarginMin += av.LabelEnd;
			}

			// The walk range is the validated scale range clipped to baseOffset and rangeEnd.
			double minKey = Math.Max(baseOffset, scale.ValidatedMin);
			double maxKey = Math.Min(rangeEnd, scale.ValidatedMax);
			bool repaintAll = isMarginRepaintRequired || gd.m_axesStyle == AxesStyle.Math;

			bool useXData = this.ShouldDrawLabels(scaleInfo.m_useXData);
			double labelX = useXData ? 0.5 : 0d;
			// A minor step equal to the major step, or zero, means there are no separate minor
			// ticks, so only the major pass runs.
			bool major = scale.MinorStep == scale.Step || scale.MinorStep == (DataUnit)0d;
			bool next = true;
			IScaleCalculator calculator = scale.GetCalculator(this, this.GetOrCreateScale(scaleInfo));
			AxisStyles oldStyle = Style;
			this.ApplyGroupLabelStyle();

			while (next)
			{
				bool showLabels;
				int firstMarkValue;
				double step;
				GridLine gl;
				if (major) {
					showLabels = (Style & AxisStyles.HideText) == 0 && (ch & LayoutFlags.Choice3) != 0;
					firstMarkValue = scale.FirstLabel;
					step = (double)scale.Step;
					gl = this.Grids.Major;
					next = false;
				}
				else {
					showLabels = false;
					firstMarkValue = 0;
					step = (double)scale.MinorStep;
					gl = this.Grids.Minor;
				}

				colors.PrepareGridLine((ChartFX.WinForms.Internal.PaintMarkBase)gd, gl, av.Highlight, IsMainAxis);
				colors.IsMajor = major;
				// Grid lines are skipped when only measuring, or when IsSelected matches the
				// GridFront style.
				if (gd.m_measureOnly || av.IsSelected == ((Style & AxisStyles.GridFront) != 0))
					colors.HasGrid = false;

				av.Offset = 0;
				int realTimeOffset = 0;
				if (useXData)
				{
					realTimeOffset = scaleInfo.m_data.RealTimeDataOffset;
					av.Offset = scaleInfo.m_data.RealTimeLabelOffset;
				}

				// The baseline is used as the start only if it lies inside the clipped range.
				bool zeroBased = this.UsesZeroBreak(scaleInfo) && baselineValue >= minKey && baselineValue <= maxKey;
				double startMark = zeroBased ? baselineValue : minKey;
				bool centered = major && (Style & AxisStyles.Centered) != 0;
				double endMark = zeroBased ? baselineValue : av.Scale;
				double labelOffset = ((major && av.IsSelected && !gd.m_measureOnly) || av.HasLabels2) ? 0 : -1;
				// The calculator may change the step, the centered flag and the label offset for
				// this scale.
				step = calculator.GetLabelOffset(startMark, endMark, step, scale, ref centered, ref labelOffset);

				bool showEnds = (Style & AxisStyles.ShowEnds) != 0 ? true : centered;
				int tickSize = av.LabelEnd;
				// Minor ticks are drawn at half the major tick length.
				if (!major) tickSize /= 2;

				av.Baseline2 = 0d;
				if (centered)
				{
					if (useXData) av.Baseline2 = labelX;
					if ((Style & AxisStyles.LongTick) != 0 && major && !scaleInfo.m_rotatedView && !av.HasLabels2)
					{
						av.NeedsLayout = true;
						if (colors.TickMark == TickMark.None) colors.TickMark = TickMark.Outside;
						if (av.LabelEnd >= 0) tickSize += av.Angle;
						else tickSize -= av.Angle;
					}
				}

				if (firstMarkValue != 0)
				{
					// For example, a FirstLabel of 2 with a MinorStep of 0.5 gives 1. With X data,
					// the half-unit label shift makes the step 0.5.
					double len = firstMarkValue;
					if ((double)scale.MinorStep > 0d) len *= (double)scale.MinorStep;
					step = useXData ? len - labelX : len;
				}

				av.LineSpace = 0d;
				if (useXData && realTimeOffset != 0 && av.Offset != 0)
				{
					double currentStep = scale.CurrentStep;
					// LineSpace is the remainder of (realTimeOffset − Offset) modulo the step. For
					// offsets 7 and 2 with a step of 2, it is 5 − 2·2 = 1. The shift is 7 − 3·2 =
					// 1, so the step grows by 2 − 1 = 1.
					av.LineSpace = realTimeOffset - av.Offset - ChartFX.WinForms.GeometryHelper.FloorWithTolerance((realTimeOffset - av.Offset) / currentStep) * currentStep;
					int shift = (int)(realTimeOffset - ChartFX.WinForms.GeometryHelper.FloorWithTolerance(realTimeOffset / currentStep) * currentStep);
					if (shift != 0) step += currentStep - shift;
				}

				if (centered)
				{
					int startPixel = this.ValueToAbsolute(scaleInfo, scale, startMark);
					bool oldDraw = colors.HasGrid;
					colors.HasGrid = false;
					this.DrawTickMarks(gd, av, colors, areaToUpdate, true, true, tickSize, startPixel);
					colors.HasGrid = oldDraw;
				}

				// Index parity drives interlacing. An even start paints the band before the first
				// mark on a cloned state, so the shared colors are not altered.
				long index = (long)Math.Ceiling(labelOffset + labelX);
				if ((index & 1L) == 0L)
				{
					if (sections != null) sections.ResetState(false);
					AxisDrawState alternate = colors.Clone();
					this.PaintAxisLabels(av, gd, major, step + av.Baseline2, startMark, false, ref alternate);
				}
				startMark += step;
				if (sections != null) sections.ResetState(false);

				int currentPixel = 0;
				int labelPos = centered ? this.ValueToAbsolute(gd.m_scaleInfo, scale, minKey) : 0;
				int prevLabelPos = labelPos;
				bool reachedMin = false;
				bool reachedMax = false;
				int direction = 1;
				bool first = true;

				while (true)
				{
					// A tolerance of one thousandth of the step, signed by direction, absorbs
					// floating-point drift at the ends.
					double eps = direction * (step / 1000d);
					bool forceLabel = false;

					if (startMark + av.Baseline2 > maxKey + eps && direction > 0)
					{
						// Past the maximum without a pending end mark: stop, or for a zero-based
						// walk restart one step below the baseline and move downward.
						if (!showEnds || reachedMax || startMark + av.Baseline2 == maxKey + step)
						{
							if (!zeroBased) break;
							startMark = baselineValue - step;
							step = -step;
							direction = -1;
							index = 1L;
							if (sections != null)
							{
								sections.ReleaseHighlight(colors);
								sections.ResetState(true);
							}
							continue;
						}
						// With ShowEnds, one final shortened step lands exactly on maxKey and
						// forces its label.
						step = maxKey - (startMark - step);
						reachedMax = true;
						startMark = maxKey;
						labelPos = currentPixel;
						forceLabel = true;
					}

					if (startMark < minKey - eps && direction < 0)
					{
						// Mirror of the maximum check for the downward walk toward minKey.
						if (!showEnds || reachedMin || startMark == minKey + step) break;
						startMark = minKey;
						reachedMin = true;
						labelPos = currentPixel;
						forceLabel = true;
					}

					bool atEnd = reachedMin || reachedMax;
					// The label value includes the real-time label offset and line space. The tick
					// position uses the centered baseline shift, except at a clamped end.
					double labelValue = startMark + av.Offset + av.LineSpace;
					double markValue = startMark;
					if (!atEnd) markValue += av.Baseline2;

					bool isMajorLabel;
					bool showLabel;
					// The next step comes from the calculator, clamped to be non-negative and
					// signed by the walk direction.
					double nextStep = direction * Math.Max(calculator.ComputeTicks(startMark, maxKey, out isMajorLabel, out showLabel, ref labelValue), 0d);
					// The label value is converted from scale units into label units before
					// formatting.
					labelValue = labelValue * (double)scale.LabelValue / scale.ScaleUnit;
					string text = null;
					if (showLabels) text = calculator.FormatValue(labelValue, valueFormat);

					gx.CurrentObject = null;
					if (sections != null) av.Section = sections.PrepareSectionGrid(gd, this, major, markValue, ref colors);

					bool paintAlternate = major && colors.Interlaced && av.IsSelected && !gd.m_measureOnly;
					// The interlaced band is painted when the index parity differs from the
					// real-time offset parity, so bands stay aligned as data scrolls.
					if (paintAlternate && (index & 1L) != (realTimeOffset & 1))
						this.PaintAxisLabels(av, gd, major, nextStep, markValue, centered, ref colors);

					currentPixel = this.ValueToAbsolute(scaleInfo, scale, markValue);
					av.MarginMax = currentPixel;

					// Smoothing is turned off only for tick drawing and is restored right after.
					if (colors.NoSmoothing) gx.Smooth = SysaVo.WinForms.Internal.SmoothFlags.None;
					this.DrawTickMarks(gd, av, colors, areaToUpdate, isMarginRepaintRequired, repaintAll, tickSize, currentPixel);
					if (colors.NoSmoothing) gx.Smooth = sfOldFlags;

					// With centered labels, the first mark gets a forced label unless the step is
					// zero, in which case its label is hidden.
					if (centered && first)
					{
						if (step != 0d) forceLabel = true;
						else showLabel = false;
					}

					if (showLabels && showLabel && (av.LineSpace == 0d || startMark + av.LineSpace <= maxKey || startMark + av.LineSpace >= minKey))
					{
						Rectangle labelRect;
						Point labelPoint;
						this.LayoutLabel(scaleInfo, scale, av, startMark, step, nextStep, centered, first, atEnd, out labelRect, out labelPoint);
						this.DrawTickText(gd, text, ref labelRect, ref labelPoint, av, colors, index, currentPixel, ref labelPos, ref prevLabelPos, forceLabel, isMajorLabel);

						// Once a hit-test succeeds, the cache flag is set and the walk stops
						// early.
						if (gd.m_hitTesting && gd.HitTestCheck())
						{
							av.Cache |= LayoutFlags.Choice10;
							break;
						}
					}

					index++;
					step = nextStep;
					startMark += step;
					first = false;
				}

				// The section highlight and the grid line resource are released after each pass.
				if (sections != null) sections.ReleaseHighlight(colors);
				if (colors.GridLine != null) colors.GridLine.Dispose();
				// After a minor pass, the loop runs once more for major marks, and that pass
				// clears next.
				major = true;
			}
			// The style saved before ApplyGroupLabelStyle is written back.
			styles = oldStyle;
	}
	#endregion
	}
}
