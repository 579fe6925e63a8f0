/*
 * Draws one data series as a stack of pyramid, cone or funnel slices, one slice per point, and
 * saves and restores the gallery's settings. Each setting lives in a field and is also recorded in
 * a PropertyManager under its PropertyIndex slot, which tracks whether it was set. Save and Load
 * walk those slots in the same order. Paint turns the running sum of the values into slice heights
 * and draws each slice through the 3D engine, a funnel stem or the vector template in PaintSides.
 * Point labels are queued during the slice loop and painted only after every slice is drawn.
 */
namespace ChartFX.WinForms.Galleries
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.ComponentModel.Design.Serialization;
	using System.Drawing;
	using System.IO;
	using System.Collections.Generic;
	using ChartFX.WinForms;
	using ChartFX.WinForms.Internal;
	using SysaVo.WinForms.Internal;
	using SysaVo.WinForms.Internal.Vector;
	using static SysaVo.WinForms.Internal.Vector.ResourceDictionary;

	/// <summary>
	/// Class wrapping all properties for simple pyramid gallery.
	/// </summary>
	[DesignerSerializer("ChartFX.Designer.GalleryObjSerializer,ChartFX.Designer.8, Version=8.0.5128.33636, Culture=neutral, PublicKeyToken=a1878e2052c08dce", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	public sealed class Pyramid : IPropertyManagerContainer, IGalleryType, IRequiresAmbient, IPersistable, IGalleryDefaults
	{
        // changing the order here will break sourcecode compatibility, do not change
        private static readonly string[] PropertyNames = new string[] 
        {
            "Faces",
            "Shadow2D",
            "Separation",
            "DistributeHeight",
            "Style", 
            "Template",
        };
        /// <summary>
        /// Each constant is the position of the matching name in PropertyNames, so PropertyManager
        /// slots and persisted names stay aligned; for example, Template2 = 5 selects "Template".
        /// </summary>
        private static class PropertyIndex
        {
            public const int Faces2 = 0;
            public const int Shadow2D2 = 1;
            public const int Separation2 = 2;
            public const int DistributeHeight2 = 3;
            public const int Style2 = 4;
            public const int Template2 = 5;
        };
        /// <summary>
        /// Exposes the template as the only nested property container, under slot Template2. Its
        /// own state is then saved, restored and dirty-tracked together with this object's state.
        /// </summary>
        private PropertyManager.ContainerCollection NestedObjects()
        {
            PropertyManager.ContainerCollection collection = new PropertyManager.ContainerCollection(1);
            collection.Add((IPropertyManagerContainer)m_template, PropertyIndex.Template2);
            return collection;
        }
		/// <summary>
		/// Writes this object's property state at pos, then lets the nested template write its
		/// state starting at pos + 1. Both flags start false before the nested collection updates
		/// them.
		/// </summary>
		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter bw, int pos, int stateStart, bool bDelta, out bool bHasProps, out bool bAllDefault)
		{
            PropertyManager.SaveState(bw, pos, stateStart);
			bHasProps = bAllDefault = false;

            this.NestedObjects().ResolveNestedProperties(ref PropertyManager, bw, pos + 1, 0, bDelta, ref bHasProps, ref bAllDefault);
		}
		/// <summary>
		/// Mirror of ResolveNestedProperties: this object's state is read at pos and the template's
		/// at pos + 1. It must be kept in step with the writer.
		/// </summary>
		void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader br, int pos, int stateStart, bool bDelta)
		{
			PropertyManager.RestoreFromState(br, pos, stateStart);
            this.NestedObjects().RestorePropertyManagers(ref PropertyManager, br, pos + 1, 0, bDelta);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
            this.NestedObjects().ResetDirty(ref PropertyManager);
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
            this.NestedObjects().MakeSetDirty(ref PropertyManager);
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			Save(writer);
		}

		/// <summary>
		/// Writes only the properties the manager reports as serializable for this writer. Style is
		/// written as an enum and Template as a nested object.
		/// </summary>
		private void Save(IPersistWriter writer)
		{
			PropertyManager.Save(writer);
			if (PropertyManager.ShouldSerialize(writer, PropertyIndex.Faces2))
				writer.Write("Faces", nFaces);
			if (PropertyManager.ShouldSerialize(writer, PropertyIndex.Shadow2D2))
				writer.Write("Shadow2D", shadow2D);
			if (PropertyManager.ShouldSerialize(writer, PropertyIndex.Separation2))
				writer.Write("Separation", nSeparation);
			if (PropertyManager.ShouldSerialize(writer, PropertyIndex.DistributeHeight2))
				writer.Write("DistributeHeight", distributeHeight);
			if (PropertyManager.ShouldSerialize(writer, PropertyIndex.Style2))
				writer.WriteEnum("Style", (ulong)pyramidStyle, typeof(PyramidStyle));
			if (PropertyManager.ShouldSerialize(writer, PropertyIndex.Template2))
				writer.WriteObject("Template", m_template, typeof(VectorPyramidValue));
		}

		void IPersistable.Load(IPersistReader reader)
		{
			Load(reader);
		}

		/// <summary>
		/// Reads each property into a temporary and stores it through PropertyManager.Set only when
		/// the reader reports it was present. When the reader does not ask to keep old values, an
		/// absent property is reset to its default. `used` is cleared before each property so that
		/// one property's result cannot leak into the next.
		/// </summary>
		private void Load(IPersistReader reader)
		{
			PropertyManager.Load(reader);
			// resetMissing is true unless the reader's style includes KeepOldValues.
			bool resetMissing = (reader.Style & SysaVo.WinForms.Internal.PersistableStyle.KeepOldValues) == 0;
			bool used = false;

			if (PropertyManager.ShouldSerialize(reader, PropertyIndex.Faces2))
			{
				int temp = 0;
				used = reader.Read("Faces", ref temp);
				if (used)
					nFaces = PropertyManager.Set(temp, PropertyIndex.Faces2);
			}
			if (resetMissing && !used)
				this.ResetFaces();

			used = false;
			if (PropertyManager.ShouldSerialize(reader, PropertyIndex.Shadow2D2))
			{
				bool bTemp = false;
				used = reader.Read("Shadow2D", ref bTemp);
				if (used)
					shadow2D = PropertyManager.Set(bTemp, PropertyIndex.Shadow2D2);
			}
			if (resetMissing && !used)
				ResetShadow2D();

			used = false;
			if (PropertyManager.ShouldSerialize(reader, PropertyIndex.Separation2))
			{
				int iTemp = 0;
				used = reader.Read("Separation", ref iTemp);
				if (used)
					nSeparation = PropertyManager.Set(iTemp, PropertyIndex.Separation2);
			}
			if (resetMissing && !used)
				ResetSeparation();

			used = false;
			if (PropertyManager.ShouldSerialize(reader, PropertyIndex.DistributeHeight2))
			{
				bool bTemp = false;
				used = reader.Read("DistributeHeight", ref bTemp);
				if (used)
					distributeHeight = PropertyManager.Set(bTemp, PropertyIndex.DistributeHeight2);
			}
			if (resetMissing && !used)
				ResetDistributeHeight();

			used = false;
			if (PropertyManager.ShouldSerialize(reader, PropertyIndex.Style2))
			{
				PyramidStyle pTemp = (PyramidStyle)reader.ReadEnum("Style", typeof(PyramidStyle), out used);
				if (used)
					pyramidStyle = PropertyManager.Set(pTemp, PropertyIndex.Style2);
			}
			if (resetMissing && !used)
				ResetStyle();

			used = false;
			if (PropertyManager.ShouldSerialize(reader, PropertyIndex.Template2))
			{
				VectorPyramidValue temp2 = (VectorPyramidValue)reader.ReadObject("Template", m_template, typeof(VectorPyramidValue), out used);
				if (used)
				{
					m_template = PropertyManager.Set(temp2, PropertyIndex.Template2);
				}
			}
			// A missing template falls back to VectorPyramidTemplate.Default through the manager
			// directly, so no repaint is requested here, unlike the other Reset calls.
			if (resetMissing && !used)
			{
				m_template = PropertyManager.Reset(PropertyIndex.Template2, (VectorPyramidValue)VectorPyramidTemplate.Default);
			}
			// Clears the cached parsed template so DataTemplate rebuilds it from whatever template
			// was just loaded.
			m_dataTemplate = null;
		}

        #region Miscellaneous support functions for propertygrid

        /// <include file='PropertyGrid.doc' path='doc/class[@name="PropertyGridHack"]/method[@name="Faces.ShouldSerialize"]/*' />
        private bool ShouldSerializeFaces()
        {
            // True only after the value was explicitly set, either by the property setter or by
            // Load.
            return PropertyManager.IsSet(PropertyIndex.Faces2);
         }

        /// <include file='PropertyGrid.doc' path='doc/class[@name="PropertyGridHack"]/method[@name="Faces.Reset"]/*' />
        [EditorBrowsable(EditorBrowsableState.Never), HiddenAPI]
        public void ResetFaces()
        {
            // Restores the default of 4 faces and clears the set mark, then asks for a repaint.
            nFaces = PropertyManager.Reset(PropertyIndex.Faces2, 4);
            DoChanged();
        }

        /// <include file='PropertyGrid.doc' path='doc/class[@name="PropertyGridHack"]/method[@name="Shadow2D.ShouldSerialize"]/*' />
        private bool ShouldSerializeShadow2D()
        {
            return PropertyManager.IsSet(PropertyIndex.Shadow2D2);
        }

        /// <include file='PropertyGrid.doc' path='doc/class[@name="PropertyGridHack"]/method[@name="Shadow2D.Reset"]/*' />
        [EditorBrowsable(EditorBrowsableState.Never), HiddenAPI]
        public void ResetShadow2D()
        {
            shadow2D = PropertyManager.Reset(PropertyIndex.Shadow2D2, false);
            DoChanged();
        }

        /// <include file='PropertyGrid.doc' path='doc/class[@name="PropertyGridHack"]/method[@name="Separation.ShouldSerialize"]/*' />
        private bool ShouldSerializeSeparation()
        {
            return PropertyManager.IsSet(PropertyIndex.Separation2);
        }

        /// <include file='PropertyGrid.doc' path='doc/class[@name="PropertyGridHack"]/method[@name="Separation.Reset"]/*' />
        [EditorBrowsable(EditorBrowsableState.Never), HiddenAPI]
        public void ResetSeparation()
        {
            // The default separation is 5 and matches the constructor and DefaultValue.
            nSeparation = PropertyManager.Reset(PropertyIndex.Separation2, 5);
            DoChanged();
        }

        /// <include file='PropertyGrid.doc' path='doc/class[@name="PropertyGridHack"]/method[@name="DistributeHeight.ShouldSerialize"]/*' />
        private bool ShouldSerializeDistributeHeight()
        {
            return PropertyManager.IsSet(PropertyIndex.DistributeHeight2);
        }

        /// <include file='PropertyGrid.doc' path='doc/class[@name="PropertyGridHack"]/method[@name="DistributeHeight.Reset"]/*' />
        [EditorBrowsable(EditorBrowsableState.Never), HiddenAPI]
        public void ResetDistributeHeight()
        {
            // The default is true, which sizes slices by cumulative share of the height rather
            // than by area.
            distributeHeight = PropertyManager.Reset(PropertyIndex.DistributeHeight2, true);
            DoChanged();
        }

		/// <include file='PropertyGrid.doc' path='doc/class[@name="PropertyGridHack"]/method[@name="Style.ShouldSerialize"]/*' />
		private bool ShouldSerializeStyle()
		{
			return PropertyManager.IsSet(PropertyIndex.Style2);
		}

		/// <include file='PropertyGrid.doc' path='doc/class[@name="PropertyGridHack"]/method[@name="Style.Reset"]/*' />
		[EditorBrowsable(EditorBrowsableState.Never), HiddenAPI]
		public void ResetStyle()
		{
			pyramidStyle = PropertyManager.Reset(PropertyIndex.Style2, PyramidStyle.UprightPyramid);
			DoChanged();
		}
		#endregion

		/// <summary>
		/// Holds the set or default state of the six properties named in PropertyNames. No other
		/// indexes are registered.
		/// </summary>
		private PropertyManager PropertyManager = new PropertyManager(PropertyNames, new int[0]);

		/// <summary>
		/// Has the same value as PropertyIndex.Template2.
		/// </summary>
		internal const int TemplateIndex = 5;
		private const int DefaultFaces = 4;

		private IAmbient Ambient;
		private int nFaces;
		private bool shadow2D;
		private int nSeparation;
		/// <summary>
		/// A funnel's stem height as a fraction of the plot height; with a height of 200, the stem
		/// is 40 pixels tall.
		/// </summary>
		private const double ExpandAmount = 0.2;
		private double funnelStemRatio;
		/// <summary>
		/// Defaults mirror the Reset methods: 4 faces, separation 5, UprightPyramid,
		/// distributeHeight true, and shadow2D left false.
		/// </summary>
		private PyramidStyle pyramidStyle = PyramidStyle.UprightPyramid;
        private bool distributeHeight = true;
        VectorPyramidValue m_template;
        DataTemplate m_dataTemplate;

        public Pyramid()
        {
            m_template = (VectorPyramidValue)VectorPyramidTemplate.Default;

			nFaces = 4;
			nSeparation = 5;
			funnelStemRatio = ExpandAmount;
			this.pyramidStyle = PyramidStyle.UprightPyramid;
			this.distributeHeight = true;
		}

        /// <summary>
        /// Returns null when there is no template, when it is the default template, or when its
        /// text is empty. Otherwise it parses the text once and caches it until the Template setter
        /// or Load clears m_dataTemplate.
        /// </summary>
        private DataTemplate DataTemplate
        {
            get
            {
                {
                    if (m_template != null)
                    {
                        if ((VectorPyramidTemplate)m_template != VectorPyramidTemplate.Default)
                        {
                            if (!string.IsNullOrEmpty(m_template.Template))
                            {
                                if (m_dataTemplate == null)
                                {
                                    m_dataTemplate = new DataTemplate(m_template.Template, new ResourceKeyParser(ResourceKeys.BindTemplate));
                                }
                                return m_dataTemplate;
                            }
                        }
                    }
                }

                return null;
            }
        }
        /// <summary>
        /// Supplies default attribute values from the custom template when one is in use. Otherwise
        /// it returns null.
        /// </summary>
        object IGalleryDefaults.GetAttribute(AttributeCode code)
        {
            if (this.DataTemplate != null)
            {
                return this.DataTemplate.GetDefaultValue(code);
            }

            return null;
        }
        IEnumerator IGalleryDefaults.GetAttributeKeys()
        {
            if (this.DataTemplate != null)
            {
                return this.DataTemplate.GetDefaultValueKeys();
            }

            return null;
        }

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			Ambient = ambient;
		}

		/// <summary>
		/// The gallery always draws exactly one series, whatever the data size.
		/// </summary>
		int IGalleryType.GetNumSeries(int nData)
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int nSeries)
		{
			// Declares one accumulated, percentage-based series with no clustering and no
			// auto-detection.
			return GalleryProp.OneSeries | GalleryProp.NoDetect | GalleryProp.Percentage | GalleryProp.NoCluster | GalleryProp.AcumSeries;
		}

		object IGalleryType.GetAttr(int nSeries, GalleryAttribute attr, object attrData, PaintMarkBase marker)
		{
			switch (attr)
			{
				case GalleryAttribute.Highlight:
					// Highlighting reuses the pie gallery's behaviour; every other attribute
					// returns null.
					return Gallery.Pie;
			}
			return null;
		}

		/// <summary>
		/// Paint walks the points once. Each value's running total decides where its slice ends,
		/// and the slice is drawn with a style-specific primitive. In hit-testing mode the same
		/// walk stops at the first slice that reports a hit.
		/// </summary>
		void IGalleryType.Paint(PaintMarkBase pa, AttributesBase[] pAttrs, LogicalItem[][] pLogItems)
		{
			int height, width, percentualSeparation, points;
			pa.InitPercentageLabel(pAttrs[0], out PercLabelInfo pli);
			int nSeries = pAttrs[0].seriesIndex;
			IData pData = pa.m_scaleInfo.m_data;
			points = pData.Points;
			double dTotal, dMin, dMax;
			// dTotal is the series total that each cumulative sum is divided by to get a fraction
			// of the full shape.
			dTotal = pData.GetSeriesTotal(nSeries, out dMin, out dMax);
            Rectangle plotAreaBounds = pa.m_plotAreaBounds;
            // Removes the 3D projection margin from the right and the top before any geometry is
            // computed. Painting is abandoned when no height remains.
            plotAreaBounds.Width -= pa.m_scaleInfo.m_3DProyectionWaste;
            plotAreaBounds.Y += pa.m_scaleInfo.m_3DProyectionWaste;
            plotAreaBounds.Height -= pa.m_scaleInfo.m_3DProyectionWaste;
			if (plotAreaBounds.Height <= 0)
			{
				return;
			}

			height = plotAreaBounds.Height;
			width = plotAreaBounds.Width;
			percentualSeparation = nSeparation;

			int total = points;
			// Height left after the gaps between points. For example, with height 200, separation
			// 5 and 4 points, this is 200 − 15 = 185.
			int nTotalSeparation = height - percentualSeparation * (total - 1);
			if (nTotalSeparation <= 0)
			{
				// When the gaps would use up the whole height, the separation is shrunk. For
				// example, with height 200 and 100 points, 200 − 5·99 is negative, so the
				// separation becomes (200 − 99)/99 = 1 and the remaining height is 200 − 99 = 101.
				percentualSeparation = (height - (total - 1)) / (total - 1);
				nTotalSeparation = height - percentualSeparation * (points - 1);
			}

			SysaVo.WinForms.Internal.IGraphicsEx gx = pa.m_gx;

            // R is the area of a triangle with the plot's width and height. r is its
            // height-to-width ratio. Both are used for the area-proportional layout.
            double R = (double)height * plotAreaBounds.Width / 2;
            double r = (double)height / width;
            // Slices get top and bottom faces whenever a gap separates them. In 2D, shadows are
            // also turned off.
            Face faces = (Face)((int)Face.CurveInterpolationInvisible | (int)pAttrs[0].borderEffect);
            if (!pa.IsFlag(AttributesFlags.Show3D))
                faces |= Face.NoShadows;
            if (percentualSeparation != 0)
                faces |= Face.Top | Face.Bottom;

            bool inverted = IsInverted;
            int apexHeight, step, apexY, baseY;
            // Upright shapes grow downward from the apex at the top (step +1). Inverted shapes and
            // funnels put the apex at the bottom and grow upward (step −1), with apexHeight
            // negated to match.
            if (!inverted)
            {
                apexHeight = height;
                step = 1;
                apexY = plotAreaBounds.Y;
                baseY = plotAreaBounds.Bottom;
            }
            else
            {
                apexHeight = -height;
                step = -1;
                apexY = plotAreaBounds.Bottom;
                baseY = plotAreaBounds.Y;
            }

            // The corners start one separation outside the shape. The first forward iteration then
            // sets pt1.y = pt2.y + step·sep to land exactly on apexY, and the first reverse
            // iteration lands pt2.y on baseY in the same way.
            Point3D pt1 = new Point3D(), pt2 = new Point3D();
            pt1.x = plotAreaBounds.Left;
            pt1.y = baseY + step * percentualSeparation;
            pt1.z = 0;
            pt2.x = plotAreaBounds.Right;
            pt2.y = apexY - step * percentualSeparation;
            pt2.z = pa.m_scaleInfo.m_zMax;

            // points are walked in the order that keeps the hidden segments behind
            int direction, index;
            // The order depends on whether the shape is inverted and whether the X rotation
            // exceeds 90°. Hit testing walks the opposite order to painting, so the break on the
            // first hit stops at the slice that painting draws last.
            bool reverseOrder = (inverted == (pa.m_engine3D.AngleX > 90)) != pa.m_hitTesting;
            if (reverseOrder)
            {
                direction = -1;
                index = points - 1;
            }
            else
            {
                direction = 1;
                index = 0;
            }

            // The configured face count only applies in 3D; 2D always uses 4 faces.
            int nFaces3D = pa.IsFlag(AttributesFlags.Show3D) ? nFaces : DefaultFaces;
            // A funnel is drawn round only when it has a 2D shadow or is shown in 3D; otherwise it
            // uses flat pyramid pieces.
            bool isCone = pyramidStyle == PyramidStyle.UprightCone || pyramidStyle == PyramidStyle.InvertedCone
                || (pyramidStyle == PyramidStyle.Funnel && (shadow2D || pa.IsFlag(AttributesFlags.Show3D)));
            int centerX = (plotAreaBounds.Right + plotAreaBounds.Left) / 2;
            double endsum = 0;
            var percentageLabelOrders = new List<PaintCallback>();

            // The stem keeps the whole shape's proportions. For example, with height 200 and width
            // 100, r = 2, so the stem is 40 tall, 20 wide, and 40/200 of zMax deep.
            int stemHeight = pyramidStyle == PyramidStyle.Funnel ? (int)(funnelStemRatio * height) : 0;
            int stemWidth = (int)(stemHeight / r);
            int stemDepth = stemHeight * pa.m_scaleInfo.m_zMax / height;
            // int.MaxValue marks that no slice has been drawn yet.
            int previousHeight = int.MaxValue;
            Point3D stem1 = new Point3D(), stem2 = new Point3D();
            // The stem box is widened by one unit on each side in x and z.
            stem1.x = centerX - stemWidth / 2 - 1;
            stem1.z = (pa.m_scaleInfo.m_zMax - stemDepth) / 2 - 1;
            stem2.x = centerX + stemWidth / 2 + 1;
            stem2.z = (pa.m_scaleInfo.m_zMax + stemDepth) / 2 + 1;

            for (int i = 0; i < points; i++, index += direction)
            {
                // Hidden values produce no slice. Negative values count by their magnitude, and
                // endsum accumulates in walking order.
                double v = pData.Y[nSeries, index];
                if (DataUnit.IsValueHidden(v))
                    continue;
                v = Math.Abs(v);
                endsum += v;

                int segmentHeight;
                if (direction >= 0)
                {
                    if (distributeHeight)
                        segmentHeight = (int)(endsum / dTotal * nTotalSeparation) + percentualSeparation * index;
                    else
                    {
                        // Makes the area above the slice's end proportional to the cumulative
                        // fraction. Solving triangle area = h²/(2r) gives h = √(2·area·r), so a
                        // full sum yields the full height and a quarter yields half of it.
                        double area = endsum * R / dTotal;
                        segmentHeight = (int)Math.Sqrt(Math.Abs(2 * area * r));
                    }
                    pt1.y = pt2.y + step * percentualSeparation;
                    pt2.y = apexY + step * segmentHeight;
                }
                else
                {
                    if (distributeHeight)
                        segmentHeight = height - ((int)(endsum / dTotal * nTotalSeparation) + percentualSeparation * (points - index - 1));
                    else
                    {
                        // The area remaining above this slice when walking backwards, measured
                        // from the apex.
                        double area = R - endsum / dTotal * R;
                        segmentHeight = (int)Math.Sqrt(Math.Abs(2 * area * r));
                    }
                    // Moving backwards, the previous slice's near edge less one gap becomes this
                    // slice's far edge.
                    pt2.y = pt1.y - step * percentualSeparation;
                    pt1.y = apexY + step * segmentHeight;
                }

                // Distance from the shape's base edge to this slice's pt2 edge. The primitives use
                // it with apexHeight to cut the slice at the right width.
                int offset = inverted ? plotAreaBounds.Y - pt2.y : plotAreaBounds.Bottom - pt2.y;
                Flag3D flags = Flag3D.None;
                if (!pa.IsFlag(AttributesFlags.Show3D) && !shadow2D)
                    flags |= Flag3D.NoShadow;
                if (pa.IsFlag(AttributesFlags.InternalBorder))
                    flags |= Flag3D.InternalBorder;

                AttributesBase aBase = pa.GetPointAttributes(pAttrs[0], index);
                Face pointFaces = faces;
                // The last point always has closed top and bottom faces, even with zero
                // separation.
                if (index == points - 1)
                    pointFaces |= Face.Top | Face.Bottom;

                Brush fillBrush = pa.GetFillBrush(aBase);
                Pen borderPen = pa.GetBorderPen(aBase);
                pa.m_engine3D.SelectColor(gx, fillBrush, aBase.color, aBase.borderEffect);

                // A funnel slice needs stem handling on the first drawn slice, or when the current
                // or previous end lies inside the stem height.
                if (pyramidStyle == PyramidStyle.Funnel
                    && (previousHeight == int.MaxValue || previousHeight < stemHeight || segmentHeight < stemHeight))
                {
                    stem1.y = pt1.y;
                    stem2.y = pt2.y;
                    // Going forward, the slice ends inside the stem; going backwards, the
                    // previously drawn slice ended inside it. In either case this slice is drawn
                    // as a plain stem piece.
                    bool insideStem = direction > 0 ? segmentHeight < stemHeight : previousHeight < stemHeight;
                    if (insideStem)
                    {
                        if (isCone)
                            pa.m_engine3D.Cylinder(gx, stem1, stem2, fillBrush, borderPen, null, pointFaces, flags);
                        else
                            pa.m_engine3D.Cuboid(gx, stem1, stem2, fillBrush, borderPen, null, pointFaces, flags);
                    }
                    else
                    {
                        // A slice that straddles the stem is drawn in two pieces. The stem runs up
                        // to just short of the stem top, and the flared part starts just past it.
                        // The shared faces are dropped from both pieces.
                        stem2.y = apexY - stemHeight - 1;
                        if (isCone)
                            pa.m_engine3D.Cylinder(gx, stem1, stem2, fillBrush, null, null, pointFaces & ~Face.Top, flags);
                        else
                            pa.m_engine3D.Cuboid(gx, stem1, stem2, fillBrush, null, null, pointFaces & ~Face.Top, flags);

                        int tmpY = pt1.y;
                        pt1.y = apexY - stemHeight + 1;
                        if (isCone)
                            pa.m_engine3D.Cone(gx, pt1, pt2, fillBrush, null, null, pointFaces & ~Face.Bottom, flags, apexHeight, offset);
                        else
                            pa.m_engine3D.Pyramid(gx, pt1, pt2, fillBrush, null, null, pointFaces & ~Face.Bottom, flags, apexHeight, offset, nFaces3D);
                        // pt1.y is restored because the label placement and the next reverse step
                        // both read it.
                        pt1.y = tmpY;
                    }
                }
                else if (isCone)
                {
                    pa.m_engine3D.Cone(gx, pt1, pt2, fillBrush, borderPen, null, pointFaces, flags, apexHeight, offset);
                }
                else if (m_template == null || string.IsNullOrEmpty(m_template.Template) || ((Chart)Ambient).View3D.Enabled)
                {
                    pa.m_engine3D.Pyramid(gx, pt1, pt2, fillBrush, borderPen, null, pointFaces, flags, apexHeight, offset, nFaces3D);
                }
                else
                {
                    PaintSides(gx, aBase, pt1, pt2, flags, apexHeight, offset, pa);
                }

                // ratio is this point's own share of the total and feeds the percentage label.
                double ratio = v / dTotal;
                if (pa.m_hitTesting)
                {
                    if (pa.HitTestCheck())
                    {
                        pa.SetHitPoint(nSeries, index, true, pAttrs[0].typeProp);
                        break;
                    }
                }
                else if (aBase.pointLabels.visible)
                {
                    PaintPointLabel(pa, aBase, percentageLabelOrders, ref pli, width, height, ref pt1,
                        ref pt2, centerX, apexY, ratio, index, stemWidth, stemHeight);
                }
                previousHeight = segmentHeight;
            }

            // Labels are drawn after all slices so that no later slice paints over an earlier
            // label.
            foreach (var order in percentageLabelOrders)
            {
                order.Invoke();
            }
		}

        /// <summary>
        /// Builds the 2D outline of one slice as a four-point trapezoid. The outline is handed to
        /// the data template through its "PointsPolygon" or "P" binding, and every other binding is
        /// filled from the point attributes. With a nonzero height, the top and bottom widths
        /// shrink linearly towards the apex. For example, with height 200 and radius 50, a slice
        /// with offset 20 and dy 60 has half-widths 45 and 30.
        /// </summary>
        internal void PaintSides(IGraphicsEx gx, AttributesBase attributes, Point3D pt1, Point3D pt2, Flag3D flags, int height, int offset, PaintMarkBase pa)
        {
            Point3D[] ring2 = new Point3D[4];
            Point3D[] ring1 = new Point3D[4];
            int centerX = (pt1.x + pt2.x) / 2;
            int centerY = (pt1.y + pt2.y) / 2;
            int centerZ = (pt1.z + pt2.z) / 2;
            // Horizontal shapes are rotated a quarter turn about the slice centre so the same
            // vertical math can be applied. The outline is rotated back afterwards.
            bool horizontal = (flags & Flag3D.Horizontal) != 0;
            bool odd = ((pt1.x + pt2.x) & 1) != 0;
            if (horizontal)
            {
                RotatePoint(ref pt1, centerX, centerY);
                RotatePoint(ref pt2, centerX, centerY);
                if (pt1.x > pt2.x)
                    BorderColors.Swap(ref pt1.x, ref pt2.x);
                if (odd)
                    pt2.y = pt2.y - 1;
            }

            int dy = pt2.y - pt1.y;
            int dx = pt2.x - pt1.x;
            int dz = pt2.z - pt1.z;
            int radiusX = dx / 2;
            int radiusZ = dz / 2;
            int sides = 4;
            double angle;
            // With zero apex height, both rings have the same radius. The rightmost corner is
            // snapped to pt2.x, and the polygon stays null.
            if (height == 0)
            {
                MakePolygon(sides, centerX, pt2.y, centerZ, radiusX, radiusZ, ring2, out angle, pt2.x);
                for (int i = 0; i < sides; i++)
                    ring1[i] = ring2[i];
                for (int i = 0; i < sides; i++)
                    ring1[i].y = pt1.y;
            }
            else
            {
                int shrinkX = BorderColors.MulDiv(offset, radiusX, height);
                int shrinkZ = BorderColors.MulDiv(offset, radiusZ, height);
                // ring2 sits at pt2's edge, shrunk by offset. ring1 sits at pt1's edge, shrunk by
                // offset + dy, which places it farther from the base.
                MakePolygon(sides, centerX, pt2.y, centerZ, radiusX - shrinkX, radiusZ - shrinkZ, ring2, out angle, -1);
                shrinkX = BorderColors.MulDiv(offset + dy, radiusX, height);
                shrinkZ = BorderColors.MulDiv(offset + dy, radiusZ, height);
                MakePolygon(sides, centerX, pt1.y, centerZ, radiusX - shrinkX, radiusZ - shrinkZ, ring1, out angle, -1);
            }

            int polygonPoints = 4;
            Point[] polygon = null;
            if (height != 0)
            {
                polygon = new Point[polygonPoints];
                // Ring corners 1 and 3 are the left and right extremes produced by MakePolygon, so
                // the outline is the trapezoid between the two edges.
                polygon[0].X = ring2[1].x;
                polygon[0].Y = pt2.y;
                polygon[1].X = ring2[3].x;
                polygon[1].Y = pt2.y;
                polygon[2].Y = pt1.y;
                polygon[2].X = ring1[3].x;
                polygon[3].X = ring1[1].x;
                polygon[3].Y = pt1.y;
                if (horizontal)
                {
                    for (int i = 0; i < polygonPoints; i++)
                        RotatePoint(ref polygon[i], centerX, centerY);
                }
            }

            // A zero-height slice produces no drawing.
            if (pt2.y == pt1.y)
                return;

            RectangleF bounds = RectangleF.Empty;
            DataTemplate template = DataTemplate;
            foreach (Binding binding in template.Bindings)
            {
                if (binding.Name == "PointsPolygon" || binding.Name == "P")
                    binding.Value = polygon;
                else
                    ResourceKeys.BindTemplate(template, binding, pa, attributes, default(LogicalItem));
            }
            template.Paint(gx, bounds, 1f, DataTemplatePaintFlags.NoScale);
        }

        /// <summary>
        /// Places up to four corners around the centre, starting at +z and stepping by −2π/sides
        /// with a rotation recurrence. For 4 sides, the offsets are (0, rz), (−rx, 0), (0, −rz) and
        /// (rx, 0). The side count is clamped to the range 2 to 4.
        /// </summary>
        private static int MakePolygon(int sides, int centerX, int y, int centerZ, int radiusX, int radiusZ, Point3D[] points, out double angle, int maxX)
        {
            sides = Math.Max(Math.Abs(sides), 2);
            sides = Math.Min(sides, 4);
            double step = 2 * Math.PI / sides;
            double sin = Math.Sin(step);
            double cos = Math.Cos(step);
            double c = 1;
            double s = 0;
            for (int i = 0; i < sides; i++)
            {
                points[i].y = y;
                // Math.Floor(v + 0.5) rounds to the nearest integer, which absorbs the tiny error
                // in cos(π/2).
                points[i].x = centerX + (int)Math.Floor(radiusX * s + 0.5);
                points[i].z = centerZ + (int)Math.Floor(radiusZ * c + 0.5);
                double next = c * cos + s * sin;
                s = s * cos - c * sin;
                c = next;
            }
            angle = step;

            // A maxX other than −1 moves every corner on the rightmost x to maxX. For example,
            // with pt1.x 0 and pt2.x 101, the radius is 50 and the right corner moves from 100 to
            // the exact edge 101.
            if (maxX != -1)
            {
                int max = int.MinValue;
                int maxIndex = -1;
                for (int i = 0; i < sides; i++)
                {
                    if (points[i].x > max)
                    {
                        maxIndex = i;
                        max = points[i].x;
                    }
                }
                if (maxIndex != -1)
                {
                    for (int i = 0; i < sides; i++)
                    {
                        if (points[i].x == max)
                            points[i].x = maxX;
                    }
                }
            }
            return sides;
        }

        /// <summary>
        /// Quarter-turn rotation about the centre. For example, with centre (10,10), the point
        /// (12,10) becomes (10,12).
        /// </summary>
        private static void RotatePoint(ref Point3D point, int centerX, int centerY)
        {
            int x = point.x;
            int y = point.y;
            point.x = centerX + (centerY - y);
            point.y = centerY - (centerX - x);
        }

        private static void RotatePoint(ref Point point, int centerX, int centerY)
        {
            int x = point.X;
            int y = point.Y;
            point.X = centerX + (centerY - y);
            point.Y = centerY - (centerX - x);
        }

        /// <summary>
        /// Computes one label's anchor from the slice edges and queues a deferred paint call.
        /// `area` receives the plot width and y0 the apex y.
        /// </summary>
        void PaintPointLabel(PaintMarkBase pa, AttributesBase cAtts, List<PaintCallback> lpa, ref PercLabelInfo pli, int area, int height, ref Point3D ptTop, 
		    ref Point3D ptBottom, int x0, int y0, double rat, int point, int stemWidth, int stemHeight)
		{
		    Point3D p = new Point3D();
            PointLabelData label = new PointLabelData();
            label.paintMark = pa;
            label.attributes = cAtts;
            label.alignment = cAtts.pointLabels.alignment;
            label.lineAlignment = cAtts.pointLabels.lineAlignment;
		    bool swapped = false;
            int labelWidthOffset;
            bool swappedLabelText;
            // In 3D, the horizontal alignment is forced to Near.
            if (pa.IsFlag(AttributesFlags.Show3D))
            {
                label.alignment = StringAlignment.Near;
            }
            swapped = IsInverted;
            // Near anchors at the slice edge closest to the apex and Far at the edge closest to
            // the base; the choice of edge flips for inverted shapes. Any other value anchors at
            // the middle.
            switch (label.lineAlignment)
            {
                case StringAlignment.Near:
                    p.y = swapped? ptBottom.y : ptTop.y;
                    break;
                case StringAlignment.Far:
                    p.y = swapped ? ptTop.y : ptBottom.y;
                    break;
                default:
                    p.y = (ptTop.y + ptBottom.y)/2;
                    break;
            }
            if (label.alignment == StringAlignment.Center)
            {
                p.x = x0;
            }
            else
            {
                // Inside a funnel's stem, the offset is the negated half stem width. Elsewhere it
                // is the shape's half-width at p.y. For example, with width 100, height 200, apex
                // at 0 and p.y 100, the offset is 100·50/200 = 25.
                if ((y0 - p.y) < stemHeight && pyramidStyle == PyramidStyle.Funnel)
                {
                    labelWidthOffset = -stemWidth / 2;
                }
                else
                {
                    labelWidthOffset = BorderColors.MulDiv(p.y - y0, area / 2, height);
                }
                // Picks which side of the centre the label goes on. Because the offset's sign
                // follows p.y − y0, inverted shapes come out mirrored.
                if (swapped)
                    swappedLabelText = (label.alignment == StringAlignment.Near);
                else
                    swappedLabelText = (label.alignment == StringAlignment.Far);
                if (swappedLabelText)
                {
                    p.x = x0 - labelWidthOffset;
                }
                else
                {
                    p.x = x0 + labelWidthOffset;
                }
                // The x position is pushed by half the font height: left for Far alignment, right
                // otherwise.
                int strLength = (int)pa.m_gx.GetFontHeight(cAtts.pointLabels.font);
                if (label.alignment == StringAlignment.Far)
                {
                    p.x = p.x - (strLength / 2);
                }
                else
                {
                    p.x = p.x + (strLength / 2);
                }
            }
            // The label sits at mid-depth and is projected into screen space. Its text is the
            // percentage label, which the axis label event may change.
            p.z = pa.m_scaleInfo.m_zMax / 2;
            label.location = pa.m_engine3D.Project(ref p);
            label.text = pa.GetPercentageLabel(cAtts, pli, rat, point);
            label.text = pa.GetAxisLabelFromEvent(cAtts.axisY, label.text);
            cAtts.Clone();
            lpa.Add(new PaintCallback(label.PaintLabel));
        }

		/// <summary>
		/// Does nothing until SetAmbient has supplied an ambient.
		/// </summary>
		private void DoChanged()
		{
			if (Ambient!=null)
				Ambient.Repaint(RepaintFlags.Invalidate | RepaintFlags.RefreshSpecialObjects);
		}

        private bool IsInverted
        {
            // Funnel counts as inverted: its apex side is at the bottom.
            get { return pyramidStyle == PyramidStyle.InvertedCone || pyramidStyle == PyramidStyle.InvertedPyramid || pyramidStyle == PyramidStyle.Funnel; }
        }

        /// <include file='PyramidGallery.doc' path='doc/class[@name="PyramidGallery"]/method[@name="ToString"]/*' />
        public override string ToString()
		{
			return "Pyramid";
		}

		#region Public properties

		/// <include file='PyramidGallery.doc' path='doc/class[@name="PyramidGallery"]/property[@name="Inverted"]/*' />
		[Browsable(false), Obsolete("Use Style property instead"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Inverted
		{
			get { return IsInverted; }
			// Setting true maps UprightPyramid to InvertedPyramid and any other style to
			// InvertedCone. Setting false maps InvertedPyramid to UprightPyramid and any other
			// style to UprightCone. Nothing happens when the InvertedPyramid/InvertedCone test
			// already equals the value, so a Funnel set to false stays a Funnel.
			set
			{
				if (((pyramidStyle == PyramidStyle.InvertedPyramid || pyramidStyle == PyramidStyle.InvertedCone) != value))
					Style = (PyramidStyle)(value ? (pyramidStyle == PyramidStyle.UprightPyramid ? PyramidStyle.InvertedPyramid : PyramidStyle.InvertedCone) : (pyramidStyle == PyramidStyle.InvertedPyramid ? PyramidStyle.UprightPyramid : PyramidStyle.UprightCone));
			}
		}
		
        /// <include file='VectorExtensions.doc' path='doc/class[@name="VectorPyramid"]/property[@name="Template"]/*' />
        [DefaultValue(VectorPyramidTemplate.Default), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public VectorPyramidValue Template
        {
            get { return m_template; }
            set
            {
                // Marks the template as set and drops the cached parse, so the next DataTemplate
                // access rebuilds it.
                m_template = PropertyManager.Set(value, PropertyIndex.Template2);
                m_dataTemplate = null;
                DoChanged();
            }
        }

        /// <include file='PyramidGallery.doc' path='doc/class[@name="PyramidGallery"]/property[@name="Faces"]/*' />
        [NotifyParentProperty(true), XmlDescription("Pyramid.Faces")]
		[DefaultValue(4)]
		public int Faces
		{
			get { return nFaces; }
			set
			{
				// Values below 3 are raised to 3; for example, 2 is stored as 3.
				nFaces = PropertyManager.Set(Math.Max(value, 3), PropertyIndex.Faces2);
				DoChanged();
			}
		}

		/// <include file='PyramidGallery.doc' path='doc/class[@name="PyramidGallery"]/property[@name="Shadow2D"]/*' />
		[NotifyParentProperty(true), XmlDescription("Pyramid.Shadow2D")]
		[DefaultValue(false)]
		public bool Shadow2D
		{
			get { return shadow2D; }
			set
			{
				shadow2D = PropertyManager.Set(value, PropertyIndex.Shadow2D2);
				DoChanged();
			}
		}

		/// <include file='PyramidGallery.doc' path='doc/class[@name="PyramidGallery"]/property[@name="Style"]/*' />
		[NotifyParentProperty(true), XmlDescription("Pyramid.Style")]
		[DefaultValue(PyramidStyle.UprightPyramid)]
		public PyramidStyle Style
		{
			get { return pyramidStyle; }
			set
			{
				pyramidStyle = PropertyManager.Set(value, PropertyIndex.Style2);
				DoChanged();
			}
		}

		/// <include file='PyramidGallery.doc' path='doc/class[@name="PyramidGallery"]/property[@name="Separation"]/*' />
		[DefaultValue(5)]
		[NotifyParentProperty(true), XmlDescription("Pyramid.Separation")]
		public int Separation
		{
			get { return nSeparation; }
			set
			{
				nSeparation = PropertyManager.Set(value, PropertyIndex.Separation2);
				DoChanged();
			}
		}

        /// <include file='PyramidGallery.doc' path='doc/class[@name="PyramidGallery"]/property[@name="DistributeHeight"]/*' />
        [NotifyParentProperty(true)]
        [DefaultValue(true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false), HiddenAPI]
        public bool DistributeHeight
        {
            get { return distributeHeight; }
            set
            {
                distributeHeight = value;
                DoChanged();
            }
        }
		#endregion

        /// <summary>
        /// Holds everything needed to paint one label later. Paint queues its PaintLabel method and
        /// invokes it after all slices are drawn.
        /// </summary>
        private sealed class PointLabelData
        {
            public StringAlignment alignment;
            public StringAlignment lineAlignment;
            public Point location;
            public string text;
            public PaintMarkBase paintMark;
            public AttributesBase attributes;

            public void PaintLabel()
            {
                this.paintMark.PaintPointLabelAtLocation(this.attributes, alignment, this.lineAlignment, this.text, this.location);
            }
        }

        private delegate void PaintCallback();
	}
}
