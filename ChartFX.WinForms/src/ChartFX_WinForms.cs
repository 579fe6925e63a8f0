using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SysaVo.WinForms;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;

namespace ChartFX.WinForms
{
    /// <summary>
    /// Specifies what actions the user can performing using the chart display.
    /// </summary>
    [Flags()]
    public enum AllowChanges {
        /// Allows rubber banding by user into axes and Point labels to move them.;
        AllowDrag = 0x0001,
        /// Chart can change its axis step;
        AxisStep = 0x0002,
        /// Chart can change its global gallery (Chart Gallery menu);
        GlobalGallery = 0x0004,
        /// Chart can change the gallery of its active series (Series Attributes Gallery menu);
        SeriesGallery = 0x0008,
        /// Chart can change its view (View 3D menu);
        View3D = 0x0010,
        /// Chart can change its axis scaling (Axis Scale menu);
        AxisScale = 0x0020,
        /// Chart can change its titles (Chart Title menu);
        Titles = 0x0040,
        /// Chart can change its fonts (Chart Font menu);
        Fonts = 0x0080,
        /// Chart can be printed (Chart Print menu);
        Print = 0x0100,
        /// Chart can rotate its 3D view (Rotate menu);
        Rotate = 0x0200,
        /// Chart can be copied to the clipboard (Chart Copy menu);
        Clipboard = 0x0400,
        /// Chart can change its scale logarithmically;
        LogarithmicScale = 0x0800,
        ///Allows panes resizing.;
        ResizePanes = 0x1000,
        /// Same as AxisStep+GlobalGallery+SeriesGallery+View3D+AxisScale+ Titles+ Fonts+
        /// Print+Rotate+Clipboard+LogarithmicScale;
        Default =
                AxisStep |
                GlobalGallery |
                SeriesGallery |
                View3D |
                AxisScale |
                Titles |
                Fonts |
                Print |
                Rotate |
                Clipboard |
                LogarithmicScale,
        /// Same as default but still supports extensions;
        All = 0x40000000
    }

    /// <summary>
    /// Specifies the axis style.
    /// </summary>
    public enum AxesStyle {
        /// Axes are disabled;
        None,
        /// 3D Frame axes surround chart;
        Frame3D,
        /// Axes in the Math style;
        Math,
        /// Flat frame axes surround chart;
        FlatFrame,
        /// Only the X axis is shown;
        XAxisOnly,
        /// Only the Y axis is shown;
        YAxisOnly,
        /// The default value: XAxisOnly
        Default = XAxisOnly
    }

    /// <summary>
    /// Represents the method that will handle the Axis events.
    /// </summary>
    public delegate void AxisEventHandler(
        object sender,
        AxisEventArgs e
        );

    /// <summary>
    /// Specifies the axis tick label type and format.
    /// </summary>
    public enum AxisFormat
    {
        /// Axis tick labels are not visible and thus their value format does not matter;
        None,
        /// Axis tick labels are numbers and are displayed accordingly;
        Number,
        /// Axis tick labels are currency (monetary) values;
        Currency,
        /// <summary>
        /// Values follow declaration order. New members should only be appended so that numeric
        /// values already saved stay valid.
        /// </summary>
        Scientific,
        /// Axis tick labels are percentages;
        Percentage,
        /// Axis tick labels are dates only;
        Date,
        /// Axis tick labels are long dates only;
        LongDate,
        /// Axis tick labels are time values only;
        Time,
        /// Axis tick labels are date and time values;
        DateTime,
        /// <summary>
        /// TimeSpan is the last member and has the value 9.
        /// </summary>
        TimeSpan
    }

    /// <summary>
    /// Represents the method that will handle the AxisLabel events.
    /// </summary>
    public delegate void AxisLabelEventHandler(
        object sender,
        AxisLabelEventArgs e
        );

    /// <summary>
    /// Specifies the axis position.
    /// </summary>
    public enum AxisPosition
    {
        /// <summary>
        /// Near is 0 and Far is 2. The value 1 is left unassigned.
        /// </summary>
        Near,
        /// <summary>
        /// Code should compare against the named members and not assume the positions are
        /// consecutive.
        /// </summary>
        Far = 2
    }

    /// <summary>
    /// Specifies the axis section type.
    /// </summary>
    public enum AxisSectionCalculation
    {
        /// Section is static and not connected to the series points.;
        None,
        /// Section between the quartile values;
        Quartile,
        /// Section one standard deviation from the mean;
        StandardDeviation1,
        /// Section two standard deviations from the mean;
        StandardDeviation2,
        /// Section three standard deviations from the mean;
        StandardDeviation3,
    }

    /// <summary>
    /// Specifies the condition of an AxisSection (which side of the value will produce results).
    /// </summary>
    public enum AxisSectionCondition
    {
        /// <summary>
        /// Inside is 0 and Outside is 1.
        /// </summary>
        Inside,
        Outside
    }

    /// <summary>
    /// Specifies the axis style options.
    /// </summary>
    [Flags()]
    public enum AxisStyles : long
    {
        /// Axis tick labels are invisible, except for a situation when only one axis tick label has to be shown.;
        HideText = 0x0001,
        /// Chart control fires Notify event with parameter NOTIFY_AXISSCALE when the user changes the axis scale (see ChartForm as an example);
        Notify = 0x0002,
        /// Show all axis labels on two lines;
        Show2Levels = 0x0004,
        /// Only show a single line of text in for this axis (overrides two-level function);
        SingleLine = 0x0008,
        /// A visible break on the axis baseline is shown when the set of values cross the axis zero;
        [Obsolete("Use 'axis.BreakBaseline' instead.")]
        BreakZero = 0x0020,
        /// A visible break on the zero of the axis scale is shown when the set of values cross the axis zero;
        BreakBaseline = 0x0020,
        /// Axis is not visible at all, except for its scale;
        Hide = 0x0040,
        /// Axis data does not overflow the edges of the chart's plotting area;
        NotClipped = 0x0080,
        /// Matching axis tick labels (equal texts) are joined, if they are neighbors on the axis
        /// (the second label disappears with exception for two first ones where the first disappears);
        GroupLabels = 0x0100,
        /// The first axis tick mark is placed in the middle of the first column on the axis;
        Centered = 0x0200,
        /// Rotate axis labels vertically
        RotateText = 0x0400,
        /// Draws cross tick marks on the vertical axis
        LongTick = 0x0800,
        /// <summary>
        /// AutoScale is kept only for compatibility with existing values. The attribute makes any
        /// use of it produce a compiler warning.
        /// </summary>
        [Obsolete]
        AutoScale = 0x1000,
        /// <summary>
        /// ForceZero and ForceBaseline share bit 0x2000, so they are aliases for the same flag.
        /// </summary>
        ForceZero = 0x2000,
        ForceBaseline = 0x2000,
        /// <summary>
        /// ShowEnds through DetectArea take consecutive single bits, from 0x4000 to 0x80000. Bit
        /// 0x100000 is left unused.
        /// </summary>
        ShowEnds = 0x4000,
        RoundStep = 0x8000,
        IgnoreLabels = 0x10000,
        GridFront = 0x20000,
        Inverted = 0x40000,
        DetectArea = 0x80000,
        /// Automatically determines the best axis minor step when using date-time axis types
        AutoMinorStep = 0x200000,
        /// Automatically determines which date-time labels to show depending on axis
        AutoFirstLabel = 0x400000,
        /// Automatically centers labels depending on major step
        AutoCenter = 0x800000,
        /// Automatically determines whether or not to rotate the axis labels.
        AutoLabelLayout = 0x2000000,
        /// Allows the axis scale to put start and end (row and column) halfway.
        AllowHalf = 0x4000000,
        /// The labels will appear left aligned to the corresponding tick mark.
        LeftAligned = 0x10000000,

        /// It is a style of the default axis and it is suitable for most purposes. It is not recommended to use
        /// this style in complex chart configuration because a particular axis can seem to have the Default style
        /// but it can be surely different.;
        Default =
        SingleLine |
                BreakBaseline |
                LongTick |
                ForceBaseline |
                RoundStep |
                DetectArea |
                AutoFirstLabel |
                AutoCenter |
                AutoLabelLayout |
                AllowHalf |
                HighlightValues,

        /// <summary>
        /// HighlightValues is declared after Default but is still part of Default's bit mask. An
        /// enum member may refer to one that is declared later.
        /// </summary>
        HighlightValues = 0x08000000,
        /// <summary>
        /// FixRightAligned is not part of Default, so it is off unless it is set explicitly.
        /// </summary>
        FixRightAligned = 0x01000000,
        /// General value to specify that must behave as usual and not considering the kind of axis that is.
        DoNotReset = 0x20000000,
        None = 0,
        Show45 = 0x0010,
        Staggered = 0x40000000
    };

    /// <summary>
    /// Specifies the bar shape.
    /// </summary>
    public enum BarShape
    {
        /// Bars are drawn as parallelepipeds;
        Rectangle,
        /// Bars are drawn as cylinders, 2D bars on 2D charts are drawn as parallelepipeds;
        Cylinder,
        /// Bars are drawn as cones or parallelepipeds (2D bars);
        Cone,
        /// Bars are drawn as pyramids or parallelepipeds (2D bars);
        Pyramid
    }

    /// <summary>
    /// Specifies the border decoration effect.
    /// </summary>
    public enum BorderEffect
    {
        /// Border is drawn flat;
        None,
        /// Border is drawn raised;
        Raised,
        /// Border is drawn in the light color;
        Light,
        /// Border is drawn sunken;
        Dark,
        /// Border is drawn in a color contrast on the background;
        Opposite,
        /// Border has shadow;
        [Browsable(false),
        Obsolete("Use shadow property instead"),
        EditorBrowsable(EditorBrowsableState.Never)]
        Shadow
    }

    /// <summary>
    /// Represents the method that will handle the ChangedByUser events.
    /// </summary>
    public delegate void ChangedByUserEventHandler(
        object sender,
        ChangedByUserEventArgs e
        );

    /// <summary>
    /// Specifies the chart styles.
    /// </summary>
    [Flags()]
    public enum ChartStyles
    {
        /// Turns on mouse tracking in Chart control;
        TrackMouse = 0x00000001,
        /// Double buffering is used (all charting is performed on an off-screen bitmap)
        /// and off-screen image is copied to visible surface of chart when painting is finished;
        DoubleBuffer = 0x00000002,
        /// Allows to handle the LBUTTON and RBUTTON mouse down?hit?up sequence so that the mouse can
        /// subsequently be moved out of the bounds of the chart, but will still respond to mouse messages
        /// since it is effectively captured. use this to drag points in the chart;
        GetTipDrag = 0x00000004,
        /// The Update() method prevents the CFX control from obtaining the legend data (a new feature
        /// is Invalidate(mode), where the mode string is a combination of 'Chart', 'Data' and 'Legend'
        /// empty string is the same as 'Data| Chart').;
        NoLegInvalidate = 0x00000008,
        /// Paints Point markers;
        PaintMarker = 0x00000020,
        /// The Y legend is not displayed, it is drawn with the chart;
        OnlyChart = 0x00000040,
        /// The chart is rendered in gray scale;
        Monochrome = 0x00000200,
        /// Provides a mechanism to save the bitmap of a chart off to a file, be careful with this feature.;
        CacheImage = 0x00000400,
        /// Do not send string X values to the copy buffer;
        ExportXValues = 0x00004000,
        /// Special routines to improve the legend rendering speed (Text rendering).;
        FastLegends = 0x00008000,
        /// Displays crosshair of X Y coordinates at the mouse pointer position;
        Crosshairs = 0x00010000,
        /// Displays the dynamic YValues as tool tips;
        ToolTips = 0x00020000,
        /// Menus will be attached at the time the user clicks on the chart adding a software parent
        /// for all menu items, most useful for multiple CFX Containers, change to attach at startup.;
        MenusOnDemand = 0x00040000,
        /// Places scrollbars on the chart and allows the user to scroll around, useful way to display
        /// large charts on small forms, a paging effect;
        ScrollBars = 0x00080000,
        /// Allows mouse scrolling of the chart and scrollbar;
        AllowScroll = 0x00100000,
        /// Force drawing with GDI - by default this will be done with the greatest speed;
        ForceDataDriven = 0x00200000,
        /// Allow users to display views other than default ones in the form of Data Analysis View shortcut menu items;
        CompressEqualX = 0x00800000,
        /// Chart.ZoomTo() zooms in and out from the center of the zoomed area.;
        CenteredZoom = 0x01000000,
        /// Enables different horizontal and vertical scrollbars internally independent, allowing much larger charts,
        /// this kills the GDI resources as GDI+ is used;
        IndependentScrollBars = 0x02000000,
        /// Changes the file assembly info so that the full version is not specified to enable assembly
        /// redirection so that a new assembly can open the project.;
        AssemblyNameOnly = 0x08000000,
        /// Turns off smoothing of toolbox text on operating systems that support toolbox text smoothing.;
        NoTextSmoothing = 0x10000000,
        /// Does not draw the chart. Just it's area, axes, titles, legend.;
        PaintNoChart = 0x20000000,
        /// Hides the depth labels when view3d is enabled;
        HideZLabels = 0x40000000,
        /// CFX default is DoubleBuffer+CacheImage+ExportXValues+ToolTips+MenusOnDemand+ScrollBars+AllowScroll+CompressEqualX;
        Default =
        DoubleBuffer |
                CacheImage |
                ExportXValues |
                ToolTips |
                MenusOnDemand |
                ScrollBars |
                AllowScroll |
                CompressEqualX
    };

    /// <summary>
    /// Specifies the command IDs.
    /// </summary>
    public
enum CommandId
    {
        /// <summary>
        /// Zero means no command. It lies below FirstPredefined, so it is outside the predefined
        /// range.
        /// </summary>
        None = 0,
        /// <summary>
        /// FirstPredefined and LastPredefined bound the predefined id block, 29440 through 30207
        /// inclusive, which is 768 ids. ImportFile shares the value of FirstPredefined.
        /// </summary>
        FirstPredefined = 29440,
        LastPredefined = 30207,
        /// <summary>
        /// Every member below is implicitly one more than the member before it. Inserting or
        /// reordering members shifts every later id and breaks any stored or serialized values.
        /// </summary>
        ImportFile = 29440,
        ExportFile,
        Print,
        PrintDialog,
        PageSetup,
        Show3D,
        Rotate,
        Cluster,
        Zoom,
        Options,
        EditTitle,
        HelpSearch,
        About,
        DataGrid,
        ToolBar,
        MenuBar,
        LegendBox,
        ExportClipboard,
        Tools,
        ColorCombo,
        /// <summary>
        /// Separator is an ordinary command id in this enumeration. It is different from the -1
        /// separator slots used in the toolbar id arrays.
        /// </summary>
        Separator,
        ExportBitmap,
        ExportMetafile,
        ExportData,
        HelpContents,
        Font,
        PointLabels,
        Gallery,
        Color,

        /// <summary>
        /// Implicit numbering continues across the blank lines, so TextColor follows Color
        /// directly.
        /// </summary>
        TextColor,
        File,
        View,
        Help,

        ContextMenuSeries,
        ContextMenuBack,
        ContextMenuAxis,
        ContextMenuTitle,
        ContextMenuBar,
        ToolBars,
        ContextMenuCustomGridLine,
        ContextMenuAxisSection,
        AxesNone,
        Axes3DFrame,
        AxesMath,
        AxesFlatFrame,

        FillModeSolid,
        FillModeMonochrome,
        FillModePattern,
        FillModeGradient,
        ColorSelector,

        PersonalizedOptions,
        LoadPersonalized,
        SavePersonalized,
        RestoreDefaults,

        Antialiasing,

        PaletteSelector,
        RotateY,
        RotateX,
        View3D,
        AxesSettings,
        AxisGrid,
        AxisInterlaced,
        AxisVisible,
        AxisShowLabels,
        AxisVertical,
        Axis2Levels,
        AxisXGrid,
        AxisXInterlaced,
        AxisXVisible,
        AxisXShowLabels,
        AxisXVertical,
        AxisX2Levels,
        AxesOptionsDialog,
        RestrictedGallery,
        AxesYAxisTitle,
        AxesXAxisTitle,
        ContextMenuTool,
        ToolLeft,
        ToolTop,
        ToolRight,
        ToolBottom,
        PrintPreview,
        ShowText,
        BringSeriesToFront,
        SendSeriesToBack,
        StackedSelector,
        ScrollForward,
        ScrollBack,
        ScrollForwardPage,
        ScrollBackPage,
        ZoomMenu,
        Zoom100,
        Zoom150,
        Zoom200,
        Zoom400,
        Compact,
        CompactNone,
        CompactDay,
        CompactWeek,
        CompactMonth,
        CompactQuarter,
        CompactYear,
        Options3D,
        Pivoting,
        Grouping,
        DrillDown,
        DrillUp,
        DataAnalysisViews,
        GalleryLinesAndCurves,
        GalleryBars,
        GalleryHorizontalBars,
        GalleryCylinders,
        GalleryCones,
        GalleryArea,
        GalleryBubble,
        GalleryPieDoughnut,
        GalleryPyramid,
        GalleryScatter,
        GalleryFinancial,
        GallerySurfaceContour,
        GalleryRadarPolar,
        GalleryCombination,
        AxisSections,
        CustomGridLines,
        Remove,
        LineSectionData,
        LineSectionHighlighting,
        LineSectionLayout,
        ExportViews,
        ImportViews,
        Axis,
        AxisFormat,
        AxisScale,
        AxisLabels,
        AxisGridlines,
        AxisTitle,
        MoveToRightLeft,
        AddGridLine,
        AddAxisSection,
        ShowHideGridLines,
        MoveAxisToNewPane,
        /// <summary>
        /// Undo and Redo are the last two entries of the primary and secondary toolbar layouts.
        /// </summary>
        Undo,
        Redo,
        AxisX,
        MoveUpDown,
        Sorting,
        Series,
        SeriesGallery,
        SeriesColorAndStyle,
        PointLabelsOption,
        SeriesPane,
        MoveSeriesToNewAxis,
        MoveSeriesToNewPane,
        StackSeriesToggle,
        AddLinearRegression,
        ItemFiltering,
        AllSeriesGallery,
        BackgroundColor,
        AddTitle,
        LegendBoxSeries,
        LegendBoxEdit,
        YAxisFields,
        XAxisFields,
        GroupFiltering,
        SaveCurrentView,
        /// <summary>
        /// Apply is pinned to 29696, which is FirstPredefined + 256. Enough members must stay
        /// between ImportFile and Apply that the implicit values do not reach 29696, or two names
        /// will share one id.
        /// </summary>
        Apply = 29696,
    }

    /// <summary>
    /// Represents the method that will handle the CommandUI events.
    /// </summary>
    public delegate void CommandUIEventHandler(
        object sender,
        CommandUIEventArgs e
        );

    /// <summary>
    /// Represents the method that will handle the CompactFormulaHandler events.
    /// Gets called when the dataPanel and user decide a specialized formula must be used to calculate the collapsed values of the group.
    /// </summary>
    public delegate double CompactFormulaHandler(
        IDataArray dataArray,
        int        seriesIndex,
        int        pointFrom,
        int        pointTo
        );

    /// <summary>
    /// Represents the method that will handle the ConditionalAttributes events.
    /// </summary>
    public delegate void ConditionalAttributesEventHandler(
        object sender,
        ConditionalAttributesEventArgs e
        );

    /// <summary>
    /// Represents the method that will configure chart-wide properties for the associated data analysis view.
    /// </summary>
    public delegate void ConfigureChartViewDelegate(
        Chart                   chart,
        DataAnalysisView        view
        );

    /// <summary>
    /// Specifies the layout of a range of contents.
    /// </summary>
    public enum ContentLayout
    {
        /// The first and last text are drawn at edges, others are evenly distributed between them;
        Spread,
        /// All text are drawn near to each other;
        Near,
        /// All text are drawn in the center;
        Center,
        /// All text are drawn far from their anchors;
        Far
    }

    /// <summary>
    /// Specifies the Custom Gridline Calculation.
    /// </summary>
    public enum CustomGridLineCalculation
    {
        /// Gridline is static and not connected to the series points.;
        None,
        /// Gridline is connected to the mean of displayed points of a series;
        Mean,
        /// Gridline is collected to the median of displayed points of a series;
        Median
    }

    /// <summary>
    /// Specifies the style of the custom gridlines.
    /// </summary>
    [Flags()]
    public enum CustomGridLineStyles
    {
        /// The gridline is drawn without a text label;
        None = 0x00000000,
        /// The gridline text is not visible;
        HideText = 0x00000001,
        /// The gridline is hidden;
        Hide = 0x00000002,
        /// The gridline is drawn on the back of chart (3D charts only);
        BackOnly = 0x00000008,
        /// The text color takes the color of the gridline;
        ColorText = 0x00000010,
        /// The gridline itself is not visible;
        HideLine = 0x00000020,
        /// The text is drawn outside of the plotting area;
        OutsideText = 0x00000040,
        /// The value of the gridline is displayed in the text label;
        ShowValue = 0x00000080,
        /// The gridline is draggable on chart (for 2D axes only);
        Adjustable = 0x00000100
    }

    /// <summary>
    /// Represents the method that will handle the CustomPaint events.
    /// </summary>
    public delegate void CustomPaintEventHandler(
        object sender,
        CustomPaintEventArgs e
        );

    /// <summary>
    /// Takes the DataValues of a study and is used for custom studies.
    /// </summary>
    public delegate void CustomStudyDelegate(DataValues data);

    /// <summary>
    /// Specifies the Data Element to be used in a formula.
    /// </summary>
    public enum DataElement
    {
        /// The value is specified in the Y values column.;
        YValue = 0x0,
        /// The value is specified in the X values column.;
        XValue = 0x1,
        /// The value is specified in the start values column.;
        IniValue = 0x2
    }

    /// <summary>
    /// Specifies a way in which to dispaly a data field of a DataView.
    /// </summary>
    public enum DataFieldUsage
    {
        /// The DataFieldUsage of a field depends on if the field is deteced as numeric or single text.;
        Default,
        /// Display texts as point labels.;
        Label,
        /// Display the field values as y-Values.;
        YValue,
        /// Display as x-Values.;
        XValue,
        /// <summary>
        /// KeyLabel is 4 and FromValue is 5. FieldUsage depends on these exact values.
        /// </summary>
        KeyLabel,
        FromValue,
        /// Hide the field.;
        NotUsed
    };

    /// <summary>
    /// Specifies the highlighting style of DataGrid.
    /// </summary>
    public enum DataGridHighlightStyle
    {
        /// Automatic: to be chosen by a software.
        /// Assuming this is a chart-driven mode, meaning that if the chart does not support highlighting,
        /// no highlighting will appear in the DataGrid.;
        Auto = 1,
        /// By marker: synchronizes with highlighting markers (usually scatter markers) of the linked chart.;
        Marker = 2,
        /// <summary>
        /// The member values are explicit and do not follow declaration order. None is 0, so
        /// default(DataGridHighlightStyle) is None and not Auto.
        /// </summary>
        Series = 3,
        /// <summary>
        /// Explicit zero, so an uninitialized field of this type reads as None.
        /// </summary>
        None = 0
    }

    /// <summary>
    /// Specifies the user data source styles.
    /// </summary>
    [Flags()]
    public enum DataSourceStyles
    {
        /// Retain the current axis scale;
        KeepScale = 0x0008,
        /// Transpose the received data;
        Transpose = 0x0010,
        /// Use BlobText for rendering on large charts, improves performance dramatically;
        UseBlobText = 0x0020,
        /// Do not clear the series legend;
        KeepSeriesLegend = 0x0040,
        /// Keep labels point labels the way they are;
        KeepLabels = 0x0080,
        /// Read X values from the datasource;
        ReadXValues = 0x0200,
        /// Indicates that FromValues come from the datasource;
        ReadYFromValues = 0x0400,
        /// Automatically display dates as labels instead of datetime numbers;
        DatesAsLabels = 0x0800,
        /// No DataSourceStyles;
        None = 0x0000,
        /// Same as None;
        Default = None
    }

    /// <summary>
    /// Specifies the direction of drilling down.
    /// </summary>
    public enum DrillDownDirection
    {
        /// Modification of attributes to increase level of detail;
        Up,
        /// Modification of attributes to decrease level of detail;
        Down
    }

    /// <summary>
    /// Represents the method that will handle the DrillDown events.
    /// </summary>
    public delegate void DrillDownEventHandler(
        object sender,
        DrillDownEventArgs e
        );

    /// <summary>
    /// Specifies the drill down type.
    /// </summary>
    public enum DrillDownType
    {
        /// No drilling;
        None = 0,
        /// Contents is replaced with a new one;
        InPlace
    }

    /// <summary>
    /// Defines values specifying the DataFieldUsage of the DataField.
    /// </summary>
    [Obsolete("Use DataFieldUsage.")]
    public enum FieldUsage
    {
        /// The FieldUsage of a field depends on if the field is deteced as numeric or single text.;
        Default = DataFieldUsage.Default,
        /// Display texts as point labels.;
        Label = DataFieldUsage.Label,
        /// Display the field values as Values.;
        Value = DataFieldUsage.YValue,
        /// Display as XValues.;
        XValue = DataFieldUsage.XValue,
        /// <summary>
        /// These members take their values from DataFieldUsage, so renumbering DataFieldUsage
        /// changes the meaning of this enumeration too.
        /// </summary>
        KeyLabel = DataFieldUsage.KeyLabel,
        FromValue = DataFieldUsage.FromValue,
        /// One tree heading is composed of consecutive columns with same values.;
        ColumnHeading,
        /// <summary>
        /// ColumnHeading continues implicitly from FromValue (5) and becomes 6, and RowHeading
        /// becomes 7. NotUsed is pinned at 8 so it does not collide with them.
        /// </summary>
        RowHeading,
        /// Hide the field.;
        NotUsed = 8,
    }

    /// <summary>
    /// Specifies the kinds of a file contents.
    /// </summary>
    [Flags()]
    public enum FileContents
    {
        /// Specifies data such as ChartStyles along with the Axes scaling are saved.;
        General = 0x00000001,
        /// Specifies fonts are saved.;
        Fonts = 0x00000002,
        /// Specifies scale ranges and gridlines of axes are saved.;
        Scale = 0x00000004,
        /// Specifies titles and their fonts, gaps, colors, location and alignment are saved.;
        Titles = 0x00000008,
        /// Specifies colors and styles are saved.;
        ColorsAndStyles = 0x00000010,
        /// Specifies setcions that are not points in a series.;
        SeriesAttributes = 0x00000020,
        /// Specifies whether or not to save attributes of each point in the series.;
        PerPointAttributes = 0x00000040,
        /// <summary>
        /// Single bit 0x80. Each member here must stay a distinct bit so that All, Template and
        /// Default can be composed with bitwise operators.
        /// </summary>
        Text = 0x00000080,
        /// Specifies the commands such as zoom factor, the states of the checked commands, configuration of the
        /// docked bars (toolbars), the dialogs activated and their current positions.;
        Commands = 0x00000100,
        /// Specifies the data of the chart.;
        Data = 0x00000200,
        /// <summary>
        /// DockableBars and Extensions are included in Template.
        /// </summary>
        DockableBars = 0x00000400,
        Extensions = 0x00000800,
        /// Sets the printer styles and preferences that come from the default printer or are specified via the print dialog.;
        PrinterInfo = 0x00001000,
        /// <summary>
        /// Pictures, AxisSections and CustomGridlines are also included in Template.
        /// </summary>
        Pictures = 0x00002000,
        AxisSections = 0x00004000,
        CustomGridlines = 0x00008000,
        /// Specifies user-specific information such as licenses and serial numbers are saved.;
        License = 0x00010000,
        /// <summary>
        /// Internet and ScrollZoomInfo are covered by All but left out of Template.
        /// </summary>
        Internet = 0x00020000,
        ScrollZoomInfo = 0x00040000,
        /// This flag must be used to use remote loading or data-bound loading of a chart.;
        DataBind = 0x00080000,
        /// <summary>
        /// Bit 0x00100000 is skipped between DataBind and TitlesText.
        /// </summary>
        TitlesText = 0x00200000,
        DataAnalysisViews = 0x00400000,
        /// <summary>
        /// UndoStack is set in All and cleared in Default, so default saves leave out the undo
        /// history.
        /// </summary>
        UndoStack = 0x00800000,
        /// Specifies to save Personalization properties.;
        Personalization = 0x01000000,
        /// <summary>
        /// All does not set every defined bit. For example, 0x01FCFFFF leaves 0x00010000 (License)
        /// and 0x00020000 (Internet) clear. Whether a given flag is included should be checked
        /// against this mask.
        /// </summary>
        All = 0x01FCFFFF,
        /// The chart configuration is read or saved without additions.;
        Template = General | Fonts | Titles | ColorsAndStyles | SeriesAttributes | PerPointAttributes | DockableBars | Extensions | Pictures | AxisSections | CustomGridlines | DataBind | TitlesText | DataAnalysisViews,
        /// <summary>
        /// Default is All with the UndoStack bit cleared: 0x01FCFFFF &amp; ~0x00800000 =
        /// 0x017CFFFF.
        /// </summary>
        Default = All &~ UndoStack
    }

    /// <summary>
    /// Specifies the format of a file to which a chart is saved.
    /// </summary>
    public enum FileFormat
    {
        /// Chart data files, all data inside the Chart;
        Binary,
        /// Window setup only;
        BinaryTemplate,
        /// <summary>
        /// Xml is 2, between BinaryTemplate and Text.
        /// </summary>
        Xml,
        /// Specifies the text format.;
        Text,
        /// Specifies the bitmap format.;
        Bitmap,
        /// Specifies the metafile format.;
        Metafile
    }

    /// <summary>
    /// Specifies the property options for the data series fill mode.
    /// </summary>
    public enum FillMode
    {
        /// The primary color is displayed.;
        Solid,
        /// The chart is displayed in grayscale. All colors are converted to grayscale.;
        Monochrome,
        /// The specified hatch pattern is displayed.;
        Pattern,
        /// A gradient is painted between two colors. See SingleColor for more detail.;
        Gradient
    }

    /// <summary>
    /// Represents the method that will handle the FormatValue events.
    /// </summary>
    public delegate string FormatValueDelagate(
        ValueFormat format,
        DataUnit value
        );

    /// <summary>
    /// Specifies the type of gallery chart.
    /// </summary>
    public enum Gallery
    {
        /// <summary>
        /// The values are explicit and not contiguous. 6, 7, 10, 13, 14, 18 and 19 are used by the
        /// aliases below, and 11 is shared by Radar and Polar.
        /// </summary>
        Lines = 1,
        Bar = 2,
        Area = 3,
        Scatter = 4,
        Pie = 5,
        Step = 8,
        HighLowClose = 9,
        /// <summary>
        /// Radar and Polar are both 0xb, so converting the value back to a name cannot tell the two
        /// apart.
        /// </summary>
        Radar = 0xb,
        Polar = 0xb,
        Cube = 12,
        Bubble = 15,
        OpenHighLowClose = 16,
        Candlestick = 17,
        Gantt = 20,
        /// Same as Lines
        Curve = 6,
        /// Same as Bar
        Pareto = 7,
        /// Same as Cube
        Surface = 10,
        /// Same as Scatter
        Contour = 18,
        /// Same as Area
        CurveArea = 19,
        /// Same as Pie
        Doughnut = 13,
        /// Same as Pie
        Pyramid = 14
    }

    /// <summary>
    /// Represents the method that will handle the GetTip events.
    /// </summary>
    public delegate void GetTipEventHandler(
        object sender,
        GetTipEventArgs e
        );

    /// <summary>
    /// Defines the enumeration type for the high-low-closing gallery.
    /// </summary>
    public enum HighLowClose
    {
        /// Identifies the low value of the High-Low-Close group.;
        Low = 0,
        /// Identifies the closing value of the High-Low-Close group.;
        Close = 1,
        /// Identifies the high value of the High-Low-Close group.;
        High = 2
    }

    /// <summary>
    /// Specifies what needs to be compared to determine the need to highlight
    /// when using the Highlight method.
    /// </summary>
    public enum HighlightCondition
    {
        /// <summary>
        /// None is 0, so an unset HighlightCondition means no comparison is made.
        /// </summary>
        None,
        GreaterThan,
        LessThan,
        Values
    }

    /// <summary>
    /// Specifies the rate of the highlight animation.
    /// </summary>
    public enum HighlightSpeed
    {
        /// <summary>
        /// Each speed is a single bit, from 0x01 to 0x10, so the speed doubles in value from
        /// Fastest to Slowest. The type is not marked Flags.
        /// </summary>
        Fastest = 0x01,
        Fast = 0x02,
        Normal = 0x04,
        Slow = 0x08,
        Slowest = 0x10
    }

    /// <summary>
    /// Specifies the data points to highlight when using the Highlight method.
    /// </summary>
    public enum HighlightState
    {
        /// <summary>
        /// Never and Always are negative so they cannot be confused with the non-negative point
        /// states Normal, Highlighted and Dimmed.
        /// </summary>
        Never = -3,
        Always = -2,
        Normal = 0,
        Highlighted = 1,
        Dimmed = 2
    }

    /// <summary>
    /// Represents the method that will handle the Highlighting events.
    /// </summary>
    public delegate void HighlightingEventHandler(
        object sender,
        HighlightingEventArgs e
        );

    /// <summary>
    /// Represents the method that will handle the HitTest events.
    /// </summary>
    public delegate void HitTestEventHandler(
        object sender,
        HitTestEventArgs e
        );

    /// <summary>
    /// Specifies what element does the associated HitTestEventArgs correspond to.
    /// </summary>
    public enum HitType
    {
        /// The hit type is not known.;
        None,
        /// Intended for future usage.;
        Background,
        /// The point is located in an area that is not otherwise categorized, but is inside of the plotting area of the chart.;
        InsideArea,
        /// The point is located between points or at at the left or right edge of a bar or column of points, or in an interjacent space of a stacked series.;
        Between,
        /// The point is over a Point in the chart.;
        Point,
        /// The point is over an Axis or Axis Label.;
        Axis,
        /// The point is over a Chart Title or Axis Title.;
        Title,
        /// The point is over a GridLine or GridLine Text.;
        CustomGridLine,
        /// The point is intended for future usage.;
        Drag,
        /// The point is over the chart's crosshair.;
        Crosshair,
        /// The point is intended for future usage.;
        Zoom,
        /// The point is intended for future usage.;
        Scroll,
        /// The point is over the chart's legend.;
        LegendBox,
        /// The point is intended for future usage.;
        DataGrid,
        /// A point in the chart that is not represented as an existing HitType.;
        Other,
        /// The point is over an AxisSection or AxisSection Text.;
        AxisSection,
        /// Intended for future usage.;
        BackgroundAllSeries,
        /// <summary>
        /// Last member, implicitly 17.
        /// </summary>
        AxisScale
    }

    /// <summary>
    /// Combines the generic and non-generic list interfaces. The members declared with new resolve
    /// the ambiguity between their indexers, Count and Clear.
    /// </summary>
    public interface IConditionalAttributesCollection : IList<ConditionalAttributes>, IList
    {
        /// <summary>
        /// Controls whether the conditional attributes appear in the legend.
        /// </summary>
        bool ShowInLegend { get; set; }
        /// <summary>
        /// Typed indexer that hides the object-typed IList indexer.
        /// </summary>
        new ConditionalAttributes this[int index] { get; set; }
        /// <summary>
        /// Hides the Count property of both base interfaces so that calls do not have to choose
        /// between them.
        /// </summary>
        new int Count { get; }
        /// <summary>
        /// Hides both inherited Clear methods for the same reason.
        /// </summary>
        new void Clear();
        /// <summary>
        /// Recalculates the conditional attributes.
        /// </summary>
        void Recalculate();
        /// <summary>
        /// SuspendUpdate and ResumeUpdate are meant to be called in matching pairs around a batch
        /// of changes.
        /// </summary>
        void SuspendUpdate();
        void ResumeUpdate();
    }

    /// <summary>
    /// Provides a custom data array implementation for controlling or importing how the data is stored.
    /// </summary>
    public interface IDataArray
    {
        /// <summary>
        /// Gets or sets the specified point value from the array.
        /// </summary>
        /// <param name="series">The desired series index in the array.</param>
        /// <param name="point">The desired point index in the array.</param>
        /// <returns>
        /// The value at the specified index.
        /// </returns>
        DataUnit this[int series, int point]
        {
            // Indexed by series and point.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the specified point value from the array.
        /// </summary>
        /// <param name="point">The desired point index in the array.</param>
        /// <returns>
        /// The value at the specified index.
        /// </returns>
        DataUnit this[int point]
        {
            // Single-index form, addressed by point only.
            get;
            set;
        }

        /// <summary>
        /// Removes the values held by the array.
        /// </summary>
        void Clear();

        /// <summary>
        /// Retrieves true if there are valid data values inside the DataSet associated with the given series.
        /// </summary>
        bool HasData
        {
            // Read-only.
            get;
        }

        /// <summary>
        /// Gets / sets how the data association operates:
        /// Default=false, a copy of the source is generated
        /// </summary>
        bool Shared
        {
            // False by default, which means a copy of the source is made. True means the source is
            // used directly.
            get;
            set;
        }

        /// <summary>
        /// Specify a formula to collapse the points
        /// </summary>
        CompactFormulaHandler CompactFormula
        {
            // The formula used to collapse a range of points into one value. See
            // CompactFormulaHandler.
            get;
            set;
        }
    }

    /// <summary>
    /// Provides a custom study implementation for controlling available series study options and
    /// calculating custom studies for a series.
    /// </summary>
    public interface IStudyProcessor
    {
        /// <summary>
        /// Processes the customized study defined by the SeriesStudy object.
        /// </summary>
        void CalculateData(SeriesStudy study);

        /// <summary>
        /// Gets or sets the current extended gallery to be used when calculating studies.
        /// </summary>
        /// <remarks>
        /// The DefaultGallery property describes the extended gallery to be used in the absence
        /// of any value set for this property.
        /// </remarks>
        IGalleryTypeEx GalleryEx { get; set; }

        /// <summary>
        /// Gets or sets the current gallery to be used when calculating studies.
        /// </summary>
        /// <remarks>
        /// The DefaultGallery property describes the gallery to be used in the absence
        /// of any value set for this property.
        /// </remarks>
        IGalleryType Gallery { get; set; }

        /// <summary>
        /// Gets the default gallery to be used in the absence of any other gallery
        /// assigned to the Gallery or GalleryEx properties. This value is used by default.
        /// </summary>
        Gallery DefaultGallery { get; }
    }

    /// <summary>
    /// Specifies the gridline indicator behavior.
    /// </summary>
    public enum Interlaced
    {
        /// <summary>
        /// None is 0, so no interlacing is applied by default.
        /// </summary>
        None,
        Horizontal,
        Vertical
    }

    /// <summary>
    /// Specifies the LegendBox style.
    /// </summary>
    [Flags()]
    public enum LegendBoxStyles
    {
        /// Wraps on word boundaries;
        Wordbreak = 0x0001,
        /// Attaches a popup menu to the left button;
        ShowMenu = 0x0004,
        /// LegendBox items are right justified;
        RightAlign = 0x0010,
        /// Only the text, with no color sample is displayed;
        NoColor = 0x0020,
        /// LegendItems that extend beyond the bottom edge are hidden so that only complete LegendItems are displayed;
        HidePartial = 0x0040,
        /// Same as ShowMenu;
        Default = ShowMenu
    }

    /// <summary>
    /// Specifies the shape of a specified point marker.
    /// </summary>
    public enum MarkerShape
    {
        /// <summary>
        /// None is 0. Picture and Many come after the basic geometric shapes.
        /// </summary>
        None,
        Rect,
        Circle,
        Triangle,
        Diamond,
        Marble,
        HorizontalLine,
        VerticalLine,
        Cross,
        InvertedTriangle,
        X,
        Picture,
        Many
    }

    /// <summary>
    /// Specifies the style of a marker shape.
    /// </summary>
    public enum MarkerStyle
    {
        /// The fill color is derived from the marker color.;
        Solid = 0,
        /// The fill color is the same as the background of the chart.;
        Hollow = 1
    }

    /// <summary>
    /// Defines values specifying the OpenHighLowClose part of a series point.
    /// </summary>
    public enum OpenHighLowClose
    {
        /// <summary>
        /// Low is 0 here, as it is in HighLowClose, but Close is 2 here and 1 in HighLowClose.
        /// Indexes must not be shared between the two enumerations.
        /// </summary>
        Low = 0,
        /// Specifies the open value of the open-high-low-close group.;
        Open = 1,
        /// <summary>
        /// Close is 2, which sits between Open (1) and High (3).
        /// </summary>
        Close = 2,
        /// Specifies the high value of the open-high-low-close group.;
        High = 3
    }

    /// <summary>
    /// Specifies the printed page orientation.
    /// </summary>
    public enum PageOrientation
    {
        /// Orientation will depend on system setup or settings specified in the print dialog box.;
        Default = 0,
        /// Pages are printed upright.;
        Portrait = 1,
        /// Pages are printed on their side.;
        Landscape = 2
    }

    /// <summary>
    /// Represents the method that will handle the PaintMarker events.
    /// </summary>
    public delegate void PaintMarkerEventHandler(
        object sender,
        PaintMarkerEventArgs e
        );

    /// <summary>
    /// Specifies the painting styles.
    /// </summary>
    [Flags()]
    public enum PaintStyles
    {
        /// The Chart control does not paint itself.;
        None = 0x00000000,
        /// The background is not painted.;
        Background = 0x00000002,
        /// The border is not painted.;
        Border = 0x00000010,
        /// The image is being painted on a metafile. this just tells the chart timer NOT to put an image up on the screen;
        Metafile = 0x00000100,
        /// The image is being painted for a printer, OR being converted into a STRING OR transmitted to the internet with parser, when this is in force the MEF rendering is also not done;
        Print = 0x00001000
    }

    /// <summary>
    /// Specifies the personalization storage.
    /// </summary>
    public enum PersonalizationStore
    {
        /// Personalization information is stored in isolated storage.;
        IsolatedStorage = 0x00
    }

    /// <summary>
    /// Specifies the load or save personalization action.
    /// </summary>
    public enum PersonalizeAction
    {
        /// Persists personalization values.;
        Save = 0x00,
        /// Loads personalization values.;
        Load = 0x01
    }

    /// <summary>
    /// Represents the method that will handle the Personalize events.
    /// </summary>
    public delegate void PersonalizeEventHandler(
        object sender,
        PersonalizeEventArgs e
        );

    /// <summary>
    /// Represents the method that will handle the PointLabel events.
    /// </summary>
    public delegate void PointLabelEventHandler(
        object sender,
        PointLabelEventArgs e
        );

    /// <summary>
    /// Represents the method that will handle the ProcessUrl events.
    /// </summary>
    public delegate void ProcessUrlEventHandler(
        object sender,
        ProcessUrlEventArgs e
        );

    /// <summary>
    /// None, XValues and FromValues are implicitly 0, 1 and 2, so XValues and FromValues are single
    /// bits that can be combined with the explicit power-of-two members.
    /// </summary>
    [Flags()]
    public enum RandomDataStyles
    {
        /// Random source of values only (normally used for testing);
        None,
        /// Random DataSource, including X values as properties of the source.;
        XValues,
        /// Random DataSource, including FromValues as properties of the source.;
        FromValues,
        /// Random negative values.;
        NegativeValues = 4,
        /// Random text for labels.;
        Labels = 8,
        /// A new Data.SeriesAttributes actually disables the implicit series that was defined by the random data source.
        /// Since the scale will adjust itself to the min/max of the given values the limits of the scale can be effectively
        /// altered by creating a new series with its own set of data attributes that may differ from the random range.;
        Disabled = 16
    }

    /// <summary>
    /// Defines values specifying the way a data column is shifted in the real-time mode.
    /// </summary>
    public enum RealTimeAction
    {
        /// The new data is added to the right.;
        Append = 0,
        /// <summary>
        /// Insert is the alternative to Append. Its value is 1.
        /// </summary>
        Insert = 1
    }

    /// <summary>
    /// Defines values specifying the real-time mode.
    /// </summary>
    public enum RealTimeMode
    {
        /// When the column capacity is reached, it starts to work as a module buffer.;
        Scroll = 0,
        /// <summary>
        /// Loop is the alternative to Scroll. Its value is 1.
        /// </summary>
        Loop = 1
    }

    /// <summary>
    /// Specifies the predefined studies.
    /// </summary>
    public enum SeriesStudyType
    {
        /// <summary>
        /// Custom is -1, so it is outside the range of the predefined studies, which start at 1.
        /// None is 0.
        /// </summary>
        Custom = -1,
        None = 0,
        /// Shows where the trend is for the current series.
        LinearRegression = 1,
        /// <summary>
        /// RateOfChange is 2, between LinearRegression and the moving averages.
        /// </summary>
        RateOfChange = 2,
        /// The data is averaged over the last 7 days.
        MovingAverage7 = 3,
        /// The data is averaged over the last 30 days.
        MovingAverage30 = 4,
        /// The data is averaged over the last 50 days.
        MovingAverage50 = 5
    }

    /// <summary>
    /// Specifies the shadow styles.
    /// </summary>
    public enum Shadow
    {
        /// The chart does not have a shadow drawn around the border.;
        None,
        /// The shadow is drawn using a preset color, but can be overridden using the Color property.;
        Fixed,
        /// The shadow color is intelligently determined based on the Chart color, and the Background color.;
        Realistic
    }

    /// <summary>
    /// Specifies the styles of stacking.
    /// </summary>
    public enum Stacked
    {
        /// Series are placed side by side.;
        No,
        /// Series are stacked on top of each other one at a time.;
        Normal,
        /// Stacked100? Data from each series that share the same X Value are totalled than graphed so that the data summarizes to 100%.;
        Stacked100
    }

    /// <summary>
    /// Specifies the positioning of tick marks on the axis.
    /// </summary>
    public enum TickMark
    {
        /// The tick marks are not shown.;
        None,
        /// The tick marks are positioned outside the plotting area.;
        Outside,
        /// The tick marks are positioned inside the plotting area.;
        Inside,
        /// The tick marks are positioned symmetrically inside and outside the plotting area.;
        Cross
    }

    /// <summary>
    /// Represents the method that will handle the UserZooming events.
    /// </summary>
    public delegate void UserZoomingEventHandler(
        object sender,
        UserZoomingEventArgs e
        );

    /// <summary>
    /// Specifies the axis preference.
    /// When grouping axis and labeling axis are overlapping on one axis,
    /// if the preference is Label, label-axis text is drawn above grouping-axis text.
    /// Otherwise, it is opposite.
    /// </summary>
    public enum XAxisPreference {
        /// <summary>
        /// Label is 0, so it is the default preference.
        /// </summary>
        Label,
        Grouping
    }
    /// <summary>
    /// Starts at 1, so the default value 0 matches no member.
    /// </summary>
    enum PrimaryMode
    {
        First = 1,
        Second = 2
    }

    /// <summary>
    /// Most members are single bits. Flag10 (384 = 128 | 256) combines Flag8 and Flag9, and Flag18
    /// (268435455 = 0x0FFFFFFF) is a mask covering the low 28 bits.
    /// </summary>
    [Flags()]
    enum ChartFlags
        {
            /// <summary>
            /// The values are powers of two up to Flag9.
            /// </summary>
            Flag1 = 1,
            Flag2 = 2,
            Flag3 = 4,
            Flag4 = 8,
            Flag5 = 16,
            Flag6 = 32,
            Flag7 = 64,
            Flag8 = 128,
            Flag9 = 256,
            /// <summary>
            /// 384 is Flag8 | Flag9 and is not a separate bit, so testing for it is true only when
            /// both bits are set.
            /// </summary>
            Flag10 = 384,
            Flag11 = 512,
            Flag12 = 1024,
            Flag13 = 2048,
            Flag14 = 4096,
            Flag15 = 8192,
            Flag16 = 16384,
            Flag17 = 32768,
            /// <summary>
            /// This mask includes every single-bit member above.
            /// </summary>
            Flag18 = 268435455
        }

    /// <summary>
    /// Option7 and Option1 are both 0x1, so the two names refer to the same flag.
    /// </summary>
    [Flags()]
    enum DisplayFlags : int
    {
        Option1 = 0x00000001,
        Option2 = 0x00000002,
        Option3 = 0x00000004,
        Option4 = 0x00000008,
        Option5 = 0x00000010,
        /// <summary>
        /// Option6 is 0x8000, which leaves a gap after Option5 (0x10).
        /// </summary>
        Option6 = 0x8000,
        /// <summary>
        /// Has the same value as Option1.
        /// </summary>
        Option7 = 0x00000001
    }

    [Flags()]
    enum LayoutFlags
        {
            /// <summary>
            /// Choice0 is 0, so a HasFlag test against it is always true.
            /// </summary>
            Choice0 = 0x00,
            Choice1 = 0x01,
            Choice2 = 0x02,
            Choice3 = 0x04,
            Choice4 = 0x08,
            Choice5 = 0x10,
            Choice6 = 0x20,
            /// <summary>
            /// Choice7 is 0x1f, which is Choice1 through Choice5 combined. It does not include
            /// Choice6 (0x20).
            /// </summary>
            Choice7 = 0x1f,
            /// <summary>
            /// Choice8 is 0x800 and Choice9 is 0x400, so the values here are not in ascending
            /// order.
            /// </summary>
            Choice8 = 0x800,
            Choice9 = 0x400,
            Choice10 = 0x2000,
            Choice11 = 0x4000,
            Choice12 = 0x8000
        }

    /// <summary>
    /// Receives highlight notifications through OnHighlight.
    /// </summary>
    interface IHighlightListener
        {
            /// <summary>
            /// Called with the source of the highlight and its event arguments.
            /// </summary>
            void OnHighlight(object sender, HighlightEventArgs e);
        }

    /// <summary>
    /// Contract for the host of a bar. Besides the hosting control it exposes the font, geometry
    /// and visibility.
    /// </summary>
    interface IBarHost
    {
        /// <summary>
        /// The control that hosts the bar.
        /// </summary>
        Control HostControl { get; }
        Font Font { get; }

        /// <summary>
        /// The display area of the bar.
        /// </summary>
        Rectangle DisplayRectangle { get; }

        /// <summary>
        /// Whether the bar can be docked.
        /// </summary>
        bool IsDockable { get; }
        bool Visible { get; set; }

        /// <summary>
        /// Width, Height and Location are settable separately. SetBounds takes a whole rectangle.
        /// </summary>
        int Width { get; set; }
        int Height { get; set; }

        Point Location { get; set; }

        /// <summary>
        /// Redraws the host.
        /// </summary>
        void Refresh();

        /// <summary>
        /// Sets the bounds from a display rectangle.
        /// </summary>
        void SetBounds(Rectangle displayRectangle);
    }


    /// <summary>
    /// Extends ICommandContext with hit-testing, data-field access and bulk application of items.
    /// </summary>
    interface IChartCommandContext : ICommandContext
        {
            /// <summary>
            /// Returns the command context for a point.
            /// </summary>
            ICommandContext ContextAt(Point point);

            /// <summary>
            /// The ids of the commands this context offers.
            /// </summary>
            int[] CommandIds { get; }

            /// <summary>
            /// Returns the data field this context applies to.
            /// </summary>
            DataField GetDataField();

            Rectangle GetBounds();

            /// <summary>
            /// Read-only.
            /// </summary>
            bool IsEnabled { get; }

            /// <summary>
            /// Returns the item state as a TrackMode.
            /// </summary>
            TrackMode GetItemState();

            /// <summary>
            /// Applies an analysis transformer to the given data field.
            /// </summary>
            void ApplyTransformer(DataField field, IDataAnalysisTransformer transformer);

            /// <summary>
            /// Applies a collection of items together with a CollectionState.
            /// </summary>
            void ApplyItems(ICollection items, CollectionState state);
        }
}
