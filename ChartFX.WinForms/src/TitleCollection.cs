using System;
using System.Drawing;
using ChartFX.WinForms.Adornments;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;


namespace ChartFX.WinForms
{
    /// <summary>
    /// Used to describe a collection of titles.
    /// </summary>
    sealed class TitleCollection : RequiresAmbientCollection<TitleDockable>, IRequiresFrameAmbient
    {
        /// <summary>
        /// Frame ambient handed to every title; null until one of the SetAmbient overloads supplies
        /// it.
        /// </summary>
        IFrameAmbient _ambient;

        /// <summary>
        /// Used to describe a collection of <see cref="TitleDockable"/> objects.
        /// </summary>
        /// <remarks>
        /// This constructor is used for collections of <see cref="TitleDockable"/> 
        /// which are visible at design-time and run-time.
        /// </remarks>
        public TitleCollection() : this(null)
        {
        }

        /// <summary>
        /// Used to describe a collection of <see cref="TitleDockable"/> objects.
        /// </summary>
        /// <remarks>
        /// This constructor is used for collections of <see cref="TitleDockable"/> 
        /// which are visible at design-time and run-time.
        /// </remarks>
        public TitleCollection(IAmbient ambient) : base(ambient, true, RepaintFlags.LeftMargin|RepaintFlags.TopMargin|
            RepaintFlags.RightMargin|RepaintFlags.BottomMargin|
            RepaintFlags.Invalidate|RepaintFlags.LegendBox)
        {
        }

        void IRequiresFrameAmbient.SetAmbient(IFrameAmbient ambient)
        {
            // Kept so titles added later receive the same frame ambient in
            // PrepareItemBeforeAdding.
            _ambient=ambient;
            foreach (TitleDockable title in this)
                AmbientUtils.SetFrameAmbient(title, ambient);
        }

        protected override void SetAmbient(IAmbient ambient)
        {
            base.SetAmbient(ambient);
            // Null when the general ambient does not also implement IFrameAmbient, which disables
            // propagation to new titles.
            _ambient=ambient as IFrameAmbient;
        }

        protected override void PrepareItemBeforeAdding(TitleDockable title, int index)
        {
            // The frame ambient is set before the base preparation runs, so the title already has
            // it while being added.
            if (_ambient!=null)
                AmbientUtils.SetFrameAmbient(title, _ambient);
            base.PrepareItemBeforeAdding(title, index);
        }

        internal void PaintTitles(SeriesPainter painter, Rectangle[] bounds)
        {
            if (Count==0)
                return;
            foreach (TitleDockable title in this)
            {
                // Each title starts from an empty rectangle; the out bounds of one title are never
                // fed to the next.
                Rectangle r=Rectangle.Empty;
                title.Paint(painter, bounds, ref r, false, HighlightState.Normal);
            }
        }

        /// <summary>
        /// Paints the titles.
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="repaintFlags"></param>
        /// <param name="bounds"></param>
        internal int Repaint4(IGraphicsEx graphics, RepaintFlags repaintFlags, 
            ref Rectangle bounds)
        {
            // Running counter shared by all titles through ref, returned as the total they
            // accumulated.
            int z=0;

            foreach (TitleDockable t in this)
            {
                if (t!=null)
                    t.Paint(graphics, repaintFlags, ref bounds, ref z);
            }
            return z;
        }

        internal TitleDockable FindDockable(DockArea where, DisplayFlags mask)
        {
            foreach (TitleDockable t in this)
                if (t.Dock==where)
                {
                    // A title is returned only when none of the mask bits are set in its Flags;
                    // with a zero mask the first title on that dock side matches.
                    if ((t.Flags&mask)==0)
                        return t;
                }
            return null;
        }

        /// <summary>
        /// Hit testing replays the same paint call as PaintTitles and asks the painter whether that
        /// pass hit, so both must stay in step.
        /// </summary>
        internal IHitTestElement HitTest(SeriesPainter graphics, Rectangle[] legendBox)
        {
            if (Count==0)
                return null;
            foreach (TitleDockable title in this)
            {
                Rectangle r=Rectangle.Empty;
                title.Paint(graphics, legendBox, ref r, false, HighlightState.Normal);
                // Titles are checked in collection order and the first hit wins.
                if (graphics.HitTestCheck())
                    return title;
            }
            return null;
        }

        public override string ToString()
        {
            return "Titles";
        }
    }
}
