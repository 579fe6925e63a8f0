/*
 * A base collection that hands an ambient host to its items and asks that host to repaint after
 * inserts, removals and clears, using flags fixed at construction. When position support is on,
 * each item implementing IRequiresIndex is told its slot on arrival and renumbered whenever items
 * shift. Without an ambient, repaints are skipped and added items receive none.
 */
namespace ChartFX.WinForms.Internal
{
    using SysaVo.WinForms.Internal;
    using System;

    internal class RequiresAmbientCollection<T> : TraceableCollection<T>, IRequiresAmbient, IDisposable
    {
        // Fields
        private IAmbient m_ambient;
        /// <summary>
        /// When true, items implementing IRequiresIndex get their list position written into them.
        /// </summary>
        private bool m_supportPosition;
        private RepaintFlags m_repaintFlags;

        // Methods
        protected RequiresAmbientCollection(bool supportPosition, RepaintFlags repaintFlags): this(null, supportPosition, repaintFlags)
        {
        }

        protected internal RequiresAmbientCollection(IAmbient ambient, bool supportPosition, RepaintFlags repaintFlags)
        {
            this.m_ambient = ambient;
            this.m_repaintFlags = repaintFlags;
            this.m_supportPosition = supportPosition;
        }

        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            this.SetAmbient(ambient);
        }

        /// <summary>
        /// Only items already in the list are updated here; later additions pick up the ambient in
        /// PrepareItemBeforeAdding.
        /// </summary>
        protected virtual void SetAmbient(IAmbient ambient)
        {
            this.m_ambient = ambient;
            foreach (T current in this) { AmbientUtils.SetAmbient((object)current, ambient); }
        }

        protected void Repaint(RepaintFlags flags)
        {
            if (this.m_ambient != null)
            {
                this.m_ambient.Repaint(flags);
            }
        }

        /// <summary>
        /// Runs before the item is stored, so its index and ambient are set before the list holds
        /// it.
        /// </summary>
        protected virtual void PrepareItemBeforeAdding(T item, int index)
        {
            if (this.m_supportPosition)
            {
                SetPosition((object)item, index);
            }
            if (this.m_ambient != null)
            {
                AmbientUtils.SetAmbient((object)item, this.m_ambient);
            }
        }

        /// <summary>
        /// Items are disposed, but they stay in the list and the ambient is kept.
        /// </summary>
        void IDisposable.Dispose()
        {
            foreach (T current in base.Items)
            {
                IDisposable disposable = (object) current as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        protected IAmbient Ambient
        {
            get
            {
                return this.m_ambient;
            }
            set
            {
                this.m_ambient = value;
            }
        }

        private static void SetPosition(object item, int index)
        {
            // Items without IRequiresIndex are left unchanged.
            IRequiresIndex requiresIndex = item as IRequiresIndex;
            if (requiresIndex != null)
            {
                requiresIndex.SetIndex(index);
            }
        }

        /// <summary>
        /// Replacing an item shifts no other item, so only the new item is prepared.
        /// </summary>
        protected override void SetItem(int index, T item)
        {
            this.PrepareItemBeforeAdding(item, index);
            base.SetItem(index, item);
        }

        protected override void InsertItem(int index, T item)
        {
            this.PrepareItemBeforeAdding(item, index);
            base.InsertItem(index, item);
            if (this.m_supportPosition)
            {
                // Items after the insertion point moved up by one: inserting at 1 into A, B, C
                // gives B index 2 and C index 3.
                for (int i = index + 1; i < base.Items.Count; i++)
                {
                    SetPosition(base.Items[i], i);
                }
            }
            this.Repaint(this.m_repaintFlags);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            if (this.m_supportPosition)
            {
                // Items from the removed slot onward moved down by one: removing index 1 from A,
                // B, C renumbers C to 1.
                for (int i = index; i < base.Items.Count; i++)
                {
                    SetPosition(base.Items[i], i);
                }
            }
            this.Repaint(this.m_repaintFlags);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            this.Repaint(this.m_repaintFlags);
        }
    }
}
