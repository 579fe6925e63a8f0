/*
 * Filtering condition that pairs a data field with a typed comparison value and persists that
 * value. The Value setter routes each assignment through a PropertyManager slot and flags the
 * condition as changed. When the expression tree is built, the field leaf is added first, then a
 * leaf made from Value. State handling always runs the base class's work together with this
 * class's own PropertyManager: Save and Load call base first. Nested state is saved and restored
 * at the given level, with the base handled at level + 1, index 0.
 */
using System;
using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Data.Expressions;

namespace SysaVo.WinForms.Data.Internal
{
    public abstract class TypedTreeFieldFilteringCondition<T> : TreeFieldFilteringCondition, ITypedTreeFieldFilteringCondition<T>
    {
        #region PI - Property Index (trimmable)

        /// <summary>
        /// Slot numbers for tracked properties; Value's slot 0 matches its position in
        /// PropertyNames.
        /// </summary>
        private static class PropertyIndex
        {
            public const int Value = 0;
        }

        #endregion PI - Property Index (trimmable)

        // Persistence overhead
        private static readonly string[] PropertyNames = new[]
        {
            nameof(Value),
        };

        /// <summary>
        /// The one-element int array gives one slot for the single entry in PropertyNames.
        /// </summary>
        private PropertyManager Properties = new PropertyManager(PropertyNames, new int[1]);

        private T m_value;

        protected TypedTreeFieldFilteringCondition() : base()
        {
        }


        public TypedTreeFieldFilteringCondition(DataField field, T value) : base(field)
        {
            Value = value;
        }

        public T Value
        {
            get { return m_value; }
            set
            {
                // The stored value is whatever Properties.Set returns, not the raw argument.
                m_value = Properties.Set<T>(value, PropertyIndex.Value);
                // Flagged on every assignment, even when the new value equals the old one.
                ConditionChanged = true;
            }
        }

        protected override sealed void AddChildLeaves(IOperand<Boolean> tree)
        {
            // Create a new node for each child
            tree.AddChild(FieldLeaf);
            tree.AddChild(DataField.CreateLeafOperand(Value));
        }

        #region IPropertyManagerContainer procedures

        private PropertyManager.ContainerCollection GetPropertyManagerContainers()
        {
            // value types only - none
            // no objects to process (non-value types)
            return null;
        }

        [CLSCompliant(false)]
        protected override void ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index,
            bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
        {
            // value types only
            Properties.SaveState(savedPropertyManagers, level, index);

            // resolve child's properties
            base.ResolveNestedProperties(savedPropertyManagers, level+1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);

            // Either the base or this manager being set or dirty makes the combined result true.
            isAnyPropertySet = isAnyPropertySet || Properties.IsAnySet;
            isAnyPropertyDirty = isAnyPropertyDirty || Properties.IsAnyDirty;
        }

        [CLSCompliant(false)]
        protected override void RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
        {
            // value types only
            Properties.RestoreFromState(savedPropertyManagers, level, index);

            // restore child's managers
            base.RestorePropertyManagers(savedPropertyManagers, level+1, 0, reverseOperations);
        }

        protected override void ResetDirty()
        {
            base.ResetDirty();

            Properties.ResetDirty();

            // no value managers
            // no child managers
        }

        protected override void MakeSetDirty()
        {
            base.MakeSetDirty();

            Properties.MakeSetDirty();

            // no value managers
            // no child managers
        }

        #endregion

        #region IPersistable members

        [CLSCompliant(false)]
        protected override void Save(IPersistWriter writer)
        {
            base.Save(writer);

            Properties.Save(writer);

            var flags = writer.Style;

            // Written under the key "Value", which is the key Load reads back.
            writer.WriteGeneric("Value", m_value, typeof(T));
        }

        [CLSCompliant(false)]
        protected override void Load(IPersistReader reader)
        {
            base.Load(reader);

            Properties.Load(reader);

            var flags = reader.Style;
            // Bit 0 of Style clear means serialize-all mode: a Style of 2 gives 2 & 1 = 0, so
            // true; a Style of 1 gives false.
            var serializeAll = ((int)flags & 1) == 0;
            bool found = false;

            if (Properties.ShouldSerialize(reader, PropertyIndex.Value))
            {
                var value = (T)m_value;
                // The current value is passed in as the fallback for the read.
                value = (T)reader.ReadGeneric("Value", typeof(T), value, out found);
                if (found)
                    m_value = value;
            }

            // In serialize-all mode, a missing Value resets to default(T). Otherwise the value
            // already held is kept.
            if (serializeAll && !found)
                m_value = default(T);
        }

        #endregion IPersistable
    }
}
