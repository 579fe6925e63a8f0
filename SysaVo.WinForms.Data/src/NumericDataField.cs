/*
 * Models a numeric column and the way its values are formatted, grouped, aggregated, filtered,
 * saved and restored. Each raw value is converted to a nullable double for that work, and results
 * are converted back to the column's own type afterwards. Setting Type re-derives the display
 * precision and drops the cached converter and grouping, so both are rebuilt for the new type on
 * next use. Aggregation and grouping strategies are nested types reached through static factory
 * classes that return a new instance on every access, and each grouping is bound with Initialize
 * to ConvertToDouble and the field before it is returned. A PropertyManager records which of four
 * properties were set explicitly, and Save, Load and the nested-state methods walk that record,
 * the base class and the grouping in one fixed order.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Data.Expressions;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.IO;
using System.Drawing.Design;
using SysaVo.WinForms.Internal;
using System.Reflection;
using PropertyManager = SysaVo.WinForms.Internal.PropertyManager;

namespace SysaVo.WinForms.Data
{
    /// <summary>
    /// Represents one numeric data field.
    /// </summary>
    public class NumericDataField : DataField, IPropertyManagerContainer
    {
        /// <summary>
        /// Converter between the field's Type and double, built on first use. The Type setter
        /// clears it, the PropertyDescriptors setter clears it, and the PropertyDescriptors setter
        /// can also replace it with an aggregation-specific wrapper.
        /// </summary>
        NumericConverter m_converter;
        /// <summary>
        /// Digits that DefaultFormat appends to its format letter. GetPrecisionFromType derives it
        /// from Type unless Precision has been set explicitly.
        /// </summary>
        int m_precision;
        bool m_isMoney;
        /// <summary>
        /// Null means "use the default": the getters create Min and a type-based grouping on
        /// demand. Those defaults are assigned directly and are not recorded through
        /// Properties.Set.
        /// </summary>
        IAggregationMethod<double?> m_aggregationMethod;
        IGroupMembership<double?> m_groupMembership;

        /// <summary>
        /// Records, by the PropertyIndex constants, whether each of the four properties named in
        /// PropertyNames was set explicitly. It drives the ShouldSerialize and Reset methods, Save,
        /// Load and the nested-state methods, and it is passed by ref to the container helpers.
        /// PropertyNames is static, so it is initialized before this instance field reads it.
        /// </summary>
        PropertyManager Properties = new PropertyManager(PropertyNames, new int[0]);

        /// <summary>
        /// Prepares a NumericUpDown for numeric entry in the given culture. The range is widened to
        /// that of int, the decimal places shown follow the digits of the current value, and text
        /// that fails to parse is replaced by the current value. Each call attaches both handlers
        /// again, so calling it twice on one control runs each handler twice per event.
        /// </summary>
        internal static void ApplySettings(NumericUpDown upDown, CultureInfo culture)
        {
            // The int bounds are assigned to the control's decimal Minimum and Maximum, which
            // limits values to about plus or minus 2.1 billion.
            upDown.Minimum = int.MinValue;
            upDown.Maximum = int.MaxValue;
            // Shows exactly as many decimal places as the formatted value has, so the display
            // never rounds the value. When the formatted text has no decimal separator, no decimal
            // places are shown.
            upDown.ValueChanged += (object sender, EventArgs args) =>
            {
                // The value and the separator are both taken from the same culture, so the search
                // below finds the separator that was actually used in the text.
                string number = upDown.Value.ToString(culture);
                string numberDecimalSeparator = culture.NumberFormat.NumberDecimalSeparator;
                int indexOfNumberDecimalSeparator = number.IndexOf(numberDecimalSeparator);
                if (indexOfNumberDecimalSeparator != -1)
                {
                    // Example with the invariant culture: 12.345 formats as "12.345". The
                    // separator is at index 2, so DecimalPlaces = 6 - 2 - 1 = 3.
                    upDown.DecimalPlaces = number.Length - indexOfNumberDecimalSeparator - 1;
                }
                else
                {
                    upDown.DecimalPlaces = 0;
                }
            };
            // Checks every text change against NumberStyles.Number in the culture, which allows
            // digits, a sign, group separators, a decimal point and surrounding white space. If
            // the text fails, it is restored from the last accepted Value.
            upDown.TextChanged += (object o, EventArgs e) =>
            {
                double newValue;
                if (!double.TryParse(upDown.Text, NumberStyles.Number, culture, out newValue))
                {
                    // Example: typing "12a" while Value is 12 puts "12" back. An empty text also
                    // fails to parse and is restored the same way.
                    upDown.Text = upDown.Value.ToString(culture);
                }
            };
        }

        /// <summary>
        /// Initializes default instances.
        /// </summary>
        public NumericDataField()
            : base()
        {
            // Goes through the Type setter, which recomputes precision and clears the cached
            // converter and grouping only when the type actually changes.
            Type = typeof(double);
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public NumericDataField(Type type)
            : base()
        {
            Type = type;
            // Called explicitly because the Type setter does nothing when the new type equals the
            // current one, which would leave precision without a type-derived value.
            GetPrecisionFromType();
        }

        /// <summary>
        /// Numeric fields are measures by default.
        /// </summary>
        protected override bool DefaultIsMeasure
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// See <see cref="DataField.Type"/>
        /// </summary>
        public override Type Type
        {
            get
            {
                return base.Type;
            }
            set
            {
                // Assigning the same type is a no-op, so an explicitly chosen grouping and an
                // installed converter survive. A different type invalidates everything derived
                // from the old one.
                if (base.Type != value)
                {
                    base.Type = value;
                    // Clears the grouping through ResetGroupMembership. The GroupMembership getter
                    // then picks the default for the new type: fixed-size intervals for double and
                    // float, equal values otherwise.
                    ResetGroupMembership();
                    // Dropped so that the Converter getter rebuilds it from the new type on next
                    // use.
                    m_converter = null;
                    GetPrecisionFromType();
                }
            }
        }

        /// <summary>
        /// Maps the TypeCode of GetUnderlyingType's result to a default precision. Boolean and
        /// every integer type get 0, while Single, Double and Decimal get 2. Char and every other
        /// code leave the current value unchanged.
        /// </summary>
        void GetPrecisionFromType()
        {
            // An explicitly set Precision always wins over the type-derived value, including after
            // later Type changes.
            if (Properties.IsSet((int)PropertyIndex.Precision))
            {
                return;
            }
            switch (Type.GetTypeCode(GetUnderlyingType(Type)))
            {
                default:
                    break;
                case TypeCode.Boolean:
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    // Whole-number types (and Boolean, as 0 or 1) have no fractional digits to
                    // show.
                    m_precision = 0;
                    break;
                case TypeCode.Single:
					// Single, Double and Decimal all default to two decimal places, e.g. "F2".
					m_precision = 2;
					break;
                case TypeCode.Double:
                    m_precision = 2;
                    break;
                case TypeCode.Decimal:
                    m_precision = 2;
                    break;
                // Char is matched but leaves precision as it is, and SupportsDataType rejects
                // Char.
                case TypeCode.Char:
                    break;
            }
        }

        /// <summary>
        /// Converter to convert between double and original data type.
        /// </summary>
        protected NumericConverter Converter
        {
            get
            {
                // Created from the current Type on first access. The Type setter and the
                // PropertyDescriptors setter null this cache to force a rebuild.
                if(m_converter == null)
                {
                    m_converter = NumericConverter.FromType(Type);
                }
                return m_converter;
            }
        }

        /// <summary>
        /// Converts the value to the number using the appropriate computation.
        /// </summary>
        private double? ConvertToDouble(object value)
        {
            // Converts with the invariant culture, so the result does not depend on the user's
            // culture. This method is the delegate handed to every grouping through Initialize and
            // to the base Aggregate call.
            return Converter.ConvertToDouble(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Creates an instance of <see cref="LeafOperand{TForeignOperand}"/> that has the value.
        /// </summary>
        protected internal override ILeafOperand CreateLeafOperand(object value)
        {
            // Builds a constant operand for filter expressions. Null is rejected up front because
            // it cannot be turned into a number.
            if (value == null)
            {
                throw new ArgumentException("value cannot be null", "value");
            }

            NumericLeaf leaf = new NumericLeaf();
            try
            {
                // Convert.ChangeType accepts any IConvertible, e.g. int 5 becomes 5.0 and true
                // becomes 1.0. Strings are parsed here with the current culture, unlike
                // ConvertToDouble, which uses the invariant culture.
                leaf.Value = (double)Convert.ChangeType(value, typeof(double));
            }
            catch (Exception ex)
            {
                // Any failure (bad format, overflow, a type that is not convertible) is rethrown
                // as ArgumentException naming the value, with the original exception kept as
                // InnerException.
                throw new ArgumentException(string.Format("value='{0}' cannot be converted to double", value), "value", ex);
            }
            return leaf;
        }

        /// <summary>
        /// Returns an instance of <see cref="LeafOperand{TForeignOperand}"/> for the current value of this field.
        /// </summary>
        protected internal override ILeafOperand CreateLeafOperand()
        {
            // The leaf receives the field itself rather than a number, so the operand refers to
            // this field instead of to a fixed constant.
            return new NumericLeaf() { Value = this };
        }

        /// <summary>
        /// Gets equivalent of <see cref="DoubleConverter"/> but for this <see cref="NumericDataField"/>.
        /// </summary>
        protected override NumericConverter DoubleConverterInternal
        {
            get
            {
                return Converter;
            }
        }

        /// <summary>
        /// See <see cref="DataField.AggregationMethod"/>.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public override IAggregationMethod AggregationMethod
        {
            get
            {
                // Returns the explicit method, or a fresh Min if none was set.
                return GetAggregationMethod();
            }
            set
            {
                // Records the value as explicitly set. The cast means a method for any other
                // element type than double? throws InvalidCastException here, before the list is
                // touched.
                m_aggregationMethod = Properties.Set((IAggregationMethod<double?>)value, (int)PropertyIndex.AggregationMethod);
                // Replaces the list entry that has the same DisplayName, at the same position, so
                // the list offers the chosen instance. Entries are matched by DisplayName because
                // the factory getters return a new object on every call.
                for (int i = 0; i < AggregationMethodList.Count; i++)
                {
                    if (m_aggregationMethod.DisplayName == AggregationMethodList[i].DisplayName)
                    {
                        AggregationMethodList.RemoveAt(i);
                        AggregationMethodList.Insert(i, m_aggregationMethod);
                        InvalidateData();
                        return;
                    }
                }
                // No entry matched, so the method is appended to the end of the list.
                AggregationMethodList.Add(m_aggregationMethod);
                InvalidateData();
            }
        }

        /// <summary>
        /// See <see cref="DataField.GroupMembership"/>.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public override IGroupMembership GroupMembership
        {
            get
            {
                // The default is created on first read and is not recorded through Properties.Set.
                if (m_groupMembership == null)
                {
                    // Compares exact types: only double and float get interval grouping. Every
                    // other type, including decimal and double?, gets equal-value grouping.
                    if (Type == typeof(double) || Type == typeof(float))
                    {
                        m_groupMembership = GroupMemberships.FixedSizeInterval;
                    }
                    else
                    {
                        m_groupMembership = GroupMemberships.EqualValue;
                    }
                    // The getter, the setter and AfterLoad all bind grouping instances this way,
                    // with the converter delegate and this field, before use.
                    m_groupMembership.Initialize(ConvertToDouble, this);
                }
                return m_groupMembership;
            }
            set
            {
                // Records the grouping as explicitly set and binds it to this field. Then it
                // appends the grouping to GroupMembershipList without searching for an existing
                // entry, and invalidates data.
                m_groupMembership = Properties.Set((IGroupMembership<double?>)value, (int)PropertyIndex.GroupMembership);
                m_groupMembership.Initialize(ConvertToDouble, this);
                GroupMembershipList.Add(m_groupMembership);
                InvalidateData();
            }
        }

        /// <summary>
        /// See <see cref="DataField.DefaultFormat"/>.
        /// </summary>
        public override string DefaultFormat
        {
            get
            {
                // Builds a standard .NET numeric format string: "C" (currency) or "F"
                // (fixed-point) followed by the precision. Example: IsMoney false with Precision 2
                // gives "F2", so 1234.5 shows as 1234.50. IsMoney true with Precision 0 gives
                // "C0".
                string format = (IsMoney ? "C" : "F") + m_precision.ToString(CultureInfo.InvariantCulture);
                return format;
            }
        }

        /// <summary>
        /// See <see cref="DataField.SupportsDataType"/>.
        /// </summary>
        public static bool SupportsDataType(Type type)
        {
            // Accepts Boolean, all integer types, Single, Double and Decimal, judged by the
            // TypeCode of GetUnderlyingType's result. Char, strings, dates and all other codes
            // return false. This list matches the codes that GetPrecisionFromType gives a
            // precision.
            switch (Type.GetTypeCode(GetUnderlyingType(type)))
            {
                case TypeCode.Boolean:
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Gets or sets the number of digits to show after decimal point. It is only relevant when <see cref="NumericDataField.IsMoney"/> is false.
        /// </summary>
        [XmlDocDescription("NumericDataField.Precision")]
        [NotifyParentProperty(true)]
        [DefaultValue(0)]
        public int Precision
        {
            get
            {
                return m_precision;
            }
            set
            {
                // Marks precision as explicitly set, so later Type changes no longer recompute it,
                // then calls InvalidateData.
                m_precision = Properties.Set(value, (int)PropertyIndex.Precision);
                InvalidateData();
            }
        }

        /// <summary>
        /// Gets or sets whether to show the value as money value.
        /// </summary>
        [XmlDocDescription("NumericDataField.IsMoney")]
        [NotifyParentProperty(true)]
        [DefaultValue(false)]
        public bool IsMoney
        {
            get
            {
                return m_isMoney;
            }
            set
            {
                // Marks the money flag as explicitly set before invalidating data. DefaultFormat
                // reads the flag on every call, so the new format letter applies at once.
                m_isMoney = Properties.Set(value, (int)PropertyIndex.IsMoney);
                InvalidateData();
            }
        }

        /// <summary>
        /// Names of the persisted properties. Each position must equal the matching PropertyIndex
        /// constant (AggregationMethod 0, GroupMembership 1, IsMoney 2, Precision 3), because
        /// Properties addresses them by index.
        /// </summary>
        static string[] PropertyNames =
        {
            "AggregationMethod",
            "GroupMembership",
            "IsMoney",
            "Precision"
        };

        /// <summary>
        /// Lists the nested objects whose own PropertyManager state is saved, restored and flagged
        /// along with this field's. Only the grouping is listed, under the GroupMembership index. A
        /// null grouping, or one that is not an IPropertyManagerContainer, is added as null.
        /// </summary>
        PropertyManager.ContainerCollection GetPropertyManagerContainers()
        {
            PropertyManager.ContainerCollection containers = new PropertyManager.ContainerCollection(1);
            containers.Add(m_groupMembership as IPropertyManagerContainer, (int)PropertyIndex.GroupMembership);
            return containers;
        }

        /// <summary>
        /// See <see cref="WinFormsAsset.ResolveNestedProperties"/>.
        /// </summary>
        [CLSCompliant(false)]
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", MessageId = "savedPropertyManagers")]
        protected override void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations,
            out bool isAnyPropertySet, out bool isAnyPropertyDirty)
        {
            // Writes this field's state at the given level and index first. Then the base class
            // writes one level deeper at index 0, and then the grouping writes one level deeper
            // under its property index.
            Properties.SaveState(savedPropertyManagers, level, index);
            base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
            // The flags produced by the base call are passed by ref, so the grouping's state can
            // add to them. RestorePropertyManagers reads in this same order.
            GetPropertyManagerContainers().ResolveNestedProperties(ref Properties, savedPropertyManagers, level + 1, (int)PropertyIndex.GroupMembership,
                reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
        }

        /// <summary>
        /// See <see cref="WinFormsAsset.RestorePropertyManagers"/>.
        /// </summary>
        [CLSCompliant(false)]
        protected override void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
        {
            // Mirrors ResolveNestedProperties step by step. The reader is consumed in sequence, so
            // both methods must keep the same order of own state, base state and grouping state.
            Properties.RestoreFromState(savedPropertyManagers, level, index);
            base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
            GetPropertyManagerContainers().RestorePropertyManagers(ref Properties, savedPropertyManagers, level + 1, (int)PropertyIndex.GroupMembership,
                reverseOperations);
        }

        /// <summary>
        /// See <see cref="WinFormsAsset.ResetDirty"/>.
        /// </summary>
        protected override void ResetDirty()
        {
            // Clears dirty state on the base first, then on this field's Properties together with
            // the grouping's.
            base.ResetDirty();
            GetPropertyManagerContainers().ResetDirty(ref Properties);
        }

        /// <summary>
        /// See <see cref="WinFormsAsset.MakeSetDirty"/>.
        /// </summary>
        protected override void MakeSetDirty()
        {
            // Same order as ResetDirty: base first, then this field's properties and the grouping.
            base.MakeSetDirty();
            GetPropertyManagerContainers().MakeSetDirty(ref Properties);
        }

        /// <summary>
        /// Implements persistence logic of this object.
        /// </summary>
        [CLSCompliant(false)]
        protected override void Save(IPersistWriter writer)
        {
            // Base data and the Properties state come first. Each property is then written only if
            // ShouldSerialize allows it for this writer. Load reads them back in this same order
            // and under the same names.
            base.Save(writer);
            Properties.Save(writer);
            PersistableStyle style = writer.Style;
            if (Properties.ShouldSerialize(writer, PropertyIndex.AggregationMethod))
            {
                writer.WriteObject("AggregationMethod", m_aggregationMethod, null);
            }
            if (Properties.ShouldSerialize(writer, PropertyIndex.GroupMembership))
            {
                writer.WriteObject("GroupMembership", m_groupMembership, null);
            }
            if (Properties.ShouldSerialize(writer, PropertyIndex.IsMoney))
            {
                writer.Write("IsMoney", m_isMoney);
            }
            if (Properties.ShouldSerialize(writer, PropertyIndex.Precision))
            {
                writer.Write("Precision", m_precision);
            }
        }

        /// <summary>
        /// Implements persistence logic of this object.
        /// </summary>
        [CLSCompliant(false)]
        protected override void Load(IPersistReader reader)
        {
            base.Load(reader);
            Properties.Load(reader);
            PersistableStyle style = reader.Style;
            // Without the KeepOldValues flag, a property that is missing from the input is reset
            // to its default. With the flag, the current value is kept.
            bool isFormatDefault = (style & PersistableStyle.KeepOldValues) == 0;
            bool anyRead = false;
            if (Properties.ShouldSerialize(reader, PropertyIndex.AggregationMethod))
            {
                // The current value is passed to ReadObject. anyRead reports whether the input
                // actually held the property, and only then is the value stored and marked as set.
                IAggregationMethod<double?> aggregationMethod = (IAggregationMethod<double?>)reader.ReadObject("AggregationMethod", m_aggregationMethod,
                    null, out anyRead);
                if (anyRead)
                {
                    m_aggregationMethod = Properties.Set(aggregationMethod, PropertyIndex.AggregationMethod);
                }
            }
            // Example: loading without KeepOldValues from data that lacks AggregationMethod resets
            // it to null, so the next read yields Min.
            if (isFormatDefault && !anyRead)
            {
                ResetAggregationMethod();
            }
            // anyRead is cleared before each property, so a successful read of the previous
            // property cannot suppress the reset of this one.
            anyRead = false;
            if (Properties.ShouldSerialize(reader, PropertyIndex.GroupMembership))
            {
                IGroupMembership<double?> groupMembership = (IGroupMembership<double?>)reader.ReadObject("GroupMembership", m_groupMembership,
                    null, out anyRead);
                if (anyRead)
                {
                    m_groupMembership = Properties.Set(groupMembership, PropertyIndex.GroupMembership);
                }
            }
            if (isFormatDefault && !anyRead)
            {
                // A reset grouping is null, so the getter later rebuilds the type-based default
                // and binds it.
                ResetGroupMembership();
            }
            anyRead = false;
            if (Properties.ShouldSerialize(reader, PropertyIndex.IsMoney))
            {
                // The local defaults false and 0 are used only if nothing is read, and then
                // anyRead stays false, so the field is reset or kept according to isFormatDefault.
                bool isMoney = false;
                anyRead = reader.Read("IsMoney", ref isMoney);
                if (anyRead)
                {
                    m_isMoney = Properties.Set(isMoney, PropertyIndex.IsMoney);
                }
            }
            if (isFormatDefault && !anyRead)
            {
                ResetIsMoney();
            }
            anyRead = false;
            if (Properties.ShouldSerialize(reader, PropertyIndex.Precision))
            {
                int precision = 0;
                anyRead = reader.Read("Precision", ref precision);
                if (anyRead)
                {
                    m_precision = Properties.Set(precision, PropertyIndex.Precision);
                }
            }
            if (isFormatDefault && !anyRead)
            {
                // Resets to 0, not to the type-derived precision.
                ResetPrecision();
            }
            // Runs after every property has been read, so the grouping is bound whether it was
            // loaded or kept.
            AfterLoad(reader);
        }

        /// <summary>
        /// Called after all serialization was done for this object and its sub-objects.
        /// </summary>
        void AfterLoad(IPersistReader reader)
        {
            // A deserialized grouping has not been bound yet, so it is initialized with the
            // converter delegate and this field. A null grouping is left for the getter to create.
            if (m_groupMembership != null)
            {
                m_groupMembership.Initialize(ConvertToDouble, this);
            }
        }

        /// <summary>
        /// Shared by the AggregationMethod getter, the PropertyDescriptors setter and
        /// AggregateGroup. It falls back to Min without going through Properties.Set.
        /// </summary>
        IAggregationMethod<double?> GetAggregationMethod()
        {
            if (m_aggregationMethod == null)
            {
                m_aggregationMethod = AggregationMethods.Min;
            }
            return m_aggregationMethod;
        }

        /// <remarks>
        /// This method is used by designers to determine if a simple property is set to its default value.
        /// </remarks>
        [Obfuscation(Exclude = true)]
        private bool ShouldSerializeAggregationMethod()
        {
            // Standard ShouldSerialize pattern for designers: the property is serialized only when
            // Properties records it as set explicitly.
            return Properties.IsSet((int)PropertyIndex.AggregationMethod);
        }

        /// <summary>
        /// This method is used by designers to reset the value of a simple property to it default value.
        /// </summary>
        /// <remarks>
        /// You should never call this method.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [HiddenAPI(),]
        public void ResetAggregationMethod()
        {
            // Clears the explicit value to null, so the next GetAggregationMethod call supplies a
            // fresh Min.
            m_aggregationMethod = Properties.Reset((int)PropertyIndex.AggregationMethod, (IAggregationMethod<double?>)null);
        }

        /// <summary>
        /// This method is used by designers to indicate if a simple property should be serialized.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private bool ShouldSerializeGroupMembership()
        {
            return Properties.IsSet((int)PropertyIndex.GroupMembership);
        }

        /// <summary>
        /// This method is used by designers to reset the value of a complex property to its default value.
        /// </summary>
        /// <remarks>
        /// You should never call this method.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [HiddenAPI()]
        public void ResetGroupMembership()
        {
            // Nulls the grouping so the getter rebuilds the type-based default and binds it. The
            // Type setter and Load also call this.
            m_groupMembership = Properties.Reset((int)PropertyIndex.GroupMembership, (IGroupMembership<double?>)null);
        }

        /// <summary>
        /// This method is used by designers to indicate if a simple property should be serialized.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private bool ShouldSerializeIsMoney()
        {
            return Properties.IsSet((int)PropertyIndex.IsMoney);
        }

        /// <summary>
        /// This method is used by designers to reset the value of a simple property to its default value.
        /// </summary>
        /// <remarks>
        /// You should never call this method.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [HiddenAPI()]
        public void ResetIsMoney()
        {
            // Resets to false, so DefaultFormat switches back to fixed-point "F".
            m_isMoney = Properties.Reset((int)PropertyIndex.IsMoney, false);
        }

        /// <summary>
        /// This method is used by designers to indicate if a simple property should be serialized.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private bool ShouldSerializePrecision()
        {
            return Properties.IsSet((int)PropertyIndex.Precision);
        }

        /// <summary>
        /// This method is used by designers to reset the value of a simple property to its default value.
        /// </summary>
        /// <remarks>
        /// You should never call this method.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [HiddenAPI()]
        public void ResetPrecision()
        {
            // Resets to 0, not to the value GetPrecisionFromType would derive from Type. For
            // example, a double field then formats as "F0".
            m_precision = Properties.Reset((int)PropertyIndex.Precision, 0);
        }

        /// <summary>
        /// See <see cref="DataField.DefaultAggregationMethodList"/>.
        /// </summary>
        protected override IAggregationMethod[] DefaultAggregationMethodList
        {
            get
            {
                // Offered aggregations in display order. Each entry is a new instance created on
                // every read of this property.
                return new IAggregationMethod[] { AggregationMethods.Sum, AggregationMethods.Max, AggregationMethods.Min, AggregationMethods.Average, AggregationMethods.First, AggregationMethods.Last };
            }
        }

        /// <summary>
        /// See <see cref="DataField.DefaultGroupMembershipList"/>.
        /// </summary>
        protected override IGroupMembership[] DefaultGroupMembershipList
        {
            get
            {
                // Offered groupings in display order. Each entry is a new, unbound instance.
                return new IGroupMembership[] { GroupMemberships.Constant, GroupMemberships.EqualValue, GroupMemberships.FixedSizeInterval, GroupMemberships.VariableSizeInterval };
            }
        }

        /// <summary>
        /// See <see cref="DataField.PropertyDescriptors"/>.
        /// </summary>
        protected internal override PropertyDescriptor[] PropertyDescriptors
        {
            get
            {
                return base.PropertyDescriptors;
            }
            set
            {
                base.PropertyDescriptors = value;
                // Only a descriptor array whose first element is a group descriptor switches the
                // converter. Any other assignment leaves the cached converter as it is.
                if (value != null && value.Length > 0 && value[0] is IGroupPropertyDescriptor)
                {
                    NumericAggregation aggregation = GetAggregationMethod() as NumericAggregation;
                    if (aggregation != null)
                    {
                        // Average returns a converter that wraps the current one, while Sum, Max
                        // and Min return null. Setting m_converter to null makes the Converter
                        // getter rebuild the plain converter from Type.
                        NumericConverter converter = aggregation.GetCustomConverter(Converter);
                        if (converter != null)
                        {
                            m_converter = converter;
                        }
                        else
                        {
                            m_converter = null;
                        }
                    }
                    else
                    {
                        // First and Last are not NumericAggregation, so a group descriptor with
                        // either of them uses the plain converter.
                        m_converter = null;
                    }
                }
            }
        }

        /// <summary>
        /// Computes new value for the whole group.
        /// </summary>
        /// <param name="group">Group to work on.</param>
        /// <returns>See the summary.</returns>
        protected internal override object AggregateGroup(IDataGroup group)
        {
            // The base Aggregate runs the chosen method with ConvertToDouble as the value
            // converter.
            double? result = Aggregate<double?>(group, GetAggregationMethod(), ConvertToDouble);
            // The double? result goes back to the field's type through Converter, which may be the
            // Average wrapper installed by the PropertyDescriptors setter.
            return Converter.ConvertFromDouble(result, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Indexes into PropertyNames and Properties. The values must stay aligned with that
        /// array's order.
        /// </summary>
        static class PropertyIndex
        {
            public const int AggregationMethod = 0;
            public const int GroupMembership = 1;
            public const int IsMoney = 2;
            public const int Precision = 3;
        }

        /// <summary>
        /// Base for the numeric aggregations. Aggregate receives the current value, the previous
        /// result, the zero-based index and whether this is the last call. A null current value
        /// adds nothing to the result in all four subclasses.
        /// </summary>
        private abstract class NumericAggregation : IAggregationMethod<double?>
        {
            #region IAggregationMethod<double?> Members

            public abstract double? Aggregate(double? current, double? lastResult, int index, bool last);

            public abstract string DisplayName { get; }

            public abstract string Key { get; }

            /// <summary>
            /// Lets an aggregation replace the field's converter for its result. Null keeps the
            /// field's own converter.
            /// </summary>
            public virtual NumericConverter GetCustomConverter(NumericConverter baseConverter)
            {
                return null;
            }

            #endregion
        }

        private sealed class SumAggregation : NumericAggregation
        {
            /// <summary>
            /// Running sum that skips nulls. Example: 2, null, 5 gives 2, then 2, then 7. If every
            /// value is null, the result stays null.
            /// </summary>
            public override double? Aggregate(double? current, double? lastResult, int index, bool last)
            {
                if (!lastResult.HasValue)
                {
                    return current;
                }
                else if (!current.HasValue)
                {
                    return lastResult;
                }
                else
                {
                    return lastResult.Value + current.Value;
                }
            }

            public override string DisplayName
            {
                get
                {
                    return Resources.SumAggregationMethodName;
                }
            }

            public override string Key
            {
                get
                {
                    return "Sum";
                }
            }
        }

        private sealed class MaxAggregation : NumericAggregation
        {
            /// <summary>
            /// Keeps the larger value and skips nulls. The comparison is strict, so with equal
            /// values the earlier result is kept. Example: 3, null, 8, 5 gives 3, 3, 8, 8.
            /// </summary>
            public override double? Aggregate(double? current, double? lastResult, int index, bool last)
            {
                if (!lastResult.HasValue)
                {
                    return current;
                }
                else if (!current.HasValue)
                {
                    return lastResult;
                }
                else if (current.Value > lastResult.Value)
                {
                    return current;
                }
                return lastResult;
            }

            public override string DisplayName
            {
                get
                {
                    return Resources.MaxAggregationMethodName;
                }
            }

            public override string Key
            {
                get
                {
                    return "Max";
                }
            }
        }

        private sealed class MinAggregation : NumericAggregation
        {
            /// <summary>
            /// Mirrors MaxAggregation with a strict less-than. Example: 4, 1, null, 1 gives 4, 1,
            /// 1, 1. All-null input gives null.
            /// </summary>
            public override double? Aggregate(double? current, double? lastResult, int index, bool last)
            {
                if (!lastResult.HasValue)
                {
                    return current;
                }
                else if (!current.HasValue)
                {
                    return lastResult;
                }
                else if (current.Value < lastResult.Value)
                {
                    return current;
                }
                return lastResult;
            }

            public override string DisplayName
            {
                get
                {
                    return Resources.MinAggregationMethodName;
                }
            }

            public override string Key
            {
                get
                {
                    return "Min";
                }
            }
        }

        private sealed class AverageAggregation : NumericAggregation
        {
            /// <summary>
            /// Supplies an AverageNumericConverter wrapping the field's converter. The
            /// PropertyDescriptors setter installs it when the field is used with a group
            /// descriptor.
            /// </summary>
            public override NumericConverter GetCustomConverter(NumericConverter baseConverter)
            {
                return new AverageNumericConverter(baseConverter);
            }

            /// <summary>
            /// Keeps a running sum and divides only on the last call, by index + 1, the count of
            /// calls including this one. Example: 2, 4, 6 gives 2, then 6, then (6 + 6) / 3 = 4. A
            /// single value with no earlier result is returned unchanged.
            /// </summary>
            public override double? Aggregate(double? current, double? lastResult, int index, bool last)
            {
                if (!lastResult.HasValue)
                {
                    return current;
                }
                else if (!current.HasValue)
                {
                    if (last)
                    {
                        // Last call with a null current value: the sum so far is divided by index
                        // + 1.
                        return lastResult.Value / (index + 1);
                    }
                    return lastResult;
                }
                else if (last)
                {
                    double? result = lastResult.Value + current.Value;
                    return result.Value / (index + 1);
                }
                else
                {
                    // Intermediate steps return the plain running sum, not an average.
                    return lastResult + current;
                }
            }

            public override string DisplayName
            {
                get
                {
                    return Resources.AverageAggregationMethodName;
                }
            }

            public override string Key
            {
                get
                {
                    return "Average";
                }
            }
        }

        /// <summary>
        /// Contains all possible implementation of <see cref="IAggregationMethod{double?}"/>.
        /// </summary>
        public static class AggregationMethods
        {
            /// <summary>
            /// Gets an instance of sum aggregate.
            /// </summary>
            public static IAggregationMethod<double?> Sum
            {
                get
                {
                    // Each getter in this class returns a new instance. Callers therefore never
                    // share aggregation objects, and two reads are never the same object.
                    return new SumAggregation();
                }
            }

            /// <summary>
            /// Gets an instance of maximum aggregate.
            /// </summary>
            public static IAggregationMethod<double?> Max
            {
                get
                {
                    return new MaxAggregation();
                }
            }

            /// <summary>
            /// Gets an instance of minimal aggregate.
            /// </summary>
            public static IAggregationMethod<double?> Min
            {
                get
                {
                    return new MinAggregation();
                }
            }

            /// <summary>
            /// Gets an instance of average aggregate.
            /// </summary>
            public static IAggregationMethod<double?> Average
            {
                get
                {
                    return new AverageAggregation();
                }
            }

            /// <summary>
            /// Gets an instance of <see cref="FirstAggregation{double?}"/>.
            /// </summary>
            public static IAggregationMethod<double?> First
            {
                get
                {
                    // First and Last come from generic types and are not NumericAggregation, so
                    // they never supply a custom converter.
                    return new FirstAggregation<double?>();
                }
            }

            /// <summary>
            /// Gets an instance of <see cref="LastAggregation{double?}"/>.
            /// </summary>
            public static IAggregationMethod<double?> Last
            {
                get
                {
                    return new LastAggregation<double?>();
                }
            }
        }

        /// <summary>
        /// Represents numeric data field grouping specified by fixed interval size.
        /// </summary>
        public class FixedSizeIntervalGrouping : FixedSizeIntervalGrouping<double, double>
        {
            /// <summary>
            /// See <see cref="FixedSizeIntervalGrouping{double,double}.MinValue"/>.
            /// </summary>
            protected override double MinValue
            {
                get 
                {
                    // The bounds span the whole double range.
                    return double.MinValue;
                }
            }

            /// <summary>
            /// See <see cref="FixedSizeIntervalGrouping{double,double}.MaxValue"/>.
            /// </summary>
            protected override double MaxValue
            {
                get 
                {
                    return double.MaxValue;
                }
            }

            /// <summary>
            /// See <see cref="FixedSizeIntervalGrouping{double,double}.OriginNumericOperand"/>.
            /// </summary>
            protected override IOperand<double> OriginNumericOperandProtected
            {
                get
                {
                    // Wraps Origin in a numeric operand. For double, all the conversion methods
                    // below are identities, so values, sizes and operands pass through unchanged.
                    return new NumericLeaf() { Value = Origin };
                }
            }

            /// <summary>
            /// See <see cref="FixedSizeIntervalGrouping{double,double}.SizeNumericOperand"/>.
            /// </summary>
            protected override IOperand<double> SizeNumeric
            {
                get
                {
                    return new NumericLeaf() { Value = Size };
                }
            }

            /// <summary>
            /// See <see cref="FixedSizeIntervalGrouping{double,double}.ToNumeric"/>.
            /// </summary>
            protected override double ToNumeric(double value)
            {
                return value;
            }

            /// <summary>
            /// See <see cref="FixedSizeIntervalGrouping{double,double}.ToNumericSize"/>.
            /// </summary>
            protected override double ToNumericSize(double value)
            {
                return value;
            }

            /// <summary>
            /// See <see cref="FixedSizeIntervalGrouping{double,double}.FromNumeric"/>.
            /// </summary>
            protected override double FromNumeric(double value)
            {
                return value;
            }

            /// <summary>
            /// See <see cref="FixedSizeIntervalGrouping{double,double}.ToNumericOperand"/>.
            /// </summary>
            protected override IOperand<double> TOperandToNumeric(IOperand<double> operand)
            {
                return operand;
            }

            /// <summary>
            /// See <see cref="FixedSizeIntervalGrouping{double,double}.GetInputControlsInternal"/>.
            /// </summary>
            protected override System.Windows.Forms.Control GetInputControlsInternal()
            {
                // Creates the editor control and hands it this instance through its
                // GroupMembership property.
                return new NumericFixedSizeIntervalGroupMembershipUserControl()
                {
                    GroupMembership = this
                };
            }
        }

        /// <summary>
        /// Represents numeric data field grouping specified by variable intervals.
        /// </summary>
        public class VariableSizeIntervalGrouping : VariableSizeIntervalGrouping<double, double>, IPropertyManagerContainer
        {
            /// <summary>
            /// Empty, so this grouping's PropertyManager tracks no properties of its own but still
            /// occupies its slot in the saved-state sequence.
            /// </summary>
            static string[] PropertyNames =
            {
            };

            PropertyManager Properties = new PropertyManager(PropertyNames, new int[0]);

            PropertyManager.ContainerCollection GetPropertyManagerContainers()
            {
                return null;
            }

            /// <summary>
            /// See <see cref="WinFormsAsset.ResolveNestedProperties"/>.
            /// </summary>
            [CLSCompliant(false)]
            [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", MessageId = "savedPropertyManagers")]
            protected override void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations,
                out bool isAnyPropertySet, out bool isAnyPropertyDirty)
            {
                // Same order as the outer field: own state at the given level and index, then the
                // base one level deeper at index 0.
                Properties.SaveState(savedPropertyManagers, level, index);
                base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
                // Adds this manager's flags to those reported by the base.
                isAnyPropertySet |= Properties.IsAnySet;
                isAnyPropertyDirty |= Properties.IsAnyDirty;
            }

            /// <summary>
            /// See <see cref="WinFormsAsset.RestorePropertyManagers"/>.
            /// </summary>
            [CLSCompliant(false)]
            protected override void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
            {
                // Reads back in the order ResolveNestedProperties wrote: own state first, then the
                // base one level deeper.
                Properties.RestoreFromState(savedPropertyManagers, level, index);
                base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
            }

            /// <summary>
            /// See <see cref="WinFormsAsset.ResetDirty"/>.
            /// </summary>
            protected override void ResetDirty()
            {
                base.ResetDirty();
                Properties.ResetDirty();
            }

            /// <summary>
            /// See <see cref="WinFormsAsset.MakeSetDirty"/>.
            /// </summary>
            protected override void MakeSetDirty()
            {
                base.MakeSetDirty();
                Properties.MakeSetDirty();
            }

            /// <summary>
            /// Implements persistence logic of this object.
            /// </summary>
            [CLSCompliant(false)]
            protected override void Save(IPersistWriter writer)
            {
                // Base data first, then the empty property state. Load reads in the same order.
                base.Save(writer);
                Properties.Save(writer);
            }

            /// <summary>
            /// Implements persistence logic of this object.
            /// </summary>
            [CLSCompliant(false)]
            protected override void Load(IPersistReader reader)
            {
                base.Load(reader);
                Properties.Load(reader);
            }

            /// <summary>
            /// See <see cref="VariableSizeIntervalGrouping{double,double}.OriginNumericOperand"/>.
            /// </summary>
            protected override IOperand<double> OriginNumericOperandProtected
            {
                get
                {
                    // Wraps Origin in a numeric operand. As in FixedSizeIntervalGrouping, the
                    // conversions below are identities for double.
                    return new NumericLeaf() { Value = Origin };
                }
            }

            /// <summary>
            /// See <see cref="VariableSizeIntervalGrouping{double,double}.TOperandToNumeric"/>.
            /// </summary>
            protected override IOperand<double> TOperandToNumeric(IOperand<double> operand)
            {
                return operand;
            }

            /// <summary>
            /// See <see cref="VariableSizeIntervalGrouping{double,double}.MaxValue"/>.
            /// </summary>
            protected override double MaxValue
            {
                get 
                {
                    return double.MaxValue;
                }
            }

            /// <summary>
            /// See <see cref="VariableSizeIntervalGrouping{double,double}.MinValue"/>.
            /// </summary>
            protected override double MinValue
            {
                get 
                {
                    return double.MinValue;
                }
            }

            /// <summary>
            /// See <see cref="VariableSizeIntervalGrouping{double,double}.ToNumeric"/>.
            /// </summary>
            protected override double ToNumeric(double value)
            {
                return value;
            }

            /// <summary>
            /// See <see cref="VariableSizeIntervalGrouping{double,double}.ToNumericSize"/>.
            /// </summary>
            internal override double ToNumericSize(double value)
            {
                return value;
            }

            /// <summary>
            /// See <see cref="VariableSizeIntervalGrouping{double,double}.FromNumeric"/>.
            /// </summary>
            protected override double FromNumeric(double value)
            {
                return value;
            }

            /// <summary>
            /// See <see cref="VariableSizeIntervalGrouping{double,double}.GetInputControlsInternal"/>.
            /// </summary>
            protected override System.Windows.Forms.Control GetInputControlsInternal()
            {
                return new NumericVariableSizeIntervalGroupMembershipUserControl()
                {
                    GroupMembership = this
                };
            }
        }

        /// <summary>
        /// Contains various implementations of <see cref="IGroupMembership{double?}"/>.
        /// </summary>
        public static class GroupMemberships
        {
            /// <summary>
            /// Gets an instance of <see cref="EqualValueGrouping{double?}"/>.
            /// </summary>
            [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "It is required by the toolbox design.")]
            public static EqualValueGrouping<double?> EqualValue
            {
                get
                {
                    // Every getter in this class returns a new, unbound instance. The field's
                    // GroupMembership getter, setter and AfterLoad bind instances with Initialize.
                    return new EqualValueGrouping<double?> { Name = Resources.NumericEqualValueGrouping };
                }
            }

            /// <summary>
            /// Gets an instance of <see cref="FixedSizeIntervalGrouping"/>
            /// </summary>
            [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "It is required by the toolbox design.")]
            public static FixedSizeIntervalGrouping FixedSizeInterval
            {
                get
                {
                    // Starts with an interval size of 1.
                    return new FixedSizeIntervalGrouping() { Size = 1, Name = Resources.FixedSizeIntervalGrouping };
                }
            }

            /// <summary>
            /// Gets an instance of <see cref="VariableSizeIntervalGrouping"/>.
            /// </summary>
            [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "It is required by the toolbox design.")]
            public static VariableSizeIntervalGrouping VariableSizeInterval
            {
                get 
                {
                    // Starts with only a name set. Its intervals are edited through the control
                    // from GetInputControlsInternal.
                    return new VariableSizeIntervalGrouping() { Name = Resources.VariableSizeIntervalGrouping };
                }
            }

            /// <summary>
            /// Gets an instance of <see cref="ConstantGrouping{double?}"/>.
            /// </summary>
            [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "It is required by the toolbox design.")]
            public static ConstantGrouping<double?> Constant
            {
                get
                {
                    return new ConstantGrouping<double?> { Name = Resources.ConstantIntervalGrouping };
                }
            }
        }

        /// <summary>
        /// Contains factories for editor factory pattern.
        /// </summary>
        public static class EditorFactories
        {
            /// <summary>
            /// Gets an instance of <see cref="NumericEqualEditor"/>.
            /// </summary>
            public static ConditionEditorBase Equal
            {
                get
                {
                    // Each editor getter in this class creates a new editor on every access.
                    return new NumericEqualEditor();
                }
            }
            /// <summary>
            /// Gets an instance of <see cref="NumericNotEqualEditor"/>.
            /// </summary>
            public static ConditionEditorBase NotEqual
            {
                get
                {
                    return new NumericNotEqualEditor();
                }
            }
            /// <summary>
            /// Gets an instance of <see cref="NumericGreaterThanEditor"/>.
            /// </summary>
            public static ConditionEditorBase GreaterThan
            {
                get
                {
                    return new NumericGreaterThanEditor();
                }
            }
            /// <summary>
            /// Gets an instance of <see cref="NumericGreaterThanEqualEditor"/>.
            /// </summary>
            public static ConditionEditorBase GreaterThanEqual
            {
                get
                {
                    return new NumericGreaterThanEqualEditor();
                }
            }
            /// <summary>
            /// Gets an instance of <see cref="NumericLessThanEditor"/>.
            /// </summary>
            public static ConditionEditorBase LessThan
            {
                get
                {
                    return new NumericLessThanEditor();
                }
            }
            /// <summary>
            /// Gets an instance of <see cref="NumericLessThanEqualEditor"/>.
            /// </summary>
            public static ConditionEditorBase LessThanEqual
            {
                get
                {
                    return new NumericLessThanEqualEditor();
                }
            }
        }

        /// <summary>
        /// See <see cref="DataField.GetDefaultConditionEditorList"/>.
        /// </summary>
        protected override IFilteringConditionEditorFactory[] GetDefaultConditionEditorList()
        {
            // Offers six comparison editors in this order: equal, not equal, greater, greater or
            // equal, less, less or equal. Each call builds new editors.
            return new IFilteringConditionEditorFactory[] 
            {
                EditorFactories.Equal,
                EditorFactories.NotEqual,
                EditorFactories.GreaterThan,
                EditorFactories.GreaterThanEqual,
                EditorFactories.LessThan,
                EditorFactories.LessThanEqual
            };
        }
    }
}
