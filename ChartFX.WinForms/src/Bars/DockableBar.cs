/*
 * Base of the bars a chart frame docks along its sides. It keeps the dock side, visibility, border
 * and z-order through a property manager, plus the strip and client rectangles that the last
 * layout computed. The frame calls AddToFrame first, which stores the frame and sends Init.
 * RecalcLayout then asks the subclass for a best size through BarEvent and OnBarEvent, cuts the
 * bar's strip off the remaining area, and stores bounds and clientRectangle, which Paint,
 * PaintClient and HitTest then use. Setters that change the layout call RecalcFrameLayout, which
 * asks the ambient to lay out and repaint again. The interface members pass each call on to a
 * protected virtual that subclasses override.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ChartFX.WinForms.Adornments.Internal;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
    /// <summary>
    /// Base of the bars the chart's frame docks along its sides (toolbars, legend box, data grid).
    /// The frame lays each visible bar out in a strip of its dock side (RecalcLayout), paints it
    /// (Paint then PaintClient) and routes the mouse to it; the bar's own context menu moves it to
    /// another side.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class DockableBar : IDockableBar, IDockableBarMouse, IPropertyManagerContainer, IPersistable, ICommandContext, IDisposable
    {
        /// <summary>
        /// These indices must match the order of propertyNames, since the setters, Save and Load
        /// use them to find each property's state.
        /// </summary>
        private const int DockIndex = 0;
        private const int VisibleIndex = 1;
        private const int BorderIndex = 2;
        private const int ZOrderIndex = 3;

        private static readonly string[] propertyNames = new string[] { "Dock", "Visible", "Border", "ZOrder" };

        private SysaVo.WinForms.Internal.PropertyManager properties = new SysaVo.WinForms.Internal.PropertyManager(propertyNames, new int[0]);
        private readonly ElementColor backgroundElement;
        private DockArea dock;
        private bool visible;
        private DockBorder border;
        private int zOrder;
        private int externalGap;
        private BarFlags flags;
        private ViewFlags state;
        private IFrame frame;
        private Rectangle bounds;
        private Rectangle clientRectangle;
        private EventHandler visibleChanged;

        protected DockableBar(ElementColor backgroundElement)
        {
            // The defaults are read through virtual properties here, so overrides apply. They run
            // before the subclass constructor body, however, and so must not depend on subclass
            // fields.
            this.backgroundElement = backgroundElement;
            dock = DefaultDock;
            visible = DefaultVisible;
            border = DefaultDockBorder;
            zOrder = DefaultZOrder;
        }

        public event EventHandler VisibleChanged
        {
            add { visibleChanged += value; }
            remove { visibleChanged -= value; }
        }

        #region Defaults

        protected virtual DockArea DefaultDock
        {
            get { return DockArea.Top; }
        }

        protected virtual bool DefaultVisible
        {
            get { return false; }
        }

        protected virtual DockBorder DefaultDockBorder
        {
            get { return DockBorder.None; }
        }

        protected virtual int DefaultZOrder
        {
            get { return 0; }
        }

        #endregion

        #region Properties

        /// <summary>The side of the chart the bar is docked to.</summary>
        public DockArea Dock
        {
            get { return dock; }
            set
            {
                // There is no check for an unchanged value: setting the same side still sends
                // ChangeDock and a full relayout.
                dock = properties.Set(value, DockIndex);
                BarEvent(ChartFX.WinForms.Internal.BarEvent.ChangeDock, value);
                RecalcFrameLayout(true);
            }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                // An unchanged value returns early, so VisibleChanged fires and the layout is
                // redone only on a real change.
                if (visible == value)
                    return;

                visible = properties.Set(value, VisibleIndex);
                // Order: the bar hears the change first, then outside listeners, then the frame
                // lays out again.
                BarEvent(ChartFX.WinForms.Internal.BarEvent.VisibleChanged, value);

                if (visibleChanged != null)
                    visibleChanged(this, EventArgs.Empty);

                RecalcFrameLayout(true);
            }
        }

        public DockBorder Border
        {
            get { return border; }
            set
            {
                border = properties.Set(value, BorderIndex);
                // false tells the bar through ChangeClient that the border changed rather than its
                // content.
                RecalcFrameLayout(false);
            }
        }

        /// <summary>Order among the bars of the frame: lower values dock further out.</summary>
        public int ZOrder
        {
            get { return zOrder; }
            // The z-order is only stored; no layout or repaint follows until something else
            // triggers one.
            set { zOrder = properties.Set(value, ZOrderIndex); }
        }

        [Browsable(false)]
        public int Width
        {
            get { return bounds.Width; }
            // These write bounds directly. RecalcLayout seeds the best size from bounds and then
            // overwrites it, so a value set here is only a starting size.
            set { bounds.Width = value; }
        }

        [Browsable(false)]
        public int Height
        {
            get { return bounds.Height; }
            set { bounds.Height = value; }
        }

        /// <summary>Space kept between the bar and what it is docked against.</summary>
        [Browsable(false)]
        public int ExternalGap
        {
            get { return externalGap; }
            protected set { externalGap = value; }
        }

        [Browsable(false)]
        public Rectangle ClientRectangle
        {
            get { return clientRectangle; }
        }

        /// <summary>The bar's strip in the chart, border included.</summary>
        [Browsable(false)]
        public Rectangle PaintRectangle
        {
            get { return bounds; }
        }

        /// <summary>The area the bar's content is laid out in.</summary>
        [Browsable(false)]
        public Rectangle DisplayRectangle
        {
            get { return clientRectangle; }
        }

        [Browsable(false)]
        public IFrame Frame
        {
            get { return frame; }
        }

        internal BarFlags Flags
        {
            get { return flags; }
            set { flags = value; }
        }

        /// <summary>ViewFlags.Third asks for a new layout (set when the chart's border changes).</summary>
        internal ViewFlags State
        {
            get { return state; }
            set { state = value; }
        }

        /// <summary>
        /// A compact bar takes the size of its content (GetCompactDisplaySizeAndLayout) along its
        /// side, placed by the content layout; otherwise it fills the side.
        /// </summary>
        protected bool Compact
        {
            get { return (flags & BarFlags.Compact) != 0; }
            set { SetFlag(BarFlags.Compact, value); }
        }

        /// <summary>The bar takes only the plot area's length of its side.</summary>
        protected bool PlotAreaOnly
        {
            get { return (flags & BarFlags.PlotAreaOnly) != 0; }
            set { SetFlag(BarFlags.PlotAreaOnly, value); }
        }

        /// <summary>The control the chart paints on.</summary>
        [Browsable(false)]
        protected Control ClientControl
        {
            // Null when there is no frame or ambient, or when the ambient's control is not a
            // WinForms Control.
            get { return (frame != null && frame.Ambient != null) ? frame.Ambient.Control as Control : null; }
        }

        protected IFrameAmbient Ambient
        {
            get { return (frame != null) ? frame.Ambient : null; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// A measuring graphics for bars that lay out without a paint.
        /// </summary>
        public static IGraphicsEx CreateGraphics()
        {
            return GraphicsEx.CreateMeasuringGraphics();
        }

        /// <summary>
        /// Tells the bar (ChangeClient) and the chart that the layout has to be done again.
        /// </summary>
        protected void RecalcFrameLayout(bool clientChanged)
        {
            // ChangeClient is sent even before the bar is in a frame; the relayout and repaint
            // need an ambient.
            BarEvent(ChartFX.WinForms.Internal.BarEvent.ChangeClient, clientChanged);

            if (Ambient != null)
            {
                Ambient.RecalcLayout();
                Ambient.Repaint();
            }
        }

        /// <summary>
        /// Handles the bar events (BestSize fills BarBestSize.size); returns 0 when not used.
        /// </summary>
        protected virtual int OnBarEvent(BarEvent barEvent, object param)
        {
            // Returning 0 and leaving BestSize untouched keeps the bar at its current size.
            return 0;
        }

        /// <summary>
        /// Paints the content in paintInfo.rClient.
        /// </summary>
        protected virtual bool PaintClient(PaintBar paint, ref PaintInfo paintInfo)
        {
            return true;
        }

        /// <summary>
        /// Size of the content of a compact bar and how it is placed along the side.
        /// </summary>
        protected virtual Size GetCompactDisplaySizeAndLayout(IGraphicsEx gx, Rectangle r, out ContentLayout layout)
        {
            // Size.Empty tells RecalcLayout there is no content size, so it keeps the best size.
            layout = ContentLayout.Near;
            return Size.Empty;
        }

        /// <summary>
        /// The element hit at the point: the bar, with the bar as command context.
        /// </summary>
        protected virtual IHitTestElement HitTest(Point location)
        {
            // A hidden bar, or a point outside its strip, gives no hit.
            if (!visible || !bounds.Contains(location))
                return null;

            return new DockableBarHitElement(Ambient as IAmbient, this, (ICommandContext)this);
        }

        private void SetFlag(BarFlags flag, bool on)
        {
            if (on)
                flags |= flag;
            else
                flags &= ~flag;
        }

        private static bool IsHorizontalDock(DockArea area)
        {
            return area == DockArea.Top || area == DockArea.Bottom;
        }

        #endregion

        #region IDockableBar members

        public int BarEvent(BarEvent eventId, object eventParam)
        {
            return OnBarEvent(eventId, eventParam);
        }

        /// <summary>
        /// Takes the bar's strip off the side of layoutArgs.m_rect it is docked to. The strip is as
        /// thick as the bar's best size (or its content, when compact), and the external gap is
        /// left between it and the rest.
        /// </summary>
        public void RecalcLayout(BarLayoutEventArgs layoutArgs)
        {
            // avail is the area still free when this bar's turn comes; layoutArgs.m_rect is shrunk
            // below so the next bar gets what is left.
            Rectangle avail = layoutArgs.m_rect;
            bool horizontal = IsHorizontalDock(dock);
            Size size;
            // Spread, the full length of the side, is changed only by a compact bar's content
            // layout.
            ContentLayout layout = ContentLayout.Spread;

            BarBestSize best = new BarBestSize();
            best.sizeAvail = avail.Size;
            best.nDockPos = dock;
            best.nCurrDockPos = dock;
            best.rTotal = layoutArgs.m_rectFull;
            best.Graphics = layoutArgs.Graphics;
            best.printing = (layoutArgs.m_flags & (LayoutFlag.Print | LayoutFlag.PrintLike)) != 0;
            // best.size starts as the current size, so a subclass that ignores BestSize keeps the
            // size it has.
            best.size = bounds.Size;
            BarEvent(ChartFX.WinForms.Internal.BarEvent.BestSize, best);
            size = best.size;

            if (Compact)
            {
                Size content = GetCompactDisplaySizeAndLayout(layoutArgs.Graphics, avail, out layout);

                if (!content.IsEmpty)
                    size = content;
            }

            // A border takes 1 pixel on each side.
            int borderSize = (border != DockBorder.None) ? 1 : 0;
            // The thickness across the side is the wanted size capped at the space left, plus the
            // border on both sides. A top bar wanting 24 out of 200 pixels of height with a border
            // gets 26.
            int thickness = Math.Min(horizontal ? size.Height : size.Width, horizontal ? avail.Height : avail.Width) + 2 * borderSize;
            int length = horizontal ? avail.Width : avail.Height;
            // Only a compact bar whose layout is not Spread is shorter than its side: its content
            // length plus border, capped at the side's length.
            int along = (Compact && layout != ContentLayout.Spread) ? Math.Min(length, (horizontal ? size.Width : size.Height) + 2 * borderSize) : length;
            int offset = 0;

            // Near leaves the strip at the start. With a length of 500 and along of 120, Center
            // gives an offset of 190 and Far gives 380.
            if (layout == ContentLayout.Center)
                offset = (length - along) / 2;
            else if (layout == ContentLayout.Far)
                offset = length - along;

            Rectangle old = bounds;
            // The gap is capped at what the strip leaves free and is never negative. An
            // externalGap of 8 with 30 pixels available and a thickness of 26 gives a gap of 4.
            int gap = Math.Min(externalGap, Math.Max(0, (horizontal ? avail.Height : avail.Width) - thickness));

            // Top and Left move the free area's origin past the strip; Bottom and Right only
            // shrink it. Any other side leaves bounds and the free area as they were.
            switch (dock)
            {
                case DockArea.Top:
                    bounds = new Rectangle(avail.X + offset, avail.Y, along, thickness);
                    layoutArgs.m_rect.Y += thickness + gap;
                    layoutArgs.m_rect.Height -= thickness + gap;
                    break;
                case DockArea.Bottom:
                    bounds = new Rectangle(avail.X + offset, avail.Bottom - thickness, along, thickness);
                    layoutArgs.m_rect.Height -= thickness + gap;
                    break;
                case DockArea.Left:
                    bounds = new Rectangle(avail.X, avail.Y + offset, thickness, along);
                    layoutArgs.m_rect.X += thickness + gap;
                    layoutArgs.m_rect.Width -= thickness + gap;
                    break;
                case DockArea.Right:
                    bounds = new Rectangle(avail.Right - thickness, avail.Y + offset, thickness, along);
                    layoutArgs.m_rect.Width -= thickness + gap;
                    break;
            }

            clientRectangle = Rectangle.Inflate(bounds, -borderSize, -borderSize);
            // The last bar's rectangles are handed on in layoutArgs for whatever runs after this
            // bar.
            layoutArgs.m_rectLastBar = bounds;
            layoutArgs.m_rectLastBarClient = clientRectangle;
            // Clearing Third marks the layout request as served.
            state &= ~ViewFlags.Third;

            // SizeChanged is sent only when the size differs; a move alone does not send it.
            if (old.Size != bounds.Size)
                BarEvent(ChartFX.WinForms.Internal.BarEvent.SizeChanged, 0);
        }

        /// <summary>
        /// Interactive-only bars (toolbars) are left out of printing and images.
        /// </summary>
        public bool PaintTest(PaintBar paintBar)
        {
            // InteractiveOnly bars are skipped for both Print and PrintLike.
            if ((flags & BarFlags.InteractiveOnly) != 0 && (paintBar & (PaintBar.Print | PaintBar.PrintLike)) != 0)
                return false;

            return true;
        }

        /// <summary>
        /// Paints the background (BarFlags.PaintBackground) and the border, then the content. When
        /// the frame paints bars into a given area (PrintLike) the bar uses paintInfo.r.
        /// </summary>
        public bool Paint(PaintBar paintBar, ref PaintInfo paintInfo)
        {
            IGraphicsEx gx = paintInfo.gx;
            // In PrintLike painting the bar draws into the area it is given, not into the strip
            // from the last layout.
            Rectangle r = ((paintBar & PaintBar.PrintLike) != 0) ? paintInfo.r : bounds;
            IDisplayAmbient ambient = Ambient;
            int borderSize = (border != DockBorder.None) ? 1 : 0;

            // The background is filled only when the flag is set and there is an ambient to give
            // the colour.
            if ((flags & BarFlags.PaintBackground) != 0 && ambient != null)
            {
                using (Brush brush = new SolidBrush(ambient.GetElementColor(backgroundElement)))
                    gx.PaintRectangle(brush, (Pen)null, r);
            }

            if (borderSize != 0 && ambient != null)
            {
                // The outline is 1 pixel narrower and shorter, because a rectangle outline covers
                // one pixel past its width and height.
                using (Pen pen = new Pen(ambient.GetElementColor(ElementColor.Border)))
                    gx.PaintRectangle((Brush)null, pen, new Rectangle(r.X, r.Y, r.Width - 1, r.Height - 1));
            }

            // rClient is put back after PaintClient, so the caller's PaintInfo keeps its value.
            Rectangle saved = paintInfo.rClient;
            paintInfo.rClient = Rectangle.Inflate(r, -borderSize, -borderSize);

            // PaintBar.Client tells the bar that its content area is being painted.
            bool painted = PaintClient(paintBar | PaintBar.Client, ref paintInfo);

            paintInfo.rClient = saved;
            return painted;
        }

        public void AddToFrame(IFrame frame)
        {
            // The frame is stored before Init so that Init handlers can already reach Ambient.
            this.frame = frame;
            BarEvent(ChartFX.WinForms.Internal.BarEvent.Init, null);
        }

        IHitTestElement IHitTest.HitTest(Point location)
        {
            return HitTest(location);
        }

        #endregion

        #region IDockableBarMouse members

        protected virtual void OnMouseDown(MouseEventArgs e)
        {
        }

        protected virtual void OnMouseUp(MouseEventArgs e)
        {
        }

        protected virtual void OnMouseMove(MouseEventArgs e)
        {
        }

        protected virtual void OnMouseClick(MouseEventArgs e)
        {
        }

        protected virtual void OnMouseDoubleClick(MouseEventArgs e)
        {
        }

        protected virtual void OnMouseEnter()
        {
        }

        protected virtual void OnMouseLeave()
        {
        }

        protected virtual void OnMouseHover(Point location)
        {
        }

        protected virtual void OnCancel()
        {
        }

        void IDockableBarMouse.OnMouseDown(MouseEventArgs e) { OnMouseDown(e); }
        void IDockableBarMouse.OnMouseUp(MouseEventArgs e) { OnMouseUp(e); }
        void IDockableBarMouse.OnMouseMove(MouseEventArgs e) { OnMouseMove(e); }
        void IDockableBarMouse.OnMouseClick(MouseEventArgs e) { OnMouseClick(e); }
        void IDockableBarMouse.OnMouseDoubleClick(MouseEventArgs e) { OnMouseDoubleClick(e); }
        void IDockableBarMouse.OnMouseEnter() { OnMouseEnter(); }
        void IDockableBarMouse.OnMouseLeave() { OnMouseLeave(); }
        void IDockableBarMouse.OnMouseHover(Point point) { OnMouseHover(point); }
        void IDockableBarMouse.OnCancel() { OnCancel(); }

        #endregion

        #region ICommandContext members

        /// <summary>
        /// The bar's menu is the dock menu (ContextMenuTool), with the current side checked.
        /// </summary>
        int ICommandContext.GetCommandMenu(out string title)
        {
            // The menu title is the bar's ToString text.
            title = ToString();

            IAmbient ambient = Ambient as IAmbient;

            if (ambient != null)
                ambient.GetCommand((CommandId)((int)CommandId.ToolLeft + (int)dock)).Checked = true;

            return (int)CommandId.ContextMenuTool;
        }

        /// <summary>
        /// ToolLeft carries the chosen side in nID2 (the dock commands are one radio group); other
        /// commands are passed on.
        /// </summary>
        void ICommandContext.OnCommandEvent(object sender, CommandsEventArgs e, ref bool handled)
        {
            if ((CommandId)e.nID == CommandId.ToolLeft)
            {
                // The chosen side arrives in nID2; the Dock setter then sends ChangeDock and lays
                // the frame out again.
                Dock = (DockArea)e.nID2;
                return;
            }

            // bContinue passes other commands on to further handlers; handled is left untouched.
            e.bContinue = true;
        }

        #endregion

        #region Persistence

        [CLSCompliant(false)]
        protected virtual void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
        {
            // Only this bar's own properties are saved at the given level and index; subclasses
            // with nested managers add theirs by overriding.
            properties.SaveState(savedPropertyManagers, level, index);
            isAnyPropertySet = properties.IsAnySet;
            isAnyPropertyDirty = properties.IsAnyDirty;
        }

        [CLSCompliant(false)]
        protected virtual void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
        {
            properties.RestoreFromState(savedPropertyManagers, level, index);
        }

        protected virtual void ResetDirty()
        {
            properties.ResetDirty();
        }

        protected virtual void MakeSetDirty()
        {
            properties.MakeSetDirty();
        }

        void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
        {
            ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
        }

        void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
        {
            RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
        }

        void IPropertyManagerContainer.ResetDirty()
        {
            ResetDirty();
        }

        void IPropertyManagerContainer.MakeSetDirty()
        {
            MakeSetDirty();
        }

        [CLSCompliant(false)]
        protected virtual void Save(IPersistWriter writer)
        {
            // The manager's state goes first, and Load reads it first, so ShouldSerialize answers
            // alike when writing and reading.
            properties.Save(writer);

            if (properties.ShouldSerialize(writer, DockIndex))
                writer.WriteEnum("Dock", (ulong)dock, typeof(DockArea));

            if (properties.ShouldSerialize(writer, VisibleIndex))
                writer.Write("Visible", visible);

            if (properties.ShouldSerialize(writer, BorderIndex))
                writer.WriteEnum("Border", (ulong)border, typeof(DockBorder));

            if (properties.ShouldSerialize(writer, ZOrderIndex))
                writer.Write("ZOrder", zOrder);
        }

        /// <summary>
        /// Without bit 1 in the reader's style, settings missing from the stream go back to their
        /// defaults.
        /// </summary>
        [CLSCompliant(false)]
        protected virtual void Load(IPersistReader reader)
        {
            properties.Load(reader);

            // When bit 1 of the style is clear, each of the four properties missing from the
            // stream is reset to its virtual default.
            bool resetMissing = ((int)((IPersistBase)reader).Style & 1) == 0;
            bool found = false;

            if (properties.ShouldSerialize(reader, DockIndex))
            {
                DockArea value = (DockArea)reader.ReadEnum("Dock", typeof(DockArea), out found);
                if (found)
                    dock = properties.Set(value, DockIndex);
            }
            if (resetMissing && !found)
                dock = properties.Reset(DockIndex, DefaultDock);

            // found is cleared before each property so that one property being read cannot stop
            // the next from being reset.
            found = false;
            if (properties.ShouldSerialize(reader, VisibleIndex))
            {
                bool value = false;
                found = reader.Read("Visible", ref value);
                if (found)
                    visible = properties.Set(value, VisibleIndex);
            }
            if (resetMissing && !found)
                visible = properties.Reset(VisibleIndex, DefaultVisible);

            found = false;
            if (properties.ShouldSerialize(reader, BorderIndex))
            {
                DockBorder value = (DockBorder)reader.ReadEnum("Border", typeof(DockBorder), out found);
                if (found)
                    border = properties.Set(value, BorderIndex);
            }
            if (resetMissing && !found)
                border = properties.Reset(BorderIndex, DefaultDockBorder);

            found = false;
            if (properties.ShouldSerialize(reader, ZOrderIndex))
            {
                int value = 0;
                found = reader.Read("ZOrder", ref value);
                if (found)
                    zOrder = properties.Set(value, ZOrderIndex);
            }
            if (resetMissing && !found)
                zOrder = properties.Reset(ZOrderIndex, DefaultZOrder);
        }

        void IPersistable.Save(IPersistWriter writer)
        {
            Save(writer);
        }

        void IPersistable.Load(IPersistReader reader)
        {
            Load(reader);
        }

        #endregion

        #region IDisposable members

        /// <summary>
        /// Empty here; subclasses override it to release what they own. Dispose calls it with true
        /// and then skips finalization.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
