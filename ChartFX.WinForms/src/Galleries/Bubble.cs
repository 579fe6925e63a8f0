/*
 * Draws a bubble chart, placing each bubble with one series and sizing it with the next, so series
 * work in pairs. Two persisted settings, the maximum bubble size and the bubble template, each
 * live in a slot of a PropertyManager, and Save, Load and the nested-state methods all go through
 * that manager. The template is also registered as a nested container, so its own settings save
 * and restore with this gallery's. A parsed DataTemplate is cached from the template, cleared
 * whenever the template is set or loaded, and used both for attribute defaults and for painting.
 * SetAmbient has to come first for the members that cast the ambient to Chart, while the setters
 * only repaint once an ambient is present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;

using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;

using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Internal.Vector;

namespace ChartFX.WinForms.Galleries
{
    /// <summary>
    /// A bubble gallery.
    /// </summary>
    public sealed partial class Bubble : IPropertyManagerContainer, IGalleryType, IRequiresAmbient, IPersistable, ILegendItemCollection, IGalleryDefaults
    {
        /// <summary>
        /// Also used by the constructor, ResetMaximumBubbleSize and the DefaultValue attribute. In
        /// Paint, 20 makes the largest bubble's diameter about 20% of the smaller side of the point
        /// bounds.
        /// </summary>
        internal const int DefaultMaximumBubbleSize = 20;

        /// <summary>
        /// The order of these names matches the KeyIndex slots: First is MaximumBubbleSize and
        /// Second is Template.
        /// </summary>
        static readonly string[] properties = new string[] { "MaximumBubbleSize", "Template" };
        /// <summary>
        /// Null until SetAmbient runs.
        /// </summary>
        private IAmbient ambient;
        private int maximumBubbleSize;
        private VectorBubbleValue template;
        /// <summary>
        /// Parsed from template.Template on first use. It is set back to null whenever the template
        /// changes, so the next read parses it again.
        /// </summary>
        private DataTemplate dataTemplate;
        private PropertyManager propertyManager = new PropertyManager(properties, new int[0]);

        public Bubble()
        {
            template = (VectorBubbleValue)VectorBubbleTemplate.Default;
            maximumBubbleSize = DefaultMaximumBubbleSize;
        }

#region IPropertyManagerContainer Members

        /// <summary>
        /// Builds a new collection on every call, so the current template instance is the one
        /// registered, under slot Second.
        /// </summary>
        private PropertyManager.ContainerCollection GetPropertyManagerContainers()
        {
            PropertyManager.ContainerCollection managerContainers = new PropertyManager.ContainerCollection(1);
            managerContainers.Add((IPropertyManagerContainer)template, KeyIndex.Second);
            return managerContainers;
        }

        /// <summary>
        /// Writes this manager's state at the given level, then the template's at state + 1 with
        /// flags 0. Both out flags start false and are updated only by the nested pass.
        /// </summary>
        private void ResolveNestedProperties(BinaryWriter binaryWriter, int state, int flags, bool saveDefaultValues, out bool hasPropertyValues, out bool hasPropertyManagers)
        {
            this.propertyManager.SaveState(binaryWriter, state, flags);
            hasPropertyValues = hasPropertyManagers = false;
            GetPropertyManagerContainers().ResolveNestedProperties(ref propertyManager, binaryWriter, state + 1, 0, saveDefaultValues, ref hasPropertyValues, ref hasPropertyManagers);
        }

        void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter binaryWriter, int state, int flags, bool saveDefaultValues, out bool hasPropertyValues, out bool hasPropertyManagers)
        {
            ResolveNestedProperties(binaryWriter, state, flags, saveDefaultValues, out hasPropertyValues, out hasPropertyManagers);
        }

        /// <summary>
        /// Restores in the same order as ResolveNestedProperties writes: own state first, then the
        /// template's at state + 1. The two methods have to stay in step.
        /// </summary>
        private void RestorePropertyManagers(BinaryReader binaryReader, int state, int flags, bool discardValues)
        {
            this.propertyManager.RestoreFromState(binaryReader, state, flags);
            GetPropertyManagerContainers().RestorePropertyManagers(ref propertyManager, binaryReader, state + 1, 0, discardValues);
        }

        void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader binaryReader, int state, int flags, bool discardValues)
        {
            RestorePropertyManagers(binaryReader, state, flags, discardValues);
        }

        /// <summary>
        /// Clears the dirty marks on this manager and on the nested template container.
        /// </summary>
        private void ResetDirty()
        {
            GetPropertyManagerContainers().ResetDirty(ref propertyManager);
        }

        void IPropertyManagerContainer.ResetDirty()
        {
            ResetDirty();
        }

        /// <summary>
        /// Marks this manager and the nested template container as set and dirty.
        /// </summary>
        private void MakeSetDirty()
        {
            GetPropertyManagerContainers().MakeSetDirty(ref propertyManager);
        }

        void IPropertyManagerContainer.MakeSetDirty()
        {
            MakeSetDirty();
        }

        void IPersistable.Save(IPersistWriter iPersistWriter)
        {
            Save(iPersistWriter);
        }

        void IPersistable.Load(IPersistReader iPersistReader)
        {
            Load(iPersistReader);
        }

#endregion

        /// <summary>
        /// Lets the manager write its own data first, then writes each property only when
        /// ShouldSerialize approves its slot.
        /// </summary>
        void Save(IPersistWriter iPersistWriter)
        {
            propertyManager.Save(iPersistWriter);
            if (propertyManager.ShouldSerialize(iPersistWriter, KeyIndex.First))
            {
                iPersistWriter.Write("MaximumBubbleSize", maximumBubbleSize);
            }
            if (propertyManager.ShouldSerialize(iPersistWriter, KeyIndex.Second))
            {
                iPersistWriter.WriteObject("Template", template, typeof(VectorBubbleValue));
            }
        }

        /// <summary>
        /// Reads in the same order as Save writes.
        /// </summary>
        void Load(IPersistReader iPersistReader)
        {
            propertyManager.Load(iPersistReader);
            // When bit 0 of the reader's style is clear, properties missing from the stream go
            // back to their defaults. When it is set, missing properties keep their current
            // values.
            bool resetMissing = ((int)((IPersistBase)iPersistReader).Style & 1) == 0;

            bool found = false;
            if (propertyManager.ShouldSerialize(iPersistReader, KeyIndex.First))
            {
                int value = 0;
                found = iPersistReader.Read("MaximumBubbleSize", ref value);
                if (found)
                {
                    // The field takes the value returned by the manager's Set, so it matches the
                    // manager's record.
                    maximumBubbleSize = propertyManager.Set<int>(value, KeyIndex.First);
                }
            }
            if (resetMissing && !found)
            {
                ResetMaximumBubbleSize();
            }

            // Reset so that the template's result does not depend on whether MaximumBubbleSize was
            // found.
            found = false;
            if (propertyManager.ShouldSerialize(iPersistReader, KeyIndex.Second))
            {
                VectorBubbleValue value = (VectorBubbleValue)iPersistReader.ReadObject("Template", template, typeof(VectorBubbleValue), out found);
                if (found)
                {
                    template = propertyManager.Set<VectorBubbleValue>(value, KeyIndex.Second);
                }
            }
            if (resetMissing && !found)
            {
                template = propertyManager.Reset<VectorBubbleValue>(KeyIndex.Second, (VectorBubbleValue)VectorBubbleTemplate.Default);
            }
            // Drops the cached parse so the loaded template is parsed on next use.
            dataTemplate = null;
        }

        /// <summary>
        /// Follows the designer ShouldSerialize pattern and is true only while slot First is marked
        /// set.
        /// </summary>
        private bool ShouldSerializeMaximumBubbleSize()
        {
            return propertyManager.IsSet(KeyIndex.First);
        }

        [HiddenAPI]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetMaximumBubbleSize()
        {
            // Stores whatever the manager's Reset returns for slot First, given the default of 20,
            // then repaints.
            maximumBubbleSize = propertyManager.Reset<int>(KeyIndex.First, DefaultMaximumBubbleSize);
            InvalidateChart();
        }

        /// <summary>
        /// Returns null when the template is null, equals default(VectorBubbleTemplate), or has an
        /// empty Template string. Otherwise it parses the string once and reuses the result.
        /// </summary>
        private DataTemplate DataTemplate
        {
            get
            {
                if (template == null)
                {
                    return null;
                }
                if ((VectorBubbleTemplate)template == default(VectorBubbleTemplate))
                {
                    return null;
                }
                if (string.IsNullOrEmpty(template.Template))
                {
                    return null;
                }
                if (dataTemplate == null)
                {
                    // Resource keys in the template text are bound through
                    // ResourceKeys.BindTemplate.
                    dataTemplate = new DataTemplate(template.Template, new ResourceDictionary.ResourceKeyParser(ResourceKeys.BindTemplate));
                }
                return dataTemplate;
            }
        }

        /// <summary>
        /// Without a usable template there are no gallery defaults, so null is returned.
        /// </summary>
        object IGalleryDefaults.GetAttribute(AttributeCode code)
        {
            if (DataTemplate != null)
            {
                return DataTemplate.GetDefaultValue(code);
            }
            return null;
        }

        IEnumerator IGalleryDefaults.GetAttributeKeys()
        {
            if (DataTemplate != null)
            {
                return DataTemplate.GetDefaultValueKeys();
            }
            return null;
        }

        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            this.ambient = ambient;
        }

        int IGalleryType.GetNumSeries(int gallery)
        {
            // One series gives the bubble positions and the next gives the sizes.
            return 2;
        }

        GalleryProp IGalleryType.GetProperties(int gallery)
        {
            GalleryProp galleryProperties = GalleryProp.Horz | GalleryProp.XY | GalleryProp.Centered | GalleryProp.Axis | GalleryProp.NoValueClipping | GalleryProp.ForceClippingRegion;
            // With a single colour for all series, CustomLegend is added so the legend uses this
            // class's ILegendItemCollection members.
            if (!((Chart)ambient).AllSeries.MultipleColors)
            {
                galleryProperties |= GalleryProp.CustomLegend;
            }
            return galleryProperties;
        }

        object IGalleryType.GetAttr(int gallery, GalleryAttribute attribute, object value, PaintMarkBase paintMark)
        {
            // DesignObject is the only attribute answered. Every other attribute returns null.
            if (attribute == GalleryAttribute.DesignObject)
            {
                return new RandomGalleryDesign();
            }
            return null;
        }

        void IGalleryType.Paint(PaintMarkBase paintMark, AttributesBase[] attributes, LogicalItem[][] items)
        {
            // The sign picks the direction of the pair. -1 gives position 1 and size 0, +1 gives
            // position 0 and size 1, and 0 puts both in slot 0.
            int positionIndex = paintMark.m_seriesSign < 0 ? 1 : 0;
            int sizeIndex = positionIndex + paintMark.m_seriesSign;
            int positionSeries = attributes[positionIndex].seriesIndex;
            int sizeSeries = attributes[sizeIndex].seriesIndex;
            IDataElement values = paintMark.m_scaleInfo.m_data.Y;
            // Sizes scale from zero up to the largest value in the size series, so ratio = value /
            // max.
            double minValue = 0.0;
            double maxValue = values[sizeSeries, values.GetMaxIndex(sizeSeries)];

            for (int i = 0; i < items[0].Length; i++)
            {
                // An end marker in the first item row stops the whole paint.
                if (items[0][i].IsEndMarker)
                {
                    return;
                }

                AttributesBase pointAttributes = paintMark.GetPointAttributes(attributes[positionIndex], items[positionIndex][i].pointIndex);
                // A size of zero gives ratio 0 and radius 1, so the bubble still shows.
                double value = DataUnit.ValueOrZero(items[sizeIndex][i].yValue);
                int size = Math.Min(pointAttributes.bounds.Width, pointAttributes.bounds.Height);
                double ratio = (value - minValue) / (maxValue - minValue);
                // Example: max 50, value 25, smaller side 300, MaximumBubbleSize 20 gives 0.5 *
                // (20 * 300 / 200 = 30) = 15, truncated, plus 1, for a radius of 16.
                int radius = (int)(ratio * (maximumBubbleSize * size / 200.0)) + 1;

                Point3D center = new Point3D();
                center.x = items[positionIndex][i].xValuePixel;
                center.y = items[positionIndex][i].yValuePixel;
                // Puts the centre halfway through the slot's depth.
                center.z = items[positionIndex][i].zPixel + items[positionIndex][i].slotDepth / 2;

                // Uses a shaded sphere when only measuring, when the template string is empty, or
                // in 3D. Otherwise the data template draws the bubble.
                if (paintMark.m_measureOnly || string.IsNullOrEmpty(template.Template) || paintMark.IsFlag(AttributesFlags.Show3D))
                {
                    Brush brush = paintMark.GetFillBrush(pointAttributes);
                    Pen pen = paintMark.GetBorderPen(pointAttributes);
                    paintMark.m_engine3D.SelectColor(paintMark.m_gx, brush, pointAttributes.color, pointAttributes.borderEffect);
                    paintMark.m_engine3D.Sphere(paintMark.m_gx, center, radius, brush, pen);
                }
                else
                {
                    DataTemplate bubbleTemplate = DataTemplate;
                    RectangleF bounds = new RectangleF(center.x - radius, center.y - radius, radius * 2, radius * 2);
                    // A negative size can bring the radius to zero or below, for example (int)(-1)
                    // + 1 = 0. Such bubbles are skipped.
                    if (radius > 0)
                    {
                        // Bindings are applied again for each point so the template shows this
                        // point's attributes before it is painted.
                        foreach (Binding binding in bubbleTemplate.Bindings)
                        {
                            ResourceKeys.BindTemplate(bubbleTemplate, binding, paintMark, pointAttributes, items[0][i]);
                        }

                        float opacity = 1f;
                        // Dimmed points are drawn at a quarter of full opacity.
                        if (paintMark.m_highlightState == HighlightState.Dimmed)
                        {
                            opacity = 0.25f;
                        }
                        bubbleTemplate.Paint(paintMark.m_gx, bounds, opacity, DataTemplatePaintFlags.Stretch);
                    }
                }

                // Once HitTestPoint reports this point, painting stops and later points are not
                // drawn in this pass.
                if (paintMark.HitTestPoint(positionSeries, items[positionIndex][i].pointIndex))
                {
                    return;
                }
            }
        }

        [DefaultValue(VectorBubbleTemplate.Default)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public VectorBubbleValue Template
        {
            get
            {
                return template;
            }
            set
            {
                template = propertyManager.Set<VectorBubbleValue>(value, KeyIndex.Second);
                // Clears the cached parse so DataTemplate rebuilds it from the new template.
                dataTemplate = null;
                // A template change can change bubble extents, so this repaint also signals a size
                // change and not just an invalidation. Before an ambient is attached, the value is
                // stored without any repaint.
                if (ambient != null)
                {
                    ambient.Repaint(RepaintFlags.SizeChanged | RepaintFlags.Invalidate | RepaintFlags.RefreshSpecialObjects);
                }
            }
        }

        bool ILegendItemCollection.ShowInLegend
        {
            get
            {
                // The gallery lists the bubbles itself only while the series legend is left out
                // (one colour for all series).
                return ambient != null && (((IGalleryType)this).GetProperties(0) & GalleryProp.CustomLegend) != 0;
            }
        }

        bool ILegendItemCollection.HasKeyLegends
        {
            get
            {
                // Legend entries are never split into key legends.
                return false;
            }
        }

        /// <summary>
        /// Steps through the series in pairs and measures only the first, visible series of each
        /// pair. Width and height are maximised separately, so they may come from different series.
        /// Example: series 0 to 3 means series 0 and 2 are checked.
        /// </summary>
        Size ILegendItemCollection.GetTextExtent(IGraphicsEx graphics, Font font, out bool fixedSize, out Size markerSize)
        {
            markerSize = Size.Empty;
            fixedSize = true;
            int width = 0;
            int height = 0;
            int numSeries = ((IGalleryType)this).GetNumSeries(0);
            Collection<SeriesAttributes> seriesList = ((Chart)ambient).Series;
            for (int i = 0; i < seriesList.Count; i += numSeries)
            {
                if (!seriesList[i].Visible)
                {
                    continue;
                }
                string text = ((ILegendItem)seriesList[i]).LegendText;
                Size textSize = graphics.MeasureString(text, font, 0, false).ToSize();
                if (textSize.Width > width)
                {
                    width = textSize.Width;
                }
                if (textSize.Height > height)
                {
                    height = textSize.Height;
                }
            }
            return new Size(width, height);
        }

        bool ILegendItemCollection.GetHighlightArgs(Chart chart, int index, HighlightEventArgs args)
        {
            // Legend entries from this gallery supply no highlight arguments.
            return false;
        }

        /// <summary>
        /// Uses the same stride as GetTextExtent and yields each visible position series. The
        /// option arguments are not read.
        /// </summary>
        IEnumerable<ILegendItem> ILegendItemCollection.GetItems(bool option1, bool option2, bool option3)
        {
            int numSeries = ((IGalleryType)this).GetNumSeries(0);
            Collection<SeriesAttributes> seriesList = ((Chart)ambient).Series;
            for (int seriesIndex = 0; seriesIndex < seriesList.Count; seriesIndex += numSeries)
            {
                if (seriesList[seriesIndex].Visible)
                {
                    yield return seriesList[seriesIndex];
                }
            }
        }

        /// <summary>
        /// Unlike the Template setter, this repaint does not send SizeChanged.
        /// </summary>
        private void InvalidateChart()
        {
            if (ambient != null)
            {
                ambient.Repaint(RepaintFlags.Invalidate | RepaintFlags.RefreshSpecialObjects);
            }
        }

        public override string ToString()
        {
            return "Bubble";
        }

        [XmlDescription("Bubble.MaximumBubbleSize")]
        [DefaultValue(DefaultMaximumBubbleSize)]
        public int MaximumBubbleSize
        {
            get
            {
                return maximumBubbleSize;
            }
            set
            {
                maximumBubbleSize = propertyManager.Set<int>(value, KeyIndex.First);
                InvalidateChart();
            }
        }

        /// <summary>
        /// These slot numbers index the properties array, so the two must stay in the same order.
        /// </summary>
        private static class KeyIndex
        {
            public const int First = 0;
            public const int Second = 1;
        }
    }
}
