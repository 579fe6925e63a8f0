/*
 * Works out the drawing attributes for each point and hands out the brushes and pens a series
 * painter uses. ResolvePointAttributes starts from the series attributes and applies layers in a
 * fixed order: per-bar colors, stored point attributes, conditional attributes, dimming or
 * highlighting, then selection. It clones the shared instance the first time a layer needs to
 * change it. It then applies opacity and monochrome styling. While m_measureOnly is set, the brush
 * and pen getters return black placeholders; otherwise they delegate to m_markBarBase.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Adornments;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms;
using ChartFX.WinForms.Internal.Highlight;


namespace ChartFX.WinForms
{
    internal sealed partial class SeriesPainter : PaintMarkBase
    {
		AttributesBase ResolvePointAttributes(AttributesBase at, int pointIndex, bool normal)
		{
			AttributesBase result = at;
			int originalIndex = pointIndex;
			// The caller's index is kept because DimOrHighlight receives it; every other lookup
			// uses the index mapped through the data.
			pointIndex = this.m_scaleInfo.m_data.GetPointIndex(pointIndex);
			// Per-bar coloring applies when the gallery has the OneSeries property or the EachBar
			// flag is set, and it always clones, so later layers see result != at.
			bool eachBar = (at.typeProp & GalleryProp.OneSeries) != 0 || at.IsFlag(AttributesFlags.EachBar);
			if (eachBar)
			{
				result = result.Clone();
				this.ApplySeriesColor(result, pointIndex);
			}

			bool dimOrHighlight = false;
			// When point attributes are serialized, any highlight mode enables dimming or
			// highlighting; otherwise it also needs point or marker highlighting, or per-bar
			// coloring.
			if (this.chartModel.ShouldSerializePoint())
			{
				if (this.chartModel.Points.HasAttributesAt(at.seriesIndex, pointIndex))
				{
					if (result == at)
						result = at.Clone();
					this.chartModel.Points.ApplyAttributes(at.seriesIndex, pointIndex, result);
				}
				if (this.m_modeHighlight != 0)
					dimOrHighlight = true;
			}
			else if (this.m_modeHighlight != 0)
			{
				dimOrHighlight = ((this.m_flags & (PaintMarkFlags.HighlightPoint | PaintMarkFlags.HighlightMarker)) != 0) | eachBar;
			}

			if (this.chartModel.ConditionalAttributesCollection != null && this.chartModel.ConditionalAttributesCollection.Count > 0)
			{
				// A non-empty conditional collection forces a clone even when no conditional
				// attributes match this point.
				if (result == at)
					result = at.Clone();
				PointAttributes pointAttributes = this.chartModel.ConditionalAttributesCollection.GetConditionalAttributes(this.m_scaleInfo.m_data, at.seriesIndex, pointIndex);
				if (pointAttributes != null)
					pointAttributes.Apply(result);
			}

			if (dimOrHighlight)
			{
				if (result == at)
					result = at.Clone();
				this.DimOrHighlight(result, at.seriesIndex, originalIndex, normal);
			}

			if (this.chartModel.Selection.MatchesSelection(at.seriesIndex, pointIndex))
			{
				if (result == at)
					result = at.Clone();
				this.chartModel.Selection.Attributes.Apply(result);
			}

			// Opacity is applied only to colors that some layer replaced; for example, a selection
			// that sets a new color gets opacity, while an untouched alternateColor keeps the
			// series value.
			if (result != at)
			{
				result.pointIndex = pointIndex;
				if (result.color != at.color)
					result.color = this.ApplyOpacity(result.color);
				if (result.alternateColor != at.alternateColor)
					result.alternateColor = this.ApplyOpacity(result.alternateColor);
			}
			// Monochrome styling runs on every result; when no layer changed the shared instance,
			// a copy of it is styled instead.
			if (result == at)
			{
				result = at.Clone();
				result.pointIndex = pointIndex;
			}
			this.ApplyMonochromeStyle(result);
			return result;
		}

		public override Brush GetFillBrush(AttributesBase at)
        {
            bool flag = this.m_measureOnly;
            Brush result;
            if (flag)
            {
                result = this.Dummybrush;
            }
            else
            {
                result = this.m_markBarBase.GetFillBrush2(this.m_scaleInfo, at);
            }
            return result;
        }

		public override Brush GetMarkerBrush(AttributesBase at)
        {
            bool flag = this.m_measureOnly;
            Brush result;
            if (flag)
            {
                result = this.Dummybrush;
            }
            else
            {
                result = this.m_markBarBase.GetMarkerBrush2(this.m_scaleInfo, at);
            }
            return result;
        }

		public override Pen GetBorderPen(AttributesBase at)
        {
            bool flag = this.m_measureOnly;
            Pen result;
            if (flag)
            {
                // Unlike the other getters, this one returns a clone of the placeholder pen rather
                // than the shared instance.
                result = (Pen) this.dummyPen.Clone();
            }
            else
            {
                result = this.m_markBarBase.GetBorderPen2(at);
            }
            return result;
        }

		public override Pen GetMarkerPen(AttributesBase at)
        {
            bool flag = this.m_measureOnly;
            Pen result;
            if (flag)
            {
                result = this.dummyPen;
            }
            else
            {
                result = this.m_markBarBase.GetMarkerPen2(at);
            }
            return result;
        }

		public Brush GetLabelBrush(AttributesBase at)
        {
            bool flag = this.m_measureOnly;
            Brush result;
            if (flag)
            {
                result = this.Dummybrush;
            }
            else
            {
                result = this.m_markBarBase.GetLabelBackBrush(at);
            }
            return result;
        }

		public Pen GetLinePen(AttributesBase at)
        {
            bool flag = this.m_measureOnly;
            Pen result;
            if (flag)
            {
                result = this.dummyPen;
            }
            else
            {
                // Despite its name, GetLinePen returns the label border pen from m_markBarBase.
                result = this.m_markBarBase.GetLabelBorderPen(at);
            }
            return result;
        }

		/// <summary>
		/// Two attribute sets draw the same outline only if they agree on the NoBorders flag,
		/// border effect, color, line and border settings, and gallery properties.
		/// </summary>
		public static bool AreStylesEqual(AttributesBase at1, AttributesBase at2)
        {
            if (at1.IsFlag(AttributesFlags.NoBorders) != at2.IsFlag(AttributesFlags.NoBorders)
                || at1.borderEffect != at2.borderEffect
                || at1.color != at2.color
                || !at1.line.Equals(ref at2.line)
                || !at1.border.Equals(ref at2.border))
                return false;
            return at1.typeProp == at2.typeProp;
        }

		public static bool AreFillsEqual(AttributesBase at1, AttributesBase at2)
        {
            // Different fill modes never match; within a mode, only the fields that mode draws
            // with are compared.
            if (at1.fillMode != at2.fillMode)
                return false;
            switch (at1.fillMode)
            {
                case FillMode.Solid:
                    return at1.color == at2.color;
                case FillMode.Monochrome:
                case FillMode.Pattern:
                    return at2.color == at1.color && at2.alternateColor == at1.alternateColor && at2.image == at1.image;
                case FillMode.Gradient:
                    // Gradients also compare the Y axis pane index, so otherwise identical
                    // gradients on different panes are not equal.
                    return at2.color == at1.color && at2.alternateColor == at1.alternateColor && at2.axisY.Pane.Index == at1.axisY.Pane.Index;
                default:
                    // Unknown fill modes are never treated as equal.
                    return false;
            }
        }

		public override double GetXValue(int seriesIndex, int pointIndex, AxisX axisX, GalleryProp galleryProp)
        {
            // Uses the stored X value when the scale uses X data; otherwise the position comes
            // from the point index on the X axis, offset to the center when the gallery has the
            // Centered property.
            return this.m_scaleInfo.m_useXData ? this.m_scaleInfo.m_data.X[seriesIndex, pointIndex] : axisX.ToPhysicalPosition(pointIndex, (galleryProp & GalleryProp.Centered) != 0);
        }
    }
}
