/*
 * Adds the Chart members that create sub-objects on first use (menu toolbar, legend, data grid,
 * extensions, printer, action bars), that route appearance and zoom settings through the property
 * manager, and that batch repaints. It also exports the chart as a bitmap, metafile or data
 * stream, and imports it from binary, XML or text sources. BeginUpdate raises the frame's
 * IgnoreLayout counter, and each call has to be balanced by EndUpdate or CancelUpdate, which lower
 * it again. The file overloads of Export and Import wrap the stream overloads, and the format-less
 * stream overloads default to the binary format.
 */
using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Drawing;
using System.IO;
using System.Globalization;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Adornments;
using ChartFX.WinForms.Adornments.Internal;
using ChartFX.WinForms.Internal;
using System.Text;
using System.Collections.Generic;
using SysaVo.WinForms.Data;
#pragma warning disable 1591

namespace ChartFX.WinForms {

public partial class Chart
{
    [Obsolete("Use ToolBar")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public DockableBar MenuBar
    {
        get
        {
            // The toolbar is built only on first access and then reused. It is registered with the
            // property manager, shown without images, docked, and filled with the chart's
            // commands.
            if (bottomToolBar == null)
            {
                bottomToolBar = propertyManager.Set(new DockableToolBar(this), 39);
                bottomToolBar.ShowImages = false;
                AddDockableBar(bottomToolBar);
                ToolBarHelper.InitToolBarCommands(Commands, bottomToolBar.InnerToolBar, true, IsRichClient);
            }
            return bottomToolBar;
        }
    }

    [XmlDescription("Chart.LegendBox")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("Attributes")]
    public LegendBox LegendBox
    {
        get
        {
            // The legend is created and docked once, so repeated reads return the same instance
            // and never add a second docked bar.
            if (legendBox == null)
            {
                legendBox = propertyManager.Set(new LegendBox(this), 40);
                AddDockableBar(legendBox);
            }
            return legendBox;
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("Attributes")]
    [XmlDescription("Chart.DataEditor")]
    public DataGrid DataGrid
    {
        get
        {
            // The data grid is created lazily in the same way as the legend, so it is docked only
            // on the first read.
            if (dataGrid == null)
            {
                dataGrid = propertyManager.Set(new DataGrid(this), 41);
                AddDockableBar(dataGrid);
            }
            return dataGrid;
        }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ExtensionCollection Extensions
    {
        get
        {
            if (extensions == null)
            {
                extensions = new ExtensionCollection(this);
            }
            return extensions;
        }
    }

    [XmlDescription("Chart.Border")]
    [Category("Appearance")]
    [Editor("ChartFX.Designer.ExternalEditor,ChartFX.Designer.8, Version=8.0.5128.33636, Culture=neutral, PublicKeyToken=a1878e2052c08dce", typeof(System.Drawing.Design.UITypeEditor))]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public IBorderAdornment Border
    {
        get
        {
            // The 'as' cast returns null when the frame's border adornment does not implement
            // IBorderAdornment.
            return frame.Border as IBorderAdornment;
        }
        set
        {
            // A value that does not implement IAdornment reaches SetBorder as null because of the
            // 'as' cast.
            SetBorder(propertyManager.Set<IAdornment>(value as IAdornment, 42));
        }
    }

    [XmlDescription("Chart.Background")]
    [Category("Appearance")]
    [Editor("ChartFX.Designer.ExternalEditor,ChartFX.Designer.8, Version=8.0.5128.33636, Culture=neutral, PublicKeyToken=a1878e2052c08dce", typeof(System.Drawing.Design.UITypeEditor))]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public IBackgroundAdornment Background
    {
        get
        {
            return frame.Background as IBackgroundAdornment;
        }
        set
        {
            // A value that does not implement IAdornment reaches SetBackground as null, as with
            // Border.
            SetBackground(propertyManager.Set<IAdornment>(value as IAdornment, 43));
        }
    }

    [XmlDescription("Chart.PlotAreaBackground")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IBackgroundAdornment PlotAreaBackground
    {
        get
        {
            // The plot area background is stored on the main pane rather than on the frame, so it
            // is separate from Background.
            return MainPane.Background;
        }
        set
        {
            MainPane.Background = value;
        }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Zoom
    {
        get
        {
            return zoomEnabled;
        }
        set
        {
            // The flag is set on every assignment, before the new value is stored.
            stateFlags |= RenderOptions.Flag15;
            // The stored value decides the branch. Turning zoom off undoes the zoom on every axis,
            // resets the layout, and repaints with a size change because the axis ranges move.
            // Turning it on repaints only the commands.
            if (!propertyManager.Set<bool>(value, 26))
            {
                Axis[] array = GetAllAxes(true);
                for (int index = 0; index < array.Length; index++)
                {
                    Axis axis = array[index];
                    axis.ZoomOff();
                }
                zoomEnabled = false;
                layoutManager.Reset();
                Repaint(RepaintFlags.SizeChanged | RepaintFlags.Invalidate | RepaintFlags.CommandsOther);
                return;
            }
            zoomEnabled = true;
            Repaint(RepaintFlags.CommandsOther);
        }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Printer Printer
    {
        get
        {
            if (printer == null)
            {
                printer = new Printer(this);
            }
            return printer;
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public CultureInfo Culture
    {
        get
        {
            // When no culture has been assigned, the thread's current culture is returned.
            return propertyManager.Get(culture, 15, CultureInfo.CurrentCulture);
        }
        set
        {
            culture = propertyManager.Set(value, 15);
            // The cached string resources are disposed so that later lookups load text for the new
            // culture.
            if (stringResources != null)
            {
                stringResources.Dispose();
                stringResources = null;
            }
            if (commands != null)
            {
                // The existing command collection is re-initialised from the command resources, so
                // command texts follow the new culture.
                System.Resources.ResourceSet resources = LoadResourceSet("Tools.Commands", null);
                ((ICommandCollection)commands).Init(resources, -1, -1, -1, -1);
            }
            Repaint(RepaintFlags.InvalidateAll);
        }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public RealTimeSettings RealTime
    {
        get
        {
            return dataValues.RealTime;
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public Rectangle ChartAreaRectangle
    {
        get
        {
            // Any pending size update is run first, so the rectangle returned matches the current
            // layout and not a stale one.
            UpdateSizeNow();
            return scaleInfo.m_chartAreaBounds;
        }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [XmlDescription("Chart.PageColor")]
    public Color PageColor
    {
        get
        {
            // DefaultPageColor is returned when no page color has been stored.
            return propertyManager.Get(pageColor, 21, DefaultPageColor);
        }
        set
        {
            pageColor = propertyManager.Set(value, 21);
            Repaint(RepaintFlags.Invalidate);
        }
    }

    [Category("Attributes")]
    [XmlDescription("Chart.Selection")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public SelectionAttributes Selection
    {
        get
        {
            return selection;
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [XmlDescription("Chart.UndoRedo")]
    [Browsable(false)]
    public UndoRedo UndoRedo
    {
        get
        {
            return undoHistory;
        }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ConfigureChartViewDelegate ConfigureChartViewDelegate
    {
        get
        {
            return configureViewHandler;
        }
        set
        {
            configureViewHandler = value;
        }
    }

    public ActionBarSettings ActionBars
    {
        get
        {
            if (actionBarSettings == null)
            {
                actionBarSettings = new ActionBarSettings(this);
            }
            return actionBarSettings;
        }
    }

    public void RecalculateScale()
    {
        // One pending-update flag is masked out before the scale is recalculated at once from the
        // current chart data. A size-change repaint follows.
        scaleInfo.m_pendingUpdates &= (RepaintFlags)(-2097153);
        RecalculateScaleNow(chartData);
        Repaint(RepaintFlags.SizeChanged | RepaintFlags.Invalidate);
    }

    [HiddenAPI]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void BeginUpdate()
    {
        // Because IgnoreLayout is a counter, nested BeginUpdate calls are allowed as long as each
        // is matched.
        stateFlags |= RenderOptions.Flag13;
        frame.IgnoreLayout += 1;
    }

    [HiddenAPI]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void EndUpdate(RepaintFlags flagsToClear)
    {
        // The caller's flags are removed from the accumulated pending updates, and the chart
        // repaints with what remains. For example, if Invalidate and SizeChanged are pending and
        // flagsToClear is SizeChanged, the repaint receives only Invalidate.
        frame.IgnoreLayout--;
        stateFlags &= (RenderOptions)(-65537);
        scaleInfo.m_pendingUpdates &= ~flagsToClear;
        Repaint(scaleInfo.m_pendingUpdates);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [HiddenAPI]
    public void CancelUpdate()
    {
        frame.IgnoreLayout--;
        stateFlags &= (RenderOptions)(-65537);
        // All pending updates are discarded and no repaint is made, so changes made during the
        // batch stay unpainted until the next repaint.
        scaleInfo.m_pendingUpdates = RepaintFlags.None;
    }

    public void SetMessageText(string key, string message)
    {
        // The table is created on the first call. A null message removes the key, and
        // Dictionary.Remove does nothing when the key is absent.
        if (StringTable == null)
        {
            StringTable = new Dictionary<string, string>();
        }
        if (message != null)
        {
            StringTable[key] = message;
        }
        else
        {
            StringTable.Remove(key);
        }
        Repaint(RepaintFlags.Invalidate);
    }

    public string GetMessageText(string key)
    {
        return GetLocalizedString(key);
    }

    public string ExpandMacros(string mask, int series, int point, bool inPoint)
    {
        // inPoint chooses between point and between-points hit types. When the mask is null or
        // empty, the series' own tooltip text for that hit type is used as the mask.
        HitType hitType = inPoint ? HitType.Point : HitType.Between;
        if (string.IsNullOrEmpty(mask))
        {
            mask = GetTooltipText(Series[series], hitType);
        }
        return ExpandTooltip(mask, hitType, series, point, ExpandMacroStyles.None);
    }

    private Bitmap SaveBitmap(Stream stream, Size size, ImageFormat format)
    {
        PaintBar paintBar = (PaintBar)8208;
        // One more paint flag is added when Flag11 is not set in the state flags.
        if ((stateFlags & RenderOptions.Flag11) == 0)
        {
            paintBar |= (PaintBar)2;
        }
        Bitmap bitmap = frame.PaintToBitmap(size, paintBar);
        // With a stream, the bitmap is saved, disposed and null is returned. Without a stream, the
        // caller receives the bitmap and becomes responsible for disposing it.
        if (stream != null)
        {
            bitmap.Save(stream, format);
            bitmap.Dispose();
            bitmap = null;
        }
        return bitmap;
    }

    private Size GetExportSize()
    {
        // An empty ExportImageSize means the control's current size is used.
        if (ExportImageSize.IsEmpty)
        {
            return Size;
        }
        return ExportImageSize;
    }

    internal Bitmap ExportBitmap(Stream stream)
    {
        return SaveBitmap(stream, GetExportSize(), ImageFormat.Bmp);
    }

    private Metafile WriteMetafile(Stream stream, Size size, Graphics graphics)
    {
        Metafile metafile;
        // The metafile needs a reference device context from the graphics object. The handle is
        // released before painting, because the frame then draws into the metafile itself.
        IntPtr hdc = graphics.GetHdc();
        Rectangle rect = new Rectangle(new Point(0, 0), size);
        if (stream != null)
        {
            // EmfPlusDual writes both EMF+ and plain EMF records, so readers that only understand
            // EMF can still show the image.
            metafile = new Metafile(stream, hdc, rect, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
        }
        else
        {
            metafile = new Metafile(hdc, rect, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
        }
        graphics.ReleaseHdc(hdc);
        frame.PaintToMetafile(metafile, size);
        // As in SaveBitmap, a stream target yields null, and otherwise the caller owns the
        // returned metafile.
        if (stream != null)
        {
            metafile.Dispose();
            metafile = null;
        }
        return metafile;
    }

    internal Metafile ExportMetafile(Stream stream)
    {
        // The graphics object is only the reference for the metafile's device context and is
        // disposed once writing is done.
        IGraphicsEx graphicsEx = CreateGraphicsEx();
        Metafile result = WriteMetafile(stream, GetExportSize(), graphicsEx.Graphics);
        ((IDisposable)graphicsEx).Dispose();
        return result;
    }

    private void ExportData(Stream stream, Encoding encoding)
    {
        // Nothing is written when there is no chart data. X values are included only when the
        // ExportXValues style is set.
        if (chartData != null)
        {
            chartData.ExportToStream(stream, encoding, HasStyle(ChartStyles.ExportXValues));
        }
    }

    public void Export(FileFormat format, string fileName)
    {
        // File.Create truncates an existing file of the same name.
        Stream stream = File.Create(fileName);
        Export(format, stream);
        stream.Close();
    }

    public void Import(FileFormat format, string fileName)
    {
        // The file is opened read-only, and other readers may share it. The finally block closes
        // the stream even when importing throws.
        Stream stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
        try
        {
            Import(format, stream);
        }
        finally
        {
            stream.Close();
        }
    }

    public void Import(FileFormat format, Stream stream)
    {
        IPersistReader persistReader;
        switch (format)
        {
            case FileFormat.Binary:
                persistReader = new PersistBinaryRead(stream);
                break;
            case FileFormat.BinaryTemplate:
                persistReader = new PersistBinaryRead(stream);
                ((IPersistBase)persistReader).Style |= (PersistableStyle)1;
                break;
            case FileFormat.Xml:
                // XML values are parsed with the chart's Culture. FileContents is the chart's
                // contents with one bit masked out.
                persistReader = new PersistXmlRead(stream, Culture);
                ((IPersistBase)persistReader).FileContents = (int)contents & -513;
                break;
            case FileFormat.Text:
                TextReader textReader = new StreamReader(stream);
                try
                {
                    // The text provider is set as the data source only for this read. The schema
                    // is filled before the data, so the columns exist when the rows are read.
                    DataSource = new TextProvider(textReader);
                    DataSourceSettings.FillFromSchema();
                    DataSourceSettings.ReadData();
                }
                finally
                {
                    textReader.Close();
                    // The data source is reset in the finally block, so the chart does not keep
                    // the closed reader. The return below skips Load, because text only supplies
                    // data.
                    DataSource = null;
                }
                return;
            default:
                // Any other enum value is rejected before a reader is created.
                throw new InvalidEnumArgumentException("format", (int)format, typeof(FileFormat));
        }
        // Load applies the persisted settings to this chart, and the reader is disposed
        // afterwards.
        Load(persistReader);
        ((IDisposable)persistReader).Dispose();
    }

    internal void LoadFromReader(IPersistReader reader)
    {
        Load(reader);
    }

    public void Export(Stream stream)
    {
        // Without a format argument the binary format is used, matching Import(Stream).
        Export(FileFormat.Binary, stream);
    }

    public void Import(Stream stream)
    {
        Import(FileFormat.Binary, stream);
    }
}
}
