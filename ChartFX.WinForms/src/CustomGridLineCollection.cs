/*
 * Holds the custom gridlines of one axis and acts on them as a group: painting, margin measuring,
 * hit testing and legend listing. The owning axis is kept in a field and copied onto each line,
 * both when the line is added and when SetOwnerAxis changes it. Rendering and hit testing both go
 * through each line's PaintLine, and hit testing checks the painter after every line. Legend
 * support lists only lines that have legend text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
    #region Label-aware collection of custom gridlines
    internal sealed class CustomGridLineCollection : LabelAwareCollection<CustomGridLine>, ILegendItemCollection
    {
        #region Fields

        /// <summary>
        /// The axis given to each line added; it is null when the collection is built with the
        /// parameterless constructor.
        /// </summary>
        private Axis axis;
        #endregion Fields

        #region Constructor

        public CustomGridLineCollection() : this(null, null) {}

        /// <summary>
        /// Passes the Invalidate and RecalcLayout repaint flags to the base collection.
        /// </summary>
        internal CustomGridLineCollection(ChartFX.WinForms.Internal.IAmbient owner, Axis axis) : base(owner, true, ChartFX.WinForms.Internal.RepaintFlags.Invalidate | ChartFX.WinForms.Internal.RepaintFlags.RecalcLayout)
        {
            this.axis = axis;
        }
        #endregion Constructor
        #region	Internal routines

        internal void RenderGridLines(SeriesPainter graphics, Axis axis, bool beforeData)
        {
            // Lines are painted in collection order, and beforeData is passed to each line
            // unchanged.
            foreach (CustomGridLine g in this)
                g.PaintLine(graphics, axis, beforeData);
        }

        internal	void MeasureBounds(ScaleInfoBase scale, Axis axis, RepaintFlags atl, ref Rectangle rectDeflate, IGraphicsEx graphics)
        {
            RepaintFlags atlDeflate;
            Rectangle rc;
            Size s;
            foreach (CustomGridLine g in this)
            {
                if (g != null)
                {
                    // Only lines whose margin flags share a bit with atl contribute; their title
                    // width plus 4 pixels becomes a margin rectangle.
                    atlDeflate = g.GetRepaintFlags(scale, axis);

                    if ((atlDeflate & atl) != 0)
                    {
                        #region Defalte rectangle
                        rc = new Rectangle(0, 0, 0, 0);
                        s = g.Title.GetSize(graphics, false);
                        ChartRectangles.AdjustForMargin(ref rc, atlDeflate, s.Width + 4);

                        // Each field keeps the larger of the current and new margin, so
                        // rectDeflate ends with the widest need per side across all lines, not
                        // their sum.
                        rectDeflate.X = Math.Max(rectDeflate.X, rc.X);
                        rectDeflate.Y = Math.Max(rectDeflate.Y, rc.Y);
                        rectDeflate.Width = Math.Max(rectDeflate.Width, rc.Width);
                        rectDeflate.Height = Math.Max(rectDeflate.Height, rc.Height);
                        #endregion Defalte rectangle
                    }
                }
            }
        }
        internal ChartFX.WinForms.Internal.IHitTestElement HitTest(SeriesPainter graphics, Axis axis, bool bEnvelope)
        {
            ChartFX.WinForms.Internal.IHitTestElement result = null;

            foreach (CustomGridLine g in this)
            {
                // Each line is painted into the painter and HitTestCheck is asked right after; the
                // first line that reports a hit wins, and null means none did.
                g.PaintLine(graphics, axis, bEnvelope);
                if (graphics.HitTestCheck())
                {
                    result = g;
                    break;
                }
            }

            return result;
        }

        internal Axis GetOwnerAxis()
        {
            return this.axis;
        }

        internal void SetOwnerAxis(Axis axis)
        {
            this.axis = axis;
            // Existing lines are rebound as well, so they share the same axis as lines added later
            // through PrepareItemBeforeAdding.
            foreach (CustomGridLine g in this)
                g.Axis = axis;
        }

        #endregion Internal routines

        #region Overriden methods
        protected override void PrepareItemBeforeAdding(CustomGridLine item, int index)
        {
            // A null item is passed on without an axis.
            if (item != null)
                item.Axis = this.axis;
            base.PrepareItemBeforeAdding (item, index);
        }
        #endregion Overriden methods

        #region ToString

        public override string ToString()
        {
            return "Custom Gridlines";
        }
        #endregion ToString

        #region ILegendItemCollection Members

        bool ILegendItemCollection.ShowInLegend
        {
            // The collection shows in the legend only when it holds at least one line.
            get { return this.Count > 0; }
        }

        bool ILegendItemCollection.HasKeyLegends
        {
        	get { return false; }
        }
        #region GetTextExtend - deal by AxisLabelsCollection
        
        Size ILegendItemCollection.GetTextExtent(IGraphicsEx g, Font font, out bool hasImage, out Size imageSize)
        {
        	// No image size is reported here; text measuring is left to the collection's
        	// label-collection implementation.
        	imageSize = Size.Empty;
            return ((ILabelCollection) this).GetTextExtent(g, font, false, out hasImage);
        }
        #endregion GetTextExtend - deal by AxisLabelsCollection

        bool ILegendItemCollection.GetHighlightArgs(Chart owner, int index, HighlightEventArgs highlightArgs)
        {
            CustomGridLine item = this[index];
            // The highlight state comes from the line at index, with null passed as the second
            // argument.
            return ((IHighlightObject) item).IsHighlight(owner, null, highlightArgs);
        }
        #endregion ILegendItemCollection Members

        #region GetItems
        IEnumerable<ILegendItem> ILegendItemCollection.GetItems(bool include0, bool includeEmpty, bool ensureColor)
        {
            // includeEmpty and ensureColor go unused; lines are filtered by IncludeInLegend.
            return BorderColors.EnumerateItems<ILegendItem, CustomGridLine>(this.Items, include0, CustomGridLineCollection.IncludeInLegend);
        }
        #endregion

        /// <summary>
        /// Lines without legend text stay out of the legend.
        /// </summary>
        static bool IncludeInLegend(CustomGridLine cgl)
        {
            return !string.IsNullOrEmpty(((ILegendItem) cgl).LegendText);
        }
    }
    #endregion Label-aware collection of custom gridlines
}
