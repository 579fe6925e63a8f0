/*
 * Holds a filtering condition tied to one data field and evaluates it against data rows through a
 * lazily built operand tree. Subclasses supply the tree in TreeProtected and attach leaves in
 * AddChildLeaves. The Tree property builds the tree once and reuses it until the ConditionChanged
 * flag is set again, which the DataField setter does. DataField and Mandatory go through a
 * PropertyManager for nested state saving and persistence through Save and Load, with the data
 * field treated as a nested container.
 */
using System;
using System.ComponentModel;
using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Data.Expressions;

namespace SysaVo.WinForms.Data.Internal
{
    /// <summary>
    /// Represents filtering condition based on a primary data field
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class TreeFieldFilteringCondition : ITreeFieldFilteringCondition, ITreeFilteringCondition, IFilteringCondition, IPersistable, IPropertyManagerContainer
    {
        /// <summary>
        /// Each constant is the position of its name in PropertyNames, so the two must stay in the
        /// same order.
        /// </summary>
        private static class PropertyIndex
        {
            public const Int32 DataField = 0;
            public const Int32 Mandatory = 1;
        };

        private static readonly String[] PropertyNames = { "DataField", "Mandatory" };
        private PropertyManager Properties = new PropertyManager(PropertyNames, new Int32[] { 1 });

        /// <summary>
        /// Cached tree, valid while ConditionChanged is false.
        /// </summary>
        private IOperand<Boolean> m_tree;
        private ILeafOperand m_fieldLeaf;
        private DataField m_dataField;

        /// <summary>
        /// Creates a new instance of the TreeFieldFilteringCondition object
        /// </summary>
        protected TreeFieldFilteringCondition()
        {
            // Starts flagged so that the first read of Tree builds the tree, and starts mandatory
            // to match the DefaultValue on Mandatory.
            this.ConditionChanged = true;
            this.Mandatory = true;
        }

        /// <summary>
        /// Creates a new instance of the TreeFieldFilteringCondition object
        /// </summary>
        /// <param name="field">Data field</param>
        public TreeFieldFilteringCondition(DataField field)
            : this()
        {
            DataField = field;
        }

        protected Boolean ConditionChanged { get; set; }

        /// <summary>
        /// Gets leaf operand for the data field
        /// </summary>
        protected ILeafOperand FieldLeaf
        {
            get
            {
                // Built once and cached until DataField changes; a null
                // DataField throws here.
                if (m_fieldLeaf == null)
                    m_fieldLeaf = DataField.CreateLeafOperand();
                return m_fieldLeaf;
            }
        }

        /// <summary>
        /// Gets or sets if is needed to call AddChildLeaves.
        /// </summary>
        protected virtual Boolean ShowAddChildLeaves
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the operand tree representing the condition
        /// </summary>
        public IOperand<Boolean> Tree
        {
            get
            {
                // ConditionChanged is cleared before AddChildLeaves runs; ShowAddChildLeaves lets
                // a subclass skip that step.
                if (ConditionChanged)
                {
                    m_tree = TreeProtected;
                    ConditionChanged = false;

                    if (ShowAddChildLeaves)
                        AddChildLeaves(m_tree);
                }

                return m_tree;
            }
        }

        /// <summary>
        /// Gets the operand tree representing the condition
        /// </summary>
        protected abstract IOperand<Boolean> TreeProtected { get; }

        /// <summary>
        /// Adds child leaves to the specified operand tree.
        /// </summary>
        /// <param name="tree">Operand tree representing the condition</param>
        protected abstract void AddChildLeaves(IOperand<Boolean> tree);

        /// <summary>
        /// Gets or sets a data field
        /// </summary>
        public virtual DataField DataField
        {
            get { return m_dataField; }

            set
            {
                // The value passes through Properties.Set, whose result becomes the stored field.
                // The field is marked dirty, the cached leaf is dropped and the tree is flagged
                // for rebuild, so the next FieldLeaf or Tree read uses the new field.
                m_dataField = Properties.Set(value, PropertyIndex.DataField);
                if (m_dataField != null)
                    m_dataField.SetDirty();
                m_fieldLeaf = null;
                ConditionChanged = true;
            }
        }

        /// <summary>
        /// If condition is mandatory or not
        /// </summary>
        [DefaultValue(true)]
        public Boolean Mandatory { get; set; }

        /// <summary>
        /// Pushes the current field collection into the tree before evaluating the row; after the
        /// first read, both reads of Tree return the cached tree.
        /// </summary>
        public Boolean Evaluate(Object dataRow, DataFieldCollection dataFields)
        {
            Tree.UpdateDataFields(dataFields);
            return Tree.GetTypedValue(dataRow);
        }

        /// <summary>
        /// Exposes the data field as the single nested container, registered under its property
        /// index.
        /// </summary>
        private PropertyManager.ContainerCollection GetPropertyManagerContainers()
        {
            var containers = new PropertyManager.ContainerCollection(1);
            containers.Add(m_dataField, PropertyIndex.DataField);
            return containers;
        }

        /// <summary>
        /// Saves this object's own state at the given level, then has the nested data field save at
        /// the next level with index 0. Both out flags start false and are updated by the nested
        /// pass.
        /// </summary>
        [CLSCompliant(false)]
        protected virtual void ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, Int32 level, Int32 index, Boolean reverseOperations, out Boolean isAnyPropertySet, out Boolean isAnyPropertyDirty)
        {
            Properties.SaveState(savedPropertyManagers, level, index);

            isAnyPropertySet = isAnyPropertyDirty = false;

            GetPropertyManagerContainers().ResolveNestedProperties(ref Properties, savedPropertyManagers, level + 1, 0, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
        }

        /// <summary>
        /// Each explicit interface member forwards to its protected virtual version so that
        /// subclasses can extend it.
        /// </summary>
        void IPropertyManagerContainer.ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, Int32 level, Int32 index, Boolean reverseOperations, out Boolean isAnyPropertySet, out Boolean isAnyPropertyDirty)
        {
            ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
        }

        [CLSCompliant(false)]
        protected virtual void RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, Int32 level, Int32 index, Boolean reverseOperations)
        {
            // Restores in the same order that ResolveNestedProperties saves: own state first, then
            // the data field one level down.
            Properties.RestoreFromState(savedPropertyManagers, level, index);

            GetPropertyManagerContainers().RestorePropertyManagers(ref Properties, savedPropertyManagers, level + 1, 0, reverseOperations);
        }

        void IPropertyManagerContainer.RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, Int32 level, Int32 index, Boolean reverseOperations)
        {
            RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
        }

        protected virtual void ResetDirty()
        {
            GetPropertyManagerContainers().ResetDirty(ref Properties);
        }

        void IPropertyManagerContainer.ResetDirty()
        {
            ResetDirty();
        }

        protected virtual void MakeSetDirty()
        {
            GetPropertyManagerContainers().MakeSetDirty(ref Properties);
        }

        void IPropertyManagerContainer.MakeSetDirty()
        {
            MakeSetDirty();
        }

        void IPersistable.Save(IPersistWriter writer)
        {
            Save(writer);
        }

        [CLSCompliant(false)]
        protected virtual void Save(IPersistWriter writer)
        {
            // DataField is written only when the manager reports that it should be; Mandatory is
            // always written.
            Properties.Save(writer);

            if (Properties.ShouldSerialize(writer, PropertyIndex.DataField))
                writer.WriteObject(PropertyNames[PropertyIndex.DataField], m_dataField, null);

            writer.Write(PropertyNames[PropertyIndex.Mandatory], Mandatory);
        }

        void IPersistable.Load(IPersistReader reader)
        {
            Load(reader);
        }

        [CLSCompliant(false)]
        protected virtual void Load(IPersistReader reader)
        {
            Properties.Load(reader);

            PersistableStyle style = reader.Style;
            // Without KeepOldValues, a property missing from the stream is reset: DataField to
            // null and Mandatory to true.
            Boolean resetUnsaved = (style & PersistableStyle.KeepOldValues) == PersistableStyle.None;
            Boolean valueIsSet = false;

            if (Properties.ShouldSerialize(reader, PropertyIndex.DataField))
            {
                DataField value = (DataField)reader.ReadObject(PropertyNames[PropertyIndex.DataField], m_dataField, null, out valueIsSet);
                // m_dataField is assigned directly, so the setter's dirty marking, leaf reset and
                // ConditionChanged flag do not happen here.
                if (valueIsSet)
                    m_dataField = Properties.Set(value, PropertyIndex.DataField);
            }

            if (resetUnsaved && !valueIsSet)
                m_dataField = Properties.Reset<DataField>(PropertyIndex.DataField, null);

            // Cleared so that the Mandatory reset check does not see the DataField result.
            valueIsSet = false;

            if (Properties.ShouldSerialize(reader, PropertyIndex.Mandatory))
            {
                Boolean value = false;
                valueIsSet = reader.Read(PropertyNames[PropertyIndex.Mandatory], ref value);
                if (valueIsSet)
                    Mandatory = value;
            }

            if (resetUnsaved && !valueIsSet)
                Mandatory = true;
        }
    }
}
