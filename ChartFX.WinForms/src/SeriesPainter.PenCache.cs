/*
 * Caches the GDI+ brushes, pens and fonts used to paint series, with two slots: slot 0 for
 * series-level attributes and slot 1 for attributes that name a single point. Each getter checks
 * the attribute's own slot first and then slot 0, reusing any cached object whose recorded key
 * values still match. On a miss it disposes the old object in the attribute's own slot, builds a
 * new one and records the new keys. Border pens and marker pens share one set of pen keys, so
 * building either one releases the other in that slot. Label brushes, label pens and hollow-marker
 * brushes are not cached and are built fresh on every call.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using ChartFX.WinForms.Internal;


namespace ChartFX.WinForms
{
  internal sealed partial class SeriesPainter : PaintMarkBase
  {
	private sealed partial class ElementDisposer : IDisposable
	{
		/// <summary>
		/// Bit of typeProp that must match between the attributes and a slot before that slot's pen
		/// can be reused.
		/// </summary>
		private const long PenTypeFlag = 2;

		/// <summary>
		/// For example, attributes for point 7 check slot 1 and then slot 0, so a point styled like
		/// its series gets the series brush. A matching slot with a null brush gets one built
		/// lazily.
		/// </summary>
		public Brush GetFillBrush2(ScaleInfoBase scaleInfo, AttributesBase attr)
		{
			int index = HasPointIndex(attr);
			while (index >= 0)
			{
				if (IsBrushCurrent(attr, index))
				{
					if (slots[index].fillBrush == null)
						slots[index].fillBrush = CreateFillBrush(scaleInfo, attr);
					return slots[index].fillBrush;
				}
				--index;
			}
			// create new
			index = HasPointIndex(attr);
			if (slots[index].fillBrush != null)
				slots[index].fillBrush.Dispose();
			slots[index].fillBrush = CreateFillBrush(scaleInfo, attr);
			slots[index].fillMode = attr.fillMode;
			slots[index].brushColor = attr.color;
			slots[index].alternateColor = attr.alternateColor;
			slots[index].pattern = attr.pattern;
			slots[index].image = attr.image;
			slots[index].yPaneIndex = attr.axisY.Pane.Index;
			return slots[index].fillBrush;
		}

		/// <summary>
		/// Hollow markers get a new white brush on each call that is not stored in any slot. All
		/// other marker styles share the cached fill brush.
		/// </summary>
		public Brush GetMarkerBrush2(ScaleInfoBase scaleInfo, AttributesBase attr)
		{
			if ((MarkerStyle)attr.GetAttribute(AttributeCode.MarkerStyle) == MarkerStyle.Hollow)
				return new SolidBrush(Color.White);
			return GetFillBrush2(scaleInfo, attr);
		}

		/// <summary>
		/// Shares IsBorderPenCurrent and the pen keys with GetMarkerPen2, so a hit may return a
		/// slot that was filled by the marker-pen path.
		/// </summary>
		public Pen GetBorderPen2(AttributesBase attr)
		{
			int index = HasPointIndex(attr);
			while (index >= 0)
			{
				if (IsBorderPenCurrent(attr, index))
				{
					if (slots[index].borderPen == null)
						slots[index].borderPen = CreateBorderPen(attr);
					return slots[index].borderPen;
				}
				--index;
			}
			// create new
			index = HasPointIndex(attr);
			if (slots[index].borderPen != null)
				slots[index].borderPen.Dispose();
			// The keys are about to be overwritten, so a cached marker pen would no longer match
			// them; it is released here.
			if (slots[index].markerPen != null)
			{
				slots[index].markerPen.Dispose();
				slots[index].markerPen = null;
			}
			slots[index].borderPen = CreateBorderPen(attr);
			slots[index].borderEffect = attr.borderEffect;
			slots[index].penColor = attr.color;
			slots[index].line = attr.line;
			slots[index].border = attr.border;
			slots[index].typeProp = attr.typeProp;
			slots[index].borders = !attr.IsFlag(AttributesFlags.NoBorders);
			return slots[index].borderPen;
		}
		public Pen GetMarkerPen2(AttributesBase attr)
		{
			int level = HasPointIndex(attr);
			int index = level;
			while (index >= 0)
			{
				if (IsBorderPenCurrent(attr, index))
				{
					if (slots[index].markerPen == null)
						slots[index].markerPen = CreateMarkerPen(attr, ref slots[index].originalPen);
					return slots[index].markerPen;
				}
				--index;
			}
			// create new
			index = level;
			if (slots[index].markerPen != null)
				slots[index].markerPen.Dispose();
			// Same as in GetBorderPen2, with the roles swapped: the border pen built for the old
			// keys is dropped.
			if (slots[index].borderPen != null)
			{
				slots[index].borderPen.Dispose();
				slots[index].borderPen = null;
			}
			slots[index].markerPen = CreateMarkerPen(attr, ref slots[index].originalPen);
			slots[index].borderEffect = attr.borderEffect;
			slots[index].penColor = attr.color;
			slots[index].line = attr.line;
			slots[index].border = attr.border;
			slots[index].typeProp = attr.typeProp;
			slots[index].borders = !attr.IsFlag(AttributesFlags.NoBorders);
			return slots[index].markerPen;
		}
		/// <summary>
		/// Calls GetMarkerPen2 first so that originalPen has been set, then reads it from the slot
		/// at the attribute's own level.
		/// </summary>
		public Pen GetOutlinePen(AttributesBase attr)
		{
			GetMarkerPen2(attr);
			int index = HasPointIndex(attr);
			return slots[index].originalPen;
		}
		public Font GetMarkerFont(AttributesBase attr)
		{
			int index = HasPointIndex(attr);
			while (index >= 0)
			{
				if (IsMarkerFontCurrent(attr, index))
				{
					if (slots[index].markerFont == null)
						slots[index].markerFont = CreateMarkerFont(attr);
					return slots[index].markerFont;
				}
				--index;
			}
			// create new
			index = HasPointIndex(attr);
			if (slots[index].markerFont != null)
				slots[index].markerFont.Dispose();
			slots[index].markerFont = CreateMarkerFont(attr);
			slots[index].markerSize = attr.markerSize;
			slots[index].fontName = attr.markerFont.Name;
			slots[index].fontStyle = attr.markerFont.Style;
			return slots[index].markerFont;
		}

		/// <summary>
		/// The label angle is passed on multiplied by ten, so 45 becomes 450. Clipping is always
		/// off, and rich text is added only when the labels ask for it.
		/// </summary>
		public DrawText CreateDrawText(AttributesBase attr, StringAlignment stringAlignment, StringAlignment verticalAlignment)
		{
			DrawTextStyles drawTextStyle = DrawTextStyles.NoClipping;
			if (attr.pointLabels.richText)
				drawTextStyle |= DrawTextStyles.RichText;
			return new DrawText(attr.pointLabels.textColor, stringAlignment, verticalAlignment, drawTextStyle, attr.pointLabels.angle * 10);
		}
		public Brush GetLabelBackBrush(AttributesBase attr)
		{
			return new SolidBrush(attr.pointLabels.backColor);
		}
		public Pen GetLabelBorderPen(AttributesBase attr)
		{
			return new Pen(attr.pointLabels.borderColor, attr.pointLabels.borderWidth);
		}
		
		/// <summary>
		/// Maps attributes to a slot index: -1 (no point) gives 0 and any other point index gives
		/// 1. It is also the starting point for the downward search.
		/// </summary>
		private int HasPointIndex(AttributesBase attr)
		{
			if (attr.pointIndex != -1)
				return 1;
			return 0;
		}
		
		/// <summary>
		/// Compares only the keys the current fill mode depends on. A solid brush ignores pattern
		/// and image, for instance. Fill modes outside the switch never match, so they are rebuilt
		/// on every call.
		/// </summary>
		private bool IsBrushCurrent(AttributesBase attr, int index)
		{
			if (attr.fillMode != slots[index].fillMode)
				return false;
			switch (attr.fillMode)
			{
				case FillMode.Solid:
					return (attr.color == slots[index].brushColor);
				case FillMode.Monochrome:
				case FillMode.Pattern:
					return (slots[index].brushColor == attr.color &&
						slots[index].alternateColor == attr.alternateColor &&
						slots[index].pattern == attr.pattern &&
						slots[index].image == attr.image);
				case FillMode.Gradient:
					return (slots[index].brushColor == attr.color &&
						slots[index].alternateColor == attr.alternateColor &&
						slots[index].yPaneIndex == attr.axisY.Pane.Index);
			}
			return false;
		}

		private bool IsMarkerFontCurrent(AttributesBase attr, int index)
		{
			if (attr.markerFont.Style != slots[index].fontStyle ||
				attr.markerSize != slots[index].markerSize ||
				attr.markerFont.Name != slots[index].fontName)
				return false;
			return true;
		}

		private static Brush CreateFillBrush(ScaleInfoBase scaleInfo, AttributesBase attr)
		{
			Brush brush = null;
			FillMode fillMode = attr.fillMode;
			Color color = attr.color;
			switch (fillMode)
			{
				case FillMode.Gradient:
					brush = CreateGradientBrush(scaleInfo, attr, scaleInfo.m_paneInfo[attr.axisY.Pane.Index].bounds);
					break;
				case FillMode.Solid:
					brush = new SolidBrush(color);
					break;
				case FillMode.Monochrome:
				case FillMode.Pattern:
					brush = CreatePatternBrush(attr);
					break;
			}
			return brush;
		}

		private static Brush CreatePatternBrush(AttributesBase attr)
		{
			Image image = attr.image;
			if (image != null)
				return new TextureBrush(image);
			// A negative pattern falls back to the series index. The modulo keeps the value within
			// the 53 HatchStyle values, so series 55 gets style 2. The hatch lines use
			// alternateColor on a background of color.
			int patternIndex = ((int)attr.pattern >= 0) ? (int)attr.pattern : attr.seriesIndex;
			return new HatchBrush(
				(HatchStyle)(patternIndex % 53),
				attr.alternateColor,
				attr.color);
		}

		private static Brush CreateGradientBrush(ScaleInfoBase scaleInfo, AttributesBase attr, Rectangle rect)
		{
			// Rectangle is a struct, so the pane bounds stay unchanged. (10,10,100,50) becomes
			// (9,9,102,52).
			rect.Inflate(1, 1);
			return new LinearGradientBrush(rect, attr.color, attr.alternateColor, scaleInfo.m_horizontalChart ? LinearGradientMode.Horizontal : LinearGradientMode.Vertical);
		}

		private bool IsBorderPenCurrent(AttributesBase attr, int index)
		{
			if (((long)attr.typeProp & PenTypeFlag) != ((long)slots[index].typeProp & PenTypeFlag))
				return false;
			// The slot stores borders as the inverse of NoBorders. When this flag equals the
			// stored value, the two settings differ.
			if (attr.IsFlag(AttributesFlags.NoBorders) == slots[index].borders)
				return false;
			bool needPen, borders;
			needPen = ((attr.typeProp & GalleryProp.NeedPen) != 0);
			borders = !attr.IsFlag(AttributesFlags.NoBorders);
			// With no pen needed and no borders, the pen is transparent whatever its other
			// settings are, so any slot passing the checks above is reused.
			if (!needPen && !borders)
				return true;
			if (attr.borderEffect != slots[index].borderEffect)
				return false;
			if (attr.color != slots[index].penColor)
				return false;
			if (attr.border.color != slots[index].border.color)
				return false;
			// The width is compared only when a marker pen exists, because a slot that holds only
			// a border pen has no marker width to check.
			if (slots[index].markerPen != null &&
				attr.markerWidth != slots[index].markerPen.Width)
				return false;
			if (needPen) // two pens for 1D drawing
				return attr.line.Equals(ref slots[index].line);
			return attr.border.Equals(ref slots[index].border);
		}
		private static Pen CreateBorderPen(AttributesBase attr)
		{
			// Under Show3D the line-pen path is skipped and the border settings are used instead.
			bool needPen = !attr.IsFlag(AttributesFlags.Show3D) && ((attr.typeProp & GalleryProp.NeedPen) != 0);
			bool borders = !attr.IsFlag(AttributesFlags.NoBorders);
			if (!needPen && !borders)
				return new Pen(Color.Transparent);
			LineInfo line = needPen ? attr.line : attr.border;
			// Line pens use the series color unless UseBorderForLines is set. Borders resolve
			// their color through the border effect.
			line.color = ResolveBorderColor(attr, needPen && !attr.IsFlag(AttributesFlags.UseBorderForLines));
			Pen lPen = line.CreatePen();
			// Connected series get rounded joins. Other shapes get right-aligned pens.
			if ((attr.typeProp & GalleryProp.Connected) != 0)
				lPen.LineJoin = LineJoin.Round;
			else
				lPen.Alignment = PenAlignment.Right;
			return lPen;
		}
		
		private Pen CreateMarkerPen(AttributesBase attr, ref Pen originalPen)
		{
			BorderAttributes borderAttr = (BorderAttributes)attr.borderAttributes;
			// A hollow marker with no border color set explicitly is drawn in the series color.
			bool pureHollow = attr.markerStyle == MarkerStyle.Hollow && (borderAttr == null || !borderAttr.ShouldSerializeColor());

			Color borderColor = ResolveBorderColor(attr, attr.IsFlag(AttributesFlags.NoBorders) ? true : pureHollow);
			Pen penToDraw = new Pen(borderColor, attr.markerWidth);

			// originalPen either refers to the shared Pens.White or to the same object as the
			// returned marker pen.
			if (attr.borderEffect == BorderEffect.Raised) // white border in this special case
				originalPen = Pens.White;
			else
				originalPen = penToDraw;

			return penToDraw;
		}

		private static Color ResolveBorderColor(AttributesBase attr, bool pureHollow)
		{
			// The order of checks is: hollow uses the series color, no effect uses the explicit
			// border color, and any other effect derives its color from the series color.
			if (pureHollow)
				return attr.color;
			if (attr.borderEffect == BorderEffect.None)
				return attr.border.color;
			return SeriesPainter.GetBorderColor(attr.borderEffect, attr.color);
		}

		private Font CreateMarkerFont(AttributesBase attr)
		{
			if (attr.markerFont == null)
				return null;
			// A non-negative markerShape means the marker is drawn as a shape rather than a font
			// glyph, so no font is built.
			if ((int)attr.markerShape >= 0)
				return null;
			string fontName = attr.markerFont.Name;
			FontStyle fontStyle = attr.markerFont.Style;
			// A marker size of 4 gives a font of 4 * 2 + 1 = 9. The Font constructor used here
			// measures that in points.
			int size = attr.markerSize * 2 + 1;
			return new Font(fontName, size, fontStyle);
		}
	}
  }
}
