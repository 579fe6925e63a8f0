/*
 * Makes TimeSpan values usable as a data field: it builds filter operands and comparison editors,
 * formats values at a chosen precision, aggregates groups by max, min, first or last, and sorts
 * values into groups by equal value, one constant group, or fixed or variable intervals. Three
 * settings (aggregation method, group membership and precision) are tracked by a PropertyManager
 * whose slot numbers must match the PropertyNames order. That manager drives Save, Load, dirty
 * tracking and nested state save and restore, where this field's state, the base class state and
 * the group membership's state sit at fixed level and index positions. Load reads each setting and
 * resets any that were not read unless the reader keeps old values. It then gives the group
 * membership the TimeSpan converter and this field as owner. Both interval groupings turn TimeSpan
 * values into double tick counts and back, so the generic interval logic can do arithmetic on
 * them.
 */
using System;
using System.Windows.Forms;
using SysaVo.WinForms.Data.Expressions;
using System.Drawing.Design;
using System.Xml;
using SysaVo.WinForms.Data.Internal;
using ConversionFunction = SysaVo.WinForms.Data.DataField.ConversionFunction<System.Nullable<global::System.TimeSpan>>;
using SysaVo.WinForms.Internal;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;

namespace SysaVo.WinForms.Data
{
    public sealed class TimeSpanDataField : DataField, IPropertyManagerContainer
    {
        #region Constants

        /// <summary>
        /// Slot numbers into Properties; each must equal the position of the same name in
        /// PropertyNames, so AggregationMethod is 0, GroupMembership 1 and Precision 2, and a new
        /// setting must be added to both in the same order.
        /// </summary>
        private static class PropertyIndex
        {
            public const int AggregationMethod = 0;
            public const int GroupMembership = 1;
            public const int Precision = 2;
        }
        /// <summary>
        /// Passed by ref to the container collection during nested save, restore and dirty resets,
        /// which a readonly field would not allow outside a constructor; PropertyNames is static,
        /// so it is already initialized when this instance initializer runs even though it is
        /// declared below.
        /// </summary>
        private SysaVo.WinForms.Internal.PropertyManager Properties = new SysaVo.WinForms.Internal.PropertyManager(PropertyNames, new int[] { });


        private static readonly string[] PropertyNames =
                                         new string[] {
					    "AggregationMethod",
					    "GroupMembership",
					    "Precision",
                                        };
        #endregion

        #region Editors

        /// <summary>
        /// Each getter builds a new editor instance, so no two lists built from these factories
        /// share editor state.
        /// </summary>
        public static class EditorFactories
        {
            public static ConditionEditorBase Equal
            {
                get { return new TimeSpanEqualEditor(); }
            }

            public static ConditionEditorBase NotEqual
            {
                get { return new TimeSpanNotEqualEditor(); }
            }

            public static ConditionEditorBase LessThan
            {
                get { return new TimeSpanLessThanEditor(); }
            }

            public static ConditionEditorBase LessThanEqual
            {
                get { return new TimeSpanLessThanEqualEditor(); }
            }

            public static ConditionEditorBase GreaterThan
            {
                get { return new TimeSpanGreaterThanEditor(); }
            }

            public static ConditionEditorBase GreaterThanEqual
            {
                get { return new TimeSpanGreaterThanEqualEditor(); }
            }
        }
        /// <summary>
        /// Returns the six comparison editors in the order equal, not equal, less, less or equal,
        /// greater, greater or equal, each freshly created on every call.
        /// </summary>
        protected override IFilteringConditionEditorFactory[] GetDefaultConditionEditorList()
        {
            return new IFilteringConditionEditorFactory[]{
				EditorFactories.Equal,
				EditorFactories.NotEqual,
				EditorFactories.LessThan,
				EditorFactories.LessThanEqual,
				EditorFactories.GreaterThan,
				EditorFactories.GreaterThanEqual,
            };
        }
        #endregion

        #region Properties

        /// <summary>
        /// Declares TimeSpan as the data type this field works with.
        /// </summary>
        public TimeSpanDataField()
        {
            Type = typeof (TimeSpan);
        }

        /// <summary>
        /// Called at the end of Load: a group membership read from the reader has not passed
        /// through the GroupMembership setter, so it must receive the converter and its owning
        /// field here before use; a null membership is left for the getter to create lazily.
        /// </summary>
        private void AfterLoad(IPersistReader reader)
        {
            if (m_groupMembership != null)
            {
                m_groupMembership.Initialize(ConvertToTimeSpan,this);
            }
        }

        /// <summary>
        /// The as-cast yields the value for a boxed TimeSpan and null for null or any other type,
        /// such as a string or an int, so aggregation and grouping see such entries as missing
        /// values.
        /// </summary>
        private TimeSpan? ConvertToTimeSpan(object value)
        {
            return value as TimeSpan?;
        }

        /// <summary>
        /// Builds a constant operand for a filter. Null is rejected up front; any exception from
        /// Convert.ChangeType is wrapped in an ArgumentException that keeps the original as its
        /// inner exception, so callers handle one exception type.
        /// </summary>
        protected internal override ILeafOperand CreateLeafOperand(object value)
        {
            if (value == null)
            {
                throw new ArgumentException("value cannot be null", "value");
            }
            TimeSpanLeaf leaf = new TimeSpanLeaf();
            try
            {
                leaf.Value = (TimeSpan) Convert.ChangeType(value, typeof (TimeSpan));
            }
            catch (Exception exception)
            {
                throw new ArgumentException(String.Format("value='{0}' cannot be converted to TimeSpan", value),
                                            "value", exception);
            }

            return leaf;
        }

        /// <summary>
        /// Unlike the overload above, the leaf's Value is this field itself rather than a converted
        /// constant.
        /// </summary>
        protected internal override ILeafOperand CreateLeafOperand()
        {
            return new TimeSpanLeaf {Value = this};
        }

        /// <summary>
        /// With Precision unset the general "g" format is used; once set, each finer precision adds
        /// one more component, so Minute gives "d:h:mm" and Millisecond "d:h:mm:ss.fff", while Day
        /// and any value outside the enum fall through to "d".
        /// </summary>
        public override string DefaultFormat
        {
            get
            {
                if (!Properties.IsSet(PropertyIndex.Precision))
                {
                    return "g";
                }
                switch (m_precision)
                {
                    case TimeSpanPrecision.Millisecond:
                        return "d:h:mm:ss.fff";
                    case TimeSpanPrecision.Second:
                        return "d:h:mm:ss";
                    case TimeSpanPrecision.Minute:
                        return "d:h:mm";
                    case TimeSpanPrecision.Hour:
                        return "d:h";
                    case TimeSpanPrecision.Day:
                    default:
                        return "d";
                }
            }
        }

        /// <summary>
        /// Compares the type left after GetUnderlyingType with TimeSpan; only an exact match is
        /// accepted.
        /// </summary>
        public static bool SupportsDataType(Type type)
        {
            Type underlyingType = GetUnderlyingType(type);
            return underlyingType == typeof(TimeSpan);
        }

        /// <summary>
        /// Ordered from finest to coarsest; DefaultFormat maps each member to a format string.
        /// </summary>
        public enum TimeSpanPrecision
        {
            Millisecond,
            Second,
            Minute,
            Hour,
            Day,
        }

        [NotifyParentProperty(true)]
        [XmlDocDescription("TimeSpanDataField.Precision")]
        public TimeSpanPrecision Precision
        {
            get { return m_precision; }
            // Goes through Properties.Set so the Precision slot, which DefaultFormat,
            // ShouldSerializePrecision and Save consult, is updated; assigning m_precision
            // directly would bypass that slot.
            set 
            { 
                m_precision = Properties.Set(value, PropertyIndex.Precision);
            }
        }
        private TimeSpanPrecision m_precision;

        #endregion

        #region Formatting

        /// <summary>
        /// The unboxing cast needs a boxed TimeSpan: null raises NullReferenceException and any
        /// other type InvalidCastException.
        /// </summary>
        public override string FormatValue(object value)
        {
            return TimeSpanFormat.Format((TimeSpan)value, Format, Culture);
        }
        #endregion

        #region IPropertyManagerContainer Members


        /// <summary>
        /// Both stay null until first read, when GetAggregationMethod and the GroupMembership
        /// getter fill in defaults, or until Load or a setter assigns them.
        /// </summary>
        private DataField.IAggregationMethod<System.Nullable<System.TimeSpan>> m_aggregationMethod;
        private DataField.IGroupMembership<System.Nullable<System.TimeSpan>> m_groupMembership;

        /// <summary>
        /// Registers the group membership as the only nested container under index 1, because index
        /// 0 at the next level belongs to the base class state; the as-cast adds null when the
        /// membership is null or not an IPropertyManagerContainer.
        /// </summary>
        private SysaVo.WinForms.Internal.PropertyManager.ContainerCollection GetPropertyManagerContainers()
        {
            SysaVo.WinForms.Internal.PropertyManager.ContainerCollection containers = new SysaVo.WinForms.Internal.PropertyManager.ContainerCollection(1);
            containers.Add(m_groupMembership as SysaVo.WinForms.Internal.IPropertyManagerContainer, 1);
            return containers;
        }

        /// <summary>
        /// Writes this field's state at (level, index), then the base state at (level + 1, 0) and
        /// the group membership at (level + 1, 1); RestorePropertyManagers reads the same
        /// positions, so both must change together or restored state lands on the wrong manager.
        /// </summary>
        [CLSCompliant(false)]
        protected override void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
        {
            Properties.SaveState(savedPropertyManagers, level, index);
            base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
            GetPropertyManagerContainers().ResolveNestedProperties(ref Properties, savedPropertyManagers, level + 1, 1, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
        }

        /// <summary>
        /// Mirrors ResolveNestedProperties: same levels and indexes, same order.
        /// </summary>
        [CLSCompliant(false)]
        protected override void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
        {
            Properties.RestoreFromState(savedPropertyManagers, level, index);
            base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
            GetPropertyManagerContainers().RestorePropertyManagers(ref Properties, savedPropertyManagers, level + 1, 1, reverseOperations);
        }
        /// <summary>
        /// Clears dirty flags on the base first, then on the nested group membership through the
        /// container collection.
        /// </summary>
        protected override void ResetDirty()
        {
            base.ResetDirty();
            GetPropertyManagerContainers().ResetDirty(ref Properties);
        }
        /// <summary>
        /// Marks set values dirty on the base, then on the nested group membership.
        /// </summary>
        protected override void MakeSetDirty()
        {
            base.MakeSetDirty();
            GetPropertyManagerContainers().MakeSetDirty(ref Properties);
    }
        [CLSCompliant(false)]
        protected override void Save(IPersistWriter writer)
        {
            // Base settings are written first, and Load also calls base.Load first, so both sides
            // walk the data in the same sequence.
            base.Save(writer);

            bool mustPersist = false;
            if (!mustPersist)
            {
                // Properties writes its own record before the values; each value then goes out
                // only when ShouldSerialize selects its slot, and the precision is written as the
                // enum's numeric value together with its type.
                Properties.Save(writer);
                PersistableStyle localStyle = writer.Style;
                if (Properties.ShouldSerialize(writer, PropertyIndex.AggregationMethod))
                {
                    writer.WriteObject("AggregationMethod", m_aggregationMethod, null);
                }
                if (Properties.ShouldSerialize(writer, PropertyIndex.GroupMembership))
                {
                    writer.WriteObject("GroupMembership", m_groupMembership, null);
                }
                if (Properties.ShouldSerialize(writer, PropertyIndex.Precision))
                {
                    writer.WriteEnum("Precision", (ulong)m_precision, typeof(TimeSpanPrecision));
                }
            }
        }

        [CLSCompliant(false)]
        protected override void Load(IPersistReader reader)
        {
            // Base settings are read first, matching the order in Save.
            base.Load(reader);

            bool mustPersist = false;
            if (!mustPersist)
            {
                Properties.Load(reader);
                PersistableStyle localStyle = reader.Style;
                // When the reader's style lacks KeepOldValues, a setting that was not read is
                // reset to its default; with KeepOldValues the current value survives.
                bool isSerialized = ((reader.Style & PersistableStyle.KeepOldValues) == 0);
                bool readOperationSucceeded = false;
                if (Properties.ShouldSerialize(reader, PropertyIndex.AggregationMethod))
                {
                    // A successful read is stored through Properties.Set so the slot is marked; a
                    // failed read leaves m_aggregationMethod untouched until the reset check
                    // below.
                    DataField.IAggregationMethod<System.Nullable<System.TimeSpan>> temp = (DataField.IAggregationMethod<System.Nullable<System.TimeSpan>>) reader.ReadObject("AggregationMethod", m_aggregationMethod, null, out readOperationSucceeded);
                    if (readOperationSucceeded)
                    {
                        m_aggregationMethod = Properties.Set(temp, PropertyIndex.AggregationMethod);
                    }
                }
                if (isSerialized && !readOperationSucceeded)
                {
                    ResetAggregationMethod();
                }
		// Cleared before each setting so a success on the previous one cannot suppress the next
		// reset; if AggregationMethod was read but GroupMembership was not, GroupMembership is
		// still reset.
		readOperationSucceeded = false;
                if (Properties.ShouldSerialize(reader, PropertyIndex.GroupMembership))
                {
                    DataField.IGroupMembership<System.Nullable<System.TimeSpan>> temp = (DataField.IGroupMembership<System.Nullable<System.TimeSpan>>) reader.ReadObject("GroupMembership", m_groupMembership, null, out readOperationSucceeded);
                    if (readOperationSucceeded)
                    {
                        m_groupMembership = Properties.Set(temp, PropertyIndex.GroupMembership);
                    }
                }
                if (isSerialized && !readOperationSucceeded)
                {
                    ResetGroupMembership();
                }
		readOperationSucceeded = false;
                if (Properties.ShouldSerialize(reader, PropertyIndex.Precision))
                {
                    // ReadEnum returns the stored number, which is cast back to TimeSpanPrecision.
                    TimeSpanPrecision temp = (TimeSpanPrecision)reader.ReadEnum("Precision", typeof(TimeSpanPrecision), out readOperationSucceeded);
                    if (readOperationSucceeded)
                    {
                        m_precision = Properties.Set(temp, PropertyIndex.Precision);
                }
                }
                if (isSerialized && !readOperationSucceeded)
                {
                    ResetPrecision();
            }
            }
            // Runs after every setting is read, since only then is the final group membership
            // known.
            AfterLoad(reader);
        }
        /// <summary>
        /// The ShouldSerialize and Reset methods follow the System.ComponentModel naming pattern
        /// that designers and serializers find by reflection, so their names must keep matching the
        /// property names.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private bool ShouldSerializeAggregationMethod()
        {
            return Properties.IsSet(PropertyIndex.AggregationMethod);
        }


        [HiddenAPI]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetAggregationMethod()
        {
            // Null is the default, so after a reset GetAggregationMethod falls back to Min again.
            m_aggregationMethod = Properties.Reset<DataField.IAggregationMethod<System.Nullable<System.TimeSpan>>>(PropertyIndex.AggregationMethod, null);
        }
        [Obfuscation(Exclude = true)]
        private bool ShouldSerializeGroupMembership()
        {
            return Properties.IsSet(PropertyIndex.GroupMembership);
        }


        [HiddenAPI]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetGroupMembership()
        {
            // With null stored, the next GroupMembership read creates a fresh equal-value
            // grouping.
            m_groupMembership = Properties.Reset<DataField.IGroupMembership<System.Nullable<System.TimeSpan>>>(PropertyIndex.GroupMembership, null);
        }
        [Obfuscation(Exclude = true)]
        private bool ShouldSerializePrecision()
        {
            return Properties.IsSet(PropertyIndex.Precision);
        }


        [HiddenAPI]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetPrecision()
        {
            // Millisecond is stored as the default value, but DefaultFormat decides by IsSet, not
            // by this stored value.
            m_precision = Properties.Reset(PropertyIndex.Precision, TimeSpanPrecision.Millisecond);
        }

        #endregion

        #region Aggregation

        /// <summary>
        /// Picks Min lazily; this assignment bypasses Properties.Set, so the AggregationMethod slot
        /// is not marked by it.
        /// </summary>
        private DataField.IAggregationMethod<System.Nullable<System.TimeSpan>> GetAggregationMethod()
        {
            if (m_aggregationMethod == null)
            {
                m_aggregationMethod = AggregationMethods.Min;
            }
            return m_aggregationMethod;
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public override IAggregationMethod AggregationMethod
        {
            get { return GetAggregationMethod(); }
            // The cast accepts only an IAggregationMethod<TimeSpan?>; other implementations throw
            // InvalidCastException. The list keeps one entry per DisplayName: with [Max, Min,
            // First, Last], a new Min replaces index 1 and the count stays 4, while a method with
            // a new name is appended. Either way cached data is invalidated.
            set
            {
                m_aggregationMethod = Properties.Set((DataField.IAggregationMethod<System.Nullable<System.TimeSpan>>)value, PropertyIndex.AggregationMethod);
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
                AggregationMethodList.Add(m_aggregationMethod);
                InvalidateData();
            }
        }


        /// <summary>
        /// Each getter returns a new instance, so no two callers share one.
        /// </summary>
        public static class AggregationMethods
        {
            public static IAggregationMethod<TimeSpan?> Max
            {
                get { return new MaxAggregation(); }
            }

            public static IAggregationMethod<TimeSpan?> Min
            {
                get { return new MinAggregation(); }
            }

            public static IAggregationMethod<TimeSpan?> First
            {
                get { return new FirstAggregation<TimeSpan?>(); }
            }

            public static IAggregationMethod<TimeSpan?> Last
            {
                get { return new LastAggregation<TimeSpan?>(); }
            }
        }

        /// <summary>
        /// Folds values one at a time with lastResult as the running maximum, skipping nulls. For
        /// 00:05, null, 00:09 the running results are 00:05, 00:05, 00:09; an all-null input yields
        /// null. The result depends only on the two values, not on index or last.
        /// </summary>
        private class MaxAggregation : IAggregationMethod<TimeSpan?>
        {
            #region IAggregationMethod<TimeSpan?> Members

            public string DisplayName
            {
                // Comes from resources; the AggregationMethod setter matches list entries by this
                // name.
                get { return Resources.MaxAggregationMethodName; }
            }

            public string Key
            {
                // A fixed string, unlike the localized DisplayName.
                get { return "Max"; }
            }

            public NumericConverter GetCustomConverter(Type type)
            {
                // Null means this method has no custom numeric converter.
                return null;
            }

            public TimeSpan? Aggregate(TimeSpan? current, TimeSpan? lastResult, int index, bool last)
            {
                if (!lastResult.HasValue)
                    return current;
                if (!current.HasValue)
                    return lastResult;
                return current > lastResult ? current : lastResult;
            }

            #endregion
        }

        /// <summary>
        /// Same folding as MaxAggregation with the comparison reversed: 00:05, null, 00:09 gives
        /// 00:05, 00:05, 00:05.
        /// </summary>
        private class MinAggregation : IAggregationMethod<TimeSpan?>
        {
            #region IAggregationMethod<TimeSpan?> Members

            public string DisplayName
            {
                get { return Resources.MinAggregationMethodName; }
            }

            public string Key
            {
                get { return "Min"; }
            }

            public NumericConverter GetCustomConverter(Type type)
            {
                return null;
            }

            public TimeSpan? Aggregate(TimeSpan? current, TimeSpan? lastResult, int index, bool last)
            {
                if (!lastResult.HasValue)
                    return current;
                if (!current.HasValue)
                    return lastResult;
                return current < lastResult ? current : lastResult;
            }

            #endregion
        }

        /// <summary>
        /// The methods offered to the user; Max is listed first here although GetAggregationMethod
        /// defaults to Min.
        /// </summary>
        protected override IAggregationMethod[] DefaultAggregationMethodList
        {
            get
            {
                return new IAggregationMethod[]{
                    AggregationMethods.Max,
                    AggregationMethods.Min,
                    AggregationMethods.First,
                    AggregationMethods.Last,
                };
            }
        }

        /// <summary>
        /// Values that are not TimeSpan become null through ConvertToTimeSpan, and the Max and Min
        /// methods skip them.
        /// </summary>
        protected internal override object AggregateGroup(IDataGroup group)
        {
            return Aggregate<TimeSpan?>(group, GetAggregationMethod(), ConvertToTimeSpan);
        }
        #endregion

        #region Groups

        /// <summary>
        /// Each getter returns a new grouping, since a grouping is initialized with its owner field
        /// and holds its own settings.
        /// </summary>
        public static class GroupMemberships
        {
            public static EqualValueGrouping<TimeSpan?> EqualValue
            {
                get
                {
                    return new EqualValueGrouping<TimeSpan?> {Name = Resources.TimeSpanEqualValueGrouping};
                }
            }

            public static FixedSizeIntervalGrouping FixedSizeInterval
            {
                get
                {
                    // Default bucket size of one second, which is 10,000,000 ticks in the numeric
                    // form the grouping computes with.
                    return new FixedSizeIntervalGrouping {Size = new TimeSpan(0, 0, 1), Name = Resources.FixedSizeIntervalGrouping};
                }
            }

            public static VariableSizeIntervalGrouping VariableSizeInterval
            {
                get
                {
                    return new VariableSizeIntervalGrouping {Name = Resources.VariableSizeIntervalGrouping};
                }
            }

            public static ConstantGrouping<TimeSpan?> Constant
            {
                get
                {
                    return new ConstantGrouping<TimeSpan?> {Name = Resources.ConstantIntervalGrouping};
                }
            }
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override IGroupMembership GroupMembership
        {
           // Lazily creates and initializes an equal-value grouping; like the aggregation default,
           // it is not stored through Properties.Set, so the slot stays unmarked.
           get
            {
                if (m_groupMembership == null)
                {
                    m_groupMembership = GroupMemberships.EqualValue;
                    m_groupMembership.Initialize(ConvertToTimeSpan,this);
                }
                return m_groupMembership;
            }
            // The cast requires an IGroupMembership<TimeSpan?>. The grouping is initialized with
            // the converter and this field before use, then appended to GroupMembershipList
            // without a name check, so each assignment adds an entry, unlike the AggregationMethod
            // setter.
            set
            {
                m_groupMembership = Properties.Set((DataField.IGroupMembership<System.Nullable<System.TimeSpan>>)value, PropertyIndex.GroupMembership);
                m_groupMembership.Initialize(ConvertToTimeSpan,this);
                GroupMembershipList.Add(m_groupMembership);
                InvalidateData();
            }
        }

        /// <summary>
        /// The groupings offered, in order: constant, equal value, fixed interval, variable
        /// interval.
        /// </summary>
        protected override IGroupMembership[] DefaultGroupMembershipList
        {
            get
            {
                return new IGroupMembership[]{
                    GroupMemberships.Constant,
                    GroupMemberships.EqualValue,
                    GroupMemberships.FixedSizeInterval,
                    GroupMemberships.VariableSizeInterval,
                };
            }
        }

        /// <summary>
        /// Fixed-width interval grouping over TimeSpan whose interval arithmetic runs on tick
        /// counts held in doubles; its one-slot PropertyManager for DisplayFormat joins the nested
        /// state save and restore.
        /// </summary>
        public class FixedSizeIntervalGrouping : FixedSizeIntervalGrouping<TimeSpan, TimeSpan>, IPropertyManagerContainer
        {
          	#region Constants

	/// <summary>
	/// Slot 0 must stay aligned with "DisplayFormat" in PropertyNames.
	/// </summary>
	private static class PropertyIndex
	{
		public const int DisplayFormat = 0;
	}
        private SysaVo.WinForms.Internal.PropertyManager Properties = new SysaVo.WinForms.Internal.PropertyManager(PropertyNames, new int[] { });


 private static readonly string[] PropertyNames =
                                         new string[] {
  "DisplayFormat", 
                                        };
	#endregion
           private string m_displayFormat;

    /// <summary>
    /// Returns null: this grouping has no nested containers, so its nested-state methods use
    /// Properties directly.
    /// </summary>
    private SysaVo.WinForms.Internal.PropertyManager.ContainerCollection GetPropertyManagerContainers()
        {
            SysaVo.WinForms.Internal.PropertyManager.ContainerCollection containers = null;

            return containers;
        }

        /// <summary>
        /// Saves its own state at (level, index) and the base state at (level + 1, 0), then ORs
        /// this manager's flags into the base results, so a set DisplayFormat alone marks the
        /// grouping as set.
        /// </summary>
        [CLSCompliant(false)]
        protected override void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
        {
            Properties.SaveState(savedPropertyManagers, level, index);
            base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
            isAnyPropertySet = isAnyPropertySet | Properties.IsAnySet;
            isAnyPropertyDirty = isAnyPropertyDirty | Properties.IsAnyDirty;
        }

        /// <summary>
        /// Reads back the same positions ResolveNestedProperties wrote.
        /// </summary>
        [CLSCompliant(false)]
        protected override void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
        {
            Properties.RestoreFromState(savedPropertyManagers, level, index);
            base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
        }
        protected override void ResetDirty()
        {
            base.ResetDirty();
            Properties.ResetDirty();
        }
        protected override void MakeSetDirty()
        {
            base.MakeSetDirty();
            Properties.MakeSetDirty();
    }
        /// <summary>
        /// Base first, then the Properties record, then m_displayFormat as stored, only when its
        /// slot is selected.
        /// </summary>
        [CLSCompliant(false)]
        protected override void Save(IPersistWriter writer)
        {
            base.Save(writer);

            bool mustPersist = false;
            if (!mustPersist)
            {
                Properties.Save(writer);
                PersistableStyle localStyle = writer.Style;
                if (Properties.ShouldSerialize(writer, PropertyIndex.DisplayFormat))
                {
                    writer.Write("DisplayFormat", m_displayFormat);
                }
            }
        }

        /// <summary>
        /// Same read pattern as the field's Load: a DisplayFormat that was not read is reset to
        /// null unless the reader keeps old values.
        /// </summary>
        [CLSCompliant(false)]
        protected override void Load(IPersistReader reader)
        {
            base.Load(reader);

            bool mustPersist = false;
            if (!mustPersist)
            {
                Properties.Load(reader);
                PersistableStyle localStyle = reader.Style;
                bool isSerialized = ((reader.Style & PersistableStyle.KeepOldValues) == 0);
                bool readOperationSucceeded = false;
                if (Properties.ShouldSerialize(reader, PropertyIndex.DisplayFormat))
                {
                    string temp = (string) null;
                    // Read returns whether the value was found and fills temp through the ref
                    // parameter.
                    readOperationSucceeded = reader.Read("DisplayFormat", ref temp);
                    if (readOperationSucceeded)
                    {
                        m_displayFormat = Properties.Set(temp, PropertyIndex.DisplayFormat);
                    }
                }
                if (isSerialized && !readOperationSucceeded)
                {
                    ResetDisplayFormat();
                }
            }
        }
        [Obfuscation(Exclude = true)]
        private bool ShouldSerializeDisplayFormat()
        {
            return Properties.IsSet(PropertyIndex.DisplayFormat);
        }


        [HiddenAPI]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetDisplayFormat()
        {
            // A null default makes the DisplayFormat getter fall back to the owning field's Format
            // on its next read.
            m_displayFormat = Properties.Reset<string>(PropertyIndex.DisplayFormat, null);
        }



            /// <summary>
            /// Together with MaxValue, lets the grouping span the whole TimeSpan range.
            /// </summary>
            protected sealed override TimeSpan MinValue
            {
                get { return TimeSpan.MinValue; }
            }

            protected sealed override TimeSpan MaxValue
            {
                get { return TimeSpan.MaxValue; }
            }

            /// <summary>
            /// Null or empty falls back to the owning field's Format and caches it in
            /// m_displayFormat without Properties.Set, so the slot stays unmarked and later changes
            /// to the field's Format are not seen until ResetDisplayFormat clears the cache.
            /// </summary>
            public string DisplayFormat
            {
                get
                {
                    if (string.IsNullOrEmpty(m_displayFormat))
                    {
                        m_displayFormat = DataField.Format;
                    }
                    return m_displayFormat;
                }
                set 
                {
                    m_displayFormat = Properties.Set(value, PropertyIndex.DisplayFormat);
                }
            }

            /// <summary>
            /// The origin becomes a constant numeric leaf holding its tick count; an origin of
            /// 00:01:00 gives 600,000,000.
            /// </summary>
            protected override IOperand<double> OriginNumericOperandProtected
            {
                get
                {
                    return new NumericLeaf {Value = (double)Origin.Ticks};
                }
            }

            protected override IOperand<double> SizeNumeric
            {
                get
                {
                    return new NumericLeaf {Value = (double)Size.Ticks};
                }
            }

            /// <summary>
            /// One tick is 100 ns, so one second is 10,000,000; a double holds every tick count
            /// exactly only up to 2^53, about 28.5 years, and beyond that neighbouring tick counts
            /// share a value.
            /// </summary>
            protected override double ToNumeric(TimeSpan value)
            {
                return value.Ticks;
            }

            protected override double ToNumericSize(TimeSpan value)
            {
                return value.Ticks;
            }

            /// <summary>
            /// The cast truncates toward zero, so 15,000,000.9 becomes 15,000,000 ticks, that is
            /// 1.5 seconds.
            /// </summary>
            protected override TimeSpan FromNumeric(double value)
            {
                return new TimeSpan((long)value);
            }

            /// <summary>
            /// Builds a conditional expression: a null TimeSpan operand maps to a null numeric
            /// value and any other to its ticks, so missing values stay missing instead of becoming
            /// zero.
            /// </summary>
            protected override IOperand<double> TOperandToNumeric(IOperand<TimeSpan> operand)
            {
                return new NumericCondition
                {
                    TestCondition = new TimeSpanIsNull { Operand = operand },
                    TrueExpression = new NumericLeaf { Value = null },
                    FalseExpression = new TimeSpanTicks { Operand = operand }
                };
            }

            /// <summary>
            /// The control receives this grouping instance, so its edits change this grouping.
            /// </summary>
            protected override System.Windows.Forms.Control GetInputControlsInternal()
            {
                return new TimeSpanFixedSizeIntervalGroupMembershipUserControl
                           {
                               GroupMembership = this
                           };
            }
        }



        /// <summary>
        /// Variable-width counterpart of FixedSizeIntervalGrouping, with the same DisplayFormat
        /// handling and tick-based conversion.
        /// </summary>
        public class VariableSizeIntervalGrouping : VariableSizeIntervalGrouping<TimeSpan, TimeSpan>, IPropertyManagerContainer
        {
  	#region Constants

	private static class PropertyIndex
	{
		public const int DisplayFormat = 0;
	}
        private SysaVo.WinForms.Internal.PropertyManager Properties = new SysaVo.WinForms.Internal.PropertyManager(PropertyNames, new int[] { });


 private static readonly string[] PropertyNames =
                                         new string[] {
  "DisplayFormat", 
                                        };
	#endregion
            private string m_displayFormat;

          private SysaVo.WinForms.Internal.PropertyManager.ContainerCollection GetPropertyManagerContainers()
           {
            SysaVo.WinForms.Internal.PropertyManager.ContainerCollection containers = null;

            return containers;
        }

        /// <summary>
        /// Same layout as the fixed grouping: own state at (level, index), base at (level + 1, 0),
        /// this manager's flags ORed in.
        /// </summary>
        [CLSCompliant(false)]
        protected override void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
        {
            Properties.SaveState(savedPropertyManagers, level, index);
            base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
            isAnyPropertySet = isAnyPropertySet | Properties.IsAnySet;
            isAnyPropertyDirty = isAnyPropertyDirty | Properties.IsAnyDirty;
        }

        [CLSCompliant(false)]
        protected override void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
        {
            Properties.RestoreFromState(savedPropertyManagers, level, index);
            base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
        }
        protected override void ResetDirty()
        {
            base.ResetDirty();
            Properties.ResetDirty();
        }
        protected override void MakeSetDirty()
        {
            base.MakeSetDirty();
            Properties.MakeSetDirty();
    }
        [CLSCompliant(false)]
        protected override void Save(IPersistWriter writer)
        {
            base.Save(writer);

            bool mustPersist = false;
            if (!mustPersist)
            {
                Properties.Save(writer);
                PersistableStyle localStyle = writer.Style;
                if (Properties.ShouldSerialize(writer, PropertyIndex.DisplayFormat))
                {
                    writer.Write("DisplayFormat", m_displayFormat);
                }
            }
        }

        /// <summary>
        /// A DisplayFormat that was not read is reset unless the reader keeps old values.
        /// </summary>
        [CLSCompliant(false)]
        protected override void Load(IPersistReader reader)
        {
            base.Load(reader);

            bool mustPersist = false;
            if (!mustPersist)
            {
                Properties.Load(reader);
                PersistableStyle localStyle = reader.Style;
                bool isSerialized = ((reader.Style & PersistableStyle.KeepOldValues) == 0);
                bool readOperationSucceeded = false;
                if (Properties.ShouldSerialize(reader, PropertyIndex.DisplayFormat))
                {
                    string temp = (string) null;
                    readOperationSucceeded = reader.Read("DisplayFormat", ref temp);
                    if (readOperationSucceeded)
                    {
                        m_displayFormat = Properties.Set(temp, PropertyIndex.DisplayFormat);
                    }
                }
                if (isSerialized && !readOperationSucceeded)
                {
                    ResetDisplayFormat();
                }
            }
        }
        [Obfuscation(Exclude = true)]
        private bool ShouldSerializeDisplayFormat()
        {
            return Properties.IsSet(PropertyIndex.DisplayFormat);
        }


        [HiddenAPI]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetDisplayFormat()
        {
            m_displayFormat = Properties.Reset<string>(PropertyIndex.DisplayFormat, null);
        }



           /// <summary>
           /// Falls back to the owning field's Format when empty and caches it without marking the
           /// slot, as in the fixed grouping.
           /// </summary>
           public string DisplayFormat
           {
                get
                {
                    if (string.IsNullOrEmpty(m_displayFormat))
                    {
                       m_displayFormat = DataField.Format;
                    }
                    return m_displayFormat;
                }
                set 
                {
                    m_displayFormat = Properties.Set(value, PropertyIndex.DisplayFormat);
                }
           }

            protected override IOperand<double> OriginNumericOperandProtected
            {
                // Origin is cast to TimeSpanLeaf, so an origin operand of any other kind throws
                // InvalidCastException; the leaf is then wrapped in a TimeSpanTicks operand.
                get { return new TimeSpanTicks((TimeSpanLeaf)Origin); }
            }
            protected override double ToNumeric(TimeSpan value)
            {
                return value.Ticks;
            }

            internal override double ToNumericSize(TimeSpan value)
            {
                return value.Ticks;
            }

            protected override TimeSpan FromNumeric(double value)
            {
                return new TimeSpan((long)value);
            }

            /// <summary>
            /// Unlike the fixed grouping, the operand is wrapped in TimeSpanTicks directly, with no
            /// null test around it.
            /// </summary>
            protected override IOperand<double> TOperandToNumeric(IOperand<TimeSpan> operand)
            {
                return new TimeSpanTicks(operand);
            }

            protected override TimeSpan MinValue
            {
                get { return TimeSpan.MinValue; }
            }

            protected override TimeSpan MaxValue
            {
                get { return TimeSpan.MaxValue; }
            }

            /// <summary>
            /// As in the fixed grouping, the control receives this instance and edits it.
            /// </summary>
            protected override System.Windows.Forms.Control GetInputControlsInternal()
            {
                return new TimeSpanVariableSizeIntervalGroupMembershipUserControl
                           {
                               GroupMembership = this
                           };
            }
         }
        #endregion
    }
}
