/*
 * Keeps a chart's axes in a list whose slot 0 always stays filled: the constructor adds a main
 * axis, removing slot 0 is ignored, clearing puts it back, and an axis with Index 0 replaces slot
 * 0 instead of being inserted. Layout, margin, paint and hit-test calls go to each axis in list
 * order, and a scroll position is clamped and applied to every axis at once.
 */
namespace ChartFX.WinForms
{
    using ChartFX.WinForms.Internal;
    using SysaVo.WinForms.Internal;
    using System;
    using System.Drawing;

    internal abstract class AxisCollection<T> : RequiresAmbientCollection<T>, IListPersist, IScrollBarContainer, IScaleSetter where T: Axis
    {
        // Methods
        internal AxisCollection(IAmbient ambient): base(ambient, true, RepaintFlags.LeftMargin | RepaintFlags.TopMargin | RepaintFlags.RightMargin | RepaintFlags.BottomMargin | RepaintFlags.Invalidate | RepaintFlags.RecalcLayout)
        {
            // Count is 0 here, so InsertItem takes its plain path and the main axis lands at slot
            // 0.
            T item = this.NewItem(true);
            this.Add(item);
        }

        int IListPersist.GetIndexes(out string[] indexesNames)
        {
            indexesNames = new string[] { "index" };
            return 1;
        }

        void IListPersist.EnumeratedItemToIndex(object enumeratedItem, out int[] index, out object item)
        {
            index = new int[1];
            item = enumeratedItem;
            if (enumeratedItem != null)
            {
                index[0] = ((Axis)enumeratedItem).Index;
            }
        }

        object IListPersist.ItemFromIndex(int[] index)
        {
            int num = index[0];
            // Only one axis is added per call, so indexes must arrive no more than one past the
            // end: with Count 2, index 2 adds and returns a third axis.
            if (num >= this.Count)
            {
                this.Add(this.NewItem(false));
            }
            return this[num];
        }

        void IListPersist.SetItem(int[] index, object item)
        {
            // The index is ignored; Add appends the item, or replaces the main axis when its Index
            // is 0.
            this.Add((T)item);
        }

        internal void Resize(ScaleInfoBase scaleInfo, IGraphicsEx gx, int width, int height, int offsetFromMin, int offsetFromMax, bool resetMargins)
        {
            foreach (Axis axis in this)
            {
                axis.ArrangeAxis(scaleInfo, gx, width, height, offsetFromMin, offsetFromMax, this, resetMargins);
            }
        }

        internal void AdjustMargins(ScaleInfoBase scaleInfo, IGraphicsEx gx, RepaintFlags margins, ref Rectangle r)
        {
            // Each axis receives the working copy as the previous axis left it; the result is then
            // merged back into r.
            Rectangle rectangle = r;
            foreach (Axis axis in this)
            {
                axis.PaintAxis(scaleInfo, gx, ref rectangle, margins);
            }
            BorderColors.MergeRectangle(out r, ref rectangle);
        }

        internal LayoutFlags Paint(SeriesPainter pms, Rectangle[] margins, LayoutFlags axisPaint)
        {
            LayoutFlags none = LayoutFlags.Choice0;
            RepaintFlags none2 = RepaintFlags.None;
            foreach (Axis axis in this)
            {
                AxisSection section;
                AxisScale scale;
                // Layout flags from all axes are ORed; repaint flags pass from axis to axis but
                // are not returned.
                none |= axis.PaintOrHitTest(pms, margins, ref none2, axisPaint, out section, out scale);
            }
            return none;
        }

        internal void PaintBackground(SeriesPainter pms)
        {
            foreach (Axis axis in this)
            {
                axis.ProcessSections(pms);
            }
        }

        internal IHitTestElement HitTest(SeriesPainter pms, Rectangle[] margins, int x, int y, bool frontOnly)
        {
            RepaintFlags none = RepaintFlags.None;
            foreach (Axis axis in this)
            {
                IHitTestElement elem = axis.HitTest(pms, x, y, margins, ref none, frontOnly);
                // The first hit in list order wins, so the main axis is tested first.
                if (elem != null) { return elem; }
            }
            return null;
        }

        protected override void InsertItem(int index, T item)
        {
            if (item != null)
            {
                // Null items are ignored.
                if ((item.Index == 0) && (this.Count != 0))
                {
                    base.SetItem(0, item);
                }
                else
                {
                    base.InsertItem(index, item);
                }
            }
        }

        protected override void RemoveItem(int index)
        {
            if (index != 0)
            {
                base.RemoveItem(index);
            }
        }

        protected override void ClearItems()
        {
            // The main axis is saved, the list emptied, then the axis is re-added at slot 0.
            T item = this[0];
            base.ClearItems();
            this.Add(item);
        }

        void IScrollBarContainer.UpdateScrollPosition(EmbeddedScrollBar scrollBar)
        {
            this.SetScale(scrollBar.Position);
        }

        public void SetScale(double position)
        {
            // For example, 1.3 becomes 1.0 and -0.2 becomes 0.0.
            position = Math.Min(Math.Max(position, 0.0), 1.0);
            foreach (Axis axis in this)
            {
                axis.ScrollPositionPercentage = position;
                ((Chart)this.Ambient).OnUserScroll(new AxisEventArgs(axis));
            }
        }

        protected abstract T NewItem(bool mainAxis);
    }
}
