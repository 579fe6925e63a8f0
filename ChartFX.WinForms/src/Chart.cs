/*
 * Declares the Chart control, its state and the plumbing that carries its property-manager state
 * into and out of a binary stream. BuildPropertyContainers gathers the chart's nested sub-objects,
 * each under a numeric id, into a fresh collection on every call. The save, restore and dirty-flag
 * methods handle the chart's own propertyManager first, then hand that collection the same
 * propertyManager by reference so it can walk the children. Each interface member is implemented
 * explicitly and forwards to a protected virtual method, so a derived chart that overrides one
 * also changes what interface callers get.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using ChartFX.WinForms.Adornments;
using ChartFX.WinForms.Adornments.Internal;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;


namespace ChartFX.WinForms
{
    /// <summary>
    /// The Chart class represents a powerful plotting engine. Add this component to a form
    /// and it will appear as a general 2D graphical figure. By setting its properties, data
    /// and appearance, you will create a perfect charting and data visualization tool.
    /// </summary>
    [Serializable]
    [LicenseProvider(typeof(ChartLicenseProvider))]
    [ToolboxItem(typeof(ChartToolboxItem))]
    [XmlDescription("Chart")]
    [ComplexBindingPropertiesAttribute("DataSource", "DataMember")]
    [Designer("ChartFX.Designer.WinFormsDesigner,ChartFX.Designer.8, Version=8.0.5128.33636, Culture=neutral, PublicKeyToken=a1878e2052c08dce")]
    [DefaultProperty("AllSeries")]
    public partial class Chart: System.Windows.Forms.Control, IPropertyManagerContainer,
        IFrameClient, IAdornmentHost, IContainerX, IDualData, IDataAmbient, IPaintDCHost,
        IPersistable, IItemSelectionProvider, IToolTipSelectionProvider, IListSource,
        IDataFieldContainer, IReversibleOperationProvider, ISerializable, ISupportInitialize, IHitTestHandler
    {
        #region Fields

        internal const int DefaultPaddingX = 26;

        internal const int DefaultPaddingY = 20;

        private const int DefaultSpacing = 15;

        internal const int DefaultWidth = 375;

        internal const int DefaultHeight = 250;

        internal const Gallery DefaultGallery = Gallery.Gantt;

        internal const string DefaultMaskName = "Mask.Default";

        internal const string DefaultViewName = "Default View";

        /// <summary>
        /// NaN never compares equal to anything, itself included, so code testing for this value
        /// has to use double.IsNaN rather than ==.
        /// </summary>
        public const double Hidden = double.NaN;

        internal const RenderOptions DefaultChartKind = RenderOptions.Standard;

        public const string DesignerAssemblyName = "ChartFX.Designer.8, Version=8.0.5128.33636, Culture=neutral, PublicKeyToken=a1878e2052c08dce";

        private static readonly string[] PropertyNames;

        DataValues dataValues;

        DataValues chartData;

        DataSourceSettings dataSourceSettings;

        DataAnalysisViewCollection analysisViews;

        Margins chartMargins;

        ChartStyles chartStyles;

        AllowChanges allowChanges;

        SysaVo.WinForms.Internal.SmoothFlags smoothFlags;

        bool zoomEnabled;

        Color backColor;

        ChartFX.WinForms.Internal.ElementColor elementColor;

        Color plotAreaColor;

        Color foreColor;

        Color pageColor;

        ChartFX.WinForms.Internal.Palette palette;

        AxesStyle axesStyle;

        RenderOptions stateFlags;

        string toolTipFormat;

        FileContents contents;

        FileContents templateContents;

        System.Globalization.CultureInfo culture;

        Attributes3D attributes3D;

        GlobalAttributes globalAttributes;

        SelectionAttributes selection;

        DrillDownType drillDownType;

        int pendingUpdates;

        int toolTipSeriesIndex;

        object dataSourceObject;

        SubscriptionLicense layoutEngine;

        /// <summary>
        /// Being volatile, reads and writes of this static are not cached or reordered across
        /// threads, and every Chart instance shares the one value.
        /// </summary>
        static volatile ResourceManager resourceManager;

        static ResourceSet cachedResources;

        static object resourceLock;

        static ResourceSet fallbackResources;

        ResourceSet stringResources;

        IAdornment adornment;

        HighlightAttributes highlightAttributes;

        RandomData randomData;

        PersonalizeAttributes personalizeAttributes;

        ExtensionCollection extensions;

        Printer printer;

        Font chartFont;

        LegendBox legendBox;

        DataGrid dataGrid;

        ChartFX.WinForms.Internal.IFrame frame;

        CommandCollection commands;

        DockableToolBar toolBar;

        DockableToolBar bottomToolBar;

        ChartCommands interactionHandler;

        CollectionState actionBar;

        UndoRedo undoHistory;

        ActionBarSettings actionBarSettings;

        string[] seriesNames;

        ChartGeometry geometryState;

        List<IOverlayItem> overlayItems;

        #region Private static fields

        private static ChartFX.WinForms.Internal.Palette defaultPalette;

        /// <summary>
        /// Static and volatile like resourceManager, so the default names are shared by every chart
        /// and each thread sees the latest assigned array.
        /// </summary>
        private static volatile string[] defaultNames;

        #endregion

        ConfigureChartViewDelegate configureViewHandler;

        MemoryStream layoutStream;

        CommandCollection toolCommands;

        BindingListSource bindingListSource;

        IRandomAccessDataProvider randomAccessProvider;

        ILegendItemCollection[] legendItemCache;

        #region Events

        CustomPaintEventHandler customPaintBefore;

        CustomPaintEventHandler customPaintAfter;

        AxisLabelEventHandler axisLabelHandler;

        PointLabelEventHandler pointLabelHandler;

        PaintMarkerEventHandler paintMarkerBefore;

        PaintMarkerEventHandler paintMarkerAfter;

        ConditionalAttributesEventHandler conditionalAttributesHandler;

        CommandUIEventHandler internalCommandHandler;

        CommandUIEventHandler userCommandHandler;

        ChangedByUserEventHandler changedByUserHandler;

        AxisEventHandler axisHandler;

        EventHandler layoutChangedHandler;

        UserZoomingEventHandler userZoomingHandler;

        EventHandler attributesChangedHandler;

        DrillDownEventHandler drillDownHandler;

        EventHandler dataChangedHandler;

        #endregion

        int initializingDepth;

        Size preferredSize;

        bool designToolTipMode;

        string titleText;

        ChartOverlayController layoutManager;

        Size exportImageSize;

        bool isPrinting;

        Control parentControl;

        EventHandler sizeChangedHandler;

        /// <summary>
        /// Static, so one offset value holds for the tooltips of every chart in the process.
        /// </summary>
        internal static Size ToolTipOffset;

        ProcessUrlEventHandler processUrlHandler;

        HitTestEventHandler hitTestHandler;

        HitTestEventHandler hitTestSeriesHandler;

        HitTestEventHandler hitTestAxisHandler;

        HitTestEventHandler hitTestLegendHandler;

        HitTestEventHandler hitTestTitleHandler;

        GetTipEventHandler getTipHandler;

        PointLabelEventHandler pointLabelRequestHandler;

        AxisXCollection axisXCollection;

        SeriesAttributesCollection seriesAttributes;

        PointAttributesCollection pointAttributes;

        TitleCollection titleCollection;

        PaneCollection paneCollection;

        private Dictionary<string, string> customProperties;

        ConditionalAttributesCollection conditionalAttributes;

        #endregion Fields 

        #region Methods

        /// <summary>
        /// Called afresh by both the save and the restore path, so the two always see the same ids
        /// in the same order. Changing an id, the order or which objects are added alters the
        /// stream layout the two paths write and read.
        /// </summary>
        private SysaVo.WinForms.Internal.PropertyManager.ContainerCollection BuildPropertyContainers()
        {
            // The 27 passed here equals the number of Add calls that follow. The ids run from 2 to
            // 48 with gaps, for example no 26, 37, 45 or 47.
            var pmContainers = new SysaVo.WinForms.Internal.PropertyManager.ContainerCollection(27);
            pmContainers.Add(this.chartMargins, 2);
            pmContainers.Add(this.attributes3D, 3);
            pmContainers.Add(this.personalizeAttributes, 13);
            pmContainers.Add(this.highlightAttributes, 16);
            pmContainers.Add(this.selection, 17);
            pmContainers.Add(this.dataValues, 23);
            pmContainers.Add(this.randomData, 24);
            pmContainers.Add(this.dataSourceSettings, 25);
            // Several entries come from properties (PaneCollection, AxisXCollection,
            // SeriesAttributes and others), while most come straight from fields.
            pmContainers.Add(this.PaneCollection, 27);
            pmContainers.Add(this.AxisXCollection, 28);
            pmContainers.Add(this.extensions, 29);
            pmContainers.Add(this.globalAttributes, 30);
            pmContainers.Add(this.SeriesAttributes, 31);
            pmContainers.Add(this.ConditionalAttributesCollection, 32);
            // Unlike the other entries, the point attributes are wrapped in a
            // CollectionContainer<PointAttributes> before being added, rather than added directly.
            pmContainers.Add(new SysaVo.WinForms.Internal.PropertyManager.CollectionContainer<PointAttributes>(this.PointAttributes), 33);
            pmContainers.Add(this.TitleCollection, 34);
            pmContainers.Add(palette, 35);
            pmContainers.Add(printer, 36);
            pmContainers.Add(toolBar, 38);
            pmContainers.Add(bottomToolBar, 39);
            pmContainers.Add(legendBox, 40);
            pmContainers.Add(dataGrid, 41);
            // The "as" cast yields null when the frame's Border or Background does not implement
            // IPropertyManagerContainer, so these two entries can be null.
            pmContainers.Add(frame.Border as IPropertyManagerContainer, 42);
            pmContainers.Add(frame.Background as IPropertyManagerContainer, 43);
            pmContainers.Add(analysisViews, 44);
            pmContainers.Add(undoHistory, 46);
            pmContainers.Add(actionBar, 48);

            return pmContainers;
        }

        [CLSCompliant(false)]
        protected virtual void ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
        {
            // The chart writes its own state at the given level and index before any child.
            // Children follow at level + 1, numbered from 0. RestorePropertyManagers reads in that
            // same order, and a BinaryReader consumes bytes sequentially, so the two orders must
            // stay in step.
            this.propertyManager.SaveState(savedPropertyManagers, level, index);
            // Out parameters must be assigned before they can be passed by ref, so both flags
            // start false and the nested call then updates them.
            isAnyPropertySet = isAnyPropertyDirty = false;
            BuildPropertyContainers().ResolveNestedProperties(ref this.propertyManager, savedPropertyManagers, level + 1, 0, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
        }

        /// <summary>
        /// Explicit interface entry point; it forwards to the protected virtual method so an
        /// override in a derived class is honoured.
        /// </summary>
        void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
        {
            ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
        }

        [CLSCompliant(false)]
        protected virtual void RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
        {
            // Mirrors ResolveNestedProperties: the chart's own state is read first at this level
            // and index, then the children at level + 1 from index 0. The stream must have been
            // written by that method with the same container layout.
            this.propertyManager.RestoreFromState(savedPropertyManagers, level, index);
            BuildPropertyContainers().RestorePropertyManagers(ref this.propertyManager, savedPropertyManagers, level + 1, 0, reverseOperations);
        }

        /// <summary>
        /// Explicit interface entry point that forwards to the overridable restore method.
        /// </summary>
        void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
        {
            RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
        }

        /// <summary>
        /// Passes the chart's propertyManager by reference to a freshly built container collection,
        /// which carries the call down to each nested object added in BuildPropertyContainers.
        /// </summary>
        protected virtual void ResetDirty()
        {
            this.BuildPropertyContainers().ResetDirty(ref this.propertyManager);
        }

        /// <summary>
        /// Explicit interface entry point that forwards to the overridable ResetDirty.
        /// </summary>
        void IPropertyManagerContainer.ResetDirty()
        {
            ResetDirty();
        }

        /// <summary>
        /// Walks the same freshly built container set as ResetDirty, again passing the chart's
        /// propertyManager by reference.
        /// </summary>
        protected virtual void MakeSetDirty()
        {
            this.BuildPropertyContainers().MakeSetDirty(ref this.propertyManager);
        }

        /// <summary>
        /// Explicit interface entry point that forwards to the overridable MakeSetDirty.
        /// </summary>
        void IPropertyManagerContainer.MakeSetDirty()
        {
            MakeSetDirty();
        }

        /// <summary>
        /// IPersistable is implemented explicitly and simply hands the writer to the chart's own
        /// Save method.
        /// </summary>
        void IPersistable.Save(IPersistWriter writer)
        {
            Save(writer);
        }

        #endregion Methods 
    }
}
