/*
 * Draws radar (polar) charts. The Paint method shrinks the plot area to make room for X-axis
 * labels and works out the center and radii. It then paints the background sectors, the value
 * rings or polygons, and each visible series as segments between consecutive points. All line,
 * fill, marker and hit-test work for a segment goes through PaintSegment. Point labels are queued
 * during that pass and drawn last, on top of everything. The boolean style options live as bits in
 * one GalleryFlags field, and the PropertyManager records which ones were set, for serialization
 * and loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.IO;
using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Internal.Vector;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms;

namespace ChartFX.WinForms.Galleries
{
	/// <summary>
	/// Gallery object for radar charts. Its style options and optional vector template are kept in
	/// a PropertyManager whose slots follow the PropertyIndices constants.
	/// </summary>
	[DesignerSerializer("ChartFX.Designer.GalleryObjSerializer,ChartFX.Designer.8, Version=8.0.5128.33636, Culture=neutral, PublicKeyToken=a1878e2052c08dce", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	public sealed class Radar : IPropertyManagerContainer, IGalleryType, IRequiresAmbient, IPersistable, IGalleryDefaults
	{
		/// <summary>
		/// Property names, in the same order as the PropertyIndices constants (Flags = 0 through
		/// Template = 7), so each index selects the matching name.
		/// </summary>
		static readonly string[] PropertyNames;

		/// <summary>
		/// Bit set behind every boolean style property: Style1 ShowLines, Style2 FillArea, Style3
		/// Circular, Style4 Closed, Style5 Shadows, Style6 Clockwise.
		/// </summary>
		GalleryFlags Flags_p;
		/// <summary>
		/// Host used for repaints and element colors. Until SetAmbient is called, Changed does
		/// nothing.
		/// </summary>
		IAmbient ambient;
		VectorRadarValue template;
		/// <summary>
		/// Cached template built from template.Template. It is cleared whenever Template is set or
		/// loaded, so it is rebuilt on next use.
		/// </summary>
		SysaVo.WinForms.Internal.Vector.DataTemplate dataTemplate;
		/// <summary>
		/// Built from PropertyNames, which the static constructor fills before any instance exists.
		/// </summary>
		PropertyManager pm = new PropertyManager(PropertyNames, new int[0]);

		static Radar()
		{
			PropertyNames = new string[] { "Flags", "ShowLines", "FillArea", "Circular", "Closed", "Clockwise", "Shadows", "Template" };
		}

		public Radar()
		{
			SetDefaultFlags();
		}

		void SetDefaultFlags()
		{
			Flags_p = GalleryFlags.AllStyles;
		}

		#region Properties

		[DefaultValue(GalleryFlags.AllStyles)]
		GalleryFlags Flags
		{
			get
			{
				return Flags_p;
			}
		}

		bool ShouldSerializeFlags()
		{
			// Flags is written only when the manager marks its slot as set, and SetFlag marks it
			// on every property change.
			return pm.IsSet(PropertyIndices.FlagsIndex);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetFlags()
		{
			// The flag set after the reset is whatever pm.Reset returns for the default AllStyles,
			// and the control then repaints.
			Flags_p = pm.Reset(PropertyIndices.FlagsIndex, GalleryFlags.AllStyles);
			Changed();
		}

		public override string ToString()
		{
			return "Radar / Polar";
		}

		/// <summary>
		/// Indicates whether the points are joined by lines or not.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(true)]
		[XmlDescription("Radar.ShowLines")]
		public bool ShowLines
		{
			get
			{
				return ((Flags_p & GalleryFlags.Style1) != 0);
			}
			set
			{
				// pm.Set records ShowLines as set and passes the value through. SetFlag then turns
				// the Style1 bit on or off and marks Flags as set too.
				SetFlag(GalleryFlags.Style1, pm.Set(value, PropertyIndices.ShowLinesIndex));
			}
		}

		bool ShouldSerializeShowLines()
		{
			return pm.IsSet(PropertyIndices.ShowLinesIndex);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetShowLines()
		{
			// Resetting ShowLines turns its bit back on, since its default is true. The other bits
			// are kept.
			Flags_p = pm.Reset(PropertyIndices.ShowLinesIndex, Flags_p | GalleryFlags.Style1);
			Changed();
		}

		/// <summary>
		/// Indicates whether areas between values in datapoints are filled or not.
		/// </summary>
		[XmlDescription("Radar.FillArea")]
		[NotifyParentProperty(true), DefaultValue(false)]
		public bool FillArea
		{
			get
			{
				return ((Flags_p & GalleryFlags.Style2) != 0);
			}
			set
			{
				SetFlag(GalleryFlags.Style2, pm.Set(value, PropertyIndices.FillAreaIndex));
			}
		}

		bool ShouldSerializeFillArea()
		{
			return pm.IsSet(PropertyIndices.FillAreaIndex);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetFillArea()
		{
			// FillArea defaults to false, so the reset clears only Style2.
			Flags_p = pm.Reset(PropertyIndices.FillAreaIndex, (Flags_p & ~GalleryFlags.Style2));
			Changed();
		}

		/// <summary>
		/// Indicates whether the background is drawn as a circle instead of a polygon.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(false)]
		public bool Circular
		{
			get
			{
				return ((Flags_p & GalleryFlags.Style3) != 0);
			}
			set
			{
				SetFlag(GalleryFlags.Style3, pm.Set(value, PropertyIndices.CircularIndex));
			}
		}

		bool ShouldSerializeCircular()
		{
			return pm.IsSet(PropertyIndices.CircularIndex);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetCircular()
		{
			Flags_p = pm.Reset(PropertyIndices.CircularIndex, (Flags_p & ~GalleryFlags.Style3));
			Changed();
		}

		/// <summary>
		/// Indicates whether points within a series setup a closed path or not.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(true)]
		public bool Closed
		{
			get
			{
				return ((Flags_p & GalleryFlags.Style4) != 0);
			}
			set
			{
				SetFlag(GalleryFlags.Style4, pm.Set(value, PropertyIndices.ClosedIndex));
			}
		}

		bool ShouldSerializeClosed()
		{
			return pm.IsSet(PropertyIndices.ClosedIndex);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetClosed()
		{
			// Closed defaults to true, so the reset turns Style4 back on.
			Flags_p = pm.Reset(PropertyIndices.ClosedIndex, Flags_p | GalleryFlags.Style4);
			Changed();
		}

		/// <summary>
		/// Indicates if the circular graph is drawn clockwise or anti-clockwise.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(true)]
		public bool Clockwise
		{
			get
			{
				return ((Flags_p & GalleryFlags.Style6) != 0);
			}
			set
			{
				// Clockwise is stored in Style6, not Style5. Shadows uses Style5.
				SetFlag(GalleryFlags.Style6, pm.Set(value, PropertyIndices.ClockwiseIndex));
			}
		}

		bool ShouldSerializeClockwise()
		{
			return pm.IsSet(PropertyIndices.ClockwiseIndex);
		}

		[HiddenAPI]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetClockwise()
		{
			Flags_p = pm.Reset(PropertyIndices.ClockwiseIndex, Flags_p | GalleryFlags.Style6);
			Changed();
		}

		/// <summary>
		/// Indicates whether the background sectors are painted with a shading effect or not.
		/// </summary>
		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		public bool Shadows
		{
			get
			{
				return ((Flags_p & GalleryFlags.Style5) != 0);
			}
			set
			{
				SetFlag(GalleryFlags.Style5, pm.Set(value, PropertyIndices.ShadowsIndex));
			}
		}

		bool ShouldSerializeShadows()
		{
			return pm.IsSet(PropertyIndices.ShadowsIndex);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetShadows()
		{
			Flags_p = pm.Reset(PropertyIndices.ShadowsIndex, (Flags_p & ~GalleryFlags.Style5));
			Changed();
		}

		/// <summary>
		/// The vector template used by the radar gallery.
		/// </summary>
		[DefaultValue(VectorRadarTemplate.Default)]
		public VectorRadarValue Template
		{
			get
			{
				return template;
			}
			set
			{
				// Setting a template drops the cached DataTemplate, so the next read parses the
				// new template text.
				template = pm.Set(value, PropertyIndices.TemplateIndex);
				dataTemplate = null;
				Changed();
			}
		}

		SysaVo.WinForms.Internal.Vector.DataTemplate DataTemplate
		{
			get
			{
				// No data template exists when the template is null, is the Default template, or
				// has empty text. Callers then get null and fall back to built-in defaults.
				if ((object)template == null || (VectorRadarTemplate)template == VectorRadarTemplate.Default || string.IsNullOrEmpty(template.Template))
					return null;

				if (dataTemplate == null)
					dataTemplate = new SysaVo.WinForms.Internal.Vector.DataTemplate(template.Template, new ResourceDictionary.ResourceKeyParser(ResourceKeys.BindTemplate));

				return dataTemplate;
			}
		}

		object IGalleryDefaults.GetAttribute(AttributeCode code)
		{
			// Default attribute values come from the data template if there is one. Otherwise null
			// tells the caller this gallery supplies no defaults.
			if (DataTemplate != null)
				return DataTemplate.GetDefaultValue(code);

			return null;
		}

		System.Collections.IEnumerator IGalleryDefaults.GetAttributeKeys()
		{
			if (DataTemplate != null)
				return DataTemplate.GetDefaultValueKeys();

			return null;
		}

		/// <summary>
		/// Merges or clears one bit in the current flags. For example, flags Style1|Style4 with
		/// value false for Style4 leave Style1. The result is stored through the Flags slot so the
		/// whole set counts as set.
		/// </summary>
		void SetFlag(GalleryFlags flag, bool value)
		{
			if (value)
				flag |= Flags_p;
			else
				flag = Flags_p & ~flag;

			Flags_p = pm.Set(flag, PropertyIndices.FlagsIndex);
			Changed();
		}

		void Changed()
		{
			// Repaint asks for invalidation, a gallery check and a refresh of special objects.
			// Nothing happens before an ambient is attached.
			if (ambient != null)
				ambient.Repaint(RepaintFlags.Invalidate | RepaintFlags.GalleryCheck | RepaintFlags.RefreshSpecialObjects);
		}

		void IRequiresAmbient.SetAmbient(IAmbient value)
		{
			ambient = value;
		}

		#endregion

		#region IPropertyManagerContainer Members

		PropertyManager.ContainerCollection PropContainers
		{
			get
			{
				// A new collection is built on every read. It holds the template as the only
				// nested container, at TemplateIndex.
				PropertyManager.ContainerCollection cc = new PropertyManager.ContainerCollection(1);
				cc.Add((IPropertyManagerContainer)template, PropertyIndices.TemplateIndex);

				return cc;
			}
		}

		void ResolveNestedProperties(BinaryWriter writer, int level, int index, bool all, out bool dirty, out bool set)
		{
			// This object's own state is written first, and the nested template follows one level
			// deeper. RestorePropertyManagers reads them in the same order.
			pm.SaveState(writer, level, index);
			// Both outputs start false. The nested containers may then raise them through the ref
			// arguments.
			dirty = set = false;
			PropContainers.ResolveNestedProperties(ref pm, writer, level + 1, 0, all, ref dirty, ref set);
		}

		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter writer, int level, int index, bool all, out bool dirty, out bool set)
		{
			ResolveNestedProperties(writer, level, index, all, out dirty, out set);
		}

		void RestorePropertyManagers(BinaryReader reader, int level, int index, bool all)
		{
			pm.RestoreFromState(reader, level, index);
			PropContainers.RestorePropertyManagers(ref pm, reader, level + 1, 0, all);
		}

		void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader reader, int level, int index, bool all)
		{
			RestorePropertyManagers(reader, level, index, all);
		}

		void ResetDirty()
		{
			PropContainers.ResetDirty(ref pm);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
			ResetDirty();
		}

		void MakeSetDirty()
		{
			PropContainers.MakeSetDirty(ref pm);
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
			MakeSetDirty();
		}

		#endregion

		#region IPersistable Members

		void IPersistable.Save(IPersistWriter writer)
		{
			Save(writer);
		}

		void Save(IPersistWriter writer)
		{
			pm.Save(writer);

			// When the writer style bit is set, each boolean option is written under its own name.
			// Otherwise the whole bit set is written once as the Flags enum.
			if ((writer.Style & SysaVo.WinForms.Internal.PersistableStyle.None) != 0)
			{
				if (pm.ShouldSerialize(writer, PropertyIndices.ShowLinesIndex))
					writer.Write("ShowLines", ShowLines);

				if (pm.ShouldSerialize(writer, PropertyIndices.FillAreaIndex))
					writer.Write("FillArea", FillArea);

				if (pm.ShouldSerialize(writer, PropertyIndices.CircularIndex))
					writer.Write("Circular", Circular);

				if (pm.ShouldSerialize(writer, PropertyIndices.ClosedIndex))
					writer.Write("Closed", Closed);

				if (pm.ShouldSerialize(writer, PropertyIndices.ClockwiseIndex))
					writer.Write("Clockwise", Clockwise);

				if (pm.ShouldSerialize(writer, PropertyIndices.ShadowsIndex))
					writer.Write("Shadows", Shadows);
			}
			else
			{
				if (pm.ShouldSerialize(writer, PropertyIndices.FlagsIndex))
					writer.WriteEnum("Flags", (ulong)(int)Flags_p, typeof(GalleryFlags));
			}

			if (pm.ShouldSerialize(writer, PropertyIndices.TemplateIndex))
				writer.WriteObject("Template", template, typeof(VectorRadarValue));
		}

		void IPersistable.Load(IPersistReader reader)
		{
			Load(reader);
		}

		void Load(IPersistReader reader)
		{
			pm.Load(reader);

			// separate picks the same layout Save used: individual boolean names, or one Flags
			// enum.
			bool separate = ((reader.Style & SysaVo.WinForms.Internal.PersistableStyle.None) != 0);
			// Unless KeepOldValues is set, any option missing from the input is reset to its
			// default instead of keeping the current value.
			bool removeDefaults = ((reader.Style & SysaVo.WinForms.Internal.PersistableStyle.KeepOldValues) == 0);
			bool found;

			if (separate)
			{
				if (!LoadFlag(reader, "ShowLines", GalleryFlags.Style1, PropertyIndices.ShowLinesIndex) && removeDefaults)
					ResetShowLines();

				if (!LoadFlag(reader, "FillArea", GalleryFlags.Style2, PropertyIndices.FillAreaIndex) && removeDefaults)
					ResetFillArea();

				if (!LoadFlag(reader, "Circular", GalleryFlags.Style3, PropertyIndices.CircularIndex) && removeDefaults)
					ResetCircular();

				if (!LoadFlag(reader, "Closed", GalleryFlags.Style4, PropertyIndices.ClosedIndex) && removeDefaults)
					ResetClosed();

				if (!LoadFlag(reader, "Clockwise", GalleryFlags.Style6, PropertyIndices.ClockwiseIndex) && removeDefaults)
					ResetClockwise();

				if (!LoadFlag(reader, "Shadows", GalleryFlags.Style5, PropertyIndices.ShadowsIndex) && removeDefaults)
					ResetShadows();
			}
			else
			{
				found = false;
				if (pm.ShouldSerialize(reader, PropertyIndices.FlagsIndex))
				{
					// The enum is read as ulong and narrowed to int before the cast, matching how
					// Save widened it.
					GalleryFlags flags = (GalleryFlags)(int)reader.ReadEnum("Flags", typeof(GalleryFlags), out found);
					if (found)
						Flags_p = pm.Set(flags, PropertyIndices.FlagsIndex);
				}

				if (removeDefaults && !found)
					ResetFlags();
			}

			found = false;
			if (pm.ShouldSerialize(reader, PropertyIndices.TemplateIndex))
			{
				VectorRadarValue value = (VectorRadarValue)reader.ReadObject("Template", template, typeof(VectorRadarValue), out found);
				if (found)
					template = pm.Set(value, PropertyIndices.TemplateIndex);
			}

			if (removeDefaults && !found)
				template = pm.Reset(PropertyIndices.TemplateIndex, (VectorRadarValue)VectorRadarTemplate.Default);

			// Cleared after any load, so a template read here is parsed fresh on next use.
			dataTemplate = null;
		}

		/// <summary>
		/// Reads one boolean into its bit. It returns false when the slot should not be read or the
		/// name is absent, and the caller may then reset that option.
		/// </summary>
		bool LoadFlag(IPersistReader reader, string name, GalleryFlags flag, int index)
		{
			if (!pm.ShouldSerialize(reader, index))
				return false;

			bool value = false;
			bool found = reader.Read(name, ref value);
			// The new flags are computed before the found check, but they are stored only when the
			// value was actually present.
			GalleryFlags flags = value ? (Flags_p | flag) : (Flags_p & ~flag);
			if (found)
				Flags_p = pm.Set(flags, index);

			return found;
		}

		#endregion

		#region IGalleryType Members

		int IGalleryType.GetNumSeries(int series)
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int series)
		{
			// Markers alternate only when lines are shown.
			GalleryProp props = GalleryProp.NeedPen | GalleryProp.Connected | GalleryProp.Marker | GalleryProp.XY | GalleryProp.No3D | GalleryProp.NoCluster | GalleryProp.NoCrossTab;
			if (ShowLines)
				props |= GalleryProp.MarkerAlternate;

			return props;
		}

		object IGalleryType.GetAttr(int series, GalleryAttribute attribute, object value, PaintMarkBase paint)
		{
			if (attribute == GalleryAttribute.Reset)
			{
				// A reset restores the default flags directly and does not repaint.
				SetDefaultFlags();
				return null;
			}

			// When highlighting, the gallery asks to be treated as a bar gallery.
			if (attribute == GalleryAttribute.Highlight)
				return Gallery.Bar;

			return null;
		}

		void IGalleryType.Paint(PaintMarkBase paint, AttributesBase[] attributes, LogicalItem[][] items)
		{
			IData data = paint.m_scaleInfo.m_data;
			int points = data.Points;
			Rectangle bounds = paint.m_plotAreaBounds;
			List<PlotPoint> labelPoints = new List<PlotPoint>();
			AxisX axisX = paint.m_attributesGlobal.axisX;

			if (axisX.Visible)
			{
				ILabelCollection labels = axisX.GetLabels();
				Size extent;
				if (labels.Count != 0)
				{
					bool truncated;
					extent = labels.GetTextExtent(paint.m_gx, axisX.Font, false, out truncated);
				}
				else
				{
					string text = string.Format(axisX.LabelsFormat.Culture, "{0}", points);
					extent = paint.m_gx.MeasureString(text, axisX.Font, 0, false).ToSize();
				}

				// Inflate with negative sizes removes the label extent from each side. For
				// example, a 40x12 label extent shrinks a 400x300 area to 320x276.
				bounds.Inflate(-extent.Width, -extent.Height);
			}

			int centerX, centerY, radiusX, radiusY;
			// Center and radii come from the shrunk bounds. Both radii are then kept at least 1 so
			// later scale factors have a nonzero radius.
			BorderColors.GetEllipse(ref bounds, out centerX, out centerY, out radiusX, out radiusY, true);
			radiusX = Math.Max(radiusX, 1);
			radiusY = Math.Max(radiusY, 1);
			bool useXData = paint.m_scaleInfo.m_useXData;
			// For 6 points, each step is 60 degrees.
			double angleStep = 360d / points;
			double gridStep;

			// Spoke spacing follows an explicit axis step if there is one. Otherwise it is 45
			// degrees for X-value data, or one spoke per point.
			if (!axisX.Scale.IsAutoStep)
				gridStep = (double)axisX.Scale.Step;
			else if (useXData)
				gridStep = 45d;
			else
				gridStep = angleStep;

			// Counter-clockwise drawing negates both steps, so angles decrease from the start.
			if (!Clockwise)
			{
				angleStep = -angleStep;
				gridStep = -gridStep;
			}

			// The sector count returned here drives how many edges each value-axis polygon gets.
			int sectors = PaintBackground(paint, centerX, centerY, radiusX, radiusY, bounds, gridStep);
			// A false result means the Y range is empty (min >= max), and no series is plotted.
			if (!PaintValueAxis(paint, centerX, centerY, radiusX, radiusY, gridStep, sectors, Circular))
				return;

			// Without X values the first point sits at -90 degrees, which the background draws as
			// 270. With X values each point's angle is read from its X value.
			double angle = useXData ? 0d : -90d;
			bool hit = false;
			bool stop = false;
			int hitSeries = 0;
			int hitPoint = 0;
			bool hitOnSegment = false;
			AttributesBase pointAttributes = null;

			foreach (AttributesBase series in attributes)
			{
				int seriesIndex = series.seriesIndex;
				if (seriesIndex < paint.m_firstSeries || seriesIndex > paint.m_lastSeries || paint.IsFlag(AttributesFlags.HideSeries))
					continue;

				bool firstHidden = false;
				int x = 0, y = 0, prevX = 0, prevY = 0, firstX = 0, firstY = 0;
				double prevValue = 0d;
				double min, max;
				series.axisY.GetRange(out min, out max);
				// Pixels per value unit. For a range 0..60 and radiusX 120 the scale is 2, so a
				// value of 30 lands at radius 60.
				double scale = radiusX / (max - min);

				for (int point = 0; point < points; point++)
				{
					pointAttributes = paint.GetPointAttributes(series, point);
					// After a segment hit, one more point is processed so a marker hit at the
					// segment's end can replace it. The loop then stops.
					stop = hit;
					double value = data.Y[seriesIndex, point];

					if (useXData)
					{
						angle = paint.GetXValue(seriesIndex, point, series.axisX, series.typeProp);
						if (!Clockwise)
							angle = -angle;
					}

					GeometryHelper.NormalizeAngle(ref angle);

					if (DataUnit.IsValueHidden(value))
					{
						// A hidden first point suppresses the closing segment's line and the extra
						// marker for point 0.
						if (point == 0)
							firstHidden = true;
						else if (!DataUnit.IsValueHidden(prevValue) && !PaintSegment(paint, pointAttributes, labelPoints, prevX, prevY, x, y, seriesIndex, point, point - 1, true, centerX, centerY, ref hitSeries, ref hitPoint, ref hitOnSegment))
						{
							hit = true;
							if (!hitOnSegment)
								stop = true;
							if (stop)
								break;
						}
					}
					else
					{
						// Out-of-range values are not plotted. prevX and prevY still take the last
						// computed position.
						if (value <= max && value >= min)
						{
							value -= min;
							int radius = (int)(value * scale);
							GeometryHelper.GetEllipsePointRounded(angle, radius, radius, centerX, centerY, out x, out y);

							if (point == 0)
							{
								firstX = x;
								firstY = y;
							}
							else if (!DataUnit.IsValueHidden(prevValue) && !PaintSegment(paint, pointAttributes, labelPoints, prevX, prevY, x, y, seriesIndex, point, point - 1, false, centerX, centerY, ref hitSeries, ref hitPoint, ref hitOnSegment))
							{
								hit = true;
								// A marker hit (hitOnSegment false) ends the search at once. A
								// segment hit lets the loop go on.
								if (!hitOnSegment)
									stop = true;
							}
						}

						prevX = x;
						prevY = y;
						if (stop)
							break;
					}

					prevValue = value;
					angle += angleStep;
				}

				if (stop)
					break;

				// A series ending on a hidden value gets no closing segment.
				if (DataUnit.IsValueHidden(prevValue))
					continue;

				// When not closed, the closing segment becomes zero length at the last point, so
				// only its marker and label are painted.
				if (!Closed)
				{
					firstX = x;
					firstY = y;
				}

				// The closing segment runs from the last point back to the first and is reported
				// under paint.m_lastPoint.
				if (!PaintSegment(paint, pointAttributes, labelPoints, x, y, firstX, firstY, seriesIndex, paint.m_lastPoint, paint.m_lastPoint, firstHidden, centerX, centerY, ref hitSeries, ref hitPoint, ref hitOnSegment))
				{
					hit = true;
					break;
				}

				if (!firstHidden && !paint.m_hitTesting && Closed)
				{
					pointAttributes = paint.GetPointAttributes(series, 0);
					// Repaints point 0's marker over the closing line. previousPoint -1 stops
					// PaintSegment from queuing a second label for it.
					PaintSegment(paint, pointAttributes, labelPoints, firstX, firstY, firstX, firstY, seriesIndex, 0, -1, true, centerX, centerY, ref hitSeries, ref hitPoint, ref hitOnSegment);
				}
			}

			// Labels are drawn after every series so no line or fill covers them.
			foreach (PlotPoint labelPoint in labelPoints)
				PaintPointLabel(paint, labelPoint);

			// The hit is reported with the series and point recorded when the hit was found.
			if (hit)
				paint.SetHitPoint(hitSeries, hitPoint, !hitOnSegment, pointAttributes.typeProp);
		}

		#endregion

		#region Painting

		int PaintBackground(PaintMarkBase paint, int centerX, int centerY, int radiusX, int radiusY, Rectangle bounds, double step)
		{
			AxisX axisX = paint.m_attributesGlobal.axisX;
			AxisY axisY = paint.m_attributesGlobal.axisY;
			bool monochrome = paint.IsStyle(ChartStyles.Monochrome);
			Point[] sector = new Point[3];
			sector[0].X = centerX;
			sector[0].Y = centerY;
			bool circular = Circular;
			bool shadows = Shadows;
			Color insideColor = paint.InsideColor;
			// Sector count from the spoke step. For example, 45 degrees gives 8 and 60 gives 6.
			// The sign of a counter-clockwise step is dropped.
			int sectors = (int)Math.Abs(360d / step);
			int deltaR, deltaG, deltaB;

			if (shadows && insideColor.A != 0 && !monochrome)
			{
				// Shading step per channel. For example, red 200 with 8 sectors gives 200 / 9 = 22
				// per sector.
				deltaR = insideColor.R / (sectors + 1);
				deltaG = insideColor.G / (sectors + 1);
				deltaB = insideColor.B / (sectors + 1);
			}
			else
			{
				// Shading turns off for transparent inside colors and monochrome charts.
				shadows = false;
				deltaR = deltaG = deltaB = 0;
			}

			Brush insideBrush = new SolidBrush(insideColor);
			Pen axisXPen = axisX.Line.CreatePen(Color.Empty);
			Pen axisYPen = axisY.Line.CreatePen(Color.Empty);

			// A circular background is painted as one ellipse. With shadows it gets only the
			// outline here, because the shaded pies fill it later.
			if (circular && !paint.m_hitTesting)
				paint.m_gx.PaintEllipse(shadows ? null : insideBrush, axisXPen, bounds.Left, bounds.Top, radiusX * 2, radiusY * 2);

			GridLine grid = axisX.Grids.Major;
			bool gridVisible = grid.Visible;
			Pen gridPen = null;
			if (gridVisible)
				gridPen = grid.CreatePen(((IDisplayAmbient)ambient).GetElementColor(ElementColor.AxesAndGridlines));

			ILabelCollection labels = axisX.GetLabels();
			int labelCount = labels.Count;
			Font font = axisX.Font;
			Color textColor = monochrome ? Color.Black : axisX.TextColor;
			// 270 matches the -90 start angle that Paint uses for series without X values.
			double angle = paint.m_scaleInfo.m_useXData ? 0d : 270d;
			Color sectorColor = insideColor;
			Brush sectorBrush = insideBrush;
			paint.m_gx.CurrentObject = null;
			bool showLabels = !paint.m_hitTesting && axisX.Visible;

			int x, y;
			GeometryHelper.GetEllipsePointRounded(angle, radiusX, radiusY, centerX, centerY, out x, out y);

			for (int i = 0; i < sectors; i++)
			{
				if (showLabels)
					PaintAxisLabel(paint, sectors, labels, labelCount, font, textColor, x, y, angle, i);

				double previousAngle = angle;
				angle += step;
				GeometryHelper.NormalizeAngle(ref angle);

				int nextX, nextY;
				GeometryHelper.GetEllipsePointRounded(angle, radiusX, radiusY, centerX, centerY, out nextX, out nextY);
				sector[1].X = x;
				sector[1].Y = y;
				sector[2].X = nextX;
				sector[2].Y = nextY;

				// When drawing clockwise, the two outer corners are passed to BorderColors.Swap
				// before the sector triangle is built.
				if (Clockwise)
					BorderColors.Swap(ref sector[1], ref sector[2]);

				if (!paint.m_measureOnly)
				{
					if (shadows)
						sectorBrush = new SolidBrush(sectorColor);

					if (!circular)
					{
						paint.m_gx.PaintPolygon(sectorBrush, (Pen)null, sector);
						paint.m_gx.DrawLine(axisXPen, x, y, nextX, nextY);
					}
					else if (shadows)
					{
						// angle has already advanced, so angle - step is this sector's starting
						// angle.
						paint.m_gx.PaintPie(sectorBrush, (Pen)null, bounds, angle - step, step);
					}

					if (shadows)
						sectorBrush.Dispose();

					// The spoke at 270 degrees is drawn with the Y-axis pen. Other spokes are
					// drawn only when major gridlines are visible. No spokes are drawn when labels
					// are hidden or during hit testing.
					if ((previousAngle == 270d || gridVisible) && showLabels)
						paint.m_gx.DrawLine(previousAngle == 270d ? axisYPen : gridPen, centerX, centerY, x, y);
				}

				x = nextX;
				y = nextY;

				if (shadows)
				{
					// Sector colors darken through the first half of the circle and lighten
					// through the second. With 8 sectors, indexes 0 to 3 darken and 4 to 7
					// lighten.
					if (i < (sectors + 1) / 2)
						sectorColor = Color.FromArgb(insideColor.A, sectorColor.R - deltaR, sectorColor.G - deltaG, sectorColor.B - deltaB);
					else if (i != sectors)
						sectorColor = Color.FromArgb(insideColor.A, sectorColor.R + deltaR, sectorColor.G + deltaG, sectorColor.B + deltaB);
					else
						sectorColor = insideColor;
				}
			}

			axisXPen.Dispose();
			axisYPen.Dispose();
			if (gridPen != null)
				gridPen.Dispose();
			insideBrush.Dispose();

			return sectors;
		}

		static void PaintAxisLabel(PaintMarkBase paint, int sectors, ILabelCollection labels, int labelCount, Font font, Color color, int x, int y, double angle, int index)
		{
			AxisX axisX = paint.m_attributesGlobal.axisX;
			StringAlignment alignment = StringAlignment.Near;
			StringAlignment lineAlignment;
			string text;

			// Labels at top or bottom are centered. Those with angles from 90 to 270 are aligned
			// to their far edge.
			if (angle == 270d || angle == 90d)
				alignment = StringAlignment.Center;
			else if (angle >= 90d && angle <= 270d)
				alignment = StringAlignment.Far;

			lineAlignment = (angle >= 180d) ? StringAlignment.Far : StringAlignment.Near;

			if (labelCount != 0)
			{
				text = labels[index];
			}
			else if (paint.m_scaleInfo.m_useXData)
			{
				// With X values, labels show degrees. For example, 8 sectors at index 2 give 90°.
				text = axisX.LabelsFormat.FormatNumber(index * 360d / sectors) + "°";
			}
			else
			{
				ValueFormat format = axisX.LabelsFormat;
				// With an automatic step, categories are numbered from 1. Otherwise the label
				// shows index times the current step.
				double value = axisX.Scale.IsAutoStep ? index + 1 : index * axisX.Scale.CurrentStep;
				text = format.FormatNumber(value);
			}

			text = paint.GetAxisLabelFromEvent(axisX, text);
			DrawText drawText = new DrawText(color, alignment, lineAlignment);
			drawText.DrawString(paint.m_gx, font, text, new Point(x, y));
			drawText.Dispose();
		}

		bool PaintValueAxis(PaintMarkBase paint, int centerX, int centerY, int radiusX, int radiusY, double step, int sectors, bool circular)
		{
			AxisY axisY = paint.m_attributesGlobal.axisY;
			AxisScale scale = axisY.Scales[0];
			double min, max;
			axisY.GetRange(out min, out max);

			// An empty or reversed range stops series plotting in Paint.
			if (min >= max)
				return false;

			AxisStyles style = axisY.Style;
			if ((style & AxisStyles.Hide) != 0 || paint.m_measureOnly)
				return true;

			if (scale.IsAutoStep)
				axisY.DrawLabels(paint.m_scaleInfo, paint.m_gx, radiusY);

			double valueStep = scale.CurrentStep;
			bool showText = (style & AxisStyles.HideText) == 0;
			// A step that is zero, negative or NaN would make the ring loop below endless or
			// empty, so no rings are drawn.
			if (!(valueStep > 0d))
				return true;

			ValueFormat format = axisY.LabelsFormat;
			Font font = axisY.Font;
			bool monochrome = paint.IsStyle(ChartStyles.Monochrome);
			ILabelCollection labels = axisY.GetLabels();
			int labelCount = labels.Count;
			Color textColor = monochrome ? Color.Black : axisY.TextColor;
			GridLine grid = axisY.Grids.Major;
			bool gridVisible = grid.Visible;
			Pen gridPen = grid.CreatePen(((IDisplayAmbient)ambient).GetElementColor(ElementColor.AxesAndGridlines));
			DrawText drawText = new DrawText(textColor, StringAlignment.Near, StringAlignment.Near);
			double scaleFactor = radiusX / (max - min);
			int textHeight = paint.m_gx.MeasureString(format.FormatNumber(max), font, 0, false).ToSize().Height;
			int prevX = 0;
			int prevY = 0;

			// One ring per step from the first step above min. For range 0..50, step 10 and
			// radiusX 100, rings fall at radii 20, 40, 60, 80 and 100.
			for (double value = min + valueStep; value <= max; value += valueStep)
			{
				double angle = 270d;
				int radius = (int)((value - min) * scaleFactor);

				if (gridVisible && circular)
					paint.m_gx.PaintEllipse((Brush)null, gridPen, centerX - radius, centerY - radius, radius * 2, radius * 2);

				// Runs to sectors inclusive so the last edge returns to the starting spoke and
				// closes the polygon.
				for (int i = 0; i <= sectors; i++)
				{
					int x, y;
					GeometryHelper.GetEllipsePointRounded(angle, radius, radius, centerX, centerY, out x, out y);

					if (i == 0)
					{
						// The ring's value label and tick mark sit on the vertical spoke at 270
						// degrees.
						if (showText)
						{
							string text;
							if (labelCount == 0)
								text = format.FormatNumber(value);
							else
								text = labels[(int)GeometryHelper.FloorWithTolerance((value - min) / scale.LabelValue + 0.1)];

							text = paint.GetAxisLabelFromEvent(axisY, text);
							drawText.DrawString(paint.m_gx, font, text, new Point(x + 4, y - textHeight / 2));
						}

						paint.m_gx.DrawLine(gridPen, x - 2, y, x + 2, y);
					}
					else
					{
						// Circular rings were already drawn as an ellipse. Without gridlines only
						// the tick is needed.
						if (!gridVisible || circular)
							break;

						paint.m_gx.DrawLine(gridPen, prevX, prevY, x, y);
					}

					angle += step;
					prevX = x;
					prevY = y;
				}
			}

			drawText.Dispose();
			gridPen.Dispose();
			return true;
		}

		bool PaintSegment(PaintMarkBase paint, AttributesBase attributes, List<PlotPoint> labelPoints, int fromX, int fromY, int toX, int toY, int series, int point, int previousPoint, bool markerOnly, int centerX, int centerY, ref int hitSeries, ref int hitPoint, ref bool hitOnSegment)
		{
			bool segmentHit = false;
			bool hitTesting = paint.m_hitTesting;

			// The line and fill are skipped for marker-only calls, which are used around hidden
			// values and for point 0's repaint.
			if (!markerOnly)
			{
				if (FillArea)
				{
					// The fill is a wedge from the segment back to the center.
					Point[] triangle = new Point[3];
					triangle[0].X = fromX;
					triangle[0].Y = fromY;
					triangle[1].X = toX;
					triangle[1].Y = toY;
					triangle[2].X = centerX;
					triangle[2].Y = centerY;
					paint.m_gx.PaintPolygon(paint.GetFillBrush(attributes), (Pen)null, triangle);
				}

				if (ShowLines)
					paint.m_gx.DrawLine(paint.GetBorderPen(attributes), fromX, fromY, toX, toY);

				// In hit testing, a segment hit records the start point and resets the test so the
				// marker check below can still detect its own hit.
				if (hitTesting && paint.HitTestCheck())
				{
					hitSeries = series;
					hitPoint = previousPoint;
					hitOnSegment = true;
					segmentHit = true;
					paint.ResetHitTest();
				}
			}

			int markerIndex = point;
			int markerStep;
			if (attributes.markerStep >= 0)
			{
				// A positive step marks every step-th point, and 0 counts as 1. A negative step
				// shifts the pattern: -3 gives step 3 and marks points 1, 4, 7 and so on.
				markerStep = Math.Max(attributes.markerStep, (short)1);
			}
			else
			{
				markerStep = -attributes.markerStep;
				markerIndex += markerStep - 1;
			}

			if (attributes.markerShape != MarkerShape.None && markerIndex % markerStep == 0)
			{
				// The marker goes at the segment start, which is the previous point.
				paint.PaintPointMarkerAtLocation(attributes, new Point(fromX, fromY));

				if (hitTesting && paint.HitTestCheck())
				{
					hitOnSegment = false;
					hitSeries = series;
					hitPoint = previousPoint;
					// A marker hit is final and overrides any segment hit recorded just above.
					return false;
				}
			}

			// Hit testing never queues labels. Its result is false only when the segment was hit.
			if (hitTesting)
				return !segmentHit;

			paint.m_gx.CurrentObject = null;

			// Labels are queued for later, so they paint above all series.
			if (attributes.pointLabels.visible && previousPoint != -1)
			{
				PlotPoint plotPoint = new PlotPoint();
				plotPoint.Attributes = attributes;
				plotPoint.PointIndex = point;
				plotPoint.SeriesIndex = series;
				plotPoint.Location = new Point(fromX, fromY);
				labelPoints.Add(plotPoint);
			}

			return true;
		}

		void PaintPointLabel(PaintMarkBase paint, PlotPoint plotPoint)
		{
			AttributesBase attributes = plotPoint.Attributes;
			Chart chart = ambient as Chart;
			string text;

			// Labels need a Chart host to expand formats. Otherwise nothing is drawn.
			if (chart == null)
				return;

			if (attributes.pointLabels.format != null)
			{
				text = chart.ExpandTooltip(attributes.pointLabels.format, HitType.Point, attributes.seriesIndex, plotPoint.PointIndex, ExpandMacroStyles.None);
			}
			else
			{
				double value = paint.m_scaleInfo.m_data.Y[attributes.seriesIndex, plotPoint.PointIndex];
				// The value is divided by its scale unit. For example, 2500 with unit 1000 shows
				// as 2.5.
				value /= attributes.axisY.FindScaleByValue(value).ScaleUnit;
				text = attributes.axisY.GetEffectiveFormat().FormatNumber(value);
			}

			PointLabelAttributesBase pointLabels = attributes.pointLabels;
			text = paint.GetPointLabelFromEvent(attributes.axisY, text, attributes.seriesIndex, plotPoint.PointIndex);
			paint.PaintPointLabelAtLocation(attributes, pointLabels.alignment, pointLabels.lineAlignment, text, plotPoint.Location);
		}

		#endregion

		/// <summary>
		/// A queued point label: where to draw it and which series, point and attributes it uses.
		/// </summary>
		class PlotPoint
		{
			public Point Location;
			public int SeriesIndex;
			public int PointIndex;
			public AttributesBase Attributes;
		}

		/// <summary>
		/// Slot numbers in the PropertyManager. They must stay aligned with the PropertyNames
		/// order.
		/// </summary>
		static class PropertyIndices
		{
			public const int FlagsIndex = 0;
			public const int ShowLinesIndex = 1;
			public const int FillAreaIndex = 2;
			public const int CircularIndex = 3;
			public const int ClosedIndex = 4;
			public const int ClockwiseIndex = 5;
			public const int ShadowsIndex = 6;
			public const int TemplateIndex = 7;
		}
	}
}
