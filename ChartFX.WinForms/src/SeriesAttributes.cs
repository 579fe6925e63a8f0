/*
 * Represents one chart series: it keeps series-level attributes such as gallery, axes, stacking,
 * visibility, color and markers on top of the point attribute store, and adds data bindings, an
 * optional study and a lazily built statistics calculator. Its own property manager tracks
 * OriginalPosition, Bindings and Study. Nested save and restore handle the base class first at
 * level + 1 index 0, then these containers at index 1. Once attached to a chart, a series resolves
 * stored axis positions into axis objects, reorders its group within the owning collection reached
 * through labelSetter, and answers legend queries. Gallery behavior comes from the series' own
 * gallery type, then from a calculated study, then from the fallback attributes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using SysaVo.WinForms;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Adornments;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms
{
    /// <summary>
    /// <para>Each element of the Series collection represents an individual
    /// series being displayed through the Chart.
    /// </para>
    /// </summary>
    [TypeConverter(typeof(InstanceDescriptorConverter))]
    public partial class SeriesAttributes : PointAttributes, IPropertyManagerContainer, IRequiresIndex, IRequiresAmbient, ITextOwner, IDisposable, IPersistable, ILegendItem
    {
        #region Private Data

        /// <summary>
        /// Slots follow PropertyNames: 0 is OriginalPosition, 1 is Bindings and 2 is Study,
        /// matching SeriesAttributeIndex.
        /// </summary>
        PropertyManager propertyManager = new PropertyManager(PropertyNames, new int[0]);

        private static readonly string[] PropertyNames = new string[] { "OriginalPosition", "Bindings", "Study" };

        /// <summary>
        /// Set through ITextOwner.ApplyLabel. GetSeriesGroup, BringToFront, SendToBack and the
        /// legend members cast it to the owning collection.
        /// </summary>
        private IIndexedTextSetter labelSetter;

        /// <summary>
        /// The series' own gallery implementation; while null, GalleryType falls back to the
        /// study's or the fallback attributes' one.
        /// </summary>
        private IGalleryType galleryType;
        private IGalleryTypeEx galleryTypeEx;
        /// <summary>
        /// Position the series had when it was created or first indexed; legend text, ToString and
        /// default colors use it rather than the current index.
        /// </summary>
        private int originalPosition;

        /// <summary>
        /// Created on first read of Bindings, so it may be null until then.
        /// </summary>
        private SeriesBindings bindings;
        /// <summary>
        /// Built on first read of Calculator and not tracked by the property manager.
        /// </summary>
        private SeriesStatistics calculator;
        /// <summary>
        /// Created on first read of Study; IsCalculated checks this field so that asking does not
        /// create one.
        /// </summary>
        private SeriesStudy study;


        /// <summary>
        /// Only bindings and study are nested containers, and either may still be null.
        /// </summary>
        PropertyManager.ContainerCollection GetContainers()
        {
            PropertyManager.ContainerCollection containers = new PropertyManager.ContainerCollection(2);
            containers.Add(this.bindings, SeriesAttributeIndex.BindingsIndex);
            containers.Add(this.study, SeriesAttributeIndex.StudyIndex);
            return containers;
        }

        [CLSCompliant(false)]
        protected override void ResolveNestedProperties(BinaryWriter savedPropertyManagers,
            int level,
            int index,
            bool reverseOperations,
            out bool isAnyPropertySet,
            out bool isAnyPropertyDirty)
        {
            // Own state goes at the caller's level; base attributes go at level + 1 index 0, and
            // the nested containers at level + 1 starting at index 1.
            propertyManager.SaveState(savedPropertyManagers, level, index);

            base.ResolveNestedProperties(savedPropertyManagers,
             level + 1,
             0,
             reverseOperations,
             out isAnyPropertySet,
            out isAnyPropertyDirty);
            // The flags already filled by the base call are passed by reference so the containers
            // can add to them.
            GetContainers().ResolveNestedProperties(ref propertyManager,
                savedPropertyManagers,
                level + 1,
                1,
                reverseOperations,
                ref isAnyPropertySet,
                ref isAnyPropertyDirty);
        }

        [CLSCompliant(false)]
        protected override void RestorePropertyManagers(BinaryReader savedPropertyManagers,
            int level,
            int index,
            bool reverseOperations)
        {
            // Must read in the same order and at the same levels that ResolveNestedProperties
            // wrote.
            propertyManager.RestoreFromState(savedPropertyManagers, level, index);

            base.RestorePropertyManagers(savedPropertyManagers,
             level + 1, 0,
             reverseOperations);
            GetContainers().RestorePropertyManagers(ref propertyManager,
                savedPropertyManagers,
                level + 1,
                1,
                reverseOperations);
        }

        protected override void ResetDirty()
        {
            // The base state is cleared first, then the nested containers and this manager.
            base.ResetDirty();

            GetContainers().ResetDirty(ref propertyManager);
        }

        protected override void MakeSetDirty()
        {
            base.MakeSetDirty();

            GetContainers().MakeSetDirty(ref propertyManager);
        }

        [CLSCompliant(false)]
        protected override void Save(IPersistWriter writer)
        {
            base.Save(writer);
            // Base attributes are written before this manager and its three entries.
            propertyManager.Save(writer);
            FileContents contents = (FileContents)((IPersistBase)writer).FileContents;
            if (propertyManager.ShouldSerialize(writer, SeriesAttributeIndex.OriginalPositionIndex))
            {
                writer.Write("OriginalPosition", this.originalPosition);
            }
            // Bindings are written only when the writer's FileContents include DataBind, so output
            // saved without that flag carries no Bindings entry.
            if ((contents & FileContents.DataBind) != 0 && propertyManager.ShouldSerialize(writer, SeriesAttributeIndex.BindingsIndex))
            {
                writer.WriteObject("Bindings", this.bindings, typeof(SeriesBindings));
            }
            if (propertyManager.ShouldSerialize(writer, SeriesAttributeIndex.StudyIndex))
            {
                writer.WriteObject("Study", this.study, typeof(SeriesStudy));
            }
        }

        [CLSCompliant(false)]
        protected override void Load(IPersistReader reader)
        {
            base.Load(reader);
            propertyManager.Load(reader);
            // When bit 0 of Style is clear, entries missing from the stream reset their values;
            // when it is set, those values are left as they are.
            bool resetMissing = ((int)((IPersistBase)reader).Style & 1) == 0;
            FileContents contents = (FileContents)((IPersistBase)reader).FileContents;

            bool found = false;
            if (propertyManager.ShouldSerialize(reader, SeriesAttributeIndex.OriginalPositionIndex))
            {
                int position = 0;
                found = reader.Read("OriginalPosition", ref position);
                if (found)
                {
                    this.originalPosition = propertyManager.Set<int>(position, SeriesAttributeIndex.OriginalPositionIndex);
                }
            }
            // Also reached when ShouldSerialize skipped the read; the position then resets to 0.
            if (resetMissing && !found)
            {
                ResetOriginalPosition();
            }

            // Without the DataBind flag, bindings are neither read nor reset, so the current
            // bindings survive loading.
            if ((contents & FileContents.DataBind) != 0)
            {
                found = false;
                if (propertyManager.ShouldSerialize(reader, SeriesAttributeIndex.BindingsIndex))
                {
                    SeriesBindings loadedBindings = (SeriesBindings)reader.ReadObject("Bindings", this.bindings, typeof(SeriesBindings), out found);
                    if (found)
                    {
                        this.bindings = propertyManager.Set<SeriesBindings>(loadedBindings, SeriesAttributeIndex.BindingsIndex);
                    }
                }
                if (resetMissing && !found)
                {
                    this.bindings = propertyManager.Reset<SeriesBindings>(SeriesAttributeIndex.BindingsIndex, null);
                }
            }

            // found is cleared again so that the bindings result does not decide whether the study
            // is reset.
            found = false;
            if (propertyManager.ShouldSerialize(reader, SeriesAttributeIndex.StudyIndex))
            {
                SeriesStudy loadedStudy = (SeriesStudy)reader.ReadObject("Study", this.study, typeof(SeriesStudy), out found);
                if (found)
                {
                    this.study = propertyManager.Set<SeriesStudy>(loadedStudy, SeriesAttributeIndex.StudyIndex);
                }
            }
            if (resetMissing && !found)
            {
                this.study = propertyManager.Reset<SeriesStudy>(SeriesAttributeIndex.StudyIndex, null);
            }
        }

        /// <summary>
        /// True only when OriginalPosition was set through the manager; the constructor assigns the
        /// field directly and does not mark it.
        /// </summary>
        protected bool ShouldSerializeOriginalPosition()
        {
            return propertyManager.IsSet(SeriesAttributeIndex.OriginalPositionIndex);
        }

        /// <summary>
        /// Resets the <see cref="OriginalPosition"/>.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [HiddenAPI]
        public void ResetOriginalPosition()
        {
            this.originalPosition = propertyManager.Reset<int>(SeriesAttributeIndex.OriginalPositionIndex, 0);
        }

        #endregion


        #region Internals

        /// <summary>
        /// Initializes a new instance of the <see cref="SeriesAttributes"/> class.
        /// </summary>
        public SeriesAttributes() :
            this(null, -1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SeriesAttributes"/> class.
        /// </summary>
        protected internal SeriesAttributes(IAmbient ambient, int index) :
            base(ambient)
        {
            // The default constructor passes -1 here, and IRequiresIndex.SetIndex later replaces
            // it.
            Series = index;
            this.originalPosition = index;
        }

        #endregion

        #region IRequiresAmbient

        /// <summary>
        /// The ambient is set first so that the gallery and axis lookups below can use it.
        /// </summary>
        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            SetAmbient(ambient);
            // A gallery held by the series itself is applied again through the global attributes
            // once an ambient exists, so its gallery types get resolved.
            object o = GetAttribute(AttributeCode.Gallery, false);
            if (o != null)
            {
                ((GlobalAttributes)FallBackAttributes.source).ApplyGalleryToSeries(this, (Gallery)(int)o, ValidateGallery);
            }
            // An axis stored as a Point is a position, with X as the pane index and Y as the axis
            // index in that pane; it is swapped for the axis object. For example, Point(1, 0)
            // becomes chart.Panes[1].Axes[0].
            o = base.GetAttribute(AttributeCode.AxisY, false);
            if (o is Point)
            {
                Chart chart = ambient as Chart;
                Point p = (Point)o;
                SetAttribute(AttributeCode.AxisY, chart.Panes[p.X].Axes[p.Y]);
            }
            // For the X axis only Point.Y is used, as an index into the chart's AxesX.
            o = base.GetAttribute(AttributeCode.AxisX, false);
            if (o is Point)
            {
                Chart chart = ambient as Chart;
                Point p = (Point)o;
                SetAttribute(AttributeCode.AxisX, chart.AxesX[p.Y]);
            }
            AmbientUtils.SetAmbient(bindings, ambient);
            // An existing study and calculator are pointed back at this series so they follow the
            // new ambient.
            if (this.study != null)
            {
                this.study.OwnerSeries = this;
            }
            if (this.calculator != null)
            {
                this.calculator.SetAttributes(this);
            }
        }

        /// <summary>
        /// Fills in only values still at -1, so indexes given to the constructor are kept; an
        /// OriginalPosition assigned here is marked as set, unlike the one from the constructor.
        /// </summary>
        void IRequiresIndex.SetIndex(int index)
        {
            if (Series == -1)
            {
                Series = index;
            }
            if (this.originalPosition == -1)
            {
                this.originalPosition = propertyManager.Set(index, SeriesAttributeIndex.OriginalPositionIndex);
            }
        }


        /// <summary>
        /// The setter is kept both to push label text and to serve as the owning series collection.
        /// </summary>
        void ITextOwner.ApplyLabel(IIndexedTextSetter setter)
        {
            this.labelSetter = setter;
        }

        #endregion


        /// <summary>
        /// Releases all resources used by this <see cref="SeriesAttributes"/> instance.
        /// </summary>
        protected override void Dispose()
        {
            // The base is disposed in finally even if disposing the gallery type throws.
            try
            {
                BorderColors.DisposeObject(galleryType);
                galleryType = null;
                galleryTypeEx = null;
            }
            finally
            {
                base.Dispose();
            }
        }

        /// <summary>
        /// Releases all resources used by this <see cref="SeriesAttributes"/> instance.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose();
        }


        /// <summary>
        /// Lookup order is the series' own gallery type, then the study's when the series is
        /// calculated, then the fallback attributes' type.
        /// </summary>
        internal IGalleryType GalleryType
        {
            get
            {
                if (galleryType != null)
                    return galleryType;
                if (IsCalculated && this.study.GalleryType != null)
                    return this.study.GalleryType;
                return FallBackAttributes.galleryType;
            }
        }

        internal IGalleryTypeEx GalleryTypeEx
        {
            get
            {
                if (this.galleryTypeEx != null)
                    return this.galleryTypeEx;
                if (IsCalculated && this.study.GalleryTypeEx != null)
                    return this.study.GalleryTypeEx;
                return FallBackAttributes.galleryTypeEx;
            }
        }

        /// <summary>
        /// Reads the field, not Study, so asking never creates a study; a study of type None does
        /// not count.
        /// </summary>
        internal bool IsCalculated
        {
            get { return this.study == null ? false : this.study.SeriesStudyType != SeriesStudyType.None; }
        }

        internal GalleryProp TypeProp
        {
            get { return GalleryType.GetProperties((int) Gallery); }
        }

        internal int RequiredSeries
        {
            get { return GalleryType.GetNumSeries((int) Gallery); }
        }

        /// <summary>
        /// The gallery's NumSeriesPaint attribute overrides RequiredSeries, and -1 means the series
        /// count in the ambient's scale info. For example, a null attribute with a gallery needing
        /// 2 series gives 2, while -1 with 5 series gives 5.
        /// </summary>
        internal int ResolveSeriesCount()
        {
            var attr = GalleryType.GetAttr(GalleryIndex, GalleryAttribute.NumSeriesPaint, null, null);
            if (attr == null)
                return RequiredSeries;
            int count = (int) attr;
            if (count == -1)
                count = Ambient.ScaleInfo.m_seriesCount;
            return count;
        }

        internal int GalleryIndex
        {
            get
            {
                return (int)Gallery;
            }
        }

        /// <summary>
        /// True only for axis-based galleries when some series outside this series' group also uses
        /// the same Y axis; members of the group are skipped.
        /// </summary>
        internal bool CanMoveToNewAxis
        {
            get
            {
                GalleryProp curProp = GalleryType.GetProperties((int)Gallery);
                if ((curProp & GalleryProp.Axis) == 0)
                {
                    return false;
                }
                AxisY axis = AxisY;
                IList<SeriesAttributes> seriesInGroup = GetSeriesGroup();
                foreach (SeriesAttributes series in ((Chart)Ambient).Series)
                {
                    if (seriesInGroup.Contains(series))
                        continue;
                    if (series.AxisY == axis)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Same test as CanMoveToNewAxis, but comparing panes instead of Y axes.
        /// </summary>
        internal bool CanMoveToNewPane
        {
            get
            {
                GalleryProp curProp = GalleryType.GetProperties((int)Gallery);
                if ((curProp & GalleryProp.Axis) == 0)
                {
                    return false;
                }
                Pane pane = Pane;
                IList<SeriesAttributes> seriesInGroup = GetSeriesGroup();
                foreach (SeriesAttributes series in ((Chart)Ambient).Series)
                {
                    if (seriesInGroup.Contains(series))
                        continue;
                    if (series.Pane == pane)
                        return true;
                }
                return false;
            }
        }

        internal bool CanAddLinearRegression
        {
            get
            {
                GalleryProp curProp = GalleryType.GetProperties((int)Gallery);
                return ((curProp & GalleryProp.Axis) != 0);
            }
        }

        /// <summary>
        /// A series can stack only when its own gallery is stacked and the series just before it in
        /// the same pane is stacked too; clustered 3D never stacks. For example, with series A in
        /// pane 1, B in pane 2 and C in pane 1, C's list is [A, C] and j = 0, so it depends on A.
        /// The first series in a pane gets j = -1 and false.
        /// </summary>
        internal bool CanStack
        {
            get
            {
                Chart chart = (Chart)Ambient;
                List<SeriesAttributes> list = new List<SeriesAttributes>();
                Pane pane = Pane;
                bool stacked = ((TypeProp & GalleryProp.Stacked) != 0);
                if (chart.View3D.Enabled && chart.View3D.Cluster)
                    return false;
                foreach (SeriesAttributes series in chart.Series)
                {
                    if (series.Pane == pane)
                        list.Add(series);
                    if (series == this)
                    {
                        int j = list.IndexOf(series) - 1;
                        stacked &= j >= 0 && ((list[j].TypeProp & GalleryProp.Stacked) != 0);
                        break;
                    }
                }
                return stacked;
            }
        }

        /// <summary>
        /// True when this series is itself a linear-regression study, or when any calculated
        /// series, whatever its study type, targets this series' index.
        /// </summary>
        internal bool HasLinearRegression
        {
            get
            {
                if (IsCalculated && Study.SeriesStudyType == SeriesStudyType.LinearRegression)
                    return true;

                SeriesAttributes referringSeries = null;
                foreach (SeriesAttributes ss in ((Chart)Ambient).Series)
                {
                    if (ss.IsCalculated && ss.Study.TargetSeries.SeriesIndex == Series)
                    {
                        referringSeries = ss;
                        break;
                    }
                }
                return (referringSeries != null) ? true : false;
            }
        }

        /// <summary>
        /// Gallery validation applies only in design mode, and only when the container asks for it.
        /// </summary>
        internal bool ValidateGallery
        {
            get
            {
                return ((Ambient.DesignMode) && ((IContainerX) Ambient).ValidateSeriesGallery);
            }
        }

        /// <summary>
        /// Throws unless labelSetter is a series collection. Groups are consecutive blocks of n
        /// series, where n is the number the gallery needs, and this series' block runs from idx /
        /// n * n up to, but not including, from + n. For example, n = 2 and idx = 5 give indexes 4
        /// and 5.
        /// </summary>
        IList<SeriesAttributes> GetSeriesGroup()
        {
            SeriesAttributesCollection sc = labelSetter as SeriesAttributesCollection;
            if (sc == null)
                throw new InvalidOperationException(Chart.GetResourceString("ErrInvalidSeries"));

            int n = GalleryType.GetNumSeries(GalleryIndex);

            List<SeriesAttributes> list = new List<SeriesAttributes>(n);
            int idx = sc.IndexOf(this);
            int from = idx / n * n;
            int to = from + n;
            for (int k = from; k < to; k++)
            {
                list.Add((SeriesAttributes)sc[k]);
            }
            return list;
        }

        /// <summary>
        /// Keeps study targets pointing at the same series when two indexes are swapped; the else
        /// branch keeps one study from being flipped back in the same pass.
        /// </summary>
        void SwapStudyTargets(int first, int second)
        {
            foreach (SeriesAttributes seriesAttr in (SeriesAttributesCollection)labelSetter)
            {
                if (seriesAttr.study != null && seriesAttr.Study.TargetSeries.SeriesIndex == first)
                {
                    seriesAttr.Study.TargetSeries.SeriesIndex = second;
                }
                else if (seriesAttr.study != null && seriesAttr.Study.TargetSeries.SeriesIndex == second)
                {
                    seriesAttr.Study.TargetSeries.SeriesIndex = first;
                }
            }
        }

        /// <summary>
        /// A null pane creates a new pane and adds it to the chart; every series of the group is
        /// moved, not just this one.
        /// </summary>
        internal void AssignPane(Pane pane)
        {
            if (pane == null)
            {
                pane = new Pane();
                ((Chart)Ambient).Panes.Add(pane);
            }
            foreach (SeriesAttributes seriesAttr in GetSeriesGroup())
            {
                seriesAttr.Pane = pane;
            }
        }

        /// <summary>
        /// A null axis creates a new Y axis in this series' current pane, and the whole group is
        /// assigned to it.
        /// </summary>
        internal void AssignAxisY(AxisY axis)
        {
            if (axis == null)
            {
                axis = new AxisY();
                Pane.Axes.Add(axis);
            }
            foreach (SeriesAttributes seriesAttr in GetSeriesGroup())
            {
                seriesAttr.AxisY = axis;
            }
        }

        /// <summary>
        /// A null type removes the gallery attribute and clears both cached types. If SetAttribute
        /// reports no change, the cached types stay as they were.
        /// </summary>
        internal virtual void SetGalleryTypes(Gallery gallery, IGalleryType type, IGalleryTypeEx typeEx)
        {
            if (type == null)
            {
                RemoveAttribute(AttributeCode.Gallery);
                this.galleryTypeEx = null;
                this.galleryType = null;
                return;
            }
            if (!SetAttribute(AttributeCode.Gallery, gallery))
                return;
            this.galleryTypeEx = typeEx;
            this.galleryType = type;
        }

        internal bool HasMultipleDataFields()
        {
            int numFields;
            return TryGetDataFieldCount(out numFields);
        }

        /// <summary>
        /// Returns true only when Y is bound to more than one property. count reports the Y field's
        /// property count even when that count is 1, and 0 when nothing is bound.
        /// </summary>
        internal bool TryGetDataFieldCount(out int count)
        {
            if (this.bindings != null)
            {
                IDataFieldEx yField = this.bindings.Y;
                if (yField != null)
                {
                    count = yField.PropertyDescriptorCount;
                    return count > 1;
                }
            }
            count = 0;
            return false;
        }

        internal override object GetAttributeAt(AttributeCode code, int seriesIndex, int pointIndex, IHotSpot hotSpot)
        {
            // Text always resolves to null at this level.
            if (code == AttributeCode.Text)
            {
                return null;
            }
            // A calculated series takes its gallery from the study's default.
            if (code == AttributeCode.Gallery && IsCalculated)
            {
                return Study.DefaultGallery;
            }
            // For colors, the index comes from the bound Y field's settings when there is one,
            // otherwise from OriginalPosition, so the palette follows the original position rather
            // than the current one.
            if (code == AttributeCode.Color || code == AttributeCode.AlternateColor)
            {
                if (HasBindings && Bindings.Y != null)
                {
                    Bindings.Y.GetChartExtendedSettings().GetNextColorIndex(ref seriesIndex);
                }
                else
                {
                    seriesIndex = OriginalPosition;
                }
            }
            // A non-null default from the gallery type takes precedence over the inherited lookup.
            if (GalleryType is IGalleryDefaults)
            {
                object obj = ((IGalleryDefaults)GalleryType).GetAttribute(code);
                if (obj != null)
                    return obj;
            }
            return base.GetAttributeAt(code, seriesIndex, pointIndex, hotSpot);
        }

        protected internal override bool SetAttribute(AttributeCode attributeCode, object attributeValue)
        {
            // Text is pushed to the owning collection's labels under the current Series index
            // before it is stored.
            if (attributeCode == AttributeCode.Text && labelSetter != null)
            {
                labelSetter.SetLabel(Series, (string)attributeValue);
            }
            return base.SetAttribute(attributeCode, attributeValue);
        }

        protected internal override bool RemoveAttribute(AttributeCode attributeCode)
        {
            if (attributeCode == AttributeCode.Text && labelSetter != null)
            {
                labelSetter.SetLabel(Series, string.Empty);
            }
            else if (attributeCode == AttributeCode.Gallery)
            {
                galleryType = null;
                galleryTypeEx = null;
            }

            return base.RemoveAttribute(attributeCode);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool Apply(AttributesBase attributes)
        {
            // The gallery and gallery type are saved before base.Apply so that a change made by it
            // can be detected and the old defaults undone.
            var bkindex = attributes.gallery;
            var bklegend = attributes.galleryType;
            var retval = base.Apply(attributes);
            // When base.Apply changed the gallery, or when the series is calculated, this series'
            // resolved gallery, types and properties are written back, and the old type's defaults
            // are swapped for the new ones.
            if ((retval && bkindex != attributes.gallery) || IsCalculated)
            {
                attributes.gallery = Gallery;
                attributes.galleryTypeEx = GalleryTypeEx;
                attributes.galleryType = GalleryType;
                attributes.typeProp = TypeProp;
                CopyGalleryDefaults(attributes, bklegend as IGalleryDefaults);
            }
            return retval;
        }

        internal void CopyGalleryDefaults(AttributesBase attributes, IGalleryDefaults previousDefaults)
        {
            // Unless the series sets its own marker style, it defaults to Solid for galleries with
            // MarkerAlternate and to Hollow otherwise.
            if (GetAttribute(AttributeCode.MarkerStyle, false) == null)
            {
                attributes.markerStyle = (TypeProp & GalleryProp.MarkerAlternate) != 0 ? MarkerStyle.Solid : MarkerStyle.Hollow;
            }
            // Keys of the previous defaults are reset first and keys of the new defaults set
            // afterwards, so a key found in both ends with the new value; keys that are not
            // AttributeCode values are skipped.
            if (previousDefaults != null)
            {
                IEnumerator enumeratorA = previousDefaults.GetAttributeKeys();
                if (enumeratorA != null)
                {
                    while (enumeratorA.MoveNext())
                    {
                        if (enumeratorA.Current.GetType() != typeof(AttributeCode))
                            continue;
                        AttributeCode key = (AttributeCode)enumeratorA.Current;
                        attributes.ResetAttribute(key);
                    }
                }
            }
            IGalleryDefaults newDefaults = attributes.galleryType as IGalleryDefaults;
            if (newDefaults != null)
            {
                IEnumerator enumeratorB = newDefaults.GetAttributeKeys();
                if (enumeratorB != null)
                {
                    while (enumeratorB.MoveNext())
                    {
                        if (enumeratorB.Current.GetType() != typeof(AttributeCode))
                            continue;
                        AttributeCode key = (AttributeCode)enumeratorB.Current;
                        attributes.SetAttribute(key, newDefaults.GetAttribute(key));
                    }
                }
            }
        }

        internal bool HasBindings
        {
            get
            {
                // Checks the field, so it never creates bindings; it is true if any one of X, Y or
                // YFrom is bound.
                return bindings != null && ((bindings.X != null) || (bindings.Y != null) || (bindings.YFrom != null));
            }
        }

        LegendItemReference ILegendItem.Parent
        {
            get
            {
                // A series has no parent unless the chart has more than one pivot group; otherwise
                // a negative index picks the group entry. For example, Series 5 with 3 groups
                // gives -(5 % 3 + 1) = -3.
                if (Ambient.ScaleInfo.m_pivotGroupCount <= 1)
                    return null;
                return new LegendItemReference(
                    (ILegendBoxItemCollection)labelSetter,
                    -(Series % Ambient.ScaleInfo.m_pivotGroupCount + 1));
            }
        }

        bool ILegendItem.ContinousMarker
        {
            get
            {
                return false;
            }
        }

        string ILegendItem.KeyText
        {
            get { return null; }
        }

        string ILegendItem.LegendText
        {
            get
            {
                // Explicit text wins; otherwise the table mask is filled with the 1-based original
                // position, so position 0 shows as 1.
                if (Text != null || Ambient == null)
                    return Text;
                return string.Format(
                            ((IStringAmbient)Ambient).Culture,
                            ((IStringAmbient)Ambient).GetStringFromTable("LegMask.Series"),
                            originalPosition + 1);
            }
        }

        int ILegendItem.Index
        {
            get { return Series; }
        }

        ILegendItemCollection ILegendItem.Collection
        {
            get { return (ILegendItemCollection)labelSetter; }
        }

        AttributesBase ILegendItem.GetAttributes(PaintMarkBase paint)
        {
            AttributesBase group = paint.GetSeriesAttributes(Series);

            // The painter's attributes are changed in place: markers become rectangles for
            // galleries without markers, and in 3D for any gallery except Scatter.
            if ((group.typeProp & GalleryProp.Marker) == 0 ||
                (paint.IsFlag(AttributesFlags.Show3D) && group.gallery != Gallery.Scatter))
            {
                group.markerShape = MarkerShape.Rect;
            }
            return group;
        }

        bool ILegendItem.ShouldDrawLine(AttributesBase attributes)
        {
            // A line is drawn only for galleries that need a pen, and only outside 3D.
            return ((attributes.typeProp & GalleryProp.NeedPen) != 0) && !attributes.IsFlag(AttributesFlags.Show3D);
        }

        /// <summary>
        /// Gets or sets the gallery type of the series.
        /// </summary>
        [NotifyParentProperty(true)]
        public Gallery Gallery
        {
            get { return (Gallery)GetAttribute(AttributeCode.Gallery, true); }
            set
            {
                // With an ambient, the gallery goes through the global attributes, which also pick
                // the gallery types; without one, only the raw value is stored.
                if (Ambient != null)
                {
                    ((GlobalAttributes)FallBackAttributes.source).ApplyGalleryToSeries(this, value, ValidateGallery);
                    return;
                }
                SetAttribute(AttributeCode.Gallery, value);
            }
        }

        /// <summary>
        /// Gets or sets the X axis used by the series.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public AxisX AxisX
        {
            get { return (AxisX)GetAttribute(AttributeCode.AxisX, true); }
            set
            {
                SetAttribute(AttributeCode.AxisX, value);
                base.RequestRepaint(RepaintFlags.SizeChanged | RepaintFlags.Invalidate);
            }
        }

        /// <summary>
        /// Gets or sets the Y axis used by the series.
        /// </summary>
        [NotifyParentProperty(true)]
        [TypeConverter(typeof(AxisSelectionConverter))]
        public AxisY AxisY
        {
            get { return (AxisY)GetAttribute(AttributeCode.AxisY, true); }
            set
            {
                SetAttribute(AttributeCode.AxisY, value);
                // Changing the Y axis also requests a scale recalculation, which AxisX does not.
                base.RequestRepaint(RepaintFlags.SizeChanged | RepaintFlags.Invalidate | RepaintFlags.RecalcScale);
            }
        }

        /// <summary>
        /// Gets or sets the pane in which the series is displayed.
        /// </summary>
        [TypeConverter(typeof(PanesSelectionConverter))]
        [NotifyParentProperty(true)]
        public Pane Pane
        {
            get
            {
                // The pane is not stored separately; it is the pane of the series' Y axis.
                AxisY axis = (AxisY)GetAttribute(AttributeCode.AxisY, true);
                return axis.Pane;
            }
            set
            {
                // Null removes the series' own Y axis attribute.
                if (value == null)
                {
                    RemoveAttribute(AttributeCode.AxisY);
                    base.RequestRepaint(RepaintFlags.SizeChanged | RepaintFlags.Invalidate | RepaintFlags.RecalcScale);
                    return;
                }
                // Only the series' own axis is checked: if it already lives in the target pane
                // nothing changes, otherwise the pane's first axis is used.
                AxisY axis = (AxisY)GetAttribute(AttributeCode.AxisY, false);
                if (axis != null && axis.Pane == value)
                    return;
                axis = value.Axes[0];
                SetAttribute(AttributeCode.AxisY, axis);
                base.RequestRepaint(RepaintFlags.SizeChanged | RepaintFlags.Invalidate | RepaintFlags.RecalcScale);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the series is stacked.
        /// </summary>
        [NotifyParentProperty(true)]
        public bool Stacked
        {
            get
            {
                // Any stored Stacked value other than No reads as true; the setter only ever
                // stores Normal or No.
                global::ChartFX.WinForms.Stacked stacked = (global::ChartFX.WinForms.Stacked)GetAttribute(AttributeCode.Stacked, true);
                return stacked != global::ChartFX.WinForms.Stacked.No;
            }
            set
            {
                SetAttribute(AttributeCode.Stacked, value ? global::ChartFX.WinForms.Stacked.Normal : global::ChartFX.WinForms.Stacked.No);
                base.RequestRepaint(RepaintFlags.SizeChanged | RepaintFlags.Invalidate | RepaintFlags.LegendBox | RepaintFlags.RecalcScale);
            }
        }

        /// <summary>
        /// Gets or sets the interval at which markers are drawn.
        /// </summary>
        [NotifyParentProperty(true)]
        public short MarkerStep
        {
            get { return (short)GetAttribute(AttributeCode.MarkerStep, true); }
            set
            {
                SetAttribute(AttributeCode.MarkerStep, value);
                base.RequestRepaint(RepaintFlags.Invalidate);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the series is visible.
        /// </summary>
        [DefaultValue(true)]
        [NotifyParentProperty(true)]
        public bool Visible
        {
            get
            {
                // A series flagged visible still reports false when its pane is hidden.
                bool visible = (bool)GetAttribute(AttributeCode.Visible, true);
                Pane pane = Pane;
                if (pane != null)
                    visible = visible && pane.Visible;
                return visible;
            }
            set
            {
                SetAttribute(AttributeCode.Visible, value);
                base.RequestRepaint(RepaintFlags.SizeChanged | RepaintFlags.Invalidate | RepaintFlags.RecalcLayout | RepaintFlags.ApplyToAll | RepaintFlags.RecalcScale);
            }
        }

        /// <summary>
        /// Gets or sets the color of the series.
        /// </summary>
        [NotifyParentProperty(true)]
        public override Color Color
        {
            get { return (Color)GetAttribute(AttributeCode.Color, true); }
            set
            {
                // Color.Empty is passed as null rather than as a color value.
                SetAttribute(AttributeCode.Color, value.IsEmpty ? null : (object)value);
                base.RequestRepaint(RepaintFlags.InvalidateAll);
            }
        }

        /// <summary>
        /// Gets or sets the font used to draw markers.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Font MarkerFont
        {
            get { return (Font)GetAttribute(AttributeCode.MarkerFont, true); }
            set
            {
                SetAttribute(AttributeCode.MarkerFont, value);
                base.RequestRepaint(RepaintFlags.Invalidate);
            }
        }

        /// <summary>
        /// Gets or sets the original position of the series.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int OriginalPosition
        {
            get { return this.originalPosition; }
            set
            {
                // Setting marks the slot as set and asks for the series to be reordered.
                this.originalPosition = propertyManager.Set<int>(value, SeriesAttributeIndex.OriginalPositionIndex);
                base.RequestRepaint(RepaintFlags.ReorderSeries);
            }
        }

        /// <summary>
        /// Gets the data bindings of the series.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [NotifyParentProperty(true)]
        public SeriesBindings Bindings
        {
            get
            {
                // The first read creates the bindings with the current ambient and marks the slot
                // as set; HasBindings tests for bindings without creating them.
                if (this.bindings == null)
                    this.bindings = propertyManager.Set<SeriesBindings>(new SeriesBindings(Ambient), SeriesAttributeIndex.BindingsIndex);
                return this.bindings;
            }
        }

        /// <summary>
        /// Gets the minimum value of the series.
        /// </summary>
        [Browsable(false)]
        public DataUnit DataMin
        {
            get
            {
                // Finds the index of this series' smallest Y value in the ambient's data, then
                // reads the value at that index; DataMax does the same for the largest.
                IDataElement y = ((IDualData)Ambient).Data.Y;
                return (DataUnit)y[y.GetMinIndex(Series)];
            }
        }

        /// <summary>
        /// Gets the maximum value of the series.
        /// </summary>
        [Browsable(false)]
        public DataUnit DataMax
        {
            get
            {
                IDataElement y = ((IDualData)Ambient).Data.Y;
                return (DataUnit)y[y.GetMaxIndex(Series)];
            }
        }

        [Browsable(false)]
        internal SeriesStatistics Calculator
        {
            get
            {
                // Created on first use; SetAmbient later rebinds it to this series.
                if (this.calculator == null)
                    this.calculator = new SeriesStatistics(this);
                return this.calculator;
            }
        }

        /// <summary>
        /// Gets the study calculated for the series.
        /// </summary>
        [Browsable(false)]
        public SeriesStudy Study
        {
            get
            {
                // As with Bindings, the first read creates a study and marks its slot as set.
                if (this.study == null)
                    this.study = propertyManager.Set<SeriesStudy>(new SeriesStudy(this), SeriesAttributeIndex.StudyIndex);
                return this.study;
            }
        }

        /// <summary>
        /// Moves the series to the front of the collection.
        /// </summary>
        public void BringToFront()
        {
            // Each member of the group is moved one slot at a time into positions 0, 1, and so on.
            // For example, a group at 4 and 5 moves 4 to 0 through four swaps, then the other
            // member, still at 5, to 1. Study targets are swapped with each move.
            SeriesAttributesCollection collection = labelSetter as SeriesAttributesCollection;
            int position = 0;
            foreach (SeriesAttributes series in GetSeriesGroup())
            {
                int index = collection.IndexOf(series);
                while (index != position)
                {
                    int target = index - 1;
                    SwapStudyTargets(index, target);
                    collection.Swap(index, target);
                    index = target;
                }
                position++;
            }
            Ambient.Repaint(RepaintFlags.ReorderSeries | RepaintFlags.RecalcLayout | RepaintFlags.RecalcScale);
        }

        /// <summary>
        /// Moves the series to the back of the collection.
        /// </summary>
        public void SendToBack()
        {
            // Each member is moved up to the last slot in turn, which pushes earlier members down
            // by one. For example, with 8 series and a group at 4 and 5, the first ends at 6 and
            // the second at 7, keeping their order.
            SeriesAttributesCollection collection = labelSetter as SeriesAttributesCollection;
            int last = collection.Count - 1;
            foreach (SeriesAttributes series in GetSeriesGroup())
            {
                int index = collection.IndexOf(series);
                while (index != last)
                {
                    int target = index + 1;
                    SwapStudyTargets(index, target);
                    collection.Swap(index, target);
                    index = target;
                }
            }
            Ambient.Repaint(RepaintFlags.ReorderSeries | RepaintFlags.RecalcLayout | RepaintFlags.RecalcScale);
        }

        /// <summary>
        /// Draws the marker of the series at the specified point.
        /// </summary>
        public void DrawMarker(Graphics g, Point pt, int item, int radius, bool drawLine)
        {
            // A temporary painter for the chart is set up for this one marker and released
            // afterwards.
            SeriesPainter painter = new SeriesPainter(Ambient as Chart, false);
            painter.m_gx = new GraphicsEx(g);
            painter.SetupPaintRange(false);
            AttributesBase attributes = painter.GetSeriesAttributes(Series);
            // An item of -1 draws with the series attributes; any other item uses that point's
            // attributes.
            if (item != -1)
                attributes = painter.GetPointAttributes(attributes, item);
            // The radius replaces the marker size and is cast to short.
            attributes.markerSize = (short)radius;
            painter.DrawSeriesMarker(pt.X, pt.Y, 0, drawLine, attributes);
            painter.ReleasePaintResources();
        }

        /// <summary>
        /// Returns a string representing the series.
        /// </summary>
        public override string ToString()
        {
            // -1 means the series has no index yet. Otherwise the text is used, and failing that
            // the mask with the 1-based original position; without an ambient, position 2 gives
            // "Series 3".
            if (Series == -1)
                return "New Series";
            string text = Text;
            if (!string.IsNullOrEmpty(text))
                return text;
            CultureInfo culture;
            string mask;
            if (Ambient == null)
            {
                culture = null;
                mask = "Series {0}";
            }
            else
            {
                culture = ((IStringAmbient)Ambient).Culture;
                mask = ((IStringAmbient)Ambient).GetStringFromTable("LegMask.Series");
            }
            return string.Format(culture, mask, originalPosition + 1);
        }

        private bool ShouldSerializeStacked()
        {
            return GetAttribute(AttributeCode.Stacked, false) != null;
        }

        internal virtual bool ShouldSerializeGallery()
        {
            return GetAttribute(AttributeCode.Gallery, false) != null;
        }

        internal virtual bool ShouldSerializeMarkerStep()
        {
            return GetAttribute(AttributeCode.MarkerStep, false) != null;
        }

        /// <summary>
        /// Only Y axes other than index 0 are written.
        /// </summary>
        internal virtual bool ShouldSerializeAxisY()
        {
            return AxisY.Index != 0;
        }

        internal virtual bool ShouldSerializePane()
        {
            return Pane.Index != 0;
        }

        /// <summary>
        /// Text is written only when the base wants it and the chart has no data source; with no
        /// ambient, the base decides alone.
        /// </summary>
        internal override bool ShouldSerializeText()
        {
            if (!base.ShouldSerializeText())
                return false;
            if (Ambient == null)
                return true;
            return !Ambient.HasDataSource;
        }

        internal void ResetBindings()
        {
            // Resets the slot to null through the manager, which clears its set mark.
            this.bindings = propertyManager.Reset<SeriesBindings>(SeriesAttributeIndex.BindingsIndex, null);
        }

        /// <summary>
        /// Slot numbers into propertyManager; they must keep the order of PropertyNames.
        /// </summary>
        private static class SeriesAttributeIndex
        {
            public const int OriginalPositionIndex = 0;
            public const int BindingsIndex = 1;
            public const int StudyIndex = 2;
        }
    }
}
