/*
 * Keeps cached measurements for a collection of labels in step with edits: the size and index of
 * the widest and tallest label, and the number of non-empty labels. CountNotEmpty and
 * GetTextExtent rebuild a cache on demand when its valid flag is false. UpdateText adjusts the
 * caches for a single label change, or drops the size cache when the widest label might have
 * shrunk, and then repaints through the ambient. Adding, replacing, removing or clearing items
 * sets m_itemsChanged, so ResolveNestedProperties reports the list as dirty until ResetDirty runs.
 */
using System.Drawing;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;


namespace ChartFX.WinForms
{
#pragma warning disable 1591

    internal abstract class LabelAwareCollection<T> : RequiresAmbientCollection<T>, IRequiresAmbient, ILabelCollection, IIndexedTextSetter, IPropertyManagerContainer
    {
        /// <summary>
        /// Set only when GetTextExtent measures with setFont true; while set, m_maxSize and both
        /// indices describe the current labels measured in m_font.
        /// </summary>
        private bool m_sizeValid = false;
        private bool m_notEmptyCountValid = false;

        private int m_maxWidthIndex = 0;
        private int m_maxHeightIndex = 0;
        private System.Drawing.Size m_maxSize;
        private int m_notEmptyCount = 0;
        /// <summary>
        /// The font the cached size was measured with; UpdateText measures edits in it, and
        /// GetTextExtent remeasures when it is asked about a different font.
        /// </summary>
        private System.Drawing.Font m_font = null;

        protected LabelAwareCollection(bool supportPosition, RepaintFlags repaintFlags)
            : this(null, supportPosition, repaintFlags)
        { }

        protected LabelAwareCollection(IAmbient ambient, bool supportPosition, RepaintFlags repaintFlags)
            : base(ambient, supportPosition, repaintFlags)
        {
            // Starts with both caches invalid, so the first query measures or counts every label.
            ClearCount();

            if (ambient != null)
                ambient.ReloadLegendBox();
        }

        #region IRequiresAmbient Members

        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            base.SetAmbient(ambient);

            // Under the FastLegends style, attaching an ambient discards both caches, so they are
            // rebuilt on the next query.
            if (ambient.ScaleInfo.IsStyle(ChartStyles.FastLegends))
                InvalidateSizeAndCount();

            ambient.ReloadLegendBox();
        }

        #endregion

        protected override void Load(IPersistReader reader)
        {
            base.Load(reader);
            // Loaded items can differ from the ones the caches describe.
            InvalidateSizeAndCount();
        }

        public int CountNotEmpty
        {
            get
            {
                if (!m_notEmptyCountValid)
                    RecalcNotEmptyCount();

                return m_notEmptyCount;
            }
        }

        public bool IsEmpty
        {
            get { return Count == 0; }
        }

        public Size GetTextExtent(IGraphicsEx gx, Font font, bool setFont, out bool fresh)
        {
            Size retvalue = Size.Empty;

            // When the cache is valid but the font differs or the chart is printing, only the two
            // remembered labels are remeasured; for example, with widest index 3 and tallest index
            // 5, width comes from label 3 and height from label 5, and the cache itself is left
            // untouched.
            if (m_sizeValid && (font != m_font || Ambient.ScaleInfo.IsPrinting) && gx != null)
            {
                string s = GetStringItem(m_maxWidthIndex, false);
                SizeF sF = gx.MeasureString(s, font, 0, false);
                retvalue = sF.ToSize();

                if (m_maxHeightIndex != m_maxWidthIndex)
                {
                    s = GetStringItem(m_maxHeightIndex, false);
                    SizeF sH = gx.MeasureString(s, font, 0, false);
                    retvalue.Height = (int)sH.Height;
                }

                fresh = true;
                return retvalue;
            }

            fresh = false;
            // A full pass is cached only when setFont is true, so callers passing false remeasure
            // every time; a valid cache in the same font returns m_maxSize with fresh false.
            if (!m_sizeValid)
            {
                RecalcTextSize(gx, font);
                fresh = true;
                if (setFont)
                {
                    m_sizeValid = true;
                    m_font = font;
                }
            }
            return m_maxSize;
        }

        #region ILabelCollection Members

        string ILabelCollection.this[int index]
        {
            get	{ return GetStringItem(index, true); }
            set { SetStringItem(index, value, true); }
        }

        #endregion

        protected Size MaxSize
        {
            get { return m_maxSize; }
            set { m_maxSize = value; }
        }

        protected int MaxWidthIndex
        {
            get { return m_maxWidthIndex; }
            set	{ m_maxWidthIndex = value; }
        }

        protected int MaxHeightIndex
        {
            get { return m_maxHeightIndex; }
            set	{ m_maxHeightIndex = value; }
        }

        protected int NotEmptyCount
        {
            get { return m_notEmptyCount; }
            set { m_notEmptyCount = value; }
        }

        /// <summary>
        /// A null item reads as an empty string; otherwise the item is read through ITextOwner.
        /// </summary>
        protected virtual string GetStringItem(int index, bool isUserIndex)
        {
            object itemObj = this[index];

            if (itemObj == null)
                return string.Empty;

            ITextOwner itemText = itemObj as ITextOwner;
            return itemText.Text;
        }

        protected virtual void SetStringItem(int index, string value, bool isUserIndex)
        {
            object itemObj = this[index];
            ITextOwner itemText = itemObj as ITextOwner;

            itemText.Text = value;
        }

        private void InvalidateSizeAndCount()
        {
            m_sizeValid = false;
            m_notEmptyCountValid = false;
        }

        /// <summary>
        /// Strict comparisons keep the first index on ties: widths 40, 60, 60 give MaxWidthIndex 1.
        /// An empty collection leaves the size at 0×0 and the indices unchanged.
        /// </summary>
        private void RecalcTextSize(IGraphicsEx gx, Font font)
        {
            m_maxSize = new Size(0, 0);

            ILabelCollection texts = this;
            for (int i = 0, count = Count; i < count; ++i)
            {
                Size textSize;

                string s = texts[i];
                SizeF szF = gx.MeasureString(s, font, 0, false);
                textSize = szF.ToSize();

                if (textSize.Width > m_maxSize.Width)
                {
                    m_maxSize.Width = textSize.Width;
                    m_maxWidthIndex = i;
                }

                if (textSize.Height > m_maxSize.Height)
                {
                    m_maxSize.Height = textSize.Height;
                    m_maxHeightIndex = i;
                }
            }
        }

        /// <summary>
        /// Null and empty strings both count as empty.
        /// </summary>
        private void RecalcNotEmptyCount()
        {
            m_notEmptyCountValid = true;
            m_notEmptyCount = 0;

            ILabelCollection texts = this;
            for (int i = 0, count = Count; i < count; ++i)
            {
                string s = texts[i];
                if (!string.IsNullOrEmpty(s))
                    ++m_notEmptyCount;
            }
        }

        /// <summary>
        /// Resets both caches and their results together, so no stale index survives a clear.
        /// </summary>
        protected void ClearCount()
        {
            m_sizeValid = false;
            m_notEmptyCountValid = false;
            m_maxWidthIndex = m_maxHeightIndex = 0;
            m_notEmptyCount = 0;
            m_maxSize = new Size(0, 0);
        }

        /// <summary>
        /// Runs before the label at index is changed, with the new text, and keeps the caches valid
        /// where it can without a full pass. It returns after updating the caches when there is no
        /// ambient or NoLegInvalidate is set.
        /// </summary>
        protected void UpdateText(int index, string text)
        {
            int count = Count;
            ILabelCollection texts = this;

            // An index outside the list, such as Count when appending, is treated as a slot whose
            // old text is empty.
            string oldT = (index >= 0 && index < count) ? texts[index] : string.Empty;
            if (oldT == null)
                oldT = string.Empty;

            if (text == null)
                text = string.Empty;

            bool changed = false;

            //check if old text had some text or not
            if (m_notEmptyCountValid)
            {
                bool oldIsEmpty = oldT.Length == 0;
                bool newIsEmpty = text.Length == 0;

                if (oldIsEmpty && !newIsEmpty)
                {
                    changed = true;
                    ++m_notEmptyCount;
                }
                else if (!oldIsEmpty && newIsEmpty)
                {
                    changed = true;
                    --m_notEmptyCount;
                }
            }

            //invalidate m_maxSize if the old text had the max width
            if (m_sizeValid)
            {
                Size sz_old = Size.Empty;
                Size sz_new = Size.Empty;
                // Measures old and new text in the cached font; any failure drops the size cache
                // instead of throwing.
                using (IGraphicsEx gx = GraphicsEx.CreateMeasuringGraphics())
                    try
                    {
                        SizeF szF1 = gx.MeasureString(oldT, m_font, 0, false);
                        sz_old = szF1.ToSize();

                        SizeF szF2 = gx.MeasureString(text, m_font, 0, false);
                        sz_new = szF2.ToSize();
                    }
                    catch
                    {
                        m_sizeValid = false;
                    }

                // If this label was the widest and the new text is no wider, another label may now
                // be widest, so the cache is dropped. For example, with a maximum of 80 from this
                // label, new text of width 50 invalidates it, while width 90 goes to the else
                // branch and becomes the new maximum.
                if (!m_sizeValid || (sz_new.Width <= sz_old.Width && sz_old.Width == m_maxSize.Width))
                {
                    m_sizeValid = false;
                    changed = true;
                }
                else
                {
                    if (sz_new.Width > m_maxSize.Width)
                    {
                        m_maxSize.Width = sz_new.Width;
                        m_maxWidthIndex = index;
                        changed = true;
                    }

                    if (sz_new.Height > m_maxSize.Height)
                    {
                        m_maxSize.Height = sz_new.Height;
                        m_maxHeightIndex = index;
                        changed = true;
                    }
                }
            }
            else
                changed = true;

            if (Ambient == null || Ambient.ScaleInfo.IsStyle(ChartStyles.NoLegInvalidate))
                return;

            // InvalidateAll is always sent; margin, size and layout flags are added only when a
            // cache changed.
            RepaintFlags toInvalidate = RepaintFlags.InvalidateAll;

            if (changed)
            {
                toInvalidate |= RepaintFlags.LeftMargin | RepaintFlags.TopMargin | RepaintFlags.RightMargin | 
                    RepaintFlags.BottomMargin | RepaintFlags.SizeChanged | RepaintFlags.RecalcLayout;

                // count was read before the edit, so this catches the first label going into an
                // empty list.
                if (count == 0)
                    toInvalidate |= RepaintFlags.CommandsOther;
            }

            Ambient.Repaint(toInvalidate);
        }

        /// <summary>
        /// Only the caches and the repaint are handled here; UpdateText does not store the text.
        /// </summary>
        void IIndexedTextSetter.SetLabel(int index, string text)
        {
            UpdateText(index, text);
        }

        /// <summary>
        /// The item is not yet in the list here, so UpdateText sees index as an empty slot and
        /// counts and measures the incoming text.
        /// </summary>
        protected override void PrepareItemBeforeAdding(T item, int index)
        {
            base.PrepareItemBeforeAdding(item, index);

            ITextOwner itemText = item as ITextOwner;
            if (item != null)
            {
                // Hands this collection to the item before its text is read.
                itemText.ApplyLabel(this);

                UpdateText(index, itemText.Text);
            }
        }

        protected override void RemoveItem(int index)
        {
            // Must run before the base removal, while the old text is still at index, so it is
            // measured and uncounted.
            UpdateText(index, string.Empty);
            base.RemoveItem(index);
            m_itemsChanged = true;
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            // Clears the caches after the items are gone, so they do not describe labels that no
            // longer exist.
            ClearCount();
            m_itemsChanged = true;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            m_itemsChanged = true;
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            m_itemsChanged = true;
        }

        #region Property state of the items

        /// <summary>
        /// The list changed since its owner's state was last marked clean.
        /// </summary>
        private bool m_itemsChanged;

        /// <summary>
        /// Beside what its items report, a list that holds items counts as set (labels are plain
        /// strings, which report nothing), and as changed after an item was added, replaced or
        /// removed; so its owner writes it (Axis "Labels", "KeyLabels" ...).
        /// </summary>
        protected override void ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
        {
            base.ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
            if (Count > 0)
                isAnyPropertySet = true;
            if (m_itemsChanged)
                isAnyPropertyDirty = true;
        }

        protected override void ResetDirty()
        {
            base.ResetDirty();
            m_itemsChanged = false;
        }

        /// <summary>
        /// A non-empty list is marked changed, so the next ResolveNestedProperties reports it as
        /// dirty.
        /// </summary>
        protected override void MakeSetDirty()
        {
            base.MakeSetDirty();
            if (Count > 0)
                m_itemsChanged = true;
        }

        #endregion

    }

#pragma warning restore 1591
}
