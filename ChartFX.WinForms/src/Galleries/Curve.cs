/*
 * Draws one data series as a smoothed curve, either as a plain line or as a filled area, in 2D or
 * in 3D, and can draw it through a data template instead of plain pens and brushes. It also saves,
 * loads and resets its Tension and Template settings through a property manager. Paint makes two
 * passes over the same segments. The first pass stores pixel points in the points array, plus
 * mirrored lower-edge points in fromPoints when the area has a lower boundary. AddEdgePoints then
 * adds neighbouring points outside the visible range. The second pass draws each segment as a
 * cardinal spline from those arrays. The pointIndex cursor must advance identically in both passes
 * so that each painter reads the slots its collector wrote.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Internal.Vector;
using static SysaVo.WinForms.Internal.Vector.ResourceDictionary;

namespace ChartFX.WinForms.Galleries
{
	/// <summary>
	/// Represents a curve gallery.
	/// </summary>
	[DesignerSerializer("ChartFX.Designer.GalleryObjSerializer,ChartFX.Designer.8, Version=8.0.5128.33636, Culture=neutral, PublicKeyToken=a1878e2052c08dce", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	public sealed class Curve: IPropertyManagerContainer, IGalleryType, IPersistable, IRequiresAmbient, IGalleryDefaults
	{
		/// <summary>
		/// Host used for repaint requests; while it is null, property changes trigger no repaint.
		/// </summary>
		private IAmbient ambient;
		/// <summary>
		/// Number of spare slots kept at each end of the points array for neighbours outside the
		/// visible range.
		/// </summary>
		private int extraPoints;
		private float tension;
		private string designString;
		/// <summary>
		/// Shared cursor into points. The collectors and the painters move it by the same amounts,
		/// so it must be reset between the two passes.
		/// </summary>
		private int pointIndex;
		/// <summary>
		/// Spline points for the current Paint call only; set to null again when painting ends.
		/// </summary>
		private Point[] points;
		/// <summary>
		/// Lower-edge points stored in reverse order: slot Length-1-i matches points[i], so a
		/// forward read runs from a segment's end back to its start and closes an area outline.
		/// </summary>
		private Point[] fromPoints;
		private VectorCurveValue template;
		/// <summary>
		/// Parsed form of template, built lazily; every change to template sets it back to null so
		/// that it is rebuilt.
		/// </summary>
		private DataTemplate dataTemplate;

		#region Constructors

		/// <summary>
		/// Creates new instance of curve gallery.
		/// </summary>
		public Curve()
		{
			this.extraPoints = 2;			
			this.tension = 0.5f;
			this.template = (VectorCurveValue)VectorCurveTemplate.CurveDefault;
		}

		#endregion

		/// <summary>
		/// Returns a string representation of this instance.
		/// </summary>
		/// <returns>A <c>String</c> that represents the current <c>Object</c>.</returns>
		public override string ToString()
		{
			// The design string is supplied through GetAttr with GalleryAttribute.DesignString.
			return this.designString ?? "Curve";
		}

		#region Property manager

		/// <summary>
		/// Names in property-manager index order: Tension is FirstIndex (0) and Template is
		/// SecondIndex (1).
		/// </summary>
		private static readonly string[] propertyNames = new string[]
		{
			"Tension",
			"Template"
		};

		private PropertyManager propertyManager = new PropertyManager(propertyNames, new int[0]);

		/// <summary>
		/// Registers the template as a nested container under the Template slot, so that its own
		/// properties follow this object's save, restore and dirty tracking.
		/// </summary>
		PropertyManager.ContainerCollection GetContainers()
		{
			PropertyManager.ContainerCollection cc = new PropertyManager.ContainerCollection(1);

			cc.Add((IPropertyManagerContainer)this.template, CurveConstants.SecondIndex);

			return cc;
		}

		/// <summary>
		/// Writes this object's property flags first and then the nested template state one flags
		/// level deeper (flags1 + 1). RestoreState must read them in the same order.
		/// </summary>
		void SaveState(BinaryWriter writer, int flags1, int flags2, bool forDefaults, out bool hadNestedUnknownValues, out bool hadNestedNoDefaultValues)
		{
			this.propertyManager.SaveState(writer, flags1, flags2);

			hadNestedUnknownValues = hadNestedNoDefaultValues = false;

			this.GetContainers().ResolveNestedProperties(ref this.propertyManager, writer, flags1 + 1, 0, forDefaults, ref hadNestedUnknownValues,
				ref hadNestedNoDefaultValues);
		}

		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter writer, int flags1, int flags2, bool forDefaults,
			out bool hadNestedUnknownValues, out bool hadNestedNoDefaultValues)
		{
			this.SaveState(writer, flags1, flags2, forDefaults, out hadNestedUnknownValues, out hadNestedNoDefaultValues);
		}

		/// <summary>
		/// Reverses SaveState: this object's own flags first, then the nested template at flags1 +
		/// 1.
		/// </summary>
		void RestoreState(BinaryReader reader, int flags1, int flags2, bool restoreForNestedOnly)
		{
			this.propertyManager.RestoreFromState(reader, flags1, flags2);

			this.GetContainers().RestorePropertyManagers(ref this.propertyManager, reader, flags1 + 1, 0, restoreForNestedOnly);
		}

		void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader reader, int flags1, int flags2, bool restoreForNestedOnly)
		{
			this.RestoreState(reader, flags1, flags2, restoreForNestedOnly);
		}

		void ResetDirty()
		{
			this.GetContainers().ResetDirty(ref this.propertyManager);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
			this.ResetDirty();
		}

		void MakeSetDirty()
		{
			this.GetContainers().MakeSetDirty(ref this.propertyManager);
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
			this.MakeSetDirty();
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			this.Save(writer);
		}

		void Save(IPersistWriter writer)
		{
			this.propertyManager.Save(writer);

			if (this.propertyManager.ShouldSerialize(writer, CurveConstants.FirstIndex)) writer.Write("Tension", this.tension);
			if (this.propertyManager.ShouldSerialize(writer, CurveConstants.SecondIndex)) writer.WriteObject("Template", this.template, typeof (VectorCurveValue));
		}

		void IPersistable.Load(IPersistReader reader)
		{
			this.Load(reader);
		}

		/// <summary>
		/// Reads Tension and Template if the manager says they were persisted. When the reader
		/// style lacks KeepOldValues, any property that was not read is reset to its default
		/// instead of keeping its current value.
		/// </summary>
		void Load(IPersistReader reader)
		{
			#region params

			bool nested;
			SysaVo.WinForms.Internal.PersistableStyle style;

			#endregion

			this.propertyManager.Load(reader);

			style = reader.Style;
			nested = (style & SysaVo.WinForms.Internal.PersistableStyle.KeepOldValues) == 0;

			#region vars

			bool ok = false;

			#endregion

			if (this.propertyManager.ShouldSerialize(reader, CurveConstants.FirstIndex))
			{
				float value = 0;

				ok = reader.Read("Tension", ref value);
				if (ok) this.tension = this.propertyManager.Set<float>(value, CurveConstants.FirstIndex);
			}

			// Runs for an entry that is absent or unreadable as well as for one that was never
			// persisted, because ok stays false in each of those cases.
			if (nested && !ok) this.ResetTension();

			// Cleared so that the Tension result cannot decide whether Template is reset.
			ok = false;

			if (this.propertyManager.ShouldSerialize(reader, CurveConstants.SecondIndex))
			{
				VectorCurveValue value = (VectorCurveValue) reader.ReadObject("Template", this.template, typeof (VectorCurveValue), out ok);
				if (ok) this.template = this.propertyManager.Set<VectorCurveValue>(value, CurveConstants.SecondIndex);
				// A newly loaded template makes the cached parsed template stale.
				if (ok) this.dataTemplate = null;
			}

			if (nested && !ok) this.ResetTemplate();
		}

		/// <summary>
		/// Determines whether the <c>Tension</c> property should be in persistence.
		/// </summary>
		/// <returns>Returns true if the Tension value should be serialized.</returns>
		private bool ShouldSerializeTension()
		{
			return this.propertyManager.IsSet(CurveConstants.FirstIndex);
		}

		/// <summary>
		/// Sets the value of the <c>Tension</c> property to default.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetTension()
		{
			// Restores 0.5, the same value the constructor sets, and asks the host to repaint.
			this.tension = this.propertyManager.Reset<float>(CurveConstants.FirstIndex, 0.5f);

			this.Invalidate();
		}

		/// <summary>
		/// Determines whether the <c>Template</c> property should be in persistence.
		/// </summary>
		/// <returns>Returns true if the Template value should be serialized.</returns>
		private bool ShouldSerializeTemplate()
		{
			return this.propertyManager.IsSet(CurveConstants.SecondIndex);
		}
		
		/// <summary>
		/// Sets the value of the <c>Template</c> property to default.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetTemplate()
		{
			// Returns to the built-in default curve template and drops the cached parse so that
			// the next DataTemplate read rebuilds it.
			this.template = this.propertyManager.Reset<VectorCurveValue>(CurveConstants.SecondIndex, (VectorCurveValue)VectorCurveTemplate.CurveDefault);
			this.dataTemplate = null;

			this.Invalidate();
		}

		#endregion

		#region Preset theme

		private DataTemplate DataTemplate
		{
			get
			{
				// No template is built when the value is null, converts to zero, or has an empty
				// template string. Callers then get null and fall back to plain drawing or no
				// defaults.
				if (this.template == null || (VectorCurveTemplate)this.template == 0 || String.IsNullOrEmpty(this.template.Template))
				{
					return null;
				}

				if (this.dataTemplate == null)
				{
					this.dataTemplate = new DataTemplate(this.template.Template, new ResourceKeyParser(ResourceKeys.BindTemplate));
				}

				return this.dataTemplate;
			}
		}

		/// <summary>
		/// Default attribute values come from the parsed template when one exists; otherwise the
		/// result is null.
		/// </summary>
		object IGalleryDefaults.GetAttribute(AttributeCode attributeCode)
		{
			if (this.DataTemplate != null)
			{
				return this.DataTemplate.GetDefaultValue(attributeCode);
			}

			return null;
		}

		IEnumerator IGalleryDefaults.GetAttributeKeys()
		{
			if (this.DataTemplate != null)
			{
				return this.DataTemplate.GetDefaultValueKeys();
			}

			// No default value:

			return null;
		}

		#endregion

		#region IRequiresAmbient members

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		/// <summary>
		/// Releases both point arrays once a Paint call has finished with them.
		/// </summary>
		private void ClearPoints()
		{
			this.points = null;
			this.fromPoints = null;
		}

		#endregion

		#region IGalleryType Members

		int IGalleryType.GetNumSeries(int chartType)
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int chartType)
		{
			switch(chartType)
			{
			// Chart type 6 gets a different flag set: it adds marker and pen flags and drops
			// MustCluster and UseIniValues.
			case 6:
				return GalleryProp.XY | GalleryProp.Stacked | GalleryProp.Centered | GalleryProp.Marker | GalleryProp.NeedPen
					| GalleryProp.Connected | GalleryProp.MarkerAlternate | GalleryProp.Axis | GalleryProp.ForceClippingRegion;
			}

			return GalleryProp.Stacked | GalleryProp.MustCluster | GalleryProp.XY | GalleryProp.Centered | GalleryProp.Connected
					| GalleryProp.Axis | GalleryProp.UseIniValues | GalleryProp.ForceClippingRegion;
		}

		object IGalleryType.GetAttr(int chartType, GalleryAttribute attribute, object allValues, PaintMarkBase paintMark)
		{
			switch(attribute)
			{
				// Highlighting reports the Bar gallery.
				case GalleryAttribute.Highlight:
					return Gallery.Bar;

				case GalleryAttribute.DesignString:
					// Caches the design string for ToString; a value that is not a string clears
					// it.
					this.designString = allValues as string;
					return null;

				case GalleryAttribute.NumSeriesPaint: break;
			}

			return null;
		}

		private void AllocatePoints(PaintMarkBase paintMark, bool needFromPoints)
		{
			// One slot per point on the page plus extraPoints slots at each end. For example, 20
			// points per page with extraPoints 2 gives 24 slots.
			int flexPoints = paintMark.m_scaleInfo.m_pointsPerPage + (this.extraPoints << 1);
			this.points = new Point[flexPoints];
			if (needFromPoints)
			{
				this.fromPoints = new Point[flexPoints];
			}
		}

		/// <summary>
		/// Repaint request used by the Tension setter and both Reset methods. The Template setter
		/// also passes SizeChanged.
		/// </summary>
		private void Invalidate()
		{
			if (this.ambient != null)
			{
				this.ambient.Repaint(RepaintFlags.Invalidate | RepaintFlags.RefreshSpecialObjects);
			}
		}

		/// <summary>
		/// The data template used in this series
		/// </summary>
		[DefaultValue(VectorCurveTemplate.CurveDefault)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public VectorCurveValue Template
		{
			get { return this.template; }
			set
			{
				// Marks the Template slot as set and invalidates the cached parse.
				this.template = this.propertyManager.Set<VectorCurveValue>(value, CurveConstants.SecondIndex);
				this.dataTemplate = null;

				if (this.ambient != null)
				{
					this.ambient.Repaint(RepaintFlags.Invalidate | RepaintFlags.RefreshSpecialObjects | RepaintFlags.SizeChanged);
				}
			}
		}

		/// <summary>
		/// This property is obsolete; it always returns true and setting it has no effect.
		/// </summary>
		[XmlDescription("Curve.Native")]
		[DefaultValue(true)]
		[Obsolete]
		[NotifyParentProperty(true)]
		public bool Native
		{
			get { return true; }
			set {}
		}	
	
		/// <summary>
		/// Gets or sets the tension of the curve.
		/// </summary>
		[DefaultValue(0.5f)]
		[NotifyParentProperty(true)]
		[XmlDescription("Curve.Tension")]
		public float Tension
		{
			get { return this.tension; }
			set
			{
				// Marks Tension as explicitly set, so that it is saved and is no longer replaced
				// by the default on load.
				this.tension = this.propertyManager.Set<float>(value, CurveConstants.FirstIndex);
				this.Invalidate();
			}
		}

		/// <summary>
		/// Fills the spare slots at both ends of points after the first pass. AddCurve uses points
		/// beyond a drawn range to shape the curve's ends, so real neighbours keep the visible
		/// edges smooth. Slots with no neighbour repeat the nearest collected point. The end
		/// argument is the last collected slot plus extraPoints + 1.
		/// </summary>
		private void AddEdgePoints(PaintMarkBase paintMark, AttributesBase attributes, int end)
		{
			// Walks backwards from the first visible data point, filling slots extraPoints-1 down
			// toward 0. first becomes the lowest filled slot, or extraPoints when no neighbour
			// exists.
			int found = this.CollectOutsidePoints(paintMark, attributes, paintMark.m_firstPoint, this.extraPoints, -1);
			int first = this.extraPoints - found;

			for (int i = first - 1; i >= 0; i--)
			{
				this.points[i] = this.points[first];
				if (this.fromPoints != null)
				{
					// Mirrored fill for the reversed lower edge, so that it keeps matching points
					// slot for slot.
					this.fromPoints[this.fromPoints.Length - 1 - i] = this.fromPoints[this.fromPoints.Length - 1 - first];
				}
			}

			// Walks forward from the last visible data point, starting at the last collected slot.
			// For example, with extraPoints 2, a last slot of 10 and one neighbour found, slot 11
			// is filled, last is 11, and every slot after it copies slot 11.
			found = this.CollectOutsidePoints(paintMark, attributes, paintMark.m_lastPoint, end - this.extraPoints - 1, 1);
			int last = end - this.extraPoints + found - 1;

			for (int i = last + 1; i < this.points.Length; i++)
			{
				this.points[i] = this.points[last];
				if (this.fromPoints != null)
				{
					this.fromPoints[this.fromPoints.Length - 1 - i] = this.fromPoints[this.fromPoints.Length - 1 - last];
				}
			}
		}

		/// <summary>
		/// Starting from data index end, steps through the data in the direction of step times the
		/// point sign and converts each visible neighbour to pixels. Hidden values are skipped
		/// without being counted. It stops at the data bounds, at the array end, or after
		/// extraPoints finds, and returns how many points it placed.
		/// </summary>
		private int CollectOutsidePoints(PaintMarkBase paintMark, AttributesBase attributes, int end, int startIndex, int step)
		{
			int num = 0;
			while (num < this.extraPoints)
			{
				// The step is multiplied by the point sign, so the walk follows the data order as
				// plotted.
				end += step * paintMark.m_pointSign;
				if (end < 0 || end >= paintMark.m_scaleInfo.m_pointCount)
				{
					break;
				}

				double num2 = paintMark.m_scaleInfo.m_data.Y[attributes.seriesIndex, end];
				if (DataUnit.IsValueHidden(num2))
				{
					continue;
				}

				// Each accepted point moves one slot further from the collected range in the
				// direction of step.
				startIndex += step;
				if (startIndex >= this.points.Length)
				{
					break;
				}

				double xValue = paintMark.GetXValue(attributes.seriesIndex, end, attributes.axisX, attributes.typeProp);
				this.points[startIndex].X = attributes.axisX.ValueToAbsolute(paintMark.m_scaleInfo, attributes.axisX.Scale, xValue);
				this.points[startIndex].Y = attributes.axisY.ValueToAbsolute(paintMark.m_scaleInfo, attributes.scaleY, num2);

				if (this.fromPoints != null)
				{
					// The lower edge takes its Y from the YFrom data and shares the X of the
					// matching top point, at the mirrored slot.
					this.fromPoints[this.fromPoints.Length - 1 - startIndex].Y = attributes.axisY.ValueToAbsolute(paintMark.m_scaleInfo, attributes.scaleY,
						paintMark.m_scaleInfo.m_data.YFrom[attributes.seriesIndex, end]);
					this.fromPoints[this.fromPoints.Length - 1 - startIndex].X = this.points[startIndex].X;
				}

				num++;
			}

			return num;
		}

		/// <inheritdoc/>
		void IGalleryType.Paint(PaintMarkBase paintMark, AttributesBase[] allAttributes, LogicalItem[][] logicalItems)
		{
			// A lower curve is needed when a series is stacked below this one or explicit
			// from-values exist. This flag decides whether fromPoints is allocated, which in turn
			// makes the area painters outline the lower edge as a curve rather than with straight
			// lines.
			bool flag = paintMark.m_scaleInfo.HasSeriesBelow(allAttributes[0].seriesIndex) || paintMark.m_scaleInfo.m_data.YFrom.HasData;

			bool haveTemplate = true;
			if (paintMark.m_measureOnly) haveTemplate = false;
			else if (this.Template == null) haveTemplate = false;
			else if (String.IsNullOrEmpty(this.template.Template)) haveTemplate = false;

			if (haveTemplate)
			{
				// An area chart that never had an explicit template switches to the area preset.
				// The cached parse is cleared so that DataTemplate rebuilds it from the new
				// preset.
				if (!this.ShouldSerializeTemplate() && allAttributes[0].gallery == Gallery.CurveArea)
				{
					this.Template.Preset = VectorCurveTemplate.CurveAreaDefault;
					this.dataTemplate = null;
				}

				// Can still be null when the template converts to zero; the painters then take
				// their plain drawing branch.
				allAttributes[0].m_template = this.DataTemplate;
			}

			SegmentPainterDelegate SegmentPainter;
			SegmentBreakTestDelegate SegmentBreakTest;

			bool show3D = paintMark.IsFlag(AttributesFlags.Show3D);
			if (!show3D)
			{
				if (allAttributes[0].gallery == Gallery.Curve)
				{
					SegmentPainter = this.PaintCurveSegment;
					// Only the 2D line style splits segments at forced breaks. Both passes use the
					// same test, so segment boundaries, and therefore slot positions, match
					// between collecting and painting.
					SegmentBreakTest = SeriesPainter.BreakOnForce;
				}
				else
				{
					SegmentPainter = this.PaintCurveAreaSegment;
					SegmentBreakTest = SeriesPainter.NeverBreak;
				}
			}
			else
			{
				SegmentBreakTest = SeriesPainter.NeverBreak;
				if (allAttributes[0].gallery == Gallery.Curve)
				{
					SegmentPainter = this.SegmentPaintDelegateGenerator;
				}
				else
				{
					SegmentPainter = this.SegmentPaintDelegateAreaGenerator;
				}
			}

			// Must happen before collection, because the collectors check fromPoints to decide
			// whether to record lower-edge points.
			this.AllocatePoints(paintMark, flag);
			// The first extraPoints slots stay free for the leading neighbours that AddEdgePoints
			// adds.
			this.pointIndex = this.extraPoints;

			// First pass collects the points, second pass paints the segments.

			SegmentPainterDelegate collector;
			if (show3D)
			{
				collector = this.CollectPoints3D;
			}
			else
			{
				collector = this.CollectPoints;
			}

			paintMark.EnumerateSegments(logicalItems[0], allAttributes[0], collector, SegmentBreakTest);

			// After collection, pointIndex is the last written slot, so this end value makes the
			// trailing search start right after it.
			this.AddEdgePoints(paintMark, allAttributes[0], this.pointIndex + this.extraPoints + 1);
			// Reset so that the painters walk the slots from the same starting slot the collectors
			// began at.
			this.pointIndex = this.extraPoints;

			paintMark.EnumerateSegments(logicalItems[0], allAttributes[0], SegmentPainter, SegmentBreakTest);

			this.ClearPoints();
		}

		/// <summary>
		/// Copies a segment's pixel points into points starting at pointIndex. It advances the
		/// cursor by end-start rather than end-start+1, so the next segment starts on this
		/// segment's last slot. For example, items 0..3 at slot 2 fill slots 2-5 and leave the
		/// cursor at 5. A forced break moves one slot further, so that two separated segments do
		/// not share a slot.
		/// </summary>
		private void CollectPoints(PaintMarkBase paintMark, AttributesBase attributes, LogicalItem[] logicalItems, int start, int end)
		{
			if (logicalItems[start].ForceBreak)
			{
				this.pointIndex++;
			}

			for (int index = start, target = this.pointIndex; index <= end; index++, target++)
			{
				this.points[target] = new Point(logicalItems[index].xValuePixel, logicalItems[index].yValuePixel);
			}

			if (this.fromPoints != null)
			{
				// The reversed slot of the current top slot; it moves down while the top index
				// would move up.
				int yFromValuePixel = this.points.Length - this.pointIndex - 1;
				for (int index = start; index <= end; index++)
				{
					this.fromPoints[yFromValuePixel] = new Point(logicalItems[index].xValuePixel, logicalItems[index].yFromValuePixel);
					yFromValuePixel--;
				}
			}

			this.pointIndex += end - start;
		}

		/// <summary>
		/// Same slot layout as CollectPoints, but each point is placed at one depth of the item's
		/// slot and projected to screen coordinates by the 3D engine.
		/// </summary>
		private void CollectPoints3D(PaintMarkBase paintMark, AttributesBase attributes, LogicalItem[] logicalItems, int start, int end)
		{
			if (logicalItems[start].ForceBreak)
			{
				this.pointIndex++;
			}

			int zFrom = logicalItems[start].zPixel;
			int zTo = zFrom + logicalItems[start].slotDepth;

			Point3D visibility;
			// When this visibility test fails, the two depths trade places, so the points are
			// projected on the other face of the slot.
			if (!paintMark.m_engine3D.IsVisible(0, 0, -100, out visibility))
			{
				BorderColors.Swap(ref zFrom, ref zTo);
			}

			for (int index = start, target = this.pointIndex; index <= end; index++, target++)
			{
				Point3D point = new Point3D(logicalItems[index].xValuePixel, logicalItems[index].yValuePixel, zFrom);
				this.points[target] = paintMark.m_engine3D.Project(ref point);
			}

			if (this.fromPoints != null)
			{
				int yFromValuePixel = this.points.Length - this.pointIndex - 1;
				for (int index = start; index <= end; index++)
				{
					Point3D point = new Point3D(logicalItems[index].xValuePixel, logicalItems[index].yFromValuePixel, zFrom);
					this.fromPoints[yFromValuePixel] = paintMark.m_engine3D.Project(ref point);
					yFromValuePixel--;
				}
			}

			this.pointIndex += end - start;
		}

		/// <summary>
		/// Draws one line segment from its slots with the shared tension. With a template, the
		/// spline is wrapped in a path and handed to the template; otherwise it is drawn directly
		/// with the border pen. It advances the cursor exactly as CollectPoints did.
		/// </summary>
		private void PaintCurveSegment(PaintMarkBase paintMark, AttributesBase attributes, LogicalItem[] allLogicalItems, int startIndex, int endIndex)
		{
			if (allLogicalItems[startIndex].ForceBreak)
			{
				this.pointIndex++;
			}

			int width = endIndex - startIndex;

			// Templates are skipped while only measuring, matching the choice made in Paint.
			if (!paintMark.m_measureOnly && attributes.m_template != null)
			{
				GraphicsPath path = new GraphicsPath();
				path.AddCurve(this.points, this.pointIndex, width, this.tension);
				PaintPath(paintMark, attributes, path, allLogicalItems[startIndex]);
				path.Dispose();
			}
			else
			{
				paintMark.m_gx.DrawCurve(paintMark.GetBorderPen(attributes), this.points, this.pointIndex, width, this.tension);
			}

			this.pointIndex += width;
		}

		/// <summary>
		/// Builds a closed area outline: the top spline, then the lower edge. Without fromPoints,
		/// the lower edge is two straight lines down to the end item's from-pixel and back to the
		/// start item's from-pixel; with fromPoints, it is the reversed lower spline.
		/// </summary>
		private void PaintCurveAreaSegment(PaintMarkBase paintMark, AttributesBase attributes, LogicalItem[] allLogicalItems, int startIndex, int endIndex)
		{
			if (allLogicalItems[startIndex].ForceBreak)
			{
				this.pointIndex++;
			}

			int width = endIndex - startIndex;
			GraphicsPath path = new GraphicsPath();
			path.AddCurve(this.points, this.pointIndex, width, this.tension);

			if (this.fromPoints == null)
			{
				path.AddLine(allLogicalItems[endIndex].xValuePixel, allLogicalItems[endIndex].yValuePixel,
					allLogicalItems[endIndex].xValuePixel, allLogicalItems[endIndex].yFromValuePixel);
				path.AddLine(allLogicalItems[endIndex].xValuePixel, allLogicalItems[endIndex].yFromValuePixel,
					allLogicalItems[startIndex].xValuePixel, allLogicalItems[startIndex].yFromValuePixel);
			}
			else
			{
				// The reversed slots for this segment run from Length-pointIndex-1-width up to
				// Length-pointIndex-1. Reading width segments forward therefore traces the lower
				// edge from end to start.
				path.AddCurve(this.fromPoints, this.fromPoints.Length - this.pointIndex - 1 - width, width, this.tension);
			}

			// The template receives three geometries: the whole outline, the top curve alone and
			// the lower edge alone.
			if (!paintMark.m_measureOnly && attributes.m_template != null)
			{
				GraphicsPath path1 = new GraphicsPath();
				path1.AddCurve(this.points, this.pointIndex, width, this.tension);
				GraphicsPath path2 = new GraphicsPath();

				if (this.fromPoints == null)
				{
					path2.AddLine(allLogicalItems[endIndex].xValuePixel, allLogicalItems[endIndex].yValuePixel,
						allLogicalItems[endIndex].xValuePixel, allLogicalItems[endIndex].yFromValuePixel);
					path2.AddLine(allLogicalItems[endIndex].xValuePixel, allLogicalItems[endIndex].yFromValuePixel,
						allLogicalItems[startIndex].xValuePixel, allLogicalItems[startIndex].yFromValuePixel);
				}
				else
				{
					path2.AddCurve(this.fromPoints, this.fromPoints.Length - this.pointIndex - 1 - width, width, this.tension);
				}

				PaintTemplateLayers(paintMark, attributes, path, path1, path2, allLogicalItems[startIndex]);
			}
			else
			{
				// The plain branch fills the outline and then draws the border separately through
				// Area.PaintBorder.
				Pen pen = paintMark.GetBorderPen(attributes);
				paintMark.m_gx.PaintPath(paintMark.GetFillBrush(attributes), pen, path);
				Area.PaintBorder(paintMark, attributes, allLogicalItems, startIndex, endIndex, pen);
			}

			path.Dispose();
			this.pointIndex += width;
		}

		/// <summary>
		/// 3D line painter: selects the series colour in the 3D engine, then draws a shaded ribbon
		/// with no fixed brush, so that each face is lit by its orientation.
		/// </summary>
		private void SegmentPaintDelegateGenerator(PaintMarkBase paintMark, AttributesBase attributes, LogicalItem[] allLogicalItems, int startIndex, int endIndex)
		{
			paintMark.m_engine3D.SelectColor(paintMark.m_gx, paintMark.GetFillBrush(attributes), attributes.color, attributes.borderEffect);
			this.PaintCurveRibbon(paintMark, allLogicalItems, startIndex, endIndex, null, paintMark.GetBorderPen(attributes));
			this.pointIndex += endIndex - startIndex;
		}

		/// <summary>
		/// Applies the forced-break step before drawing, the same step CollectPoints3D took for
		/// this segment.
		/// </summary>
		private void PaintCurveRibbon(PaintMarkBase paintMark, LogicalItem[] allLogicalItems, int startIndex, int endIndex, Brush fillBrush, Pen pen)
		{
			if (allLogicalItems[startIndex].ForceBreak)
			{
				this.pointIndex++;
			}

			this.PaintRibbon(paintMark, allLogicalItems, startIndex, endIndex, fillBrush, pen, this.pointIndex, this.points, false);
		}

		/// <summary>
		/// Extrudes a spline along the depth axis as a strip of polygons. The curve is flattened
		/// into a polyline and cut into runs where Y keeps moving the same way. Each run becomes a
		/// quad strip: the run's points, then the same points shifted by the projected depth offset
		/// in reverse order. With fillBrush null, each run is painted with the light or dark shadow
		/// brush according to which way its plane faces.
		/// </summary>
		private void PaintRibbon(PaintMarkBase paintMark, LogicalItem[] logicalItems, int start, int end, Brush fillBrush, Pen pen, int offset, Point[] curvePoints, bool isBottom)
		{
			int zFrom = logicalItems[start].zPixel;
			int zTo = zFrom + logicalItems[start].slotDepth;

			Point3D visibility;
			if (!paintMark.m_engine3D.IsVisible(0, 0, -100, out visibility))
			{
				BorderColors.Swap(ref zFrom, ref zTo);
			}

			// Projecting two points that differ only in depth gives the screen offset (dx, dy)
			// that one unit of slot depth produces.
			Point3D front = new Point3D(0, 0, zTo);
			Point3D back = new Point3D(0, 0, zFrom);
			Point frontPoint = paintMark.m_engine3D.Project(ref front);
			Point backPoint = paintMark.m_engine3D.Project(ref back);
			int dx = frontPoint.X - backPoint.X;
			int dy = frontPoint.Y - backPoint.Y;

			GraphicsPath path = new GraphicsPath();
			path.AddCurve(curvePoints, offset, end - start, this.tension);
			path.Flatten();
			PointF[] pathPoints = path.PathPoints;
			// Splitting at changes in Y direction lets each face be shaded on its own, since a
			// rising part and a falling part of the curve face different ways.
			IEnumerable<int> breaks = GetMonotonicBreaks(pathPoints);

			Brush lightBrush = null;
			Brush darkBrush = null;
			Pen lightPen = null;
			Pen darkPen = null;
			if (fillBrush == null)
			{
				paintMark.m_engine3D.GetShadowGDIObjects(out lightBrush, out darkBrush, out lightPen, out darkPen);
			}

			int first = 0;
			foreach (int last in breaks)
			{
				// Consecutive runs share their boundary point, because first is set to the
				// previous last.
				int count = last - first + 1;
				PointF[] polygon = new PointF[count * 2];

				for (int i = 0; i < count; i++)
				{
					polygon[i] = pathPoints[i + first];
				}

				for (int i = count - 1; i >= 0; i--)
				{
					polygon[count + count - 1 - i] = new PointF(pathPoints[i + first].X + dx, pathPoints[i + first].Y + dy);
				}

				if (fillBrush != null)
				{
					paintMark.m_gx.PaintPolygon(fillBrush, pen, polygon);
				}
				else
				{
					// Three corners span the face: the run's first and last points at the front
					// depth and the last point at the back depth. The sign of the visibility z
					// chooses the dark or light brush.
					Point3D[] plane = new Point3D[3];
					plane[0] = new Point3D((int)polygon[0].X, (int)polygon[0].Y, zTo);
					plane[1] = new Point3D((int)polygon[count - 1].X, (int)polygon[count - 1].Y, zTo);
					plane[2] = new Point3D((int)polygon[count - 1].X, (int)polygon[count - 1].Y, zFrom);
					paintMark.m_engine3D.IsPlaneVisible(plane, out visibility);

					if (visibility.z >= 0)
					{
						paintMark.m_gx.PaintPolygon(darkBrush, pen, polygon);
					}
					else
					{
						paintMark.m_gx.PaintPolygon(lightBrush, pen, polygon);
					}
				}

				first = last;
			}
		}

		/// <summary>
		/// Returns the polyline indices where the direction of Y changes, plus the final index. The
		/// path needs at least two points. For example, Y values 5,3,1,4,6 give [2,4], so the runs
		/// are 0..2 and 2..4. A flat step counts as its own direction and therefore also causes a
		/// break.
		/// </summary>
		private static IEnumerable<int> GetMonotonicBreaks(PointF[] path)
		{
			List<int> list = new List<int>();
			// Seeded from the first step, so the first loop iteration never adds a break at index
			// 0.
			int num2 = (path[0].Y > path[1].Y) ? 1 : ((path[0].Y == path[1].Y) ? 0 : -1);
			int num3 = 1;
			while (num3 < path.Length)
			{
				int num4;
				if (path[num3 - 1].Y > path[num3].Y)
				{
					num4 = 1;
				}
				else if (path[num3 - 1].Y == path[num3].Y)
				{
					num4 = 0;
				}
				else
				{
					num4 = -1;
				}

				if (num4 != num2)
				{
					list.Add(num3 - 1);
				}
				num2 = num4;
				num3++;
			}
			// Always closes the last run at the final point.
			list.Add(path.Length - 1);
			return list;
		}

		/// <summary>
		/// 3D area painter: draws the top ribbon unless a series is stacked above, the bottom
		/// unless one is stacked below, then the sides, and finally the front face outline at
		/// zFrom. pointIndex is saved and restored around each ribbon, because the ribbons apply
		/// the forced-break step themselves and the front face must start from the original slot.
		/// </summary>
		private void SegmentPaintDelegateAreaGenerator(PaintMarkBase paintMark, AttributesBase attributes, LogicalItem[] logicalItems, int start, int end)
		{
			Pen pen2 = paintMark.GetBorderPen(attributes);
			Brush fillBrush = paintMark.GetFillBrush(attributes);
			paintMark.m_engine3D.SelectColor(paintMark.m_gx, fillBrush, attributes.color, attributes.borderEffect);

			int zFrom;
			int zTo;
			Area.GetDepthRange(paintMark.m_engine3D, ref logicalItems[start], out zFrom, out zTo);

			int oldIndex = this.pointIndex;

			if (!paintMark.m_scaleInfo.HasSeriesAbove(attributes.seriesIndex))
			{
				this.PaintTopRibbon(paintMark, attributes, logicalItems, start, end);
				this.pointIndex = oldIndex;
			}

			if (!paintMark.m_scaleInfo.HasSeriesBelow(attributes.seriesIndex))
			{
				this.pointIndex = oldIndex;
				this.PaintBottomRibbon(paintMark, attributes, logicalItems, start, end);
				this.pointIndex = oldIndex;
			}

			// The sides use the first and last items' value and from-pixels of this segment.
			Area.PaintSides(paintMark, logicalItems, start, end, logicalItems[start].xValuePixel, logicalItems[start].yValuePixel,
				logicalItems[start].yFromValuePixel, logicalItems[end].xValuePixel, logicalItems[end].yValuePixel,
				logicalItems[end].yFromValuePixel);

			if (logicalItems[start].ForceBreak)
			{
				this.pointIndex++;
			}

			int width = end - start;
			GraphicsPath path = new GraphicsPath();
			path.AddCurve(this.points, this.pointIndex, width, this.tension);

			// Without a lower curve, the front face closes along the straight baseline. The
			// baseline is projected at zFrom, the same depth used for this face's border.
			if (this.fromPoints == null)
			{
				Point3D src = new Point3D(logicalItems[end].xValuePixel, logicalItems[end].yFromValuePixel, zFrom);
				Point3D point5 = new Point3D(logicalItems[start].xValuePixel, logicalItems[start].yFromValuePixel, zFrom);
				Point point6 = paintMark.m_engine3D.Project(ref src);

				path.AddLine(this.points[this.pointIndex + width], point6);
				path.AddLine(point6, paintMark.m_engine3D.Project(ref point5));
			}
			else
			{
				path.AddCurve(this.fromPoints, this.fromPoints.Length - this.pointIndex - 1 - width, width, this.tension);
			}

			paintMark.m_gx.PaintPath(fillBrush, pen2, path);
			path.Dispose();
			Area.PaintBorder(paintMark, attributes, logicalItems, start, end, pen2, zFrom);
			this.pointIndex += width;
		}

		/// <summary>
		/// Draws the top ribbon with the first brush and first pen from the engine's shadow
		/// objects.
		/// </summary>
		private void PaintTopRibbon(PaintMarkBase paintMark, AttributesBase attributes, LogicalItem[] allLogicalItems, int startIndex, int endIndex)
		{
			Brush brush;
			Brush brush2;
			Pen pen;
			Pen pen2;
			paintMark.m_engine3D.GetShadowGDIObjects(out brush, out brush2, out pen, out pen2);
			this.PaintCurveRibbon(paintMark, allLogicalItems, startIndex, endIndex, brush, pen);
		}

		/// <summary>
		/// Without a lower curve, the bottom is flat and is left to Area.PaintBottom. Otherwise a
		/// ribbon follows the reversed lower spline, starting at this segment's mirrored offset.
		/// </summary>
		private void PaintBottomRibbon(PaintMarkBase paintMark, AttributesBase attributes, LogicalItem[] logicalItems, int start, int end)
		{
			if (logicalItems[start].ForceBreak)
			{
				this.pointIndex++;
			}

			if (this.fromPoints == null)
			{
				Area.PaintBottom(paintMark, attributes, logicalItems, start, end, logicalItems[start].xValuePixel, logicalItems[end].xValuePixel);
				return;
			}

			Brush brush3;
			Brush brush4;
			Pen pen3;
			Pen pen4;
			paintMark.m_engine3D.GetShadowGDIObjects(out brush3, out brush4, out pen3, out pen4);
			int num = end - start;
			this.PaintRibbon(paintMark, logicalItems, start, end, brush3, pen3, (this.fromPoints.Length - this.pointIndex) - 1 - num, this.fromPoints, true);
		}

		internal static void PaintPath(PaintMarkBase paintMark, AttributesBase attributes, GraphicsPath outerPath, LogicalItem logicalItem)
		{
			PaintTemplateLayers(paintMark, attributes, outerPath, null, null, logicalItem);
		}

		/// <summary>
		/// Binds the geometry bindings by name, both short and long forms: whole outline, top edge
		/// and bottom edge. All other bindings go to ResourceKeys.BindTemplate. The template is
		/// then painted, and the outer path is disposed here.
		/// </summary>
		internal static void PaintTemplateLayers(PaintMarkBase paintMark, AttributesBase attributes, GraphicsPath outerPath, GraphicsPath path2, GraphicsPath innerPath, LogicalItem logicalItem)
		{
			RectangleF relativeAperture = RectangleF.Empty;
			var template = attributes.m_template;
			// A geometry argument left null, as PaintPath does for the top and bottom, sets its
			// binding to null.
			foreach(Binding binding in template.Bindings)
			{
				switch (binding.Name)
				{
					case "G":
					case "Geometry":
						binding.Value = outerPath;
						break;

					case "GT":
					case "GeometryTop":
						binding.Value = path2;
						break;

					case "GB":
					case "GeometryBottom":
						binding.Value = innerPath;
						break;

					default:
						ResourceKeys.BindTemplate(template, binding, paintMark, attributes, logicalItem);
						break;
				}
			}
			PaintTemplate(paintMark, template, relativeAperture);
			outerPath.Dispose();
		}

		internal static void PaintTemplate(PaintMarkBase paintMark, DataTemplate template, RectangleF relativeAperture)
		{
			float alpha = 1f;
			// Dimmed highlight state paints the template at quarter opacity; otherwise it is fully
			// opaque.
			if (paintMark.m_highlightState == HighlightState.Dimmed) { alpha = 0.25f; }
			template.Paint(paintMark.m_gx, relativeAperture, alpha, DataTemplatePaintFlags.Standard);
		}

		/// <summary>
		/// Property-manager slots: FirstIndex is Tension and SecondIndex is Template, in the same
		/// order as propertyNames.
		/// </summary>
		private static class CurveConstants
		{
			public const int FirstIndex = 0;
			public const int SecondIndex = 1;
		}
		#endregion
	}
}
