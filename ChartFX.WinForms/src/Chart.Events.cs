/*
 * Saves, restores and renders the chart and publishes its events. Export picks a writer or a
 * direct exporter by format and passes it to PersistToMemory, which runs Save. Reset reloads
 * default persisted state, Paint lays the chart out and draws it into a caller's Graphics, and the
 * zoom methods turn percentages or pixel rectangles into axis zooms. UpdateLayout and
 * InitializeBackground resolve the layout engine and attach or detach the logo background to match
 * its design-time state. Each event stores handlers under a lock, and each On* method invokes them
 * only while AllowEvents is true.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Drawing.Drawing2D;
using System.Xml;
using ChartFX.WinForms.Adornments;
using ChartFX.WinForms.Adornments.Internal;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;
namespace ChartFX.WinForms
{
    public partial class Chart : Control, IPropertyManagerContainer, IFrameClient, IAdornmentHost, IContainerX, IDualData, IDataAmbient, IPaintDCHost, IPersistable, IItemSelectionProvider, IToolTipSelectionProvider, IListSource, IDataFieldContainer, IReversibleOperationProvider, ISerializable, ISupportInitialize, IHitTestHandler
    {
        #region File Format

        public void Export(FileFormat format, Stream stream)
        {
            IPersistWriter pos;
            // Works on a local copy of the flags so the Xml case can clear a bit without altering
            // the contents field.
            FileContents fileContents = contents;

            switch (format)
            {
                case FileFormat.Binary:
                    pos = new PersistBinaryWrite(stream);
                    break;

                // Same binary writer as Binary, but it saves the templateContents flag set instead
                // of contents.
                case FileFormat.BinaryTemplate:
                    pos = new PersistBinaryWrite(stream);
                    fileContents = templateContents;
                    break;

                // Text, Bitmap and Metafile write straight to the stream and return, so no persist
                // writer is created or disposed for them.
                case FileFormat.Text:
                    ExportData(stream, Encoding.Unicode);
                    return;

                case FileFormat.Bitmap:
                    ExportBitmap(stream);
                    return;

                case FileFormat.Metafile:
                    ExportMetafile(stream);
                    return;

                case FileFormat.Xml:
                    pos = new PersistXmlWrite(stream, Culture);
                    // Xml output keeps every content flag except Pictures.
                    fileContents &= ~FileContents.Pictures;
                    break;

                default:
                    throw new InvalidEnumArgumentException("format", (int)format, typeof(FileFormat));
            }

            // PersistToMemory also returns a MemoryStream, which Export drops; the writer is
            // disposed once saving finishes.
            PersistToMemory(pos, fileContents, true);
            ((IDisposable)pos).Dispose();
        }

        /// <summary>
        /// Passes the content flags to the writer as an int, records whether the saved stream
        /// should be kept, and runs Save with that writer.
        /// </summary>
        internal MemoryStream PersistToMemory(IPersistWriter pos, FileContents fileContents, bool save)
        {
            pos.FileContents = (int)fileContents;
            keepSavedStream = save;

            Save(pos);

            // Hands whatever layoutStream holds after Save to the caller and nulls the field, so
            // the caller owns it and the next call starts empty.
            MemoryStream memoryStream = layoutStream;
            layoutStream = null;
            return memoryStream;
        }

        public void Reset()
        {
            // Flags are applied before loading so the load that follows runs with them in place.
            ApplyUpdateFlags(ChartFlags.Flag18);

            // Loads a PersistInit built from the default PersistableStyle, and the using block
            // disposes it after loading.
            using (PersistInit closure = new PersistInit(default(PersistableStyle)))
                Load(closure);

            if (randomData != null)
                randomData.Reset();

            // Loading and the data reset can change every part of the chart, so a full layout
            // recalculation is requested.
            Repaint(RepaintFlags.RecalcLayoutFull);
        }
#endregion

        #region Public

        public Point MarkerToPixel(int series, int point)
        {
            return Point.Empty;
        }

        public void Paint(Graphics g, Rectangle r, PaintStyles paintFlags)
        {
            IGraphicsEx gx;
            ChartFX.WinForms.Adornments.Internal.PaintBar barFlags;

            // Not design mode, no activation request, and the logo background is synced with the
            // engine's design-time state.
            UpdateLayout(false, false, true);

            gx = new GraphicsEx(g, false);

            // The cast relies on PaintStyles and PaintBar sharing bit values; NoBackground is
            // always added so the caller's surface is not filled.
            barFlags = (ChartFX.WinForms.Adornments.Internal.PaintBar)paintFlags;
            barFlags |= ChartFX.WinForms.Adornments.Internal.PaintBar.NoBackground;

            // When printing, r arrives in page units and is converted to device pixels. For
            // example, with no transform and a scale of 6 device pixels per page unit, corners
            // (10,10) and (110,60) become (60,60) and (660,360), giving width 600 and height 300.
            if ((paintFlags & PaintStyles.Print) != 0)
            {
                Point[] pa = new Point[2];
                pa[0] = new Point(r.X, r.Y);
                pa[1] = new Point(r.Right, r.Bottom);
                g.TransformPoints(CoordinateSpace.Device, CoordinateSpace.Page, pa);
                r.X = pa[0].X;
                r.Y = pa[0].Y;
                r.Width = pa[1].X - pa[0].X;
                r.Height = pa[1].Y - pa[0].Y;
                // Later drawing then uses the device-pixel rectangle directly.
                g.PageUnit = GraphicsUnit.Pixel;
                // Printer DPI goes into scaleInfo for use in scaling while this call paints.
                scaleInfo.m_logicalUnitsX = (short)g.DpiX;
                scaleInfo.m_logicalUnitsY = (short)g.DpiY;

                // The print flags are set only if at least one DPI value is nonzero.
                if (scaleInfo.m_logicalUnitsX != 0 || scaleInfo.m_logicalUnitsY != 0)
                {
                    barFlags |= ChartFX.WinForms.Adornments.Internal.PaintBar.Print;
                    scaleInfo.m_flags |= ScaleFlags.Print;
                }
            }

            // A pending layout recalculation is served by reloading scale state and clearing the
            // bit before the frame layout is checked.
            if ((scaleInfo.m_pendingUpdates & RepaintFlags.RecalcLayout) != 0)
            {
                scaleInfo.LoadState();
                scaleInfo.m_pendingUpdates &= ~RepaintFlags.RecalcLayout;
            }
            EnsureFrameLayout(gx);

            frame.PaintToGraphics(gx, ref r, barFlags);
            // Logical units return to zero after painting so the DPI taken from this Graphics does
            // not remain in scaleInfo.
            scaleInfo.m_logicalUnitsY = scaleInfo.m_logicalUnitsX = 0;
            ((IDisposable)gx).Dispose();
        }

        #endregion

        #region Others

        /// <summary>
        /// Turns off zoom and refreshes first so m_plotAreaBounds is the unzoomed plot area. Each
        /// side moves by factor times the size. At 200, factor = (0.5 - 1) / 2 = -0.25, so a
        /// 400-wide area loses 100 per side and becomes 200 wide, a 2x zoom in. At 50, factor = 0.5
        /// and the area doubles.
        /// </summary>
        public void ZoomToPercentage(int percentage)
        {
            Zoom = false;
            RefreshLayout();
            Rectangle r = scaleInfo.m_plotAreaBounds;
            double factor = (100.0 / percentage - 1.0) / 2.0;
            r.Inflate((int)(r.Width * factor), (int)(r.Height * factor));
            Zoom = true;
            // The inflated pixel rectangle is handed to ZoomAxes as two corners.
            ZoomAxes(r.X, r.Y, r.Right, r.Bottom);
            RefreshLayout();
        }

        /// <summary>
        /// Brings the control size up to date before applying the pixel corners to the axes.
        /// </summary>
        public void ZoomToWindow(int x1, int y1, int x2, int y2)
        {
            UpdateSizeNow();
            ZoomAxes(x1, y1, x2, y2);
        }

        #endregion

        #region Bindings

        /// <summary>
        /// Removes bindings from series attributes, the X axes and all series, then empties the
        /// data field and transformer lists. The repaint asks for both a data bind and a layout
        /// pass.
        /// </summary>
        public void ClearBindings()
        {
            SeriesAttributes.ResetEach();
            AxisXCollection.ClearBindings();
            AllSeries.ResetBindings();
            DataSourceSettings.DataFields.Clear();
            DataSourceSettings.Transformers.Clear();
            Repaint(RepaintFlags.RecalcLayout | RepaintFlags.DataBind);
        }

        #endregion

        #region Internals

        /// <summary>
        /// Captures the design-time state before TryActivate runs. Success from TryActivate ends
        /// the method, and an activation request on a design-time-only engine also stops here.
        /// Otherwise the engine is replaced by ResolveLicense's result and either the background is
        /// synced or the engine is marked validated.
        /// </summary>
        private void UpdateLayout(bool designMode, bool activate, bool initBackground)
        {
            bool designTimeOnly = layoutEngine.IsDesignTimeOnly();

            if (layoutEngine.TryActivate(activate))
                return;

            if (activate && designTimeOnly)
                return;

            layoutEngine = layoutEngine.ResolveLicense(true, designMode);

            if (initBackground)
                InitializeBackground();
            else
                layoutEngine.MarkValidated();
        }

        /// <summary>
        /// Keeps the frame background in step with the engine. A design-time-only engine gets a
        /// LogoHotSpot attached if none is there, and any other engine has an existing one
        /// detached. Repeated calls leave the state unchanged.
        /// </summary>
        internal void InitializeBackground()
        {
            LogoHotSpot logo = frame.Background as LogoHotSpot;

            if (layoutEngine.IsDesignTimeOnly())
            {
                if (logo == null)
                {
                    logo = new LogoHotSpot(this);
                    logo.Attach();
                }
            }
            else if (logo != null)
            {
                logo.Detach();
            }
        }

#endregion

        /// <summary>
        /// Gives 0 when there is no license info or activation succeeds, and 15 in every other
        /// case.
        /// </summary>
        internal int NagMessageHeight
        {
            get
            {
                if (layoutEngine.GetLicenseInfo() == null)
                    return 0;
                if (layoutEngine.TryActivate(true))
                    return 0;
                return 15;
            }
        }

        /// <summary>
        /// Synchronized accessors lock the chart instance, so concurrent add and remove calls
        /// cannot lose a handler in the delegate combine.
        /// </summary>
        public event CustomPaintEventHandler PrePaint
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { customPaintBefore += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { customPaintBefore -= value; }
        }

        public event CustomPaintEventHandler PostPaint
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { customPaintAfter += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { customPaintAfter -= value; }
        }

        public event AxisLabelEventHandler GetAxisLabel
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { axisLabelHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { axisLabelHandler -= value; }
        }

        public event PointLabelEventHandler GetPointLabel
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { pointLabelHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { pointLabelHandler -= value; }
        }

        public event PaintMarkerEventHandler PrePaintMarker
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { paintMarkerBefore += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { paintMarkerBefore -= value; }
        }

        public event PaintMarkerEventHandler PaintMarker
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { paintMarkerAfter += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { paintMarkerAfter -= value; }
        }

        public event ConditionalAttributesEventHandler ConditionalAttributesCallback
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { conditionalAttributesHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { conditionalAttributesHandler -= value; }
        }

        public event CommandUIEventHandler InternalCommand
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { internalCommandHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { internalCommandHandler -= value; }
        }

        public event CommandUIEventHandler UserCommand
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { userCommandHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { userCommandHandler -= value; }
        }

        public event ChangedByUserEventHandler ChangedByUser
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { changedByUserHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { changedByUserHandler -= value; }
        }

        /// <summary>
        /// UserScroll is stored in axisHandler, which OnUserScroll raises.
        /// </summary>
        public event AxisEventHandler UserScroll
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { axisHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { axisHandler -= value; }
        }

        /// <summary>
        /// UserZoom is stored in layoutChangedHandler, which OnUserZoom raises.
        /// </summary>
        public event EventHandler UserZoom
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { layoutChangedHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { layoutChangedHandler -= value; }
        }

        public event UserZoomingEventHandler UserZooming
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { userZoomingHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { userZoomingHandler -= value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [HiddenAPI]
        public event EventHandler AttributesChanged
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { attributesChangedHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { attributesChangedHandler -= value; }
        }

        /// <summary>
        /// Provides data about user-initiated drill-downs. <see cref="T:ChartFX.WinForms.DrillDownEventArgs">DrillDownEventArgs</see>
        /// </summary>     
        public event DrillDownEventHandler DrillDown
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { drillDownHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { drillDownHandler -= value; }
        }

        public event EventHandler DataChanged
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add { dataChangedHandler += value; }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove { dataChangedHandler -= value; }
        }

        /// <summary>
        /// Each On* method calls its handlers only when at least one is attached and AllowEvents is
        /// true. Otherwise the call does nothing, and subclasses can override it to act before or
        /// instead of the handlers.
        /// </summary>
        protected internal virtual void OnPrePaint(CustomPaintEventArgs e)
        {
            if (customPaintBefore != null && AllowEvents)
                customPaintBefore(this, e);
        }

        protected internal virtual void OnPostPaint(CustomPaintEventArgs e) 
        {
            if (customPaintAfter != null && AllowEvents)
                customPaintAfter(this, e);
        }

        protected internal virtual void OnGetAxisLabel(AxisLabelEventArgs e)
        {
            if (axisLabelHandler != null && AllowEvents)
                axisLabelHandler(this, e);
        }        

        protected internal virtual void OnGetPointLabel(PointLabelEventArgs e)
        {
            if (pointLabelHandler != null && AllowEvents)
                pointLabelHandler(this, e);
        }

        protected internal virtual void OnPrePaintMarker(PaintMarkerEventArgs e)
        {
            if (paintMarkerBefore != null && AllowEvents)
                paintMarkerBefore(this, e);
        }

        protected internal virtual void OnPaintMarker(PaintMarkerEventArgs e)
        {
            if (paintMarkerAfter != null && AllowEvents)
                paintMarkerAfter(this, e);
        }

        protected internal virtual void OnUserScroll(AxisEventArgs e)
        {
            if (axisHandler != null && AllowEvents)
                axisHandler(this, e);
        }

        protected internal virtual void OnUserZoom(EventArgs e)
        {
            if (layoutChangedHandler != null && AllowEvents)
                layoutChangedHandler(this, e);
        }

        /// <summary>
        /// Raises UserZooming with the same null and AllowEvents checks as the other On* methods.
        /// </summary>
        protected internal virtual void OnUserZooming(UserZoomingEventArgs e)
        {
            if (userZoomingHandler != null && AllowEvents)
                userZoomingHandler(this, e);
        }
    }
}
