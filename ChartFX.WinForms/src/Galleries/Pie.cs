/*
 * Draws a single data series as a pie or doughnut chart. It also answers hit tests on the slices
 * and stores its settings for persistence. Paint works out the layout with CalculateLayout and
 * AdjustPieBounds. It then runs PaintSlices once or twice with MeasureLabel to find which sides
 * need room for labels, and a last time with PaintSlice and PaintLabel to draw. The leftLabels and
 * rightLabels fields keep the sides found by the last paint, and HitTest uses them to rebuild the
 * same layout. Every setting is recorded through propertyManager at a fixed index, and the Reset,
 * ShouldSerialize, Save and Load members use those same indexes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Internal.Vector;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;

namespace ChartFX.WinForms.Galleries
{
	/// <summary>
	/// Supports a graphical view of a Pie data gallery.
	/// </summary>
	[DesignerSerializer("ChartFX.Designer.GalleryObjSerializer,ChartFX.Designer.8, Version=8.0.5128.33636, Culture=neutral, PublicKeyToken=a1878e2052c08dce", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	public sealed class Pie : IPropertyManagerContainer, IGalleryType, IGalleryTypeHitTest, IPersistable, IRequiresAmbient, IGalleryDefaults
	{
		/// <summary>
		/// These indexes match the positions in PropertyNames. They are also the raw numbers passed
		/// to propertyManager by the properties, Reset methods and persistence code below.
		/// </summary>
		private static class PropertyIndex
		{
			public const int FlagsIndex = 0;
			public const int SquareIndex = 1;
			public const int ShadowsIndex = 2;
			public const int LabelsInsideIndex = 3;
			public const int ShowLinesIndex = 4;
			public const int StackedIndex = 5;
			public const int MaximumLabelMarginIndex = 6;
			public const int SliceSeparationIndex = 7;
			public const int ExplodingModeIndex = 8;
			public const int DoughnutThicknessIndex = 9;
			public const int LabelLineBreakIndex = 10;
			public const int StartAngleIndex = 11;
			public const int TemplateIndex = 12;
		}

		/// <summary>
		/// PaintSlices calls a handler of this shape for each visible slice. A null handler skips
		/// drawing, which is how the measuring passes run without painting.
		/// </summary>
		private delegate bool SlicePaintHandler(PaintMarkBase paint, AttributesBase attributes, ref Rectangle bounds, ref Rectangle holeBounds, int depth, double start, double sweep, bool exploding, Flag3D flags3D, bool shadow, bool last, DataTemplate sliceTemplate);
		/// <summary>
		/// PaintSlices calls a handler of this shape for each labelled slice. If the handler
		/// returns true, PaintSlices stops at once; MeasureLabel uses this once labels are known to
		/// be needed on both sides.
		/// </summary>
		private delegate bool LabelPaintHandler(PaintMarkBase paint, AttributesBase attributes, ref Rectangle pieBounds, int depth, int centerX, int centerY, int radiusX, int radiusY, bool show3D, ref int leftY, ref int rightY, double angle, int separation, int offsetX, int offsetY, string text, bool fitsInside, ref Rectangle labelBounds, ref Rectangle previousBounds, ref Size labelSize);
		/// <summary>
		/// Bit values kept together in the flags field; Default turns on Square2, LabelsInside2 and
		/// ShowLines2.
		/// </summary>
		private enum PieFlags
		{
			Square2 = 1,
			Shadows2 = 2,
			LabelsInside2 = 4,
			ShowLines2 = 8,
			Stacked2 = 16,
			Default = Square2 | LabelsInside2 | ShowLines2
		}

		/// <summary>
		/// Used when ExplodingMode selects a slice but the point gives no separation of its own;
		/// the value is a percentage of the radius.
		/// </summary>
		private const int DefaultSliceSeparation = 30;
		private const int DefaultDoughnutThickness = 50;
		private const int DefaultLabelLineBreak = 10;
		private const int DefaultMaximumLabelMargin = 70;
		/// <summary>
		/// The order must match the indexes in PropertyIndex and the indexes used with
		/// propertyManager throughout the class.
		/// </summary>
		private static readonly string[] PropertyNames = new string[] { "Flags", "Square", "Shadows", "LabelsInside", "ShowLines", "Stacked", "MaximumLabelMargin", "SliceSeparation", "ExplodingMode", "DoughnutThickness", "LabelLineBreak", "StartAngle", "Template" };
		/// <summary>
		/// Set through IRequiresAmbient. While it is null, setters change values but request no
		/// repaint, and PaintSlice expects it to be a Chart when a template is in use.
		/// </summary>
		private IAmbient ambient;
		/// <summary>
		/// Returned by ToString in place of the fixed name once GetAttr has been given a design
		/// string.
		/// </summary>
		private string designString;
		private int maximumLabelMargin;
		private PieFlags flags;
		private ExplodingMode explodingMode;
		private int sliceSeparation;
		private int doughnutThickness;
		private int labelLineBreak;
		private int startAngle;
		/// <summary>
		/// Vertical position of the last left-side label drawn with lines in 2D. PaintLabel uses it
		/// to push the next left label below it; Paint resets it to zero before each pass.
		/// </summary>
		private int lastLabelY;
		/// <summary>
		/// Created lazily by GetAttr and then reused. The segment variant also draws borders
		/// between segments and is used when series highlighting is not possible.
		/// </summary>
		private PointAttributes highlightAttributes;
		private PointAttributes segmentHighlightAttributes;
		/// <summary>
		/// Set by Paint and widened by MeasureLabel to record which sides of the pie needed label
		/// room. HitTest reads them so its layout matches the last paint.
		/// </summary>
		private bool leftLabels;
		private bool rightLabels;
		/// <summary>
		/// The chosen pie template. The dataTemplate field caches the DataTemplate built from it
		/// and must be cleared whenever this changes.
		/// </summary>
		private VectorPieValue template;
		/// <summary>
		/// Cache filled by the DataTemplate getter. It is set to null in the Template setter and in
		/// Paint so the next read rebuilds it.
		/// </summary>
		private DataTemplate dataTemplate;

		/// <summary>
		/// Registers the template as a nested property container at index 12. The save, restore and
		/// dirty-flag operations below then recurse into it after handling this object's own state.
		/// </summary>
		private PropertyManager.ContainerCollection GetContainers()
		{
			PropertyManager.ContainerCollection containers = new PropertyManager.ContainerCollection(1);
			containers.Add((IPropertyManagerContainer)template, 12);
			return containers;
		}
		private PropertyManager propertyManager = new PropertyManager(PropertyNames, new int[0]);

		/// <summary>
		/// Writes this object's state first and then lets the nested template add its own. The
		/// dirty and set outputs start false, and the nested call may raise them.
		/// </summary>
		void IPropertyManagerContainer.ResolveNestedProperties(System.IO.BinaryWriter writer, int level, int index, bool recursive, out bool dirty, out bool set)
		{
			propertyManager.SaveState(writer, level, index);
			dirty = set = false;
			GetContainers().ResolveNestedProperties(ref propertyManager, writer, level + 1, 0, recursive, ref dirty, ref set);
		}

		/// <summary>
		/// Restores in the same order as ResolveNestedProperties wrote: own state at this level,
		/// then the nested template one level deeper.
		/// </summary>
		void IPropertyManagerContainer.RestorePropertyManagers(System.IO.BinaryReader reader, int level, int index, bool recursive)
		{
			propertyManager.RestoreFromState(reader, level, index);
			GetContainers().RestorePropertyManagers(ref propertyManager, reader, level + 1, 0, recursive);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
			GetContainers().ResetDirty(ref propertyManager);
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
			GetContainers().MakeSetDirty(ref propertyManager);
		}

		/// <summary>Creates a new instance of the <b>Pie</b> class.</summary>
		public Pie()
		{
			InitializeDefaults();
		}

		/// <summary>
		/// Shared by the constructor and the Reset gallery attribute. It sets the fields directly
		/// without going through propertyManager, so no property is marked as set.
		/// </summary>
		private void InitializeDefaults()
		{
			template = (VectorPieValue)VectorPieTemplate.PieDefault;
			flags = PieFlags.Default;
			explodingMode = ExplodingMode.None;
			maximumLabelMargin = DefaultMaximumLabelMargin;
			sliceSeparation = DefaultSliceSeparation;
			doughnutThickness = DefaultDoughnutThickness;
			labelLineBreak = DefaultLabelLineBreak;
			// A start angle of 90 becomes -90 in PaintSlices, which is the top of the pie in the
			// clockwise, y-down angle system used for drawing.
			startAngle = 90;
		}

		/// <summary>
		/// Builds the template's DataTemplate lazily and caches it. It returns null when there is
		/// no template, or when the template is None and carries no template text.
		/// </summary>
		private DataTemplate DataTemplate
		{
			get
			{
				if (template == null)
					return null;
				// A None template with text of its own still yields a DataTemplate, so custom
				// template text works without a named preset.
				if ((VectorPieTemplate)template == VectorPieTemplate.None && string.IsNullOrEmpty(template.Template))
					return null;
				// The resource parser binds template keys through ResourceKeys.BindTemplate, the
				// same routine ApplyTemplate uses for bindings it does not handle itself.
				if (dataTemplate == null)
					dataTemplate = new DataTemplate(template.Template, new ResourceDictionary.ResourceKeyParser(ResourceKeys.BindTemplate));
				return dataTemplate;
			}
		}

		/// <summary>
		/// Default attribute values come from the active DataTemplate; without one the gallery
		/// supplies none.
		/// </summary>
		object IGalleryDefaults.GetAttribute(AttributeCode code)
		{
			if (DataTemplate == null)
				return null;
			return DataTemplate.GetDefaultValue(code);
		}

		IEnumerator IGalleryDefaults.GetAttributeKeys()
		{
			if (DataTemplate != null)
				return DataTemplate.GetDefaultValueKeys();
			return null;
		}

		int IGalleryType.GetNumSeries(int gallery)
		{
			return 1;
		}

		/// <summary>
		/// The base mask is combined with one of two extra masks depending on Stacked. The Stacked
		/// setter recomputes the global typeProp for this reason.
		/// </summary>
		GalleryProp IGalleryType.GetProperties(int gallery)
		{
			long properties = 671219713L;
			return (GalleryProp)(properties | (Stacked ? 8200L : 8388608L));
		}

		/// <summary>
		/// Handles gallery-level requests. Reset restores defaults, DesignString stores the
		/// ToString text, and Highlight returns cached highlight attributes. Every other attribute
		/// returns null.
		/// </summary>
		object IGalleryType.GetAttr(int index, GalleryAttribute attribute, object value, PaintMarkBase paint)
		{
			switch (attribute)
			{
			case GalleryAttribute.Reset:
				InitializeDefaults();
				return null;
			case GalleryAttribute.DesignString:
				designString = value as string;
				return null;
			// Both highlight variants widen the border by 1. When the highlight manager cannot
			// highlight a whole series, or no manager is given, the segment variant is returned;
			// it also draws borders between segments.
			case GalleryAttribute.Highlight:
			{
				bool highlightable = false;
				IHighlightManager manager = value as IHighlightManager;
				if (manager != null)
					highlightable = manager.CanHighlight(HighlightType.Series, new SeriesPointInfo()) != Highlightable.No;
				if (!highlightable)
				{
					if (segmentHighlightAttributes == null)
					{
						segmentHighlightAttributes = new PointAttributes();
						segmentHighlightAttributes.Effects.Add(new IncrementNumericEffect("Border.Width", 1));
						segmentHighlightAttributes.Border.BetweenSegments = true;
					}
					return segmentHighlightAttributes;
				}
				if (highlightAttributes == null)
				{
					highlightAttributes = new PointAttributes();
					highlightAttributes.Effects.Add(new IncrementNumericEffect("Border.Width", 1));
				}
				return highlightAttributes;
			}
			case GalleryAttribute.NumSeriesPaint:
				return null;
			default:
				return null;
			}
		}

		/// <summary>
		/// Shrinks the bounds for slice separation and 3D depth, then returns centre and radii
		/// taken from the shrunk bounds. The incoming centre and radius values are overwritten.
		/// </summary>
		private void AdjustPieBounds(PaintMarkBase paint, AttributesBase attributes, ref Rectangle bounds, out int depth, ref int centerX, ref int centerY, ref int radiusX, ref int radiusY, out int separation)
		{
			separation = 0;
			// Separation is the largest of the series value, the exploding default and any
			// per-point value when points set their own. Reserving for the largest means every
			// offset slice still fits.
			if (attributes.sliceSeparation != 0 || paint.IsMulti(MultiFlag.SeparateSlice) || explodingMode != ExplodingMode.None)
			{
				separation = attributes.sliceSeparation;
				// Only the series setting and exploding mode are checked here. If neither gives a
				// separation, a zero from the series is replaced by the class default.
				if (separation == 0 && explodingMode != ExplodingMode.None)
					separation = sliceSeparation;
				if (paint.IsMulti(MultiFlag.SeparateSlice))
				{
					int points = paint.m_scaleInfo.m_data.Points;
					for (int i = 0; i < points; i++)
					{
						int pointSeparation = paint.GetPointAttributes(attributes, i).sliceSeparation;
						if (pointSeparation > separation)
							separation = pointSeparation;
					}
				}
				// The shrink is chosen so that the radius plus separation percent of that radius
				// fills the original half size. For example, width 200 and separation 30 give
				// shrinkX = 30*100/130 = 23, a radius of 77, and an offset of 77*30/100 = 23 that
				// reaches the old edge.
				if (separation != 0)
				{
					int halfWidth = bounds.Width / 2;
					int halfHeight = bounds.Height / 2;
					int shrinkX = separation * halfWidth / (100 + separation);
					int shrinkY = separation * halfHeight / (100 + separation);
					bounds.Inflate(-shrinkX, -shrinkY);
				}
			}
			depth = 0;
			// In 3D the ellipse is flattened by the view angle and given a side depth. The default
			// angle is 40 unless the 3D engine is rotated.
			if (paint.IsFlag(AttributesFlags.Show3D))
			{
				int angle;
				if (paint.m_engine3D.Rotated)
					angle = paint.m_engine3D.AngleX;
				else
					angle = 40;
				// Folds the angle into 0 to 90 degrees. For example, 300 becomes 60 and 120
				// becomes 60. 90 would give a degenerate flat pie, so it is clamped to 85.
				if (angle > 180)
					angle = 360 - angle;
				if (angle >= 90)
					angle = 180 - angle;
				if (angle >= 90)
					angle = 85;
				// For example, height 300 at angle 40 gives height = 133 and depth = 100*40/90 =
				// 44. The bounds become 167 high and move down (133-44)/2 = 44 to stay centred.
				int height = BorderColors.MulDiv(bounds.Height, angle, 90);
				depth = BorderColors.MulDiv(bounds.Height / 3, angle, 90);
				bounds.Height -= height;
				bounds.Y += (height - depth) / 2;
			}
			// The centre and radii are recomputed from the final bounds so they reflect both the
			// separation and the 3D shrink.
			radiusX = bounds.Width / 2;
			radiusY = bounds.Height / 2;
			centerX = (bounds.Left + bounds.Right) / 2;
			centerY = (bounds.Top + bounds.Bottom) / 2;
		}

		/// <summary>
		/// Lays out the pie in the plot area. It reserves horizontal room on the requested sides
		/// and vertical room on both, fits an ellipse, then applies separation and depth. clipped
		/// reports that the reserved room had to be cut back, so labels may spill outside.
		/// </summary>
		private Rectangle CalculateLayout(PaintMarkBase paint, AttributesBase attributes, bool reserveLeft, bool reserveRight, out PercLabelInfo labelInfo, out int centerX, out int centerY, out int radiusX, out int radiusY, out Rectangle clipBounds, out bool clipped, out int depth, out int separation)
		{
			// Label size comes from InitPercentageLabel, so the reserved margins depend on the
			// percentage label format in effect.
			Rectangle bounds = paint.m_plotAreaBounds;
			paint.InitPercentageLabel(attributes, out labelInfo);
			clipped = false;
			// The clip rectangle is one pixel wider and taller than the plot area so the right and
			// bottom edge pixels stay inside it.
			clipBounds = bounds;
			clipBounds.Width += 1;
			clipBounds.Height += 1;
			// Whenever either side is reserved, the height is always reduced at both top and
			// bottom, because labels can also sit above and below the pie.
			if (reserveLeft || reserveRight)
			{
				int marginX = labelInfo.m_szSizeLabel.Width + labelLineBreak;
				int marginY = labelInfo.m_szSizeLabel.Height + labelLineBreak;
				// The pie must keep at least (100 - maximumLabelMargin) percent of the width. For
				// example, width 400 with margin 70 keeps 120. A label margin of 70 fits (400 -
				// 140 = 260). A margin of 210 does not, so it becomes (400 - 120)/2 = 140 and
				// clipped is set.
				int minimumWidth = bounds.Width * (100 - maximumLabelMargin) / 100;
				if (bounds.Width - marginX * 2 < minimumWidth)
				{
					// This is the largest per-side margin that still leaves the minimum width when
					// both sides are reserved. It is applied the same way when only one side is.
					marginX = (bounds.Width - minimumWidth) / 2;
					clipped = true;
				}
				if (reserveLeft)
				{
					bounds.X += marginX;
					bounds.Width -= marginX;
				}
				if (reserveRight)
					bounds.Width -= marginX;
				// The minimum height is taken from the height before the vertical margins are
				// removed, using the same percentage rule as the width.
				int minimumHeight = bounds.Height * (100 - maximumLabelMargin) / 100;
				if (bounds.Height - marginY * 2 < minimumHeight)
				{
					marginY = (bounds.Height - minimumHeight) / 2;
					clipped = true;
				}
				bounds.Height -= marginY * 2;
				bounds.Y += marginY;
			}
			// Square2 asks the ellipse helper to fit a circle instead of filling the whole
			// rectangle.
			BorderColors.GetEllipse(ref bounds, out centerX, out centerY, out radiusX, out radiusY, (flags & PieFlags.Square2) != 0);
			// This must run after the label margins, because separation and depth shrink whatever
			// room the labels left.
			AdjustPieBounds(paint, attributes, ref bounds, out depth, ref centerX, ref centerY, ref radiusX, ref radiusY, out separation);
			return bounds;
		}

		/// <summary>
		/// Returns the separation percentage for one slice. A non-zero per-point value always wins;
		/// otherwise ExplodingMode decides whether this point gets the default separation.
		/// </summary>
		private int GetSliceSeparation(int pointSeparation, int point, int count)
		{
			if (pointSeparation != 0)
				return pointSeparation;
			// First selects point 0 and Last selects point count-1. Any point not selected, and
			// mode None, keep the zero per-point value.
			switch (explodingMode)
			{
			case ExplodingMode.All:
				return sliceSeparation;
			case ExplodingMode.First:
				if (point != 0)
					return pointSeparation;
				return sliceSeparation;
			case ExplodingMode.Last:
				if (point != count - 1)
					return pointSeparation;
				return sliceSeparation;
			default:
				return pointSeparation;
			}
		}

		/// <summary>
		/// Draws one series. It returns early when the layout gives a zero radius or the series
		/// total is zero or less, so later steps can divide by total and the radii.
		/// </summary>
		void IGalleryType.Paint(PaintMarkBase paint, AttributesBase[] attributes, LogicalItem[][] items)
		{
			// Labels count as visible if the series shows them or any point does (the PointLabels
			// multi flag).
			bool showLabels;
			if (attributes[0].pointLabels.visible)
				showLabels = true;
			else
				showLabels = paint.IsMulti(MultiFlag.PointLabels);
			// Doughnuts never place labels inside, so they always take the outside-label layout.
			bool labelsInside;
			if (attributes[0].gallery == Gallery.Doughnut)
				labelsInside = false;
			else
				labelsInside = (flags & PieFlags.LabelsInside2) != 0;
			bool outsideLabels = showLabels && !labelsInside;

			PercLabelInfo labelInfo;
			int centerX, centerY, radiusX, radiusY, depth, separation;
			Rectangle clipBounds;
			bool clipped;
			// First layout: outside labels reserve both sides. Inside labels reserve nothing until
			// the measuring pass shows that some labels do not fit.
			Rectangle bounds = CalculateLayout(paint, attributes[0], outsideLabels, outsideLabels, out labelInfo, out centerX, out centerY, out radiusX, out radiusY, out clipBounds, out clipped, out depth, out separation);
			if (radiusX == 0 || radiusY == 0)
				return;

			int series = attributes[0].seriesIndex;
			IData data = paint.m_scaleInfo.m_data;
			double minimum, maximum;
			double total = data.GetSeriesTotal(series, out minimum, out maximum);
			// Negative and zero totals give no pie at all. Later ratio and sweep steps rely on
			// total being positive.
			if (total <= 0d)
				return;

			// A doughnut whose template was never set explicitly switches to the doughnut default.
			// The cached DataTemplate is dropped so the getter rebuilds it from the new template.
			if (!ShouldSerializeTemplate() && attributes[0].gallery == Gallery.Doughnut && (VectorPieTemplate)template != VectorPieTemplate.DoughnutDefault)
			{
				template = (VectorPieValue)VectorPieTemplate.DoughnutDefault;
				dataTemplate = null;
			}

			// Read after the template switch so the slice pass uses the template that matches the
			// gallery.
			DataTemplate sliceTemplate = DataTemplate;
			lastLabelY = 0;
			// Starts from the first layout's answer. MeasureLabel can only turn these on, never
			// off.
			leftLabels = rightLabels = outsideLabels;

			// Inside labels that don't fit must be drawn outside. A measuring pass with no slice
			// painter finds which sides those labels fall on, and the layout is redone to reserve
			// only those sides.
			if (showLabels && labelsInside)
			{
				PaintSlices(null, paint, attributes, ref bounds, depth, centerX, centerY, radiusX, radiusY, total, separation, ref labelInfo, null, new LabelPaintHandler(MeasureLabel));
				// The re-layout changes the radii. When only one side is reserved the pie also
				// shifts, so a second measuring pass can find labels on the other side too before
				// the final layout.
				if (leftLabels || rightLabels)
				{
					bounds = CalculateLayout(paint, attributes[0], leftLabels, rightLabels, out labelInfo, out centerX, out centerY, out radiusX, out radiusY, out clipBounds, out clipped, out depth, out separation);
					if (radiusX == 0 || radiusY == 0)
						return;
					// When both sides are already reserved, nothing further can change, so no
					// second measuring pass is needed.
					if (leftLabels != rightLabels)
					{
						PaintSlices(null, paint, attributes, ref bounds, depth, centerX, centerY, radiusX, radiusY, total, separation, ref labelInfo, null, new LabelPaintHandler(MeasureLabel));
						bounds = CalculateLayout(paint, attributes[0], leftLabels, rightLabels, out labelInfo, out centerX, out centerY, out radiusX, out radiusY, out clipBounds, out clipped, out depth, out separation);
						if (radiusX == 0 || radiusY == 0)
							return;
					}
				}
			}

			// Clipping is only set up when CalculateLayout had to shrink the label margins. The
			// previous clip is saved and restored after drawing, and the region is disposed.
			GraphicsRegion previousClip = null;
			GraphicsRegion clipRegion = null;
			if (clipped)
			{
				clipRegion = paint.m_gx.CreateRegion((RectangleF)clipBounds);
				previousClip = paint.m_gx.Clip;
				paint.m_gx.Clip = clipRegion;
			}
			// The final pass draws slices and labels with the layout settled above.
			PaintSlices(sliceTemplate, paint, attributes, ref bounds, depth, centerX, centerY, radiusX, radiusY, total, separation, ref labelInfo, new SlicePaintHandler(PaintSlice), new LabelPaintHandler(PaintLabel));
			if (clipRegion != null)
			{
				paint.m_gx.Clip = previousClip;
				clipRegion.Dispose();
			}
		}

		/// <summary>
		/// Measuring handler. It records on which side a label that doesn't fit inside will go
		/// (angles strictly between 90 and 270 are the left half). It returns true only once both
		/// sides are needed, which stops PaintSlices early.
		/// </summary>
		private bool MeasureLabel(PaintMarkBase paint, AttributesBase attributes, ref Rectangle pieBounds, int depth, int centerX, int centerY, int radiusX, int radiusY, bool show3D, ref int leftY, ref int rightY, double angle, int separation, int offsetX, int offsetY, string text, bool fitsInside, ref Rectangle labelBounds, ref Rectangle previousBounds, ref Size labelSize)
		{
			if (fitsInside)
				return false;
			if (angle > 90d && angle < 270d)
				leftLabels = true;
			else
				rightLabels = true;
			if (!leftLabels)
				return false;
			return rightLabels;
		}

		/// <summary>
		/// Walks the slices of one series in drawing order and calls the given slice and label
		/// handlers. It computes each slice's angles, explode offset and, for inside labels, a
		/// label box that fits within the wedge.
		/// </summary>
		private void PaintSlices(DataTemplate sliceTemplate, PaintMarkBase paint, AttributesBase[] attributes, ref Rectangle bounds, int depth, int centerX, int centerY, int radiusX, int radiusY, double total, int separation, ref PercLabelInfo labelInfo, SlicePaintHandler paintSlice, LabelPaintHandler paintLabel)
		{
			bool show3D = paint.IsFlag(AttributesFlags.Show3D);
			// Same exploding test as in AdjustPieBounds and HitTest; the three must agree so
			// painting and hit testing use the same geometry.
			bool exploding = attributes[0].sliceSeparation != 0 || paint.IsMulti(MultiFlag.SeparateSlice) || explodingMode != ExplodingMode.None;
			double firstAngle;
			// Angles here run clockwise from the positive x axis with y pointing down, so
			// -startAngle with the default 90 starts at the top. Exploded 3D pies always start at
			// the top.
			if (exploding && show3D)
				firstAngle = -90;
			else
				firstAngle = -startAngle;
			int firstPoint = 0;
			int rotation = 0;
			// A rotated 3D view without explosion turns the pie by AngleY. Exploded pies ignore
			// the rotation.
			if (!exploding && show3D && paint.m_engine3D.Rotated)
				rotation = paint.m_engine3D.AngleY;
			IData data = paint.m_scaleInfo.m_data;
			int series = attributes[0].seriesIndex;
			// Finds the slice that the rotation point falls in. accumulated starts at the rotation
			// as a share of total and adds each absolute value until it passes total. That slice
			// becomes the first drawn, starting at its own start angle.
			if (rotation != 0)
			{
				double accumulated = rotation * total / 360d;
				for (int index = 0; index < data.Points; index++)
				{
					double value = Math.Abs(DataUnit.ValueOrZero(data.Y[series, index]));
					accumulated += value;
					if (accumulated > total)
					{
						firstAngle = -startAngle + (accumulated - value) / total * 360d;
						firstPoint = index;
						break;
					}
				}
			}

			Flag3D flags3D = Flag3D.None;
			Rectangle holeBounds;
			// The hole shrinks each side by doughnutThickness percent of the radius. For example,
			// radiusX 100 at thickness 50 leaves a hole 100 narrower overall.
			if (attributes[0].gallery == Gallery.Doughnut)
			{
				holeBounds = bounds;
				holeBounds.Inflate(-(radiusX * doughnutThickness / 100), -(radiusY * doughnutThickness / 100));
				flags3D |= Flag3D.PieHole;
			}
			else
				holeBounds = Rectangle.Empty;

			int points = data.Points;
			int direction = 1;
			double overflow = 0d;
			int leftY = 0;
			int rightY = 0;
			Rectangle previousLabel = Rectangle.Empty;
			double angle = firstAngle;
			int point = firstPoint;
			// The increment adds points + direction before the modulo so that stepping backwards
			// never goes negative. For example, with 5 points, point 0 going backwards gives (0 +
			// 5 - 1) % 5 = 4.
			for (int count = 0; count < points; count++, point += points + direction)
			{
				point %= points;
				if (overflow > total)
					overflow -= total;
				// The ratio uses the signed value, while the rotation search used absolute values.
				// Non-positive and NaN slices are skipped without moving the angle, but still
				// count toward the number of iterations.
				double ratio = data.Y[series, point] / total;
				if (double.IsNaN(ratio) || ratio <= 0d)
					continue;

				// direction is 1 for the clockwise pass and -1 for the reverse pass, so sweep is
				// negative once the walk turns back.
				double sweep = direction * ratio * 360d;
				double endAngle = angle + sweep;
				double midAngle = angle + sweep / 2d;
				GeometryHelper.NormalizeAngle(ref endAngle);
				GeometryHelper.NormalizeAngle(ref midAngle);
				// Slices are drawn forward until one would end in the left half (between 90 and
				// 270 degrees). Then the walk restarts at the first slice and goes backwards, so
				// the remaining slices are drawn from the other end.
				if (direction > 0 && endAngle > 90d && endAngle < 270d)
				{
					direction = -1;
					point = firstPoint;
					angle = firstAngle;
					overflow = 0d;
					// count-- cancels the loop's increment so no slice is lost. The increment then
					// moves point from firstPoint to the slice before it, which is the first slice
					// of the reverse pass.
					count--;
					continue;
				}

				// Per-point attributes decide separation, fill and labels for this slice.
				AttributesBase pointAttributes = paint.GetPointAttributes(attributes[0], point);
				int pointSeparation = GetSliceSeparation(pointAttributes.sliceSeparation, point, points);
				Rectangle sliceBounds = bounds;
				Rectangle sliceHole = holeBounds;
				int offsetX = 0;
				int offsetY = 0;
				if (pointSeparation != 0)
				{
					// The offset is a percentage of radiusX, and its vertical part is scaled by
					// radiusY/radiusX. For example, radii 100 and 50 with separation 30 give
					// offsets of 30 and 15 along the mid angle.
					int offset = pointSeparation * radiusX / 100;
					GeometryHelper.GetEllipsePointRounded(midAngle, offset, offset * radiusY / radiusX, 0, 0, out offsetX, out offsetY);
					sliceBounds.Offset(offsetX, offsetY);
					sliceHole.Offset(offsetX, offsetY);
				}
				// Internal borders are forced on for exploded pies even when the attribute flag is
				// off; the flag is cleared again for slices that need none.
				if (paint.IsFlag(AttributesFlags.InternalBorder) || exploding)
					flags3D |= Flag3D.InternalBorder;
				else
					flags3D &= ~Flag3D.InternalBorder;

				double ellipseStart, ellipseSweep, ellipseMid;
				// On a non-circular ellipse, the drawing angles are converted to the ellipse's own
				// angles. A circle uses them unchanged.
				if (radiusX == radiusY)
				{
					ellipseSweep = sweep;
					ellipseStart = angle;
					ellipseMid = midAngle;
				}
				else
				{
					ellipseStart = GeometryHelper.GetEllipseAngle(angle, radiusX, radiusY);
					if (sweep != 360d)
						ellipseSweep = GeometryHelper.GetEllipseAngle(angle + sweep, radiusX, radiusY) - ellipseStart;
					else
						ellipseSweep = 360d;
					// The conversion can wrap the sweep to the wrong sign. The small tolerance
					// treats values near zero as wrapped, and adding or subtracting 360 restores
					// the sign that matches direction.
					if (direction < 0 && ellipseSweep + 1e-13 > 0d)
						ellipseSweep -= 360d;
					if (direction > 0 && ellipseSweep - 1e-13 < 0d)
						ellipseSweep += 360d;
					ellipseMid = GeometryHelper.GetEllipseAngle(midAngle, radiusX, radiusY);
				}

				bool shadow;
				// Only solid or gradient fills get shadows, and only when Shadows2 is set.
				if (pointAttributes.fillMode == FillMode.Solid || pointAttributes.fillMode == FillMode.Gradient)
					shadow = (flags & PieFlags.Shadows2) != 0;
				else
					shadow = false;

				// last marks the final iteration by count, not by point index. A template slice
				// painter receives it.
				if (paintSlice != null)
					paintSlice(paint, pointAttributes, ref sliceBounds, ref sliceHole, depth, ellipseStart, ellipseSweep, exploding, flags3D, shadow, count == points - 1, sliceTemplate);

				string label = null;
				if (pointAttributes.pointLabels.visible)
				{
					// The percentage text can be replaced through the point-label event. A null
					// result means no label is drawn or measured.
					label = paint.GetPercentageLabel(pointAttributes, labelInfo, ratio, point);
					label = paint.GetPointLabelFromEvent(pointAttributes.axisY, label, series, point);
				}

				if (label != null)
				{
					SizeF measured = paint.m_gx.MeasureString(label, pointAttributes.pointLabels.font, 0, false);
					Size labelSize = measured.ToSize();
					bool fitsInside = false;
					Rectangle labelBounds = Rectangle.Empty;
					// Inside placement is tried only for non-doughnut pies with LabelsInside2 set.
					// Each branch below handles the quadrants holding the slice's start and end
					// angles and uses the tangents of both edges to place the label box's top-left
					// corner relative to the centre.
					if (attributes[0].gallery != Gallery.Doughnut && (flags & PieFlags.LabelsInside2) != 0)
					{
						double labelStart = ellipseStart;
						double labelEnd = ellipseStart + ellipseSweep;
						GeometryHelper.NormalizeAngle(ref labelStart);
						GeometryHelper.NormalizeAngle(ref labelEnd);
						if (sweep < 0d)
							BorderColors.Swap(ref labelStart, ref labelEnd);
						// Tangents of the two edge angles. At exactly 90 or 270 degrees the
						// tangent is huge, and the branch formulas then push the box toward that
						// axis.
						double startTangent = Math.Tan(GeometryHelper.ToRadians(labelStart));
						double endTangent = Math.Tan(GeometryHelper.ToRadians(labelEnd));
						double labelX, labelY;
						// A slice wider than 270 degrees has room around the centre, so the box
						// corner is placed at the centre.
						if (Math.Abs(sweep) > 270d)
						{
							labelX = labelY = 0d;
						}
						else if (labelStart >= 270d && labelEnd >= 270d)
						{
							labelY = (labelSize.Width * startTangent * endTangent - labelSize.Height * startTangent) / (startTangent - endTangent);
							labelX = labelY / startTangent;
						}
						else if (labelStart >= 270d && labelEnd <= 90d)
						{
							labelX = labelSize.Height / (endTangent - startTangent);
							labelY = labelX * startTangent;
						}
						else if (labelStart >= 270d)
						{
							labelX = labelY = 0d;
						}
						else if (labelStart <= 90d && labelEnd <= 90d)
						{
							labelX = (labelSize.Width * startTangent + labelSize.Height) / (endTangent - startTangent);
							labelY = labelX * endTangent - labelSize.Height;
						}
						else if (labelStart <= 90d && labelEnd <= 180d)
						{
							labelX = -(labelSize.Width * startTangent) / (startTangent - endTangent);
							labelY = labelX * endTangent;
						}
						else if (labelStart <= 90d)
						{
							labelX = -labelSize.Width;
							labelY = 0d;
						}
						else if (labelStart <= 180d && labelEnd <= 180d)
						{
							labelX = (labelSize.Height - labelSize.Width * startTangent) / (startTangent - endTangent);
							labelY = labelX * endTangent;
						}
						else if (labelStart <= 180d && labelEnd <= 270d)
						{
							labelY = -(labelSize.Height * endTangent) / (endTangent - startTangent);
							labelX = labelY / endTangent - labelSize.Width;
						}
						else if (labelStart <= 180d)
						{
							labelX = -labelSize.Width;
							labelY = -labelSize.Height;
						}
						else if (labelEnd <= 180d)
						{
							labelX = 0d;
							labelY = -labelSize.Height;
						}
						else
						{
							labelY = -((labelSize.Width * startTangent + labelSize.Height) * endTangent) / (endTangent - startTangent);
							labelX = (labelY + labelSize.Height) / startTangent;
						}
						// The box is positioned around the centre shifted by the slice's explode
						// offset, so exploded slices carry their labels with them.
						labelBounds.X = (int)labelX + centerX + offsetX;
						labelBounds.Y = (int)labelY + centerY + offsetY;
						labelBounds.Size = labelSize;
						// Slides the box along the slice's mid angle within the slice bounds. The
						// result tells the label handler whether the label fits inside; a label
						// that doesn't goes outside.
						fitsInside = GeometryHelper.OffsetRectangleAlongAngle(ref labelBounds, ref sliceBounds, GeometryHelper.ToRadians(ellipseMid));
					}
					// The label handler receives the mid angle in drawing coordinates, not the
					// ellipse angle, because it places outside labels on the pie's outline.
					if (paintLabel != null && paintLabel(paint, pointAttributes, ref bounds, depth, centerX, centerY, radiusX, radiusY, show3D, ref leftY, ref rightY, midAngle, separation, offsetX, offsetY, label, fitsInside, ref labelBounds, ref previousLabel, ref labelSize))
						return;
				}
				angle += sweep;
			}
		}

		/// <summary>
		/// Draws one slice through the 3D engine with the point's fill and border. A DataTemplate
		/// is used instead when one exists and the chart's 3D view is off. It always returns false,
		/// so painting never stops early.
		/// </summary>
		private bool PaintSlice(PaintMarkBase paint, AttributesBase attributes, ref Rectangle bounds, ref Rectangle holeBounds, int depth, double start, double sweep, bool exploding, Flag3D flags3D, bool shadow, bool last, DataTemplate sliceTemplate)
		{
			// ambient is cast to Chart here, so template painting depends on SetAmbient having
			// supplied one.
			if (sliceTemplate != null && !((Chart)ambient).View3D.Enabled)
				return PaintTemplateSlice(paint, attributes, ref bounds, ref holeBounds, start, sweep, flags3D, last, sliceTemplate);

			Brush brush = paint.GetFillBrush(attributes);
			paint.m_engine3D.SelectColor(paint.m_gx, brush, attributes.color, attributes.borderEffect);
			paint.m_engine3D.PieSlice(paint.m_gx, ref bounds, start, sweep, brush, paint.GetBorderPen(attributes), flags3D, depth, ref holeBounds, exploding, shadow);
			return false;
		}

		/// <summary>
		/// Paints a slice in layers through the template. The optional cfxBackgroundFull resource
		/// goes first, then the slice template, then the optional cfxRay and cfxForegroundFull
		/// resources. All layers share one slice path, which is disposed at the end.
		/// </summary>
		private bool PaintTemplateSlice(PaintMarkBase paint, AttributesBase attributes, ref Rectangle bounds, ref Rectangle holeBounds, double start, double sweep, Flag3D flags3D, bool last, DataTemplate sliceTemplate)
		{
			object background;
			object ray;
			object foreground;
			GraphicsPath slicePath = CreateSlicePath(paint.m_gx, ref bounds, start, sweep, flags3D, ref holeBounds);
			ResourceDictionary resources = sliceTemplate.Resources;
			// A resource that exists but is not a DataTemplate gives null after the as cast.
			if (resources != null && resources.TryGetValue("cfxBackgroundFull", out background))
				ApplyTemplate(background as DataTemplate, paint, attributes, bounds, holeBounds, slicePath);
			ApplyTemplate(sliceTemplate, paint, attributes, bounds, holeBounds, slicePath);
			if (resources != null)
			{
				if (resources.TryGetValue("cfxRay", out ray))
					ApplyTemplate(ray as DataTemplate, paint, attributes, bounds, holeBounds, slicePath);
				if (resources.TryGetValue("cfxForegroundFull", out foreground))
					ApplyTemplate(foreground as DataTemplate, paint, attributes, bounds, holeBounds, slicePath);
			}
			if (slicePath != null)
				slicePath.Dispose();
			return false;
		}

		/// <summary>
		/// Draws one label outside the pie or at its inside position. With ShowLines2 it stacks
		/// labels down each side and draws connector lines; otherwise it anchors the label on the
		/// outline and nudges it off the previous label.
		/// </summary>
		private bool PaintLabel(PaintMarkBase paint, AttributesBase attributes, ref Rectangle pieBounds, int depth, int centerX, int centerY, int radiusX, int radiusY, bool show3D, ref int leftY, ref int rightY, double angle, int separation, int offsetX, int offsetY, string text, bool fitsInside, ref Rectangle labelBounds, ref Rectangle previousBounds, ref Size labelSize)
		{
			StringAlignment horizontal = StringAlignment.Near;
			StringAlignment vertical = StringAlignment.Near;
			int x = 0;
			int y = 0;
			// Inside placement uses the top-left corner computed in PaintSlices, with the default
			// near alignments.
			if (fitsInside)
			{
				x = labelBounds.X;
				y = labelBounds.Y;
			}
			else if ((flags & PieFlags.ShowLines2) != 0)
			{
				// The gap is labelLineBreak converted to device units. gapY scales it by
				// radiusY/radiusX so the inner and outer line points sit at matching offsets on
				// the ellipse.
				int gap = paint.m_scaleInfo.LogicalToPhysical(labelLineBreak);
				int gapY = radiusY * gap / radiusX;
				bool leftSide = angle > 90d && angle < 270d;
				if (leftSide)
				{
					horizontal = StringAlignment.Far;
					x = pieBounds.Left - gap - separation;
					y = leftY;
				}
				else
				{
					horizontal = StringAlignment.Near;
					x = pieBounds.Right + gap + separation;
					y = rightY;
				}
				vertical = StringAlignment.Center;
				// Left labels are right-aligned at the pie's left edge minus gap and separation.
				// Right labels are left-aligned past the right edge, at the next free y for that
				// side.
				int edge = leftSide ? pieBounds.Left : pieBounds.Right;
				int innerX, innerY, outerX, outerY;
				GeometryHelper.GetEllipsePointRounded(angle, radiusX - gap, radiusY - gapY, centerX + offsetX, centerY + offsetY, out innerX, out innerY);
				GeometryHelper.GetEllipsePointRounded(angle, radiusX + gap, radiusY + gapY, centerX + offsetX, centerY + offsetY, out outerX, out outerY);
				using (Pen pen = new Pen(attributes.pointLabels.textColor))
				{
					// When the side's next free slot is below the slice's outer point, the line
					// must bend to reach it. Otherwise the label takes the outer point's height.
					if (outerY < y)
					{
						int sign = angle > 180d ? 1 : -1;
						int edgeX, edgeY;
						GeometryHelper.GetEllipsePointRounded(angle, radiusX + 2, radiusY + 2, centerX, centerY, out edgeX, out edgeY);
						// In this case the slot is on the outward side of a point just past the
						// outline (angles above 180 are the upper half, where sign is 1). The line
						// runs to that point and then either goes straight across, if within a
						// third of the label height, or bends at the pie edge.
						if (sign * y >= sign * edgeY)
						{
							paint.m_gx.DrawLine(pen, innerX, innerY, edgeX, edgeY);
							if (y - edgeY <= labelSize.Height / 3)
							{
								paint.m_gx.DrawLine(pen, edgeX, edgeY, x, edgeY);
							}
							else
							{
								paint.m_gx.DrawLine(pen, edgeX, edgeY, edge, edgeY);
								paint.m_gx.DrawLine(pen, edge, edgeY, x, y);
							}
						}
						else
						{
							// Extends the inner-to-outer ray to the slot's height, or to x when
							// the outer point is level with the centre. The crossing is then
							// limited to the pie edge so the bend never lies inside the pie.
							int bendX, bendY;
							if (outerY == centerY)
							{
								bendY = (x - centerX) * (outerY - centerY) / (outerX - centerX) + centerY;
								bendX = x;
							}
							else
							{
								bendX = (y - centerY) * (outerX - centerX) / (outerY - centerY) + centerX;
								bendY = y;
							}
							if (leftSide ? bendX < edge : bendX > edge)
							{
								bendX = edge;
								bendY = (bendX - centerX) * (outerY - centerY) / (outerX - centerX) + centerY;
							}
							paint.m_gx.DrawLine(pen, innerX, innerY, bendX, bendY);
							paint.m_gx.DrawLine(pen, bendX, bendY, x, y);
						}
					}
					else
					{
						// In 2D, a left label whose height falls within one label height below the
						// previous left label is pushed below it.
						if (!show3D && leftSide)
						{
							if (lastLabelY != 0 && lastLabelY >= outerY && lastLabelY <= outerY + labelSize.Height)
								outerY = lastLabelY + labelSize.Height;
							lastLabelY = outerY;
						}
						y = outerY;
						paint.m_gx.DrawLine(pen, innerX, innerY, outerX, outerY);
						paint.m_gx.DrawLine(pen, outerX, outerY, x, y);
					}
				}
				// The next label on this side starts one label height further down.
				if (leftSide)
					leftY = y + labelSize.Height;
				else
					rightY = y + labelSize.Height;
			}
			else
			{
				// Without lines, the anchor is the outline point at the mid angle. The box extends
				// left on the left half and upward on the upper half (angles above 180).
				GeometryHelper.GetEllipsePointRounded(angle, radiusX, radiusY, centerX + offsetX, centerY + offsetY, out x, out y);
				labelBounds.Size = labelSize;
				if (angle > 90d && angle < 270d)
				{
					horizontal = StringAlignment.Far;
					labelBounds.X = x - labelSize.Width;
				}
				else
				{
					horizontal = StringAlignment.Near;
					labelBounds.X = x;
				}
				if (angle > 180d)
				{
					vertical = StringAlignment.Far;
					labelBounds.Y = y - labelSize.Height;
				}
				else
				{
					vertical = StringAlignment.Near;
					labelBounds.Y = y;
				}
				// In 3D, labels on the lower half are moved below the side wall by depth + 1.
				if (show3D && angle < 180d)
				{
					labelBounds.Y += depth + 1;
					y += depth + 1;
				}
				// If this box overlaps the previous one, it is moved just clear of it in the
				// direction of its quadrant. For example, a label near 90 degrees (bottom) moves
				// down below the previous box's bottom edge.
				Rectangle overlap = Rectangle.Intersect(previousBounds, labelBounds);
				if (!overlap.IsEmpty)
				{
					int shift;
					if (angle >= 45d && angle < 135d)
					{
						shift = Math.Abs(previousBounds.Bottom - labelBounds.Top) + 1;
						y += shift;
						labelBounds.Y += shift;
					}
					else if (angle >= 135d && angle < 225d)
					{
						shift = Math.Abs(previousBounds.Left - labelBounds.Right) + 1;
						x -= shift;
						labelBounds.X -= shift;
					}
					else if (angle >= 225d && angle < 315d)
					{
						shift = Math.Abs(previousBounds.Top - labelBounds.Bottom) + 1;
						y -= shift;
						labelBounds.Y -= shift;
					}
					else
					{
						shift = Math.Abs(previousBounds.Right - labelBounds.Left) + 1;
						x += shift;
						labelBounds.X += shift;
					}
				}
				// The box is kept by reference so the next label can be checked against it.
				previousBounds = labelBounds;
			}
			paint.PaintPointLabelAtLocation(attributes, horizontal, vertical, text, new Point(x, y));
			return false;
		}

		/// <summary>
		/// Returns null if no hit, otherwise a hit point.
		/// </summary>
		IHitTestElement IGalleryTypeHitTest.HitTest(PaintMarkBase paint, AttributesBase[] attributes, int x, int y)
		{
			// Finds the slice under (x, y) with the same layout and start angle as the last paint.
			// It returns null for an empty series, a degenerate layout or a miss.
			AttributesBase seriesAttributes = attributes[0];
			int series = seriesAttributes.seriesIndex;
			IData data = paint.m_scaleInfo.m_data;
			double minimum, maximum;
			double total = data.GetSeriesTotal(series, out minimum, out maximum);
			// Only an exact zero total is rejected here. It protects the divisions by total below.
			if (total == 0d)
				return null;

			bool show3D = paint.IsFlag(AttributesFlags.Show3D);
			PercLabelInfo labelInfo;
			int centerX, centerY, radiusX, radiusY, depth, separation;
			Rectangle clipBounds;
			bool clipped;
			// leftLabels and rightLabels come from the last Paint, so the pie geometry matches
			// what was drawn.
			CalculateLayout(paint, seriesAttributes, leftLabels, rightLabels, out labelInfo, out centerX, out centerY, out radiusX, out radiusY, out clipBounds, out clipped, out depth, out separation);
			if (radiusX == 0 || radiusY == 0)
				return null;

			bool exploding = seriesAttributes.sliceSeparation != 0 || paint.IsMulti(MultiFlag.SeparateSlice) || explodingMode != ExplodingMode.None;
			// dy is flipped so angles here grow counterclockwise with y up. That mirrors the
			// drawing system, which is why firstAngle is +startAngle here but -startAngle in
			// PaintSlices.
			int dy = centerY - y;
			int dx = x - centerX;
			int distance = (int)Math.Sqrt((double)(dx * dx) + (double)(dy * dy));
			// Dividing by the radii maps the ellipse to a circle, so the angle is measured in the
			// ellipse's own angles.
			double angle = GeometryHelper.GetPolarAngleDegrees((double)dx / (double)radiusX, (double)dy / (double)radiusY);
			GeometryHelper.NormalizeAngle(ref angle);

			double firstAngle;
			if (exploding && show3D)
				firstAngle = 90;
			else
				firstAngle = startAngle;
			int rotation = 0;
			if (!exploding && show3D && paint.m_engine3D.Rotated)
				rotation = paint.m_engine3D.AngleY;
			// In this y-up system slices go clockwise, so each slice's end is found by subtracting
			// its share of 360 degrees from sliceAngle.
			double sliceAngle = firstAngle - rotation;
			GeometryHelper.NormalizeAngle(ref sliceAngle);

			int point = 0;
			// A hit above the start angle belongs to a slice that wraps past zero. The walk finds
			// the slice whose span crosses zero, adds back its share and 360, and resumes from it.
			// For example, start 90 with two halves and a hit at 120: sliceAngle goes 90 to -90,
			// point backs up to 0, sliceAngle becomes 450, and point 1 matches (270 then 90 <
			// 120).
			if (angle > sliceAngle)
			{
				while (sliceAngle >= 0d)
				{
					sliceAngle -= Math.Abs(DataUnit.ValueOrZero(data.Y[series, point]) / total * 360d);
					point++;
				}
				point--;
				sliceAngle += Math.Abs(DataUnit.ValueOrZero(data.Y[series, point]) / total * 360d);
				sliceAngle += 360d;
			}

			for (; point < data.Points; point++)
			{
				double value = DataUnit.ValueOrZero(data.Y[series, point]);
				sliceAngle -= Math.Abs(value / total * 360d);
				// The first slice whose end angle falls below the hit angle contains it.
				if (!(sliceAngle < angle))
					continue;

				int outerRadius = 0;
				int innerRadius = 0;
				int innerX = 0;
				int innerY = 0;
				AttributesBase pointAttributes = paint.GetPointAttributes(seriesAttributes, point);
				int pointSeparation = GetSliceSeparation(pointAttributes.sliceSeparation, point, data.Points);
				// An exploded slice reaches further out by its separation, so the outer radius
				// grows. The same amount also becomes an inner limit, since the slice is moved
				// away from the centre.
				if (pointSeparation != 0)
				{
					innerX = pointSeparation * radiusX / 100;
					innerY = pointSeparation * radiusY / 100;
				}
				int edgeX, edgeY;
				// The outer radius is the distance to the ellipse at this angle, so hits on a
				// flattened ellipse are judged correctly.
				GeometryHelper.GetEllipsePointRounded(angle, radiusX + innerX, radiusY + innerY, 0, 0, out edgeX, out edgeY);
				outerRadius = (int)Math.Sqrt((double)(edgeX * edgeX + edgeY * edgeY));
				// For doughnuts the inner limit also includes the hole, which is the part of the
				// radius not covered by doughnutThickness.
				if (seriesAttributes.gallery == Gallery.Doughnut)
				{
					innerX += radiusX - radiusX * doughnutThickness / 100;
					innerY += radiusY - radiusY * doughnutThickness / 100;
				}
				if (innerX != 0 || innerY != 0)
				{
					int holeX, holeY;
					GeometryHelper.GetEllipsePointRounded(angle, innerX, innerY, 0, 0, out holeX, out holeY);
					innerRadius = (int)Math.Sqrt((double)(holeX * holeX + holeY * holeY));
				}
				// The hit point is reported with the point's own series and index, not the loop
				// counter.
				if (distance <= outerRadius && distance >= innerRadius)
					return paint.SetHitPoint(pointAttributes.seriesIndex, pointAttributes.pointIndex, true, seriesAttributes.typeProp);
				// When the radial test fails, a hit is still reported only in 3D, on the lower
				// half (180 degrees and above here), when the vertical test against depth passes.
				// Otherwise the search ends with no hit and later slices are not tried.
				if (!paint.IsFlag(AttributesFlags.Show3D) || !(angle >= 180d) || y + (edgeY - centerY) > depth)
					return null;
				return paint.SetHitPoint(pointAttributes.seriesIndex, pointAttributes.pointIndex, true, seriesAttributes.typeProp);
			}
			return null;
		}

		void IRequiresAmbient.SetAmbient(IAmbient value)
		{
			ambient = value;
		}

		/// <summary>
		/// Requests a repaint only when attached. Template and Stacked ask for more, because they
		/// can change the size.
		/// </summary>
		private void RepaintIfAttached()
		{
			if (ambient != null)
				ambient.Repaint(RepaintFlags.Invalidate | RepaintFlags.RefreshSpecialObjects);
		}

		/// <summary>
		/// Sets or clears one flag bit and records the whole flags value at index 0, so Flags is
		/// also marked as set. Each boolean setter has already recorded its own index before
		/// calling this.
		/// </summary>
		private void SetFlag(PieFlags flag, bool value)
		{
			if (value)
				flag |= flags;
			else
				flag = flags & ~flag;
			flags = propertyManager.Set(flag, 0);
			RepaintIfAttached();
		}

		/// <summary>
		/// Builds the path for the whole pie, or for the whole doughnut ring, for template bindings
		/// that need the full shape instead of one slice.
		/// </summary>
		private GraphicsPath CreateShapePath(RectangleF outerBounds, RectangleF innerBounds, bool doughnut)
		{
			GraphicsPath path = new GraphicsPath();
			if (!doughnut)
			{
				path.AddEllipse(outerBounds);
				return path;
			}
			path.AddArc(outerBounds, 0.0f, 360.0f);
			// The inner arc runs backwards, so outer and inner circles form one closed ring.
			path.AddArc(innerBounds, 360.0f, -360.0f);
			path.CloseFigure();
			return path;
		}

		/// <summary>
		/// Builds the outline of one slice. For a doughnut this is the outer arc followed by the
		/// hole arc traced back, which gives a ring segment. A full 360-degree pie slice uses an
		/// ellipse.
		/// </summary>
		private static GraphicsPath CreateSlicePath(IGraphicsEx graphics, ref Rectangle bounds, double start, double sweep, Flag3D flags3D, ref Rectangle holeBounds)
		{
			GraphicsPath path = new GraphicsPath();
			if ((flags3D & Flag3D.PieHole) != 0)
			{
				path.AddArc(bounds, (float)start, (float)sweep);
				path.AddArc(holeBounds, (float)(start + sweep), (float)(-sweep));
				path.CloseFigure();
				return path;
			}
			if (sweep != 360d)
				path.AddPie(bounds, (float)start, (float)sweep);
			else
				path.AddEllipse(bounds);
			path.CloseFigure();
			return path;
		}

		/// <summary>
		/// Fills the template's geometry bindings with paths, binds every other binding from the
		/// point attributes, and paints the template over outerBounds.
		/// </summary>
		private void ApplyTemplate(DataTemplate sliceTemplate, PaintMarkBase paint, AttributesBase attributes, RectangleF outerBounds, RectangleF innerBounds, GraphicsPath slicePath)
		{
			GraphicsPath shapePath = slicePath;
			bool doughnut = attributes.gallery == Gallery.Doughnut;
			foreach (Binding binding in sliceTemplate.Bindings)
			{
				string name = binding.Name;
				// Geometry receives the slice path when one is given and the full shape path
				// otherwise. ClipGeometry and ClipExploding receive the same path.
				if (name == "Geometry" || name == "G")
				{
					if (shapePath == null)
						shapePath = CreateShapePath(outerBounds, innerBounds, doughnut);
					binding.Value = shapePath;
				}
				else if (name == "ClipGeometry")
				{
					GraphicsPath clipPath = slicePath;
					if (clipPath == null)
					{
						if (shapePath == null)
							shapePath = CreateShapePath(outerBounds, innerBounds, doughnut);
						clipPath = shapePath;
					}
					binding.Value = clipPath;
				}
				else if (name == "ClipExploding" || name == "CE")
				{
					GraphicsPath clipPath = slicePath;
					if (clipPath == null)
					{
						if (shapePath == null)
							shapePath = CreateShapePath(outerBounds, innerBounds, doughnut);
						clipPath = shapePath;
					}
					binding.Value = clipPath;
				}
				else
				{
					// Bindings that are not geometry are filled the same way the DataTemplate's
					// resource parser resolves them.
					ResourceKeys.BindTemplate(sliceTemplate, binding, paint, attributes, default(LogicalItem));
				}
			}
			sliceTemplate.Paint(paint.m_gx, outerBounds, 1f, DataTemplatePaintFlags.UseResources);
			// After painting, the Geometry bindings are set to null so the template no longer
			// refers to a path that the caller disposes.
			if (shapePath == null)
				return;
			foreach (Binding binding in sliceTemplate.Bindings)
			{
				string name = binding.Name;
				if (name == "Geometry" || name == "G")
					binding.Value = null;
			}
		}

		/// <summary>
		/// Not public. It exists for the Flags serialization helpers, which cover the packed
		/// boolean settings as one value.
		/// </summary>
		[DefaultValue(PieFlags.Default)]
		private PieFlags Flags
		{
			get
			{
				return flags;
			}
		}

		/// <summary>
		/// Each ShouldSerialize method reports whether its property index was explicitly set; the
		/// Reset methods pass propertyManager the value to restore.
		/// </summary>
		private bool ShouldSerializeFlags()
		{
			return propertyManager.IsSet(0);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetFlags()
		{
			flags = propertyManager.Reset<PieFlags>(0, PieFlags.Default);
			RepaintIfAttached();
		}

		private bool ShouldSerializeSquare()
		{
			return propertyManager.IsSet(1);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetSquare()
		{
			// Only the bit for this property is restored; the other flags keep their current
			// values. The same applies to the other boolean Reset methods.
			flags = propertyManager.Reset<PieFlags>(1, flags | PieFlags.Square2);
			RepaintIfAttached();
		}

		private bool ShouldSerializeShadows()
		{
			return propertyManager.IsSet(2);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetShadows()
		{
			flags = propertyManager.Reset<PieFlags>(2, flags & ~PieFlags.Shadows2);
			RepaintIfAttached();
		}

		private bool ShouldSerializeLabelsInside()
		{
			return propertyManager.IsSet(3);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetLabelsInside()
		{
			flags = propertyManager.Reset<PieFlags>(3, flags | PieFlags.LabelsInside2);
			RepaintIfAttached();
		}

		private bool ShouldSerializeShowLines()
		{
			return propertyManager.IsSet(4);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetShowLines()
		{
			flags = propertyManager.Reset<PieFlags>(4, flags | PieFlags.ShowLines2);
			RepaintIfAttached();
		}

		private bool ShouldSerializeStacked()
		{
			return propertyManager.IsSet(5);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetStacked()
		{
			flags = propertyManager.Reset<PieFlags>(5, flags & ~PieFlags.Stacked2);
			RepaintIfAttached();
		}

		private bool ShouldSerializeMaximumLabelMargin()
		{
			return propertyManager.IsSet(6);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetMaximumLabelMargin()
		{
			maximumLabelMargin = propertyManager.Reset<int>(6, DefaultMaximumLabelMargin);
			RepaintIfAttached();
		}

		private bool ShouldSerializeSliceSeparation()
		{
			return propertyManager.IsSet(7);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetSliceSeparation()
		{
			sliceSeparation = propertyManager.Reset<int>(7, DefaultSliceSeparation);
			RepaintIfAttached();
		}

		private bool ShouldSerializeExplodingMode()
		{
			return propertyManager.IsSet(8);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetExplodingMode()
		{
			explodingMode = propertyManager.Reset<ExplodingMode>(8, ExplodingMode.None);
			RepaintIfAttached();
		}

		private bool ShouldSerializeDoughnutThickness()
		{
			return propertyManager.IsSet(9);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetDoughnutThickness()
		{
			doughnutThickness = propertyManager.Reset<int>(9, DefaultDoughnutThickness);
			RepaintIfAttached();
		}

		private bool ShouldSerializeLabelLineBreak()
		{
			return propertyManager.IsSet(10);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetLabelLineBreak()
		{
			labelLineBreak = propertyManager.Reset<int>(10, DefaultLabelLineBreak);
			RepaintIfAttached();
		}

		private bool ShouldSerializeStartAngle()
		{
			return propertyManager.IsSet(11);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetStartAngle()
		{
			startAngle = propertyManager.Reset<int>(11, 90);
			RepaintIfAttached();
		}

		private bool ShouldSerializeTemplate()
		{
			return propertyManager.IsSet(12);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetTemplate()
		{
			template = propertyManager.Reset<VectorPieValue>(12, (VectorPieValue)VectorPieTemplate.PieDefault);
			RepaintIfAttached();
		}

		/// <summary>
		/// Shows the design string when one was provided through GetAttr; otherwise it uses the
		/// fixed gallery name.
		/// </summary>
		public override string ToString()
		{
			if (designString == null)
				return "Pie/Doughnut";
			return designString;
		}

		/// <summary>
		/// Gets or sets the pie template. The pie template determines the layout and visual
		/// effects of the pie shape.
		/// </summary>
		[DefaultValue(VectorPieTemplate.PieDefault)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public VectorPieValue Template
		{
			get
			{
				return template;
			}
			set
			{
				// The cached DataTemplate is dropped so the next read builds it from the new
				// template. The repaint includes SizeChanged because the template can change the
				// layout.
				template = propertyManager.Set(value, 12);
				dataTemplate = null;
				if (ambient != null)
					ambient.Repaint(RepaintFlags.SizeChanged | RepaintFlags.Invalidate | RepaintFlags.RefreshSpecialObjects);
			}
		}

		/// <summary>
		/// Gets or sets the maximum percentage of the plot area that can be used for labels.
		/// </summary>
		[XmlDescription("Pie.MaximumLabelMargin"), DefaultValue(70), NotifyParentProperty(true)]
		public int MaximumLabelMargin
		{
			get
			{
				return maximumLabelMargin;
			}
			set
			{
				// Values are clamped to the range 0 to 100 before being recorded. A value of 100
				// leaves CalculateLayout no minimum size for the pie.
				maximumLabelMargin = propertyManager.Set(System.Math.Max(0, System.Math.Min(value, 100)), 6);
			}
		}

		/// <summary>
		/// Gets or sets whether the pie is fitted to a square area.
		/// </summary>
		[XmlDescription("Pie.Square"), DefaultValue(true), NotifyParentProperty(true)]
		public bool Square
		{
			get
			{
				return (flags & PieFlags.Square2) != 0;
			}
			set
			{
				SetFlag(PieFlags.Square2, propertyManager.Set(value, 1));
			}
		}

		/// <summary>
		/// Gets or sets whether the pie has a shadow effect applied to it.
		/// </summary>
		[Obsolete("Use Template"), HiddenAPI, DefaultValue(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), NotifyParentProperty(true), XmlDescription("Pie.Shadows"), Browsable(false)]
		public bool Shadows
		{
			get
			{
				return (flags & PieFlags.Shadows2) != 0;
			}
			set
			{
				SetFlag(PieFlags.Shadows2, propertyManager.Set(value, 2));
				// Changing Shadows also sets the template to None so the classic shadow drawing is
				// used.
				template = (VectorPieValue)VectorPieTemplate.None;
			}
		}

		/// <summary>
		/// Gets or sets whether the pie has percentage labels inside the pie rather than
		/// outside near the border of the pie.
		/// </summary>
		[XmlDescription("Pie.LabelsInside"), DefaultValue(true), NotifyParentProperty(true)]
		public bool LabelsInside
		{
			get
			{
				return (flags & PieFlags.LabelsInside2) != 0;
			}
			set
			{
				SetFlag(PieFlags.LabelsInside2, propertyManager.Set(value, 3));
			}
		}

		/// <summary>
		/// Gets or sets whether lines connect each slice to its label.
		/// </summary>
		[XmlDescription("Pie.ShowLines"), DefaultValue(true), NotifyParentProperty(true)]
		public bool ShowLines
		{
			get
			{
				return (flags & PieFlags.ShowLines2) != 0;
			}
			set
			{
				SetFlag(PieFlags.ShowLines2, propertyManager.Set(value, 4));
			}
		}

		/// <summary>
		/// Gets or sets the slices that are exploded from the pie chart.
		/// </summary>
		[XmlDescription("Pie.ExplodingMode"), DefaultValue(ExplodingMode.None), NotifyParentProperty(true)]
		public ExplodingMode ExplodingMode
		{
			get
			{
				return explodingMode;
			}
			set
			{
				explodingMode = propertyManager.Set(value, 8);
				RepaintIfAttached();
			}
		}

		/// <summary>
		/// Gets or sets the amount of sliece-separation of a pie-chart slices.
		/// </summary>
		[XmlDescription("Pie.SliceSeparation"), DefaultValue(30), NotifyParentProperty(true)]
		public int SliceSeparation
		{
			get
			{
				return sliceSeparation;
			}
			set
			{
				sliceSeparation = propertyManager.Set(value, 7);
				RepaintIfAttached();
			}
		}

		/// <summary>
		/// Gets or sets whether to present a stacked pie chart (series-stacked).
		/// </summary>
		[XmlDescription("Pie.Stacked"), DefaultValue(false), NotifyParentProperty(true)]
		public bool Stacked
		{
			get
			{
				return (flags & PieFlags.Stacked2) != 0;
			}
			set
			{
				// The gallery properties depend on Stacked, so the global attribute's typeProp is
				// recomputed before the size-changing repaint.
				SetFlag(PieFlags.Stacked2, propertyManager.Set(value, 5));
				if (ambient != null)
				{
					// Only the global attributes are updated here; the repaint makes the change
					// visible.
					AttributesBase globalAttributes = ambient.GlobalAttributes;
					globalAttributes.typeProp = globalAttributes.galleryType.GetProperties((int)globalAttributes.gallery);
					ambient.Repaint(RepaintFlags.SizeChanged | RepaintFlags.Invalidate | RepaintFlags.RefreshSpecialObjects);
				}
			}
		}

		/// <summary>
		/// Gets or sets the thickness of the doughnut as a percentage of the total thickness of a pie chart.
		/// </summary>
		[XmlDescription("Pie.DoughnutThickness"), DefaultValue(50), NotifyParentProperty(true)]
		public int DoughnutThickness
		{
			get
			{
				return doughnutThickness;
			}
			set
			{
				doughnutThickness = propertyManager.Set(System.Math.Max(0, System.Math.Min(value, 100)), 9);
				RepaintIfAttached();
			}
		}

		/// <summary>
		/// Gets or sets the distance between the pie and the labels placed outside it.
		/// </summary>
		[XmlDescription("Pie.LabelLineBreak"), DefaultValue(10), NotifyParentProperty(true)]
		public int LabelLineBreak
		{
			get
			{
				return labelLineBreak;
			}
			set
			{
				labelLineBreak = propertyManager.Set(value, 10);
				RepaintIfAttached();
			}
		}

		/// <summary>
		/// Gets or sets the start angle (in degrees) for the first series.
		/// </summary>
		[XmlDescription("Pie.StartAngle"), DefaultValue(90), NotifyParentProperty(true)]
		public int StartAngle
		{
			get
			{
				return startAngle;
			}
			set
			{
				startAngle = propertyManager.Set(value, 11);
				RepaintIfAttached();
			}
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			SaveProperties(writer);
		}

		/// <summary>
		/// Writes only the properties that propertyManager says need serializing for this writer.
		/// Depending on the writer's style, the flags go out either as named booleans or as one
		/// Flags enum.
		/// </summary>
		private void SaveProperties(IPersistWriter writer)
		{
			propertyManager.Save(writer);
			// This style test selects the boolean names. LoadProperties uses the same test, so a
			// reader with the same style reads what was written.
			bool commonProperties = (writer.Style & SysaVo.WinForms.Internal.PersistableStyle.None) != 0;
			if (commonProperties)
			{
				if (propertyManager.ShouldSerialize(writer, 1))
					writer.Write("Square", Square);
				if (propertyManager.ShouldSerialize(writer, 2))
					writer.Write("Shadows", Shadows);
				if (propertyManager.ShouldSerialize(writer, 3))
					writer.Write("LabelsInside", LabelsInside);
				if (propertyManager.ShouldSerialize(writer, 4))
					writer.Write("ShowLines", ShowLines);
				if (propertyManager.ShouldSerialize(writer, 5))
					writer.Write("Stacked", Stacked);
			}
			else if (propertyManager.ShouldSerialize(writer, 0))
			{
				// The packed form writes the whole flags value under index 0.
				writer.WriteEnum("Flags", (ulong)flags, typeof(PieFlags));
			}
			if (propertyManager.ShouldSerialize(writer, 6))
				writer.Write("MaximumLabelMargin", maximumLabelMargin);
			if (propertyManager.ShouldSerialize(writer, 7))
				writer.Write("SliceSeparation", sliceSeparation);
			if (propertyManager.ShouldSerialize(writer, 8))
				writer.WriteEnum("ExplodingMode", (ulong)explodingMode, typeof(ExplodingMode));
			if (propertyManager.ShouldSerialize(writer, 9))
				writer.Write("DoughnutThickness", doughnutThickness);
			if (propertyManager.ShouldSerialize(writer, 10))
				writer.Write("LabelLineBreak", labelLineBreak);
			if (propertyManager.ShouldSerialize(writer, 11))
				writer.Write("StartAngle", startAngle);
			if (propertyManager.ShouldSerialize(writer, 12))
				writer.WriteObject("Template", template, typeof(VectorPieValue));
		}

		void IPersistable.Load(IPersistReader reader)
		{
			LoadProperties(reader);
		}

		private void LoadProperties(IPersistReader reader)
		{
			// Reads in the same order and style as SaveProperties. Unless the KeepOldValues style
			// is set, each property not found is reset to its default.
			propertyManager.Load(reader);
			bool commonProperties = (reader.Style & SysaVo.WinForms.Internal.PersistableStyle.None) != 0;
			// With KeepOldValues, properties missing from the stream keep their current values.
			bool resetMissing = (reader.Style & SysaVo.WinForms.Internal.PersistableStyle.KeepOldValues) == 0;
			bool read;
			if (commonProperties)
			{
				read = false;
				if (propertyManager.ShouldSerialize(reader, 1))
				{
					bool square = false;
					read = reader.Read("Square", ref square);
					// Only this bit is changed, and only when the read succeeds; the stream's
					// boolean is combined with the current flags.
					PieFlags value = square ? flags | PieFlags.Square2 : flags & ~PieFlags.Square2;
					if (read)
						flags = propertyManager.Set(value, 1);
				}
				// A property skipped by ShouldSerialize or missing from the stream leaves read
				// false, which leads to a reset when missing values should be reset.
				if (!read && resetMissing)
					ResetSquare();

				read = false;
				if (propertyManager.ShouldSerialize(reader, 2))
				{
					bool shadows = false;
					read = reader.Read("Shadows", ref shadows);
					PieFlags value = shadows ? flags | PieFlags.Shadows2 : flags & ~PieFlags.Shadows2;
					if (read)
						flags = propertyManager.Set(value, 2);
				}
				if (!read && resetMissing)
					ResetShadows();

				read = false;
				if (propertyManager.ShouldSerialize(reader, 3))
				{
					bool labelsInside = false;
					read = reader.Read("LabelsInside", ref labelsInside);
					PieFlags value = labelsInside ? flags | PieFlags.LabelsInside2 : flags & ~PieFlags.LabelsInside2;
					if (read)
						flags = propertyManager.Set(value, 3);
				}
				if (!read && resetMissing)
					ResetLabelsInside();

				read = false;
				if (propertyManager.ShouldSerialize(reader, 4))
				{
					bool showLines = false;
					read = reader.Read("ShowLines", ref showLines);
					PieFlags value = showLines ? flags | PieFlags.ShowLines2 : flags & ~PieFlags.ShowLines2;
					if (read)
						flags = propertyManager.Set(value, 4);
				}
				if (!read && resetMissing)
					ResetShowLines();

				read = false;
				if (propertyManager.ShouldSerialize(reader, 5))
				{
					bool stacked = false;
					read = reader.Read("Stacked", ref stacked);
					PieFlags value = stacked ? flags | PieFlags.Stacked2 : flags & ~PieFlags.Stacked2;
					if (read)
						flags = propertyManager.Set(value, 5);
				}
				if (!read && resetMissing)
					ResetStacked();
			}
			else
			{
				read = false;
				if (propertyManager.ShouldSerialize(reader, 0))
				{
					// The packed Flags value replaces all bits at once.
					PieFlags value = (PieFlags)(int)reader.ReadEnum("Flags", typeof(PieFlags), out read);
					if (read)
						flags = propertyManager.Set(value, 0);
				}
				if (!read && resetMissing)
					ResetFlags();
			}

			read = false;
			if (propertyManager.ShouldSerialize(reader, 6))
			{
				int value = 0;
				read = reader.Read("MaximumLabelMargin", ref value);
				if (read)
					maximumLabelMargin = propertyManager.Set(value, 6);
			}
			if (!read && resetMissing)
				ResetMaximumLabelMargin();

			read = false;
			if (propertyManager.ShouldSerialize(reader, 7))
			{
				int value = 0;
				read = reader.Read("SliceSeparation", ref value);
				if (read)
					sliceSeparation = propertyManager.Set(value, 7);
			}
			if (!read && resetMissing)
				ResetSliceSeparation();

			read = false;
			if (propertyManager.ShouldSerialize(reader, 8))
			{
				ExplodingMode value = (ExplodingMode)(int)reader.ReadEnum("ExplodingMode", typeof(ExplodingMode), out read);
				if (read)
					explodingMode = propertyManager.Set(value, 8);
			}
			if (!read && resetMissing)
				ResetExplodingMode();

			read = false;
			if (propertyManager.ShouldSerialize(reader, 9))
			{
				int value = 0;
				read = reader.Read("DoughnutThickness", ref value);
				if (read)
					doughnutThickness = propertyManager.Set(value, 9);
			}
			if (!read && resetMissing)
				ResetDoughnutThickness();

			read = false;
			if (propertyManager.ShouldSerialize(reader, 10))
			{
				int value = 0;
				read = reader.Read("LabelLineBreak", ref value);
				if (read)
					labelLineBreak = propertyManager.Set(value, 10);
			}
			if (!read && resetMissing)
				ResetLabelLineBreak();

			read = false;
			if (propertyManager.ShouldSerialize(reader, 11))
			{
				int value = 0;
				read = reader.Read("StartAngle", ref value);
				if (read)
					startAngle = propertyManager.Set(value, 11);
			}
			if (!read && resetMissing)
				ResetStartAngle();

			read = false;
			if (propertyManager.ShouldSerialize(reader, 12))
			{
				// The current template is passed to ReadObject, and the result is recorded only
				// when the read succeeds.
				VectorPieValue value = (VectorPieValue)reader.ReadObject("Template", template, typeof(VectorPieValue), out read);
				if (read)
					template = propertyManager.Set(value, 12);
			}
			if (!read && resetMissing)
				ResetTemplate();
		}
	}
}
