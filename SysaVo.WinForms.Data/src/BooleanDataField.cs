/*
 * Describes a Boolean data column for a WinForms data layer. It reads raw row values as nullable
 * bools (null or DBNull become null) and builds Boolean filter leaves. It owns two persisted
 * settings, the aggregation method and the group membership, each tracked by a PropertyManager
 * slot. Both settings fall back to defaults on first read. Load and undo-state restore must read
 * back in the same order that Save and ResolveNestedProperties write, and the group membership
 * must be re-initialized with the converter after loading.
 */
using System;
using System.ComponentModel;
using System.Reflection;

using SysaVo.WinForms.Data.Expressions;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;
using DBNull=System.DBNull;
using TypeCode=System.TypeCode;

namespace SysaVo.WinForms.Data
{
	#region KB920800\BooleanDataField.cs : BooleanDataField
	public sealed class BooleanDataField : DataField, IPropertyManagerContainer
	{
		/// <summary>
		/// Boolean filters offer only the equality editor.
		/// </summary>
		protected override IFilteringConditionEditorFactory[] GetDefaultConditionEditorList() { return new IFilteringConditionEditorFactory[]{EditorFactories.Equal}; }

		/// <summary>
		/// Slots are addressed by the PropertyIndex constants, so their values must match the order
		/// of names in PropertyNames.
		/// </summary>
		private PropertyManager Properties = new PropertyManager(PropertyNames);
		private static readonly string[] PropertyNames = { "AggregationMethod", "GroupMembership" };
		private static class PropertyIndex {
			public const int AggregationMethod = 0;
			public const int GroupMembership = 1;
		}

		/// <summary>
		/// Null means the setting is not chosen yet. The getters fill in a default lazily.
		/// </summary>
		private IAggregationMethod<System.Nullable<bool>> m_aggregationMethod;
		private IGroupMembership<System.Nullable<bool>> m_groupMembership;

		/// <summary>
		/// Each factory property returns a new instance on every access, so callers never share one
		/// object.
		/// </summary>
		public static class EditorFactories {
			public static ConditionEditorBase Equal { get { return new BooleanEqualEditor(); } }
		}
		public static class AggregationMethods {
			public static IAggregationMethod<System.Nullable<bool>> Min { get { return new MinAggregation(); } }
			public static IAggregationMethod<System.Nullable<bool>> Max { get { return new MaxAggregation(); } }
			public static IAggregationMethod<System.Nullable<bool>> First { get { return new FirstAggregation<System.Nullable<bool>>(); } }
			public static IAggregationMethod<System.Nullable<bool>> Last { get { return new LastAggregation<System.Nullable<bool>>(); } }
		}
		public static class GroupMemberships {
			public static EqualValueGrouping<System.Nullable<bool>> EqualValue { get { return new EqualValueGrouping<System.Nullable<bool>>{Name=Resources.NumericEqualValueGrouping}; } }
			public static ConstantGrouping<System.Nullable<bool>> Constant { get { return new ConstantGrouping<System.Nullable<bool>>{Name=Resources.ConstantIntervalGrouping}; } }
		}

		public BooleanDataField() {
			Type = typeof(bool);
		}

		protected internal override PropertyDescriptor[] PropertyDescriptors {
			get {
				return base.PropertyDescriptors;
			}
			// Restores the Type held before the base setter ran, so the field keeps its Boolean
			// type even if the base changes Type from the descriptors.
			set {
				Type oldType = Type;
				base.PropertyDescriptors = value;
				Type = oldType;
			}
		}

		/// <summary>
		/// Wraps a constant in a Boolean leaf. Convert.ChangeType maps 1 to true, 0 to false and
		/// "True" to true. A value such as "yes" fails, and that failure is rethrown as an
		/// ArgumentException with the original as inner exception.
		/// </summary>
		protected internal override ILeafOperand CreateLeafOperand( object value ) {
			if( value == null )
				throw new ArgumentException( "value cannot be null", "value" );
			
			BooleanLeaf leaf = new BooleanLeaf();
			try {
				leaf.Value = (bool)Convert.ChangeType( value, typeof(bool) );
			}
			catch( Exception exception ) {
				throw new ArgumentException( string.Format( "value='{0}' cannot be converted to Boolean", value ), "value", exception );
			}
			return leaf;
		}

		/// <summary>
		/// Binds the leaf to this field instead of to a constant, so the leaf reads the row value
		/// through the field.
		/// </summary>
		protected internal override ILeafOperand CreateLeafOperand() {
			return new BooleanLeaf { Value = this };
		}

		#region [static] SupportsDataType(Type type)
		public static bool SupportsDataType(Type type) {
			// Returns true only for types whose underlying type code is Boolean.
			TypeCode typeCode = Type.GetTypeCode( GetUnderlyingType( type ) );
			switch(typeCode) {
				case TypeCode.Boolean:

				return true;
			}
			return false;
		}
		#endregion

		/// <summary>
		/// Group membership read from a stream has no converter or owner yet, so both are attached
		/// here before the object is used.
		/// </summary>
		private void AfterLoad(IPersistReader reader) {
			if(m_groupMembership != null) {
				m_groupMembership.Initialize(ConvertToBoolean, this);
			}
		}

		#region IPropertyManagerContainer Members
		/// <summary>
		/// For example, DBNull gives null, 0 gives false and "True" gives true. A value
		/// Convert.ToBoolean cannot handle throws.
		/// </summary>
		private static System.Nullable<bool> ConvertToBoolean(object value) {
			if( value == null || value == DBNull.Value )
				return null;
			return Convert.ToBoolean( value );
		}

		protected override bool DefaultIsMeasure { get { return false; } }

		public override object GetValue( object item ) {
			return ConvertToBoolean( base.GetValue(item) );
		}

		/// <summary>
		/// Only the group membership is registered as a nested container, at its own property
		/// index.
		/// </summary>
		private PropertyManager.ContainerCollection GetPropertyManagerContainers() {
			PropertyManager.ContainerCollection containers = new PropertyManager.ContainerCollection(1);
			containers.Add(m_groupMembership as IPropertyManagerContainer, PropertyIndex.GroupMembership);
			return containers;
		}

		/// <summary>
		/// Writes this manager's state at (level, index), then the base's state at level+1 index 0,
		/// then nested containers at level+1 from index 1. RestorePropertyManagers must mirror
		/// exactly these positions.
		/// </summary>
		[CLSCompliant(false)]
		protected override void ResolveNestedProperties( System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty ) {
			Properties.SaveState( savedPropertyManagers, level, index );
			base.ResolveNestedProperties( savedPropertyManagers, level+1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty );
			GetPropertyManagerContainers().ResolveNestedProperties( ref Properties, savedPropertyManagers, level+1, 1, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty );
		}

		[CLSCompliant(false)]
		protected override void RestorePropertyManagers( System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations ) {
			Properties.RestoreFromState( savedPropertyManagers, level, index );
			base.RestorePropertyManagers( savedPropertyManagers, level+1, 0, reverseOperations );
			GetPropertyManagerContainers().RestorePropertyManagers( ref Properties, savedPropertyManagers, level+1, 1, reverseOperations );
		}

		/// <summary>
		/// Dirty flags are cleared or raised on the base and on the nested group membership
		/// together.
		/// </summary>
		protected override void ResetDirty() {
			base.ResetDirty();
			GetPropertyManagerContainers().ResetDirty( ref Properties );
		}
		protected override void MakeSetDirty() {
			base.MakeSetDirty();
			GetPropertyManagerContainers().MakeSetDirty( ref Properties );
		}
		#endregion

	#region IPersistable Members

		[CLSCompliant(false)]
		protected override void Save( IPersistWriter writer ) {
			// The base writes first, then the property manager, then each set property. Load reads
			// back in this same sequence.
			base.Save( writer );

			const bool CLR10BUG_CompilerOptimization = false;
			if( CLR10BUG_CompilerOptimization && writer.UsingBinaryFormatter ) return;
			Properties.Save( writer );

			PersistableStyle style = writer.Style;
			// A property is written only when the manager reports it should be serialized, so
			// defaults stay out of the stream.
			if(Properties.ShouldSerialize( writer, PropertyIndex.AggregationMethod ))
				writer.WriteObject( "AggregationMethod", m_aggregationMethod, null );
			if(Properties.ShouldSerialize( writer, PropertyIndex.GroupMembership ))
				writer.WriteObject( "GroupMembership", m_groupMembership, null );
		}

		[CLSCompliant(false)]
		protected override void Load( IPersistReader reader ) {
			base.Load( reader );

			const bool CLR10BUG_CompilerOptimization = false;
			if( CLR10BUG_CompilerOptimization && reader.UsingBinaryFormatter ) return;
			Properties.Load( reader );

			PersistableStyle style = reader.Style;
			// This is true when the KeepOldValues flag is absent, despite the name.
			bool isDesignFormat = (style & PersistableStyle.KeepOldValues) == 0;

		{
			bool propertyLoaded = false;
			// A property absent from the stream leaves propertyLoaded false. In design format the
			// setting then falls back to its default; otherwise the current value is kept.
			if(Properties.ShouldSerialize( reader, PropertyIndex.AggregationMethod )) {
				IAggregationMethod<System.Nullable<bool>> aggregationMethod =
					(IAggregationMethod<System.Nullable<bool>>)reader.ReadObject( "AggregationMethod", m_aggregationMethod, null, out propertyLoaded );
				if(propertyLoaded) {
					m_aggregationMethod = Properties.Set( aggregationMethod, PropertyIndex.AggregationMethod );
				}
			}
			if( isDesignFormat && !propertyLoaded )
				ResetAggregationMethod();
		}

		{
			bool propertyLoaded = false;
			if(Properties.ShouldSerialize( reader, PropertyIndex.GroupMembership )) {
				IGroupMembership<System.Nullable<bool>> groupMembership =
					(IGroupMembership<System.Nullable<bool>>)reader.ReadObject( "GroupMembership", m_groupMembership, null, out propertyLoaded );
				if(propertyLoaded) {
					m_groupMembership = Properties.Set( groupMembership, PropertyIndex.GroupMembership );
				}
			}
			if( isDesignFormat && !propertyLoaded )
				ResetGroupMembership();
		}
			// Runs after both properties are read, so a freshly loaded group membership gets its
			// converter.
			AfterLoad( reader );
		}
		#endregion

		#region KB920800\BooleanDataField.cs : BooleanDataField.AggregationMethod
		/// <summary>
		/// Follows the designer's ShouldSerialize naming pattern for AggregationMethod, so only an
		/// explicitly set method is persisted.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude=true)]
		private bool ShouldSerializeAggregationMethod() { return Properties.IsSet( PropertyIndex.AggregationMethod ); }

		/// <summary>
		/// Clears the slot to null, so the next read falls back to Min.
		/// </summary>
		[HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetAggregationMethod() { m_aggregationMethod = Properties.Reset<IAggregationMethod<System.Nullable<bool>>>(PropertyIndex.AggregationMethod, null); }

		/// <summary>
		/// The Min default is stored directly in the field, without going through Properties.Set.
		/// </summary>
		private IAggregationMethod<System.Nullable<bool>> GetAggregationMethod() {
			if( m_aggregationMethod == null )
				m_aggregationMethod = AggregationMethods.Min;
			return m_aggregationMethod;
		}
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		public override IAggregationMethod AggregationMethod {
			get { return GetAggregationMethod(); }
			// A null value invalidates data and leaves the list alone. Otherwise a list entry with
			// the same DisplayName is replaced in place, keeping its position; if there is none,
			// the method is appended. Data is invalidated in every case.
			set {
				m_aggregationMethod = Properties.Set<IAggregationMethod<System.Nullable<bool>>>((IAggregationMethod<System.Nullable<bool>>)value, PropertyIndex.AggregationMethod );
				if( value != null && m_aggregationMethod == null )
					throw new ArgumentException(string.Format("Invalid argument type, {0} expected, but {1} found",typeof(IAggregationMethod<System.Nullable<bool>>),value.GetType()));
				if( m_aggregationMethod == null ) { InvalidateData(); return; }
				for(int i = 0; i < AggregationMethodList.Count; ++i) {
					if(m_aggregationMethod.DisplayName == AggregationMethodList[i].DisplayName) {
						AggregationMethodList.RemoveAt(i);
						AggregationMethodList.Insert(i,m_aggregationMethod);
						InvalidateData();
						return;
					}
				}
				AggregationMethodList.Add(m_aggregationMethod);
				InvalidateData();
			}
		}
		#endregion
		#region KB920800\BooleanDataField.cs : BooleanDataField.GroupMembership
		[System.Reflection.Obfuscation(Exclude=true)]
		private bool ShouldSerializeGroupMembership() { return Properties.IsSet( PropertyIndex.GroupMembership ); }

		[HiddenAPI, EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetGroupMembership() { m_groupMembership = Properties.Reset<IGroupMembership<System.Nullable<bool>>>(PropertyIndex.GroupMembership, null); }

		[TypeConverter(typeof(ExpandableObjectConverter))]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		public override IGroupMembership GroupMembership {
			// The lazy EqualValue default is initialized with the converter and owner at once,
			// because grouping needs both.
			get {
				if( m_groupMembership == null ) {
					m_groupMembership = GroupMemberships.EqualValue;
					m_groupMembership.Initialize(ConvertToBoolean,this);
				}
				return m_groupMembership;
			}
			// Same replace-or-append rule as AggregationMethod, but it matches list entries by
			// Name and initializes the new membership first.
			set {
				IGroupMembership<System.Nullable<bool>> groupMembership = Properties.Set<IGroupMembership<System.Nullable<bool>>>((IGroupMembership<System.Nullable<bool>>)value, PropertyIndex.GroupMembership );
				m_groupMembership = groupMembership;
				m_groupMembership.Initialize(ConvertToBoolean,this);
				for(int i = 0; i < GroupMembershipList.Count; ++i) {
					if(m_groupMembership.Name == GroupMembershipList[i].Name) {
						GroupMembershipList.RemoveAt(i);
						GroupMembershipList.Insert(i,m_groupMembership);
						InvalidateData();
						return;
					}
				}
				GroupMembershipList.Add(m_groupMembership);
				InvalidateData();
			}
		}
		#endregion

		/// <summary>
		/// Builds fresh instances on each call, with Min first.
		/// </summary>
		protected override IAggregationMethod[] DefaultAggregationMethodList {
			get {
				return new IAggregationMethod[]{AggregationMethods.Min,AggregationMethods.Max,AggregationMethods.First,AggregationMethods.Last};
			}
		}

		protected override IGroupMembership[] DefaultGroupMembershipList {
			get {
				return  new IGroupMembership[]{GroupMemberships.Constant,GroupMemberships.EqualValue};
			}
		}

		/// <summary>
		/// Treats false as smaller than true and skips nulls. The result is null only while every
		/// value so far is null. For example, the sequence true, null, false gives true, then true,
		/// then false, and the result stays false after that.
		/// </summary>
		private class MinAggregation: IAggregationMethod<System.Nullable<bool>> {
			public string DisplayName {
				get {
					return Resources.MinAggregationMethodName;
				}
			}
			public string Key {
				get {
					return "Min";
				}
			}
			public System.Nullable<bool> Aggregate( System.Nullable<bool> current, System.Nullable<bool> lastResult, int index, bool last ) {
				if(lastResult == null)
					return current;
				if(current == null)
					return lastResult;
				if(current.Value)
					return lastResult;
				return current;
			}
		}

		/// <summary>
		/// The mirror of Min: once a true is seen, it stays true. For example, false, true, null
		/// ends as true.
		/// </summary>
		private class MaxAggregation: IAggregationMethod<System.Nullable<bool>> {
			public string DisplayName {
				get {
					return Resources.MaxAggregationMethodName;
				}
			}
			public string Key {
				get {
					return "Max";
				}
			}
			public System.Nullable<bool> Aggregate( System.Nullable<bool> current, System.Nullable<bool> lastResult, int index, bool last ) {
				if(lastResult == null)
					return current;
				if(current == null)
					return lastResult;
				if(!current.Value)
					return lastResult;
				return current;
			}
		}

		protected internal override object AggregateGroup( IDataGroup group ) {
			// Aggregates the group with the current method, which defaults to Min, converting each
			// raw value through ConvertToBoolean.
			return Aggregate( group, GetAggregationMethod(), ConvertToBoolean );
		}
	}
	#endregion
}
