/*
 * Abstract base for operation nodes in a filter expression tree, where each operation is named by
 * a string ID. Static lookups translate between .NET types and operation IDs using the
 * OperationBuilder tables, and always append the Leaf ID to the list they return. Instance methods
 * walk Children recursively to find data fields and rebind them, skipping null children.
 * Persistence and undo-state calls arrive through explicit interface members, which forward to
 * protected virtuals that subclasses override.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Data.Expressions.Internal;
using SysaVo.WinForms.Internal;

namespace SysaVo.WinForms.Data.Expressions
{
public abstract class OperationBase: IOperand, IPropertyManagerContainer, IPersistable {
	/// <summary>
	/// The base ID is empty, so subclasses that do not override ID print as an empty string.
	/// </summary>
	public override string ToString() { return ID; }

	/// <summary>
	/// Both type lookups return this list itself when asked about IOperand, so changes a caller
	/// makes to that result alter the shared list.
	/// </summary>
	public static List<string> Operations = new List<string>() {
	"and", "or", "not", "equal", "notEqual", "lessThan", "greaterThan", "lessThanEqual",
		"greaterThanEqual", "isNull", "notNull", "contains", "startsWith", "endsWith", "addition", "subtraction", "division",
		"multiplication", "floor", "round", "sameYear", "sameMonth", "sameWeek", "sameDay", "sameDayAndDayBefore", "sameHour",
		"sameQuarter", "within1Minute", "within5Minutes", "within10Minutes", "within15Minutes", "within30Minutes",
		"within1Hour", "within12Hours", "Leaf", "dayOfMonth",
		"dayOfWeek", "weekOfMonth", "monthOfYear", "yearOfDate", "condition"
	};

	/// <summary>
	/// This base class declares no properties of its own, but its manager still saves, loads and
	/// snapshots its state, so derived classes keep one layout.
	/// </summary>
	private PropertyManager Properties = new PropertyManager(PropertyNames);
	private static readonly string[] PropertyNames = new string[] {  };

	/// <summary>
	/// These constants are the IDs compared against the Operations list and the OperationBuilder
	/// tables.
	/// </summary>
	public const string And = "and";
	public const string Or = "or";
	public const string Not = "not";

	public const string Addition = "addition";
	public const string Subtraction = "subtraction";
	public const string Division = "division";
	public const string Multiplication = "multiplication";

	public const string Equal = "equal";
	public const string NotEqual = "notEqual";
	public const string LessThan = "lessThan";
	public const string GreaterThan = "greaterThan";
	public const string LessThanEqual = "lessThanEqual";
	public const string GreaterThanEqual = "greaterThanEqual";
	public const string IsNull = "isNull";
	public const string IsNotNull = "notNull";
	public const string Contains = "contains";
	public const string StartsWith = "startsWith";
	public const string EndsWith = "endsWith";

	public const string SameYear = "sameYear";
	public const string SameMonth = "sameMonth";
	public const string SameWeek = "sameWeek";
	public const string SameDay = "sameDay";
	public const string SameDayAndDayBefore = "sameDayAndDayBefore";
	public const string SameHour = "sameHour";
	public const string SameQuarter = "sameQuarter";
	public const string Within1Minute = "within1Minute";
	public const string Within5Minutes = "within5Minutes";
	public const string Within10Minutes = "within10Minutes";
	public const string Within15Minutes = "within15Minutes";
	public const string Within30Minutes = "within30Minutes";
	public const string Within1Hour = "within1Hour";
	public const string Within12Hours = "within12Hours";

	public const string Leaf = "Leaf";

	public const string DayOfMonth = "dayOfMonth";
	public const string DayOfWeek = "dayOfWeek";
	public const string WeekOfMonth = "weekOfMonth";
	public const string MonthOfYear = "monthOfYear";
	public const string YearOfDate = "yearOfDate";

	public const string TimeOfDate = "timeOfDate";
	public const string DateOfDateTime = "dateOfDateTime";
	public const string Ticks = "ticks";

	public const string First = "first";
	public const string Condition = "condition";

	public const string Floor = "floor";
	public const string Ceiling = "ceiling";
	public const string Round = "round";
	public const string Abs = "abs";

	public IOperand Parent { get; set; }
	public abstract IOperand[] Children { get; }

	public abstract IComparable GetValue( object dataRow );
	public abstract void RemoveChild( IOperand child );
	public abstract void AddChild( IOperand child );
	public abstract void ReplaceChild( IOperand oldChild, IOperand newChild );

	public virtual string ID { get { return string.Empty; } }

	/// <summary>
	/// Searches depth-first and stops at the first child that reports the field.
	/// </summary>
	public bool ContainsDataField( DataField field ) {
		foreach( IOperand child in Children ) {
			if( child == null ) continue;
			if( child.ContainsDataField(field) )
				return true;
		}
		return false;
	}

	/// <summary>
	/// Merges the children's fields in first-seen order and drops duplicates with a linear Contains
	/// check.
	/// </summary>
	public IList<DataField> GetDataFields() {
		List<DataField> fields = new List<DataField>();
		foreach( IOperand child in Children ) {
			if( child == null ) continue;
			IList<DataField> childFields = child.GetDataFields();
			foreach( DataField field in childFields )
				if(!fields.Contains(field))
					fields.Add(field);
		}
		return fields;
	}

	/// <summary>
	/// If any type in the list is IOperand, the whole Operations list is returned, discarding
	/// matches found so far. Otherwise each type is climbed to the ancestor just below object,
	/// ValueType or OperationBase. If that ancestor is generic, its last type argument becomes the
	/// lookup key: a node derived from X&lt;int,bool&gt;, where X derives from OperationBase, is
	/// looked up as bool. A plain bool stays bool, because its base is ValueType.
	/// </summary>
	public static List<string> GetOperationsPerReturnTypes( params Type[] types ) {
		List<string> result = new List<string>();
		foreach( Type type in types ) {
			if(type == typeof(IOperand))
				return Operations;

			// intentionally checking for base >.>
			Type baseType = type;
			while( baseType.BaseType != null &&
				  (baseType.BaseType != typeof (object)) &&
				  (baseType.BaseType != typeof (ValueType)) &&
				  (baseType.BaseType != typeof (OperationBase))) {
				baseType = baseType.BaseType;
			}

			Type[] generic = baseType.GetGenericArguments();
			if(generic != null && generic.Length > 0)
				baseType = generic[generic.Length-1];

			List<string> returnTypes;
			// Types missing from the table contribute nothing. The operations of the types found
			// are merged without duplicates.
			OperationBuilder.OutputTypeOperations.TryGetValue( baseType, out returnTypes );
			if(returnTypes != null)
				foreach( string returnType in returnTypes )
					if(!result.Contains(returnType))
						result.Add(returnType);
		}

		result.Add( OperationBase.Leaf );
		return result;
	}

	/// <summary>
	/// Same key resolution as the return-type lookup, but it collects the operation IDs listed
	/// under the key in OperationBuilder.Types.
	/// </summary>
	public static List<string> GetOperationsPerParameterTypes( params Type[] types ) {
		List<string> result = new List<string>();
		foreach( Type type in types ) {
			if(type == typeof(IOperand))
				return Operations;

			// intentionally checking for base >.>
			Type baseType = type;
			while( baseType.BaseType != null &&
				  (baseType.BaseType != typeof (object)) &&
				  (baseType.BaseType != typeof (ValueType)) &&
				  (baseType.BaseType != typeof (OperationBase))) {
				baseType = baseType.BaseType;
			}

			Type[] generic = baseType.GetGenericArguments();
			if(generic != null && generic.Length > 0)
				baseType = generic[generic.Length-1];

			Dictionary<string,Type> parameterTypes;
			if(OperationBuilder.Types.TryGetValue( baseType, out parameterTypes )) {
				foreach( string parameterType in parameterTypes.Keys )
					if(!result.Contains(parameterType))
						result.Add(parameterType);
			}
		}

		result.Add( OperationBase.Leaf );
		return result;
	}

	/// <summary>
	/// Reverse lookup: returns every type whose list names the operator, in the dictionary's
	/// enumeration order, or an empty array if none does.
	/// </summary>
	public static Type[] GetOperationReturnTypes( string operatorId ) {
		List<Type> result = new List<Type>();
		foreach( KeyValuePair<Type,List<string>> kvp in OperationBuilder.OutputTypeOperations ) {
			if(kvp.Value.Contains(operatorId))
				result.Add(kvp.Key);
		}
		return result.ToArray();
	}

	/// <summary>
	/// Returns every type whose table has an entry for the operator. The entry's value itself is
	/// ignored.
	/// </summary>
	public static Type[] GetOperationParameterTypes( string operatorId ) {
		List<Type> result = new List<Type>();
		foreach( KeyValuePair<Type,Dictionary<string,Type>> kvp in OperationBuilder.Types ) {
			Type parameterType;
			if(kvp.Value.TryGetValue(operatorId,out parameterType))
				result.Add(kvp.Key);
		}
		return result.ToArray();
	}

	/// <summary>
	/// Hands the node to the formatter. Subclasses may override this to choose a formatter
	/// overload.
	/// </summary>
	public virtual T Format<T>( IFormatter<T> formatter ) { return formatter.Format( this ); }

	protected abstract void RegisterBuilder();

	#region IPropertyManagerContainer Members
	private PropertyManager.ContainerCollection GetPropertyManagerContainers() {
		return null;
	}
	[CLSCompliant(false)]
	protected virtual void ResolveNestedProperties( System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty ) {
		Properties.SaveState( savedPropertyManagers, level, index );
		isAnyPropertySet = Properties.IsAnySet;
		isAnyPropertyDirty = Properties.IsAnyDirty;
	}

	/// <summary>
	/// Forwards to the protected virtual, so calls made through the interface reach subclass
	/// overrides.
	/// </summary>
	void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty) {
		ResolveNestedProperties(savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
	}

	[CLSCompliant(false)]
	protected virtual void RestorePropertyManagers( System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations ) {
		Properties.RestoreFromState( savedPropertyManagers, level, index );
	}
	void IPropertyManagerContainer.RestorePropertyManagers( BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations ) {
		RestorePropertyManagers( savedPropertyManagers, level, index, reverseOperations );
	}

	protected virtual void ResetDirty() {
		Properties.ResetDirty();
	}
	void IPropertyManagerContainer.ResetDirty() {
		ResetDirty();
	}
	protected virtual void MakeSetDirty() {
		Properties.MakeSetDirty();
	}
	void IPropertyManagerContainer.MakeSetDirty() {
		MakeSetDirty();
	}
	#endregion

#region IPersistable Members
	/// <summary>
	/// Persistence enters through the interface and is routed to the overridable Save and Load.
	/// </summary>
	void IPersistable.Save( IPersistWriter writer ) {
		Save( writer );
	}
	[CLSCompliant(false)]
	protected virtual void Save( IPersistWriter writer ) {
		const bool CLR10BUG_CompilerOptimization = false;
		if( CLR10BUG_CompilerOptimization && writer.UsingBinaryFormatter ) return;
		Properties.Save( writer );
	}
	void IPersistable.Load( IPersistReader reader ) {
		Load( reader );
	}
	[CLSCompliant(false)]
	protected virtual void Load( IPersistReader reader ) {
		const bool CLR10BUG_CompilerOptimization = false;
		if( CLR10BUG_CompilerOptimization && reader.UsingBinaryFormatter ) return;
		Properties.Load( reader );
	}
#endregion

	/// <summary>
	/// Passes the collection to every non-null child, so the whole subtree rebinds its fields.
	/// </summary>
	void IOperand.UpdateDataFields( DataFieldCollection dataFields ) {
		foreach( IOperand child in Children ) {
			if(child != null) child.UpdateDataFields(dataFields);
		}
	}

	/// <summary>
	/// Lets code in the assembly trigger a subclass's protected RegisterBuilder.
	/// </summary>
	internal void RegisterBuilderInternal() { RegisterBuilder(); }
}
}
