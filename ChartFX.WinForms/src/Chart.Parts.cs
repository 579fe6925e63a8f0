/*
 * Rebuilds the chart's sub-objects after persisted settings have been read, and reads and writes a
 * key/value string table. It also exposes the chart through its ambient, selection, tooltip and
 * list-source interfaces. InitializeChartParts creates any part that is still null and points
 * every part back at this chart. It then re-docks the bars, rebuilds the commands and toolbars,
 * rebinds the data and requests a full repaint. BeginUpdate2 and EndUpdate2 set and clear a state
 * flag around detaching and reattaching extensions. The selection getters read data values and,
 * when a value comes back null, have the data settings read data and try once more.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ChartFX.WinForms {
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.Serialization;
    using SysaVo.WinForms.Internal;
    using ChartFX.WinForms.Internal;

	public partial class Chart
		: Control,
			IPropertyManagerContainer, IFrameClient, ChartFX.WinForms.Adornments.Internal.IAdornmentHost, IContainerX, IDualData, IDataAmbient, IPaintDCHost,
            IPersistable, IItemSelectionProvider, IToolTipSelectionProvider, IListSource, SysaVo.WinForms.Data.Internal.IDataFieldContainer,
            IReversibleOperationProvider, ISerializable, ISupportInitialize, IHitTestHandler
    {
		/// <summary>
		/// mask holds the reader's FileContents bits; it is only checked at the end, to decide
		/// whether the scale must be recalculated.
		/// </summary>
		private void InitializeChartParts(IPersistReader persist) {
            FileContents mask = (FileContents)persist.FileContents;
            if (this.AxisXCollection == null) 
                this.AxisXCollection = new AxisXCollection(this);
            if (this.PaneCollection == null)
                this.PaneCollection = new PaneCollection((IAmbient)this);
            if (chartMargins == null)
                chartMargins = new Margins(this);
            if (attributes3D == null)
                attributes3D = new Attributes3D(this);
            // A newly created GlobalAttributes gets its gallery attribute reset, while one that
            // already exists is only reattached to this chart.
            if (globalAttributes == null) {
                globalAttributes = new GlobalAttributes(this);
                globalAttributes.ResetGalleryAttribute();
            }
            else
                globalAttributes.AttachChart(this);
            if (highlightAttributes == null)
                highlightAttributes = new HighlightAttributes(this);
            if (personalizeAttributes == null)
                personalizeAttributes = new PersonalizeAttributes(this);
            if (selection == null)
                selection = new SelectionAttributes(this);
            if (dataValues == null) {
                dataValues = new DataValues(this);
            }
            if (actionBar != null)
                actionBar.AttachAmbient((IFrameAmbient)this);
            // chartData and randomData are both pointed at the same dataValues object, which was
            // ensured just above.
            chartData = dataValues;
            if (randomData != null)
                randomData.SetDataValues(dataValues);
            if (undoHistory == null)
                undoHistory = new UndoRedo(this);
            else if (undoHistory.Chart == null)
                undoHistory.Chart = this;

            // The orientation comes from globalAttributes, which is non-null here because it was
            // created above if missing; the style mask is applied after Reset.
            scaleInfo.m_horizontalChart = globalAttributes.IsHorizontalChart();
            scaleInfo.Reset();
            scaleInfo.m_chartStyleMask = chartStyles;
            ((IAmbient)this).ReloadLegendBox();
            // The frame is emptied, then the bars are docked again in this order; DockBar skips
            // null bars, so absent bars are simply left out.
            frame.RemoveAll(false);
            this.DockBar(toolBar);
            this.DockBar(bottomToolBar);
            this.DockBar(LegendBox);
            this.DockBar(dataGrid);

            // Every part is given this chart as its ambient, including parts that were read from
            // the stream rather than created above.
            AmbientUtils.SetAmbient(this.TitleCollection, this);
            AmbientUtils.SetAmbient(dataValues, this);
            AmbientUtils.SetAmbient(this.SeriesAttributes, this);
            AmbientUtils.SetAmbient(this.PointAttributes, this);
            AmbientUtils.SetAmbient(printer, this);
            AmbientUtils.SetAmbient(this.ConditionalAttributesCollection, this);
            AmbientUtils.SetAmbient(this.PaneCollection, this);
            AmbientUtils.SetAmbient(this.AxisXCollection, this);
            AmbientUtils.SetAmbient(chartMargins, this);
            AmbientUtils.SetAmbient(attributes3D, this);
            AmbientUtils.SetAmbient(selection, this);
            AmbientUtils.SetAmbient(highlightAttributes, this);
            AmbientUtils.SetAmbient(dataGrid, this);
            AmbientUtils.SetAmbient(legendBox, this);
            AmbientUtils.SetAmbient(toolBar, this);
            AmbientUtils.SetAmbient(bottomToolBar, this);
            AmbientUtils.SetAmbient(analysisViews, this);

            this.AttachHost(adornment);

            if (dataSourceSettings != null)
                dataSourceSettings.AttachChart(this);
            if (personalizeAttributes != null)
                personalizeAttributes.AttachChart(this);
            // When commands exists, the second argument is true only if toolCommands is a
            // different object; toolCommands is cleared at the end of this method.
            if (commands != null)
                this.InitializeCommands(true, toolCommands != commands, true);
            this.InitializeCommands(false, false, false);
            // The same command set feeds both toolbars; the third argument is false for the top
            // bar and true for the bottom one.
            if (toolBar != null)
                ToolBarHelper.SetupToolBar(commands, toolBar.InnerToolBar, false, IsRichClient);
            if (bottomToolBar != null)
                ToolBarHelper.SetupToolBar(commands, bottomToolBar.InnerToolBar, true, IsRichClient);
            // Extensions are reattached and the gallery type is reactivated before compaction and
            // binding, so those steps run with Flag16 already cleared.
            this.EndUpdate2();
            // Data that was stored compacted is compacted again by the same CompactedBy amount.
            if (dataValues.Compacted)
                dataValues.Compact(dataValues.CompactedBy);
            this.BindSeriesData();
            this.RefreshGalleryLayout();
            // Conditional attributes resume updating and are recalculated only after series data
            // has been bound.
            if (this.ConditionalAttributesCollection != null) {
                this.ConditionalAttributesCollection.ResumeUpdate();
                this.ConditionalAttributesCollection.Recalculate();
            }
            // One repaint requests margins, 3D, series order, binding, commands and full layout
            // together; NoDirty is part of the request.
            this.Repaint(RepaintFlags.Margins | RepaintFlags.SizeChanged | RepaintFlags.Update3D | RepaintFlags.ReorderSeries | RepaintFlags.DataBind | RepaintFlags.CommandsAll | RepaintFlags.NoDirty | RepaintFlags.RecalcLayoutFull | RepaintFlags.InvalidateAll);
            // Removes one level of the frame's layout-ignore counter.
            frame.IgnoreLayout -= 1;
            // For example, a stream whose FileContents lacks the Scale bit gets an extra
            // RecalcScale repaint, as does any read with KeepOldValues.
            if (((persist.Style & SysaVo.WinForms.Internal.PersistableStyle.KeepOldValues) != 0) || ((mask & FileContents.Scale) == 0))
                this.Repaint(RepaintFlags.RecalcScale);
            toolCommands = null;
		}

        private void ReadStyle(IPersistReader persist) {
            // The licence values are written without names, which the text (XML) writer leaves
            // out; there is nothing to read there.
            if ((persist.Style & SysaVo.WinForms.Internal.PersistableStyle.HumanReadable) != 0)
                return;
            // In binary streams this consumes one unnamed string and then one RenderFlags enum
            // value, in that order; neither value is stored.
            string name = null;
            persist.Read(null, ref name);
            bool found;
            persist.ReadEnum(null, typeof(RenderFlags), out found);
        }

        /// <summary>
        /// Sets Flag16, deactivates the extended gallery type and detaches extensions; EndUpdate2
        /// undoes these steps in reverse order.
        /// </summary>
        private void BeginUpdate2() {
            stateFlags |= RenderOptions.Flag16;
            globalAttributes.ActivateGalleryTypeEx(false);
            if (extensions != null)
                extensions.AttachChart(null);
        }

        private void EndUpdate2() {
            if (extensions != null)
                extensions.AttachChart(this);
            globalAttributes.ActivateGalleryTypeEx(true);
            stateFlags &= ~RenderOptions.Flag16;
        }

        /// <summary>
        /// Writes a bool, then Key/Value pairs, then an empty Key as the end marker. For example,
        /// {"a":"x"} is written as true, "a", "x", "".
        /// </summary>
        private void WriteStringTable(IPersistWriter persist) {
            bool hasTable = (StringTable != null);
            persist.Write("StringTable", hasTable);
            if (!hasTable)
                return;
            foreach (KeyValuePair<string, string> entry in StringTable) {
                persist.Write("Key", entry.Key);
                persist.Write("Value", entry.Value);
            }
            persist.Write("Key", string.Empty);
        }

        /// <summary>
        /// Reads pairs until the key is null or empty, passing each pair to SetMessageText; a
        /// stored entry with an empty key would stop the loop at that point.
        /// </summary>
        private void ReadStringTable(IPersistReader persist) {
            bool hasTable = false;
            persist.Read("StringTable", ref hasTable);
            if (!hasTable)
                return;
            string key = string.Empty;
            persist.Read("Key", ref key);
            while ((key != null) && (key.Length != 0)) {
                string value = null;
                persist.Read("Value", ref value);
                SetMessageText(key, value);
                persist.Read("Key", ref key);
            }
        }

		/// <summary>
		/// Null bars are ignored, so callers can pass optional bars unchecked.
		/// </summary>
		private void DockBar(IDockableBar bar) {
            if (bar == null)
                return;
            this.AddDockableBar(bar);
		}

        /// <summary>
        /// IToolTipSelectionProvider implementation
        /// </summary>
        object IToolTipSelectionProvider.ToolTipSelectedItem {
            get { return this.dataSourceObject; }
        }
        /// <summary>
        /// A point hit records the series index and the point index (the latter in pendingUpdates)
        /// and wraps that point's data value. Any other object clears all three fields, using -1
        /// for no index, but only if an item was held.
        /// </summary>
        void IToolTipSelectionProvider.UpdateSelectedItem(object aObject)
        {
            PointHitElement info = (aObject as PointHitElement);
            if (info != null) {
                toolTipSeriesIndex = info.GetSeriesIndex();
                pendingUpdates = info.GetPointIndex();
                object value = this.GetDataValueAt(info.GetSeriesIndex(), info.GetPointIndex());
                dataSourceObject = Selection.WrapDataItem(value, DataSourceSettings.DataProvider, extensions);
                return;
            }
            if (dataSourceObject != null) {
                dataSourceObject = null;
                toolTipSeriesIndex = -1;
                pendingUpdates = -1;
            }
        }

		/// <summary>
		/// IItemSelectionProvider implemenation
		/// </summary>
		object IItemSelectionProvider.SelectedItem {
            get {
                // One wrapped item is produced per selected series/point pair. Null items and
                // items already in the list are skipped. The loop reads MultipleSelectedPoint at
                // each index of MultipleSelectedSeries.
                if (Selection.AllowMultiple) {
                    List<object> points = new List<object>(selection.MultipleSelectedSeries.Count);
                    for (int index = 0; index < Selection.MultipleSelectedSeries.Count; index++) {
                        object value = GetDataValueAt(Selection.MultipleSelectedSeries[index], Selection.MultipleSelectedPoint[index]);
                        // A null value triggers a single ReadData call and one retry; if the value
                        // is still null, WrapDataItem receives null.
                        if (value == null) {
                            this.DataSourceSettings.ReadData();
                            value = GetDataValueAt(Selection.MultipleSelectedSeries[index], Selection.MultipleSelectedPoint[index]);
                        }
                        object item = Selection.WrapDataItem(value, this.DataSourceSettings.DataProvider, extensions);
                        if ((item != null) && !points.Contains(item))
                            points.Add(item);
                    }
                    return IndexableEnumerable<object>.FromList(points);
                }
                // An index of -1 in either field means no selection, so null is returned without
                // reading data.
                if ((selection.SelectedSeries == -1) || (selection.SelectedPoint == -1))
                    return null;
                object objPoint = GetDataValueAt(selection.SelectedSeries, selection.SelectedPoint);
                if (objPoint == null) {
                    this.DataSourceSettings.ReadData();
                    objPoint = GetDataValueAt(selection.SelectedSeries, selection.SelectedPoint);
                }
                return Selection.WrapDataItem(objPoint, DataSourceSettings.DataProvider, extensions);
            }
		}

		/// <summary>
		/// IItemSelectionProvider implemenation
		/// </summary>
		bool IItemSelectionProvider.AllowMultiple {
            get {
                return Selection.AllowMultiple;
            }
            set {
                Selection.AllowMultiple = value;
            }
		}

		/// <summary>
		/// IItemSelectionProvider implemenation
		/// </summary>
		public event EventHandler SelectionChanged {
            // Handlers are stored on Selection, so they follow that object rather than this chart.
            add { Selection.SelectionChanged += value; }
            remove {Selection.SelectionChanged -= value; }
		}

		/// <summary>
		/// IItemSelectionProvider implemenation
		/// </summary>
		IIndexableEnumerable<System.ComponentModel.PropertyDescriptor> IItemSelectionProvider.GetItemProperties() {
            // Property descriptors come from Selection for the current data provider and
            // extensions.
            return IndexableEnumerable<PropertyDescriptor>.FromArray(Selection.GetDataProperties(DataSourceSettings.DataProvider, Extensions));
		}
        /// <summary>
        /// Created on first access and cached; every later call returns the same provider.
        /// </summary>
        private SysaVo.WinForms.Data.Internal.IRandomAccessDataProvider BindingSource {
            get {
                if (randomAccessProvider == null)
                    randomAccessProvider = DataSourceSettings.GetRandomAccessProvider();
                return randomAccessProvider;
            }
        }

        /// <summary>
        /// Built lazily over BindingSource, so the first access also creates the random-access
        /// provider.
        /// </summary>
        private SysaVo.WinForms.Data.Internal.BindingListSource BindingListSource {
            get {
                if (bindingListSource == null)
                    bindingListSource = new SysaVo.WinForms.Data.Internal.BindingListSource(BindingSource, this, true);
                return bindingListSource;
            }
        }

		/// <summary>
		/// Always reports true.
		/// </summary>
		bool System.ComponentModel.IListSource.ContainsListCollection {
			get { return true; }
		}
		System.Collections.IList System.ComponentModel.IListSource.GetList() {
			return BindingListSource;
		}


        System.Drawing.Font IDisplayAmbient.AmbientFont {
            get { 
                return Font;
            }
        }

        /// <summary>
        /// Background, plot-area and text colors set on the chart win over the palette. This is
        /// decided by whether propertyManager reports index 18, 19 or 20 as set. For example,
        /// PlotArea3D with 19 unset falls through to the palette.
        /// </summary>
        System.Drawing.Color IDisplayAmbient.GetElementColor(ElementColor aElementColor) {
            switch(aElementColor) {
                case ElementColor.Background:
                    if (propertyManager.IsSet(18))
                        return this.backColor;
                    break;
                case ElementColor.PlotArea2D:
                case ElementColor.PlotArea3D:
                    if (propertyManager.IsSet(19))
                        return this.plotAreaColor;
                    break;
                case ElementColor.AxisLabels:
                case ElementColor.PointLabels:
                case ElementColor.TitlesFore:
                case ElementColor.LegendText:
                case ElementColor.DataFore:
                    if (propertyManager.IsSet(20))
                        return this.foreColor;
                    break;
            }
            return palette.GetElementColor(aElementColor);
        }

        void IDisplayAmbient.Repaint() {
            this.Repaint(RepaintFlags.Invalidate);
        }
        int IDisplayAmbient.LogicalToPhysical(int value)    {
            return scaleInfo.LogicalToPhysical(value);
        }
        /// <summary>
        /// The caller's flags are widened with SizeChanged and Invalidate before the repaint.
        /// </summary>
        void IFrameAmbient.UpdateMargin(RepaintFlags updateFlags) {
            this.Repaint(updateFlags | RepaintFlags.SizeChanged | RepaintFlags.Invalidate);
        }
        void IFrameAmbient.GetMargins(SysaVo.WinForms.Internal.IGraphicsEx graphicsEx, ref Size size2D, ref Size size3D)
        {
            scaleInfo.GetAreaMargins(graphicsEx, ref size2D, ref size3D);
        }
    
        bool IFrameAmbient.IsSerializing {
            get { return IsSerializing; }
        }
        Object IFrameAmbient.Control {
            get { return this; }
        }
        void  IAmbient.Repaint(RepaintFlags updateFlags)  {
            this.Repaint(updateFlags);
        }
        /// <summary>
        /// A layout recalculation also invalidates the frame.
        /// </summary>
        void IDisplayAmbient.RecalcLayout() {
            this.Repaint(RepaintFlags.RecalcLayout | RepaintFlags.InvalidateFrame);
        }
        string IStringAmbient.GetStringFromTable(string key) {
            return GetLocalizedString(key);
        }
        /// <summary>
        /// aIndex is used directly as an index into palette.Colors, with no range check in this
        /// method.
        /// </summary>
        Color IAmbient.GetPaletteColor(int aIndex)    {
            return palette.Colors[aIndex];
        }

        Color IAmbient.GetDefaultSeriesColor(int aIndex) {
            return palette.GetSeriesColor(aIndex);
        }

    }
}
