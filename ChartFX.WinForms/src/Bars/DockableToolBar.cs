/*
 * Hosts a CommandToolBar inside a docked chart bar and relays to it the bar's sizing, painting,
 * mouse input and persistence. Dock changes and best-size queries set the inner toolbar's
 * Horizontal flag from the dock area: Top and Bottom are horizontal, any other area is not. Before
 * painting or passing mouse input on, the bar gives the inner toolbar its owner control and
 * bounds. Save writes the inner toolbar's item ids as the array "Items", and Load hands them back
 * to Init.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ChartFX.WinForms.Adornments.Internal;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
    /// <summary>
    /// A toolbar docked in the chart: a DockableBar that lays out, paints and passes the mouse on
    /// to its InnerToolBar of commands.
    /// </summary>
    [ToolboxItem(false)]
    public sealed class DockableToolBar : DockableBar
    {
        private readonly CommandToolBar innerToolBar = new CommandToolBar();

        public DockableToolBar()
            : this(null)
        {
        }

        internal DockableToolBar(IAmbient ambient)
            : base(ElementColor.ToolbarBackground)
        {
            Flags |= BarFlags.PaintBackground | BarFlags.InteractiveOnly;
            // Sets the starting orientation from the current Dock; ChangeDock events update it
            // afterwards.
            innerToolBar.Horizontal = IsHorizontal;
        }

        [Browsable(false)]
        public CommandToolBar InnerToolBar
        {
            get { return innerToolBar; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CommandCollection Commands
        {
            // The "as" cast returns null when the inner toolbar holds another kind of collection.
            get { return innerToolBar.Commands as CommandCollection; }
            set { innerToolBar.Commands = value; }
        }

        /// <summary>
        /// Without images the commands show their text, as on a menu bar.
        /// </summary>
        public bool ShowImages
        {
            get { return innerToolBar.ShowImages; }
            set
            {
                innerToolBar.ShowImages = value;
                // Showing or hiding images changes the toolbar's size, so the frame layout is
                // recalculated.
                RecalcFrameLayout(true);
            }
        }

        protected override int DefaultZOrder
        {
            get { return 10; }
        }

        private bool IsHorizontal
        {
            get { return Dock == DockArea.Top || Dock == DockArea.Bottom; }
        }

        public override string ToString()
        {
            return "ToolBar";
        }

        protected override int OnBarEvent(BarEvent barEvent, object param)
        {
            switch (barEvent)
            {
                case ChartFX.WinForms.Internal.BarEvent.ChangeDock:
                    // The event's param is the new DockArea, not the current Dock.
                    innerToolBar.Horizontal = ((DockArea)param == DockArea.Top || (DockArea)param == DockArea.Bottom);
                    break;

                case ChartFX.WinForms.Internal.BarEvent.BestSize:
                    {
                        BarBestSize bestSize = (BarBestSize)param;

                        // With no commands, bestSize.size is left as the caller set it.
                        if (innerToolBar.Commands == null)
                            break;

                        // Sizes for the dock position being asked about, which may differ from
                        // Dock, and leaves the inner toolbar in that orientation.
                        innerToolBar.Horizontal = (bestSize.nDockPos == DockArea.Top || bestSize.nDockPos == DockArea.Bottom);

                        IGraphicsEx gx = bestSize.Graphics;
                        // A Graphics is created and disposed here only when the caller supplied
                        // none; a caller's Graphics is left open.
                        bool dispose = (gx == null);

                        if (dispose)
                            gx = CreateGraphics();

                        try
                        {
                            bestSize.size = innerToolBar.GetSize(gx.Graphics);
                        }
                        finally
                        {
                            if (dispose)
                                gx.Dispose();
                        }
                    }
                    break;
            }

            // Returns 0 for every event.
            return 0;
        }

        protected override bool PaintClient(PaintBar paint, ref PaintInfo paintInfo)
        {
            // Returns true whether or not anything was painted.
            if (innerToolBar.Commands == null)
                return true;

            // Bounds come from the paint's client rectangle, so they are set again on each paint.
            innerToolBar.Owner = ClientControl;
            innerToolBar.Bounds = paintInfo.rClient;
            innerToolBar.Paint(paintInfo.gx.Graphics);
            return true;
        }

        /// <summary>
        /// The mouse may come before the first paint after a layout, so the inner toolbar is put
        /// where the layout placed the bar.
        /// </summary>
        private void SyncInnerToolBar()
        {
            innerToolBar.Owner = ClientControl;
            // Uses ClientRectangle because mouse events carry no PaintInfo.
            innerToolBar.Bounds = ClientRectangle;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            SyncInnerToolBar();
            innerToolBar.OnMouseMove(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            SyncInnerToolBar();
            innerToolBar.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            SyncInnerToolBar();
            innerToolBar.OnMouseUp(e);
        }

        protected override void OnMouseLeave()
        {
            // Only forwards the leave; no bounds are needed for it.
            innerToolBar.OnMouseLeave();
        }

        protected override void OnCancel()
        {
            // A cancel is passed on as a mouse leave, so the inner toolbar gets the same call as
            // when the pointer leaves.
            innerToolBar.OnMouseLeave();
        }

        [CLSCompliant(false)]
        protected override void Save(IPersistWriter writer)
        {
            base.Save(writer);

            // Stores item ids in index order, so Load rebuilds them in the same order.
            int[] items = new int[innerToolBar.ItemCount];

            for (int n = 0; n < items.Length; n++)
                items[n] = innerToolBar.GetItemId(n);

            writer.WriteArray("Items", items, typeof(int[]), typeof(int));
        }

        [CLSCompliant(false)]
        protected override void Load(IPersistReader reader)
        {
            base.Load(reader);

            bool found;
            int[] items = (int[])reader.ReadArray("Items", null, typeof(int[]), typeof(int), out found);

            // When "Items" is absent, the current items stay as they are.
            if (found && items != null)
                innerToolBar.Init(items);

            // Dock may have changed in base.Load, so orientation is derived again.
            innerToolBar.Horizontal = IsHorizontal;
        }
    }
}
