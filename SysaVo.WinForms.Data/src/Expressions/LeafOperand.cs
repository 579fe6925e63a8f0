/*
 * A leaf of the expression tree that produces either a fixed value or the value of a data field
 * for a given row. The nested LeafValue holds one of the two, and the outer operand exposes it
 * through Value, whose set and dirty state is tracked by a PropertyManager so it can be saved to
 * and restored from a binary stream and persisted. Evaluation runs GetValue, then
 * LeafValue.GetValue, which returns the fixed value or reads the field and converts it to TOutput;
 * GetTypedValue then maps null to default(TOutput). Because a leaf has no children, the
 * child-editing methods do nothing and Children is null.
 */
using System;
using SysaVo.WinForms.Internal;
using System.Collections.Generic;
using System.IO;

namespace SysaVo.WinForms.Data.Expressions
{
    /// <summary>
    /// TOutput is the type the leaf evaluates to; TDataField is the kind of field it may read from.
    /// </summary>
    public abstract class LeafOperand<TOutput, TDataField> : IOperand<TOutput>, IOperand, ILeafOperand, IPropertyManagerContainer, IPersistable where TDataField : DataField
    {
        #region ** fields

        /// <summary>
        /// Entries are looked up through the PropertyIndex constants below, so the order here must
        /// match them.
        /// </summary>
        private static readonly string[] PropertyNames = new string[] { "Value", "Parent" };
        private PropertyManager Properties = new PropertyManager(PropertyNames, new int[] { 1 });
        /// <summary>
        /// Null means the leaf has no value at all; GetValue then returns null and ToString cannot
        /// be used.
        /// </summary>
        private LeafValue m_value;

        #endregion

        #region ** interface IPropertyManagerContainer

        /// <summary>
        /// The only nested container is m_value, registered under the Value index, so nested
        /// property operations reach into the LeafValue.
        /// </summary>
        private PropertyManager.ContainerCollection GetPropertyManagerContainers()
        {
            PropertyManager.ContainerCollection containers = new PropertyManager.ContainerCollection(1);
            containers.Add(m_value, PropertyIndex.Value);
            return containers;
        }
        [CLSCompliant(false)]
        protected virtual void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
        {
            // This object's state is written at the given level before the LeafValue's state at
            // level + 1, index 0; RestorePropertyManagers reads in that same order.
            this.Properties.SaveState(savedPropertyManagers, level, index);
            // The out flags start false because the container collection below receives them by
            // ref and only updates them.
            isAnyPropertySet = isAnyPropertyDirty = false;
            GetPropertyManagerContainers().ResolveNestedProperties(ref Properties, savedPropertyManagers, level + 1, 0, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
        }
        void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
        {
            ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
        }
        [CLSCompliant(false)]
        protected virtual void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
        {
            this.Properties.RestoreFromState(savedPropertyManagers, level, index);
            // Mirrors the write order of ResolveNestedProperties; changing one order without the
            // other would misread the stream.
            GetPropertyManagerContainers().RestorePropertyManagers(ref Properties, savedPropertyManagers, level + 1, 0, reverseOperations);
        }
        void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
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

        #endregion

        #region ** interface IPersistable

        void IPersistable.Save(IPersistWriter writer)
        {
            Save(writer);
        }
        [CLSCompliant(false)]
        protected virtual void Save(IPersistWriter writer)
        {
            const bool raiseNonCriticalExceptions = false;
            if (raiseNonCriticalExceptions)
            {
                return;
            }
            this.Properties.Save(writer);
            bool mergePersist = (writer.Style & PersistableStyle.KeepOldValues) != PersistableStyle.None;
            // Value is written only when the property manager says it should be, while Parent is
            // always written and with no declared type.
            if (this.Properties.ShouldSerialize(writer, PropertyIndex.Value))
                writer.WriteObject(PropertyNames[PropertyIndex.Value], m_value, typeof(LeafValue));
            writer.WriteObject(PropertyNames[PropertyIndex.Parent], this.Parent, null);
        }

        void IPersistable.Load(IPersistReader reader)
        {
            Load(reader);
        }
        [CLSCompliant(false)]
        protected virtual void Load(IPersistReader reader)
        {
            const bool raiseNonCriticalExceptions = false;
            if (raiseNonCriticalExceptions)
            {
                return;
            }
            this.Properties.Load(reader);
            PersistableStyle persistStyle = reader.Style;
            // Without the KeepOldValues flag, a property missing from the stream is reset: Value
            // through Properties.Reset to null, Parent to null. With the flag, both keep their
            // current values.
            bool shouldRevert = ((reader.Style & PersistableStyle.KeepOldValues) == PersistableStyle.None);
            bool readValue = false;
            if (this.Properties.ShouldSerialize(reader, PropertyIndex.Value))
            {
                // The current m_value is handed to ReadObject as the existing object; readValue
                // reports whether the stream actually held the property.
                LeafValue value = (LeafValue)reader.ReadObject(PropertyNames[PropertyIndex.Value], m_value, typeof(LeafValue), out readValue);
                if (readValue)
                    m_value = Properties.Set<LeafValue>(value, PropertyIndex.Value);
            }
            if (shouldRevert && !readValue)
                m_value = Properties.Reset<LeafValue>(PropertyIndex.Value, null);
            // Cleared so that the Parent revert decision below depends only on whether Parent was
            // read.
            readValue = false;
            if (this.Properties.ShouldSerialize(reader, PropertyIndex.Parent))
            {
                // Parent is assigned directly, not through the property manager, so it has no set
                // or dirty tracking.
                var value = (IOperand)reader.ReadObject(PropertyNames[PropertyIndex.Parent], this.Parent, null, out readValue);
                if (readValue)
                    this.Parent = value;

            }
            if (shouldRevert && !readValue)
                this.Parent = null;

        }

        #endregion

        #region ** static properties

        private static class PropertyIndex
        {
            public const int Value = 0;
            public const int Parent = 1;
        }

        /// <summary>
        /// Holds either a fixed value or a data field; when a data field is present it wins in
        /// GetValue and ToString.
        /// </summary>
        public class LeafValue : IPropertyManagerContainer, IPersistable
        {
            #region ** static properties

            private static readonly string[] PropertyNames = new string[] { "FixedValue", "DataField" };
            private static class PropertyIndex
            {
                public const int FixedValue = 0;
                public const int DataField = 1;
            }
            #endregion

            private TOutput m_fixedValue;
            private PropertyManager Properties = new PropertyManager(PropertyNames, new int[] { PropertyIndex.FixedValue, PropertyIndex.DataField });

            private PropertyManager.ContainerCollection GetPropertyManagerContainers()
            {
                return null;
            }
            [CLSCompliant(false)]
            protected virtual void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
            {
                this.Properties.SaveState(savedPropertyManagers, level, index);
                // With no nested containers, the set and dirty flags come straight from this
                // object's own property manager.
                isAnyPropertySet = this.Properties.IsAnySet;
                isAnyPropertyDirty = this.Properties.IsAnyDirty;
            }
            void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
            {
                ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
            }
            [CLSCompliant(false)]
            protected virtual void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
            {
                this.Properties.RestoreFromState(savedPropertyManagers, level, index);
            }
            void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
            {
                RestorePropertyManagers(savedPropertyManagers, level, index, reverseOperations);
            }
            protected virtual void ResetDirty()
            {
                this.Properties.ResetDirty();
            }
            void IPropertyManagerContainer.ResetDirty()
            {
                ResetDirty();
            }
            protected virtual void MakeSetDirty()
            {
                this.Properties.MakeSetDirty();
            }
            void IPropertyManagerContainer.MakeSetDirty()
            {
                MakeSetDirty();
            }

            #region ** interface IPersistable

            void IPersistable.Save(IPersistWriter writer)
            {
                Save(writer);
            }
            [CLSCompliant(false)]
            protected virtual void Save(IPersistWriter writer)
            {
                const bool raiseNonCriticalExceptions = false;
                if (raiseNonCriticalExceptions)
                {
                    return;
                }
                this.Properties.Save(writer);
                bool mergePersist = (writer.Style & PersistableStyle.KeepOldValues) != PersistableStyle.None;
                // DataField is written with its declared TDataField type, and AfterSave then
                // writes both properties again under the same names with WriteObject; Load reads
                // them back in the same two passes.
                writer.WriteGeneric(PropertyNames[PropertyIndex.FixedValue], m_fixedValue, typeof(TOutput));
                writer.WriteGeneric(PropertyNames[PropertyIndex.DataField], DataField, typeof(TDataField));
                AfterSave(writer);
            }

            void IPersistable.Load(IPersistReader reader)
            {
                Load(reader);
            }
            [CLSCompliant(false)]
            protected virtual void Load(IPersistReader reader)
            {
                const bool raiseNonCriticalExceptions = false;
                if (raiseNonCriticalExceptions)
                {
                    return;
                }
                this.Properties.Load(reader);
                PersistableStyle persistStyle = reader.Style;
                bool shouldRevert = ((reader.Style & PersistableStyle.KeepOldValues) == PersistableStyle.None);
                bool readValue = false;
                if (this.Properties.ShouldSerialize(reader, PropertyIndex.FixedValue))
                {
                    TOutput value = m_fixedValue;
                    value = (TOutput)reader.ReadGeneric(PropertyNames[PropertyIndex.FixedValue], typeof(TOutput), value, out readValue);
                    if (readValue)
                        m_fixedValue = value;
                }
                if (shouldRevert && !readValue)
                    m_fixedValue = default(TOutput);
                readValue = false;
                if (this.Properties.ShouldSerialize(reader, PropertyIndex.DataField))
                {
                    TDataField value = DataField;
                    value = (TDataField)reader.ReadGeneric(PropertyNames[PropertyIndex.DataField], typeof(TDataField), value, out readValue);
                    if (readValue)
                        DataField = value;
                }
                if (shouldRevert && !readValue)
                    DataField = default(TDataField);
                // AfterLoad overwrites each property only when the WriteObject pass found it and
                // has no revert step of its own.
                AfterLoad(reader);
            }

            #endregion

            #region ** public properties

            private TOutput FixedValue
            {
                get
                {
                    return m_fixedValue;
                }
                set
                {
                    // Routed through Properties.Set so the property is recorded as set; the
                    // DataField auto-property below gets no such tracking.
                    m_fixedValue = Properties.Set<TOutput>(value, PropertyIndex.FixedValue);
                }
            }
            private TDataField DataField
            {
                get;
                set;
            }

            #endregion

            /// <summary>
            /// A fixed-value leaf ignores dataRow, so a null row is accepted; a field-backed leaf
            /// requires a row, maps null and DBNull to null and converts anything else with
            /// Convert.ChangeType, so a field holding the int 5 with TOutput double returns 5.0,
            /// and a value that cannot be converted throws.
            /// </summary>
            public virtual object GetValue(object dataRow)
            {
                if (DataField == null)
                {
                    return FixedValue;
                }
                if (dataRow == null)
                {
                    // Thrown as ArgumentException, not ArgumentNullException.
                    throw new ArgumentException("Parameter dataRow cannot be null");
                }
                object value = DataField.GetValue(dataRow);
                if (value == null || value is DBNull)
                {
                    return null;
                }
                return Convert.ChangeType(value, typeof(TOutput));
            }

            #region ** operators

            public static implicit operator LeafValue(TDataField field)
            {
                // A null field gives a null LeafValue rather than an empty one, so assigning it to
                // Value leaves the leaf with no value.
                if (field == null)
                {
                    return null;
                }
                return new LeafValue { DataField = field };
            }
            public static implicit operator LeafValue(TOutput fixedValue)
            {
                // Always creates a LeafValue, even for default(TOutput), so a fixed zero is still
                // a value.
                return new LeafValue { FixedValue = fixedValue };
            }
            public static implicit operator TOutput(LeafValue valueSource)
            {
                // Returns the fixed value only and ignores any data field.
                return valueSource.FixedValue;
            }
            public static implicit operator DataField(LeafValue valueSource)
            {
                // Null-safe; the outer DataField property relies on this to return null when Value
                // is null.
                return (valueSource == null) ? null : valueSource.DataField;
            }
            #endregion

            #region ** private methods

            private void AfterSave(IPersistWriter writer)
            {
                writer.WriteObject(PropertyNames[PropertyIndex.FixedValue], FixedValue, typeof(TOutput));
                writer.WriteObject(PropertyNames[PropertyIndex.DataField], DataField, typeof(TDataField));
            }

            private void AfterLoad(IPersistReader reader)
            {
                bool haveValue = false;
                var value = (TOutput)reader.ReadObject(PropertyNames[PropertyIndex.FixedValue], FixedValue, typeof(TOutput), out haveValue);
                if (haveValue)
                    FixedValue = value;
                haveValue = false;
                var field = (TDataField)reader.ReadObject(PropertyNames[PropertyIndex.DataField], DataField, typeof(TDataField), out haveValue);
                if (haveValue)
                    DataField = field;

            }
            #endregion

            public override string ToString()
            {
                if (DataField != null)
                {
                    return DataField.ToString();
                }
                return FixedValue.ToString();
            }
        }

        #endregion

        #region ** constructors

        protected LeafOperand()
        {
        }

        #endregion

        #region ** public properties

        public LeafValue Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = this.Properties.Set<LeafValue>(value, PropertyIndex.Value);
            }
        }

        public DataField DataField
        {
            get
            {
                // Goes through the implicit LeafValue-to-DataField conversion, so it is null for a
                // fixed-value leaf or when Value is null.
                return Value;
            }
        }

        object ILeafOperand.Value
        {
            get
            {
                // Evaluates with a null row: a fixed-value leaf returns its value, while a
                // field-backed leaf throws ArgumentException from LeafValue.GetValue.
                return GetValue(null);
            }
        }

        public IOperand[] Children
        {
            get
            {
                // Null, not an empty array, so callers walking the tree must check for null.
                return null;
            }
        }

        public string ID
        {
            get
            {
                // Every leaf reports the same ID regardless of TOutput or TDataField.
                return "Leaf";
            }
        }

        public IOperand Parent { get; set; }

        #endregion

        #region ** public methods

        public T Format<T>(IFormatter<T> formatter)
        {
            return formatter.Format(this);
        }

        /// <summary>
        /// Leaves have no children, so the three child-editing methods leave the leaf unchanged.
        /// </summary>
        public void RemoveChild(IOperand operand)
        {
        }

        public void AddChild(IOperand operand)
        {
        }

        public void ReplaceChild(IOperand oldChild, IOperand newChild)
        {
        }

        public bool ContainsDataField(DataField field)
        {
            // DataField is null for a fixed-value leaf, so the comparison depends on how == treats
            // a null left side.
            return (field == DataField);
        }

        public IList<DataField> GetDataFields()
        {
            // Holds at most one field: empty for a fixed-value leaf, otherwise the single field it
            // reads.
            List<DataField> dataFields = new List<DataField>();
            if (DataField != null)
            {
                dataFields.Add(DataField);
            }
            return dataFields;
        }

        public TOutput GetTypedValue(object dataRow)
        {
            object value = GetValue(dataRow);
            if (value == null)
            {
                // A missing value becomes default(TOutput): a DBNull DateTime field yields
                // DateTime.MinValue and a TimeSpan field yields TimeSpan.Zero.
                return default(TOutput);
            }
            // Unboxes, so the runtime type must be exactly TOutput; LeafValue.GetValue guarantees
            // this by converting field values with ChangeType.
            return (TOutput)value;
        }

        public IComparable GetValue(object dataRow)
        {
            if (Value == null)
            {
                return null;
            }
            // The as cast turns any value that does not implement IComparable into null.
            return (Value.GetValue(dataRow) as IComparable);
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        #endregion

        #region ** interface IOperand

        void IOperand.UpdateDataFields(DataFieldCollection dataFields)
        {
            if (DataField != null)
            {
                // Rebinds to the field with the same ID in the given collection; the cast plus
                // implicit conversion builds a new LeafValue, replacing the old one along with any
                // fixed value.
                Value = (TDataField)dataFields[DataField.ID];
            }
        }

        #endregion
    }
}
