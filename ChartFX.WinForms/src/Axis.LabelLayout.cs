/*
 * Places axis labels in pixel space and sizes rotated label text. LayoutLabel turns a scale value
 * and its low/high offsets into a label rectangle and anchor point, using ValueToAbsolute for the
 * pixel positions. It then stacks the rectangle beside the axis from the layout's position, margin
 * and size, and flips any negative extent. RotateSizeBounds grows a text size to the box it covers
 * when drawn at an angle.
 */
using System;
using System.Drawing;

using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Axis represents an axis of the Chart.
	/// </summary>
	public abstract partial class Axis: AxisSectionBase, IRequiresIndex,IDisposable,SysaVo.WinForms.Internal.IPersistable			
		,ILegendItemCollection
		, IVisualHitTestElement,IScrollBarContainer, IHighlightObject, IChartCommandContext, IUIObjPaint, ITrackableHitTestElement, IPropertyManagerContainer
	{
		void LayoutLabel(ScaleInfoBase scaleInfo, AxisScale scale, AxisLayout layout, double value, double lowOffset, double highOffset, bool isCategory, bool extendLow, bool shiftHalf, out Rectangle bounds, out Point anchor)	
		{
			int x = 0;
			int high = 0;
			int middle = 0;

			if(isCategory) 
			{
				// When labels are drawn, category values move half a step so the label sits
				// between two ticks.
				if(ShouldDrawLabels(scaleInfo.m_useXData)) 
				{
					value += 0.5;
					if(extendLow) 
					{
						lowOffset += 0.5;
					};
				};

				// x is the label's start pixel, high its signed length along the axis, and middle
				// the anchor coordinate along the axis.
				x = ValueToAbsolute(scaleInfo, scale, value - lowOffset);
				double val = shiftHalf ? value - 0.5 : value;
				high = ValueToAbsolute(scaleInfo, scale, val) - x;
				middle = (x + x + high) / 2;
			}
			else
			{
				if(extendLow) 
				{
					// With extendLow, the low side also takes the high offset, so the label widens
					// toward lower values.
					lowOffset += highOffset;
				};
				
				int sign = GetSign(scaleInfo);
				int lowValue = ValueToAbsolute(scaleInfo, scale, value - sign*lowOffset);
				int middleValue = ValueToAbsolute(scaleInfo, scale, value);
				int highValue = ValueToAbsolute(scaleInfo, scale, value + sign*highOffset);
				
				StringAlignment localAlign = layout.IsVisible ? layout.HorizontalAlign : layout.VerticalAlign;
				switch(localAlign)
				{
					case StringAlignment.Far:
						x = lowValue;
						high = middleValue - x;
						middle = x + high;
						break;
					case StringAlignment.Near:
						x = middleValue;
						high = highValue - x;
						middle = x;
						break;
					// Centers a span on middleValue as wide as the shorter half-gap; e.g. low 0,
					// middle 100, high 180 gives x 50, offs min(50,80)=50, so the span is 75..125.
					case StringAlignment.Center:
						x = (middleValue + lowValue)/2;
						high = (middleValue + highValue)/2 - x;
						int offs = Math.Min(Math.Abs(middleValue-x), Math.Abs(highValue - middleValue));
						x = middleValue - offs/2;
						high = offs;
						middle = middleValue;
						break;
				}
			}
			
			if(layout.IsVisible) 
			{
				int y = layout.PointCount + layout.MarginMin;
				bounds = new Rectangle(x, y, high, layout.Size.Height);
				anchor = new Point(middle, bounds.Y);
			}
			else 
			{
				int hx = layout.PointCount - layout.MarginMin;
				// Labels after the first are moved one label width further out, and staggered
				// labels with a negative m_zSig are moved two widths.
				if(!layout.IsFirst) 
				{
					hx -= layout.Size.Width;
				}
				else if(layout.IsStaggered && scaleInfo.m_zSig < 0) 
				{
					hx -= layout.Size.Width * 2;
				}

				bounds = new Rectangle(hx, x, layout.Size.Width, high);
				anchor = new Point((layout.HorizontalAlign == StringAlignment.Near)?bounds.Left:bounds.Right , middle);
			}

			// Reversed scales yield negative extents; the rectangle is normalized and the anchor
			// is rebuilt from the flipped bounds.
			if(bounds.Width < 0 || bounds.Height < 0) 
			{
				int left = bounds.X;
				int top = bounds.Y;
				int width = bounds.Width;
				int height = bounds.Height;

				if(width < 0) 
				{
					left = bounds.X + bounds.Width;
					width = -bounds.Width;
				}

				if(height < 0) 
				{
					top = bounds.Y + bounds.Height;
					height = -bounds.Height;
				}

				bounds = new Rectangle(left, top, width, height);
				anchor = new Point(layout.IsVisible ? middle : bounds.Right, layout.IsVisible ? bounds.Y : middle);
			}
		}

		private static void RotateSizeBounds(bool isVertical, ref Size size, int angle)
		{
			if (angle == 0)
				return;

			double at = GeometryHelper.ToRadians(angle);
			double sgn = Math.Abs(Math.Sin(at));
			double cgn = Math.Abs(Math.Cos(at));

			if (isVertical)
			{
				int rhx = (int)(size.Width * cgn + size.Height * sgn);

				// The 1e-13 guard skips the height cap near 0 or 90 degrees, where dividing by a
				// near-zero sine or cosine would blow up.
				if (sgn > 1e-13)
				{
					int limit = (int)(size.Height / sgn);
					if (limit < rhx)
						rhx = limit;
				}

				size.Height = (int)(size.Width * sgn + size.Height * cgn / 2d);
				size.Width = rhx;
				return;
			}

			int rhy = (int)(size.Width * sgn + size.Height * cgn);

			if (cgn > 1e-13)
			{
				int limit = (int)(size.Height / cgn);
				if (limit < rhy)
					rhy = limit;
			}

			// At 90 degrees, sgn is 1 and cgn about 0, so width becomes the old height and height
			// the old width.
			size.Width = (int)(size.Width * cgn + size.Height * sgn);
			size.Height = rhy;
		}
	}
}
