/*
 * Defines a numeric field whose value for every row is the constant 1, so that summing it over a
 * group yields that group's row count. The constructor fixes the type to int and passes null to
 * the descriptor setter, which replaces null with a constant descriptor. AggregateGroup returns
 * the group's Count directly while such a descriptor is in first place, and otherwise defers to
 * the base aggregation. Aggregation is fixed to Sum, and the field is neither groupable nor
 * pivotable.
 */
using System;
using System.ComponentModel;
using SysaVo.WinForms.Data.Internal;

namespace SysaVo.WinForms.Data
{
    /// <remarks>
    /// <p>A "count" data field does not have it's sampling,
    /// aggregation, or values, and other properties set.
    /// It provides an aggregation by default. It is
    /// commonly used for frequency distribuations.</p>
    /// </remarks>
    public sealed class CountDataField : NumericDataField
    {
        public CountDataField()
        {
            Type = typeof(int);
            // Null is not stored as is: the overridden setter turns it into a single constant
            // descriptor named "_Count" that yields 1.
            PropertyDescriptors = null;
            this.DisplayName = Resources.CountDisplayName;
        }

        public override DataField.IAggregationMethod AggregationMethod
        {
            get { return AggregationMethods.Sum; }
            // Any assignment throws, even of Sum itself, so the aggregation cannot be changed.
            set { throw new ArgumentException(
                  "CountDataField is always SUM"); }
        }

        protected override DataField.IAggregationMethod[] DefaultAggregationMethodList
        {
            get { return new IAggregationMethod[] {}; }
        }

        protected override bool IsGroupableType
        {
            get { return false; }
        }

        protected override bool IsPivotableType
        {
            get { return false; }
        }

        protected internal override object AggregateGroup(
            IDataGroup group)
        {
            // Only the first descriptor decides. A constant or data-group item descriptor means
            // each row counts once, so the group size is returned without reading any rows.
            PropertyDescriptor pd = this.PropertyDescriptors[0];
            if (pd is ConstantPropertyDescriptor ||
                pd is AnalysisDataTransformer.DataGroupItemDescriptor)
                return group.Count;
            else
                return base.AggregateGroup(group);
        }

        protected internal override PropertyDescriptor[] PropertyDescriptors
        {
            get
            {
                return base.PropertyDescriptors;
            }
            set
            {
                // Null produces the constant descriptor, so a field whose data path could not be
                // resolved still counts rows.
                if (value == null)
                    base.PropertyDescriptors = new PropertyDescriptor[]
                        { new ConstantPropertyDescriptor(
                            "_Count", this.Type, 1) };
                else
                    base.PropertyDescriptors = value;
            }
        }

        public class ConstantPropertyDescriptor : TypedPropertyDescriptor
        {
            private object m_value;

            public ConstantPropertyDescriptor(string name,
                                              Type type, object value)
                : base(name, type)
            {
                m_value = value;
            }

            public override object GetValue(object component)
            {
                return m_value;
            }
        }
    }
}
