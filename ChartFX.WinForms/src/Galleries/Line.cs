/*
 * Draws line and step chart series and describes them to the charting engine. It reports gallery
 * flags per chart type, keeps one optional line template in a PropertyManager for binary and named
 * persistence, and parses that template once into a cached DataTemplate. Paint takes the first
 * series and either draws a single line between its extreme points or picks a per-segment painter.
 * That painter gets runs of points from EnumerateSegments. In 2D, a finished point array is drawn
 * as a polyline, or bound into the DataTemplate when one is set. In 3D, the series is drawn as
 * filled planes through m_engine3D.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using ChartFX.WinForms;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Internal.Vector;
using ResourceKeyParser = SysaVo.WinForms.Internal.Vector.ResourceDictionary.ResourceKeyParser;

namespace ChartFX.WinForms.Galleries
{
	public sealed partial class Line : IPropertyManagerContainer, IGalleryType, IPersistable, IGalleryDefaults
	{
		/// <summary>
		/// Slot of Template in s_propertyNames; the same index names it for m_pm and for the nested
		/// container in GetContainers.
		/// </summary>
		private const int PROP_TEMPLATE = 0;
		private static readonly string[] s_propertyNames = new string[] { "Template" };

		private string m_name;
		private PointAttributes m_highlightAttributes;
		/// <summary>
		/// When true, Paint draws one straight line and the Lines gallery reports no marker flags.
		/// </summary>
		private bool m_singleLineSegment;
		private VectorLineValue m_template;
		/// <summary>
		/// Cache of the DataTemplate parsed from m_template.Template; every assignment to
		/// m_template also clears it so the next DataTemplate read parses again.
		/// </summary>
		private DataTemplate m_templateV2;
		/// <summary>
		/// Tracks which properties are set or dirty; it is passed by ref to every container
		/// collection call so nested state is folded into it.
		/// </summary>
		private PropertyManager m_pm = new PropertyManager(s_propertyNames, new int[0]);

		public Line(bool singleLineSegment)
		{
			m_singleLineSegment = singleLineSegment;
			m_template = null;
		}

		/// <summary>
		/// Leaves m_singleLineSegment false, so series are painted segment by segment.
		/// </summary>
		public Line()
		{
			m_template = null;
		}

		/// <summary>
		/// Wraps m_template as the single nested container at slot PROP_TEMPLATE; the cast needs
		/// the template object to implement IPropertyManagerContainer.
		/// </summary>
		private PropertyManager.ContainerCollection GetContainers()
		{
			PropertyManager.ContainerCollection containers = new PropertyManager.ContainerCollection(1);
			containers.Add((IPropertyManagerContainer)m_template, PROP_TEMPLATE);
			return containers;
		}

		/// <summary>
		/// Writes this object's state at level, then the nested template's at level + 1, index 0.
		/// dirty and set start false and are accumulated by ref through the nested call.
		/// </summary>
		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter writer, int level, int index, bool force, out bool dirty, out bool set)
		{
			m_pm.SaveState(writer, level, index);
			dirty = set = false;
			GetContainers().ResolveNestedProperties(ref m_pm, writer, level + 1, 0, force, ref dirty, ref set);
		}

		/// <summary>
		/// Reads back in the same order and at the same levels that ResolveNestedProperties wrote,
		/// so the two must change together.
		/// </summary>
		void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader reader, int level, int index, bool force)
		{
			m_pm.RestoreFromState(reader, level, index);
			GetContainers().RestorePropertyManagers(ref m_pm, reader, level + 1, 0, force);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
			GetContainers().ResetDirty(ref m_pm);
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
			GetContainers().MakeSetDirty(ref m_pm);
		}

		/// <summary>
		/// The template is written only when m_pm reports it as worth serializing for this writer.
		/// </summary>
		void IPersistable.Save(IPersistWriter writer)
		{
			m_pm.Save(writer);
			if(m_pm.ShouldSerialize(writer, PROP_TEMPLATE))
				writer.WriteObject("Template", m_template, typeof(VectorLineValue));
		}

		void IPersistable.Load(IPersistReader reader)
		{
			m_pm.Load(reader);
			// Without KeepOldValues in the reader style, a Template missing from the input resets
			// the property to VectorLineTemplate.Default instead of keeping the current value.
			bool resetMissing = (reader.Style & SysaVo.WinForms.Internal.PersistableStyle.KeepOldValues) == 0;
			bool read = false;
			if(m_pm.ShouldSerialize(reader, PROP_TEMPLATE)) {
				VectorLineValue value = (VectorLineValue)reader.ReadObject("Template", m_template, typeof(VectorLineValue), out read);
				if(read) {
					m_template = m_pm.Set<VectorLineValue>(value, PROP_TEMPLATE);
					m_templateV2 = null;
				}
			}
			if(resetMissing && !read) {
				m_template = m_pm.Reset<VectorLineValue>(PROP_TEMPLATE, (VectorLineValue)VectorLineTemplate.Default);
				m_templateV2 = null;
			}
		}

		/// <summary>
		/// Returns null for no template, the default template or an empty Template string.
		/// Otherwise it parses once with BindTemplate as the key parser and reuses the cached
		/// result until Template changes.
		/// </summary>
		private DataTemplate DataTemplate
		{
			get
			{
				if(null == m_template) return null;
				if((VectorLineTemplate)m_template == VectorLineTemplate.Default) return null;
				if(string.IsNullOrEmpty(m_template.Template)) return null;
				if(null == m_templateV2)
					m_templateV2 = new DataTemplate(m_template.Template, new ResourceKeyParser(ResourceKeys.BindTemplate));
				return m_templateV2;
			}
		}

		/// <summary>
		/// Defaults come only from a custom template; without one no attribute has a gallery
		/// default.
		/// </summary>
		object IGalleryDefaults.GetAttribute(AttributeCode code)
		{
			if(null != this.DataTemplate)
				return this.DataTemplate.GetDefaultValue(code);
			return null;
		}

		IEnumerator IGalleryDefaults.GetAttributeKeys()
		{
			if(null != this.DataTemplate)
				return this.DataTemplate.GetDefaultValueKeys();
			return null;
		}

		/// <summary>
		/// Each call paints one series, matching Paint's use of attributes[0] and values[0] only.
		/// </summary>
		int IGalleryType.GetNumSeries(int chartType)
		{
			return 1;
		}

		/// <summary>
		/// Single-segment Lines drops Marker and MarkerAlternate. Step adds ClipStraight to the
		/// usual set. Any chart type other than Lines or Step gets the same flags as multi-segment
		/// Lines.
		/// </summary>
		GalleryProp IGalleryType.GetProperties(int chartType)
		{
			if(chartType == (int)Gallery.Lines) {
				if(m_singleLineSegment) {
					return 
						GalleryProp.NeedPen |
						GalleryProp.Connected |
						GalleryProp.Stacked |
						GalleryProp.Horz |
						GalleryProp.XY |
						GalleryProp.Centered |
						GalleryProp.Axis;
				}
				return 
					GalleryProp.NeedPen |
					GalleryProp.Connected |
					GalleryProp.Stacked |
					GalleryProp.Horz |
					GalleryProp.Marker |
					GalleryProp.XY |
					GalleryProp.Centered |
					GalleryProp.Axis | 
					GalleryProp.MarkerAlternate;
			}
			if(chartType == (int)Gallery.Step) {
				return
					GalleryProp.NeedPen |
					GalleryProp.Connected |
					GalleryProp.Stacked |
					GalleryProp.Horz |
					GalleryProp.Marker |
					GalleryProp.XY |
					GalleryProp.Centered |
					GalleryProp.Axis | 
					GalleryProp.MarkerAlternate |
					GalleryProp.ClipStraight;
			}
			return 
				GalleryProp.NeedPen |
				GalleryProp.Connected |
				GalleryProp.Stacked |
				GalleryProp.Horz |
				GalleryProp.Marker |
				GalleryProp.XY |
				GalleryProp.Centered |
				GalleryProp.Axis | 
				GalleryProp.MarkerAlternate;
		}

		[ DefaultValue(VectorLineTemplate.Default), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
		public VectorLineValue Template
		{
			get {
				return m_template;
			}
			// Clearing the cache makes the next DataTemplate read parse the new template string.
			set {
				m_template = m_pm.Set<VectorLineValue>(value, PROP_TEMPLATE);
				m_templateV2 = null;
			}
		}

		/// <summary>
		/// m_name comes from GalleryAttribute.DesignString in GetAttr.
		/// </summary>
		public override string ToString()
		{
			if(null != m_name) return m_name;
			return "Line";
		}

		/// <summary>
		/// Highlight lazily builds one PointAttributes and returns the same instance on later
		/// calls; its effects raise Line.Width and MarkerSize by 1 each. DesignString stores the
		/// value as the display name, and a non-string value clears it so ToString falls back to
		/// "Line". Every code returns null except Highlight.
		/// </summary>
		object IGalleryType.GetAttr(int chartType, GalleryAttribute code, object value, PaintMarkBase painter)
		{
			switch(code) {
			case GalleryAttribute.Highlight:
				if(null == m_highlightAttributes) {
					m_highlightAttributes = new PointAttributes();
					m_highlightAttributes.Effects.Add(new IncrementNumericEffect("Line.Width", 1));
					m_highlightAttributes.Effects.Add(new IncrementNumericEffect("MarkerSize", 1));
				}
				return m_highlightAttributes;
			case GalleryAttribute.DesignString:
				m_name = value as string;
				return null;
			case GalleryAttribute.NumSeriesPaint:
				return null;
			}
			return null;
		}

		void IGalleryType.Paint(PaintMarkBase painter, AttributesBase[] attributes, LogicalItem[][] values)
		{
			// When Template is the default, DataTemplate is null, so the series' m_template is set
			// to null even though the string is non-empty.
			if(null != this.Template && !string.IsNullOrEmpty(this.Template.Template))
				attributes[0].m_template = this.DataTemplate;
			if(m_singleLineSegment) {
				if(painter.IsFlag(AttributesFlags.Show3D))
					BasePaint3D(painter, attributes[0], values[0]);
				else
					BasePaint(painter, attributes[0], values[0]);
				return;
			}
			SegmentPainterDelegate painterDelegate;
			// Selection: Step uses PaintStep3D in 3D, PaintStepCompressed when equal X pixels are
			// compressed, else PaintStep. Other galleries use PaintYValueSegments, PaintCompressed
			// or PaintPointRange under the same tests, and 3D wins over compression.
			bool fCompressEqual = painter.ShouldCompressEqualXPixels();
			if(attributes[0].gallery == Gallery.Step) {
				if(painter.IsFlag(AttributesFlags.Show3D))
					painterDelegate = PaintStep3D;
				else if(fCompressEqual)
					painterDelegate = PaintStepCompressed;
				else
					painterDelegate = PaintStep;
			} else {
				if(painter.IsFlag(AttributesFlags.Show3D))
					painterDelegate = PaintYValueSegments;
				else if(fCompressEqual)
					painterDelegate = PaintCompressed;
				else
					painterDelegate = PaintPointRange;
			}
			BaseDataRender(painter, values[0], attributes[0], painterDelegate);
		}

		/// <summary>
		/// Scans for the points with the smallest and largest category pixel: X, or Y on horizontal
		/// charts. Only indexes 0 to Length - 2 are examined. Example with X pixels 10, 50, 5, 30,
		/// 99: count is 3, p0 starts at 10 and p1 at 30. Index 1 moves p1 to 50, and index 2 moves
		/// p0 to 5. The line runs from 5 to 50, and 99 is never read. At least two items are
		/// needed, or values[count] is out of range.
		/// </summary>
		private static void BasePaint(PaintMarkBase painter, AttributesBase attributes, LogicalItem[] values)
		{
			int count = values.Length - 2;
			LogicalItem p0 = values[0];
			LogicalItem p1 = values[count];

			for(int i = 1; i < count; ++i) {
				LogicalItem p = values[i];
				if(painter.m_scaleInfo.m_horizontalChart) {
					if(p.yValuePixel < p0.yValuePixel)
						p0 = p;
					else if(p.yValuePixel > p1.yValuePixel)
						p1 = p;
				} else {
					if(p.xValuePixel < p0.xValuePixel)
						p0 = p;
					else if(p.xValuePixel > p1.xValuePixel)
						p1 = p;
				}
			}
			Point[] points;
			// Horizontal charts keep the category value in the Y pixel, so the coordinates are
			// swapped back into screen X and Y.
			if(painter.m_scaleInfo.m_horizontalChart)
				points = new Point[2] {new Point(p0.yValuePixel, p0.xValuePixel), new Point(p1.yValuePixel, p1.xValuePixel)};
			else
				points = new Point[2] {new Point(p0.xValuePixel, p0.yValuePixel), new Point(p1.xValuePixel, p1.yValuePixel)};

			// A template is used only for real drawing; measure-only passes and untemplated series
			// fall back to DrawLine with the border pen.
			if(!painter.m_measureOnly && null != attributes.m_template)
				MarkDataRender(painter, values, points, attributes);
			else
				painter.m_gx.DrawLine(painter.GetBorderPen(attributes), points[0].X, points[0].Y, points[1].X, points[1].Y);
		}

		/// <summary>
		/// Uses the same extreme-point scan as BasePaint. The two ends are then extruded through
		/// the slot depth into a four-corner plane: p0 front, p0 back, p1 back, p1 front.
		/// </summary>
		private static void BasePaint3D(PaintMarkBase painter, AttributesBase attributes, LogicalItem[] values)
		{
			int count = values.Length - 2;
			LogicalItem p0 = values[0];
			LogicalItem p1 = values[count];

			for(int i = 1; i < count; ++i) {
				LogicalItem p = values[i];
				if(painter.m_scaleInfo.m_horizontalChart) {
					if(p.yValuePixel < p0.yValuePixel)
						p0 = p;
					else if(p.yValuePixel > p1.yValuePixel)
						p1 = p;
				} else {
					if(p.xValuePixel < p0.xValuePixel)
						p0 = p;
					else if(p.xValuePixel > p1.xValuePixel)
						p1 = p;
				}
			}

			Point3D[] points = new Point3D[4];
			int depth;
			if(painter.m_scaleInfo.m_horizontalChart) {
				points[0] = new Point3D(p0.yValuePixel, p0.xValuePixel, depth = p0.zPixel);
				points[1] = new Point3D(p0.yValuePixel, p0.xValuePixel, depth + p0.slotDepth);
				points[2] = new Point3D(p1.yValuePixel, p1.xValuePixel, p1.zPixel + p1.slotDepth);
				points[3] = new Point3D(p1.yValuePixel, p1.xValuePixel, p1.zPixel);
			} else {
				points[0] = new Point3D(p0.xValuePixel, p0.yValuePixel, depth = p0.zPixel);
				points[1] = new Point3D(p0.xValuePixel, p0.yValuePixel, depth + p0.slotDepth);
				points[2] = new Point3D(p1.xValuePixel, p1.yValuePixel, p1.zPixel + p1.slotDepth);
				points[3] = new Point3D(p1.xValuePixel, p1.yValuePixel, p1.zPixel);
			}

			Brush fillBrush = painter.GetFillBrush(attributes);
			Pen borderPen = painter.GetBorderPen(attributes);
			painter.m_engine3D.SelectColor(painter.m_gx, fillBrush, attributes.color, attributes.borderEffect);
			painter.m_engine3D.Plane(painter.m_gx, points, points.Length, true, fillBrush, borderPen);
		}

		private static bool IsClippedSegment(PaintMarkBase painter, AttributesBase attributes, AttributesBase nextAttributes, LogicalItem[] values, int start, int end)
		{
			return IsClippedSegmentBy(painter, attributes, nextAttributes, values, start, end, ClippingMember.YValues);
		}

		/// <summary>
		/// Splits a 3D segment when SeriesPainter asks for a break. Then two cases do not split:
		/// both ends clipped, or end already the last item. Otherwise the segment splits when
		/// GetSegmentY gives different values for end and end + 1.
		/// </summary>
		internal static bool IsClippedSegmentBy(PaintMarkBase painter, AttributesBase attributes, AttributesBase nextAttributes, LogicalItem[] values, int start, int end, ClippingMember yGetter)
		{
			if(SeriesPainter.ShouldBreakSegment(painter, attributes, nextAttributes, values, start, end))
				return true;
			if(values[start].IsClipped(yGetter) && values[end].IsClipped(yGetter))
				return false;
			if(end >= values.Length - 1)
				return false;
			bool fIsYFromValues = yGetter == ClippingMember.YFromValues;
			int yBottom = GetSegmentY(painter.m_engine3D, values, end, fIsYFromValues);
			int yTop = GetSegmentY(painter.m_engine3D, values, end + 1, fIsYFromValues);
			return yBottom != yTop;
		}

		/// <summary>
		/// Copies the inclusive range start to end, so start 2 and end 5 yield 4 points.
		/// </summary>
		internal static void PaintPointRange(PaintMarkBase painter, AttributesBase attributes, LogicalItem[] values, int start, int end)
		{
			Point[] points = new Point[end - start + 1];
			for(int i = start, count = 0; i <= end; ++i, ++count) {
				points[count] = new Point(values[i].xValuePixel, values[i].yValuePixel);
			}
			BaseDataRender(painter, values, points, attributes);
		}

		/// <summary>
		/// SeriesPainter.CreateSegmentPoints builds the point list from Y value pixels;
		/// BaseDataRender then draws it as an array.
		/// </summary>
		private static void PaintCompressed(PaintMarkBase painter, AttributesBase attributes, LogicalItem[] values, int start, int end)
		{
			List<Point> points = SeriesPainter.CreateSegmentPoints(values, start, end, LogicalItem.GetYValuePixelDelegate);
			BaseDataRender(painter, values, points.ToArray(), attributes);
		}

		/// <summary>
		/// n points become 2n - 1 vertices: each pair adds its left point and a corner at the right
		/// point's X with the left point's Y. Example: (0,10), (5,20), (9,15) gives (0,10), (5,10),
		/// (5,20), (9,20), (9,15). When X decreases, the pair is swapped so the horizontal run uses
		/// the right-hand point's Y.
		/// </summary>
		private static void PaintStep(PaintMarkBase painter, AttributesBase attributes, LogicalItem[] values, int start, int end)
		{
			Point[] points = new Point[(end - start + 1) * 2 - 1];
			int j = 0;
			for(int i = start; i < end; ++i) {
				int current = i;
				int next = i + 1;
				if(values[current].xValuePixel > values[next].xValuePixel) {
					current = i + 1;
					next = i;
				}
				points[j++] = new Point(values[current].xValuePixel, values[current].yValuePixel);
				points[j++] = new Point(values[next].xValuePixel, values[current].yValuePixel);
			}
			points[j] = new Point(values[end].xValuePixel, values[end].yValuePixel);
			BaseDataRender(painter, values, points, attributes);
		}

		/// <summary>
		/// Inserts the same step corners between the compressed points, giving Count * 2 - 1
		/// vertices.
		/// </summary>
		private static void PaintStepCompressed(PaintMarkBase painter, AttributesBase attributes, LogicalItem[] values, int start, int end)
		{
			List<Point> points = SeriesPainter.CreateSegmentPoints(values, start, end, LogicalItem.GetYValuePixelDelegate);
			Point[] allPoints = new Point[points.Count * 2 - 1];
			int j = 0;
			for(int i = 0; i < points.Count - 1; ++i) {
				allPoints[j++] = points[i];
				Point p = points[i + 1];
				allPoints[j++] = new Point(p.X, points[i].Y);
			}
			allPoints[j] = points[points.Count - 1];

			BaseDataRender(painter, values, allPoints, attributes);
		}

		/// <summary>
		/// Collects runs of unclipped points and emits each run of two or more as one
		/// PlaneSequence. A clipped item flushes the current run and starts a new one. Break points
		/// stored on each item after the first are added before that item's own point. Every run
		/// uses the first item's Z and the last item's slot depth.
		/// </summary>
		internal static void PaintClippedSegments(PaintMarkBase painter, AttributesBase attributes, 
			LogicalItem[] values, int start, int end, 
			ClippingMember yGetter, bool yClippingModel)
		{
			Brush fillBrush = painter.GetFillBrush(attributes);
			Pen borderPen = painter.GetBorderPen(attributes);
			painter.m_engine3D.SelectColor(painter.m_gx, fillBrush, attributes.color, attributes.borderEffect);
			bool isYFromValues = yGetter == ClippingMember.YFromValues;
			int depth0 = values[start].zPixel;
			Point[] points = new Point[(end - start + 1) * 2];
			int count = 0;
			for(int i = start; i <= end; ++i) {
				ClippingInfo ci = values[i].GetClippingInfo(yGetter);
				Point[] breaks = ci.breaks;
				if(i != start && null != breaks) {
					for(int j = 0; j < breaks.Length; ++j)
						points[count++] = new Point(breaks[j].X, breaks[j].Y);
				}
				if(ci.IsClipped) {
					if(count > 1)
						painter.m_engine3D.PlaneSequence(painter.m_gx, points, count, depth0, values[end].slotDepth, yClippingModel, fillBrush, borderPen);
					count = 0;
					continue;
				}
				// YFromValues takes each point's base (yFromValuePixel) rather than its value, for
				// bands drawn from a lower bound.
				int yTop = isYFromValues ? values[i].yFromValuePixel : values[i].yValuePixel;
				points[count++] = new Point(values[i].xValuePixel, yTop);
			}
			if(count > 1)
				painter.m_engine3D.PlaneSequence(painter.m_gx, points, count, depth0, values[end].slotDepth, yClippingModel, fillBrush, borderPen);
		}

		internal static void PaintYValueSegments(PaintMarkBase painter, AttributesBase attributes, LogicalItem[] values, int start, int end)
		{
			PaintClippedSegments(painter, attributes, values, start, end, ClippingMember.YValues, true);
		}

		/// <summary>
		/// 2D segments split only where SeriesPainter.BreakOnForce says so. In 3D, IsClippedSegment
		/// also splits where clipping or the Y level changes, so each plane sequence stays flat.
		/// </summary>
		private static void BaseDataRender(PaintMarkBase painter, 
			LogicalItem[] values, AttributesBase attributes, SegmentPainterDelegate painterDelegate)
		{
			SegmentBreakTestDelegate breakTestDelegate;
			if(!painter.IsFlag(AttributesFlags.Show3D))
				breakTestDelegate = SeriesPainter.BreakOnForce;
			else
				breakTestDelegate = IsClippedSegment;
			painter.EnumerateSegments(values, attributes, painterDelegate, breakTestDelegate);
		}

		/// <summary>
		/// Same template-or-polyline choice as BasePaint, applied to a whole segment's vertices.
		/// </summary>
		private static void BaseDataRender(PaintMarkBase painter, 
			LogicalItem[] values, Point[] allPoints, AttributesBase attributes)
		{
			if(!painter.m_measureOnly && null != attributes.m_template)
				MarkDataRender(painter, values, allPoints, attributes);
			else
				painter.m_gx.DrawPolyLine(painter.GetBorderPen(attributes), allPoints);
		}

		private static void MarkDataRender(PaintMarkBase painter, 
			LogicalItem[] values, Point[] allPoints, AttributesBase attributes)
		{
			DataTemplate template = attributes.m_template;
			foreach(Binding binding in template.Bindings) {
				string name = binding.Name;
				// Bindings named Points or P get the computed vertices. Every other binding is
				// resolved by ResourceKeys.BindTemplate against the segment's first item.
				if(name == "Points" || name == "P")
					binding.Value = allPoints;
				else
					ResourceKeys.BindTemplate(template, binding, painter, attributes, values[0]);
			}
			// Empty bounds, because AbsolutePosition places the template by the bound point
			// coordinates.
			PaintTemplate(painter, template, RectangleF.Empty);
		}

		internal static void PaintTemplate(PaintMarkBase painter, DataTemplate template, RectangleF bounds)
		{
			float opacity = 1f;
			// Dimmed highlight state draws the template at quarter opacity; every other state
			// draws it fully opaque.
			if(painter.m_highlightState == HighlightState.Dimmed)
				opacity = 0.25f;
			template.Paint(painter.m_gx, bounds, opacity, DataTemplatePaintFlags.AbsolutePosition);
		}

		/// <summary>
		/// Draws each step pair as two planes through the slot depth, reusing one four-corner array
		/// whose X, Y and Z are all overwritten before each Plane call. When X decreases, it draws
		/// a riser at values[i]'s X and then a run at values[i + 1]'s Y. Otherwise it draws a run
		/// at values[i]'s Y and then a riser at values[i + 1]'s X, matching PaintStep's corners.
		/// </summary>
		private static void PaintStep3D(PaintMarkBase painter, AttributesBase attributes, LogicalItem[] values, int start, int end)
		{
			Point3D[] points = new Point3D[4];

			Brush fillBrush = painter.GetFillBrush(attributes);
			Pen borderPen = painter.GetBorderPen(attributes);
			painter.m_engine3D.SelectColor(painter.m_gx, fillBrush, attributes.color, attributes.borderEffect);
			for(int i = start; i < end; ++i) {
				if(values[i].xValuePixel >= values[i + 1].xValuePixel) {
					points[0].z = points[3].z = values[i + 1].zPixel;
					points[1].z = points[2].z = values[i + 1].zPixel + values[i].slotDepth;
					points[2].x = points[3].x = values[i].xValuePixel;
					points[2].y = points[3].y = values[i + 1].yValuePixel;
					points[0].x = points[1].x = values[i].xValuePixel;
					points[0].y = points[1].y = values[i].yValuePixel;
					painter.m_engine3D.Plane(painter.m_gx, points, points.Length, true, fillBrush, borderPen);
					points[2].x = points[3].x = values[i + 1].xValuePixel;
					points[2].y = points[3].y = values[i + 1].yValuePixel;
					points[0].x = points[1].x = values[i].xValuePixel;
					points[0].y = points[1].y = values[i + 1].yValuePixel;
					painter.m_engine3D.Plane(painter.m_gx, points, points.Length, true, fillBrush, borderPen);
				}
				else {
					points[0].z = points[3].z = values[i].zPixel;
					points[1].z = points[2].z = values[i].zPixel + values[i].slotDepth;
					points[2].x = points[3].x = values[i].xValuePixel;
					points[2].y = points[3].y = values[i].yValuePixel;
					points[0].x = points[1].x = values[i + 1].xValuePixel;
					points[0].y = points[1].y = values[i].yValuePixel;
					painter.m_engine3D.Plane(painter.m_gx, points, points.Length, true, fillBrush, borderPen);
					points[2].x = points[3].x = values[i + 1].xValuePixel;
					points[2].y = points[3].y = values[i].yValuePixel;
					points[0].x = points[1].x = values[i + 1].xValuePixel;
					points[0].y = points[1].y = values[i + 1].yValuePixel;
					painter.m_engine3D.Plane(painter.m_gx, points, points.Length, true, fillBrush, borderPen);
				}
			}
		}
	}
}
