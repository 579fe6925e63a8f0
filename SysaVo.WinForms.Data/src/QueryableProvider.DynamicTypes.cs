/*
 * Builds and caches runtime-generated types for the queryable provider, and exposes grouped data
 * to binding. DynamicTypeFactory emits sealed classes with read-only properties from parallel
 * arrays of types and names. It also emits one descriptor subclass per property, whose GetValue
 * calls that property's getter directly. Both caches are filled under one shared lock, with a
 * lookup before and after taking it, so concurrent callers asking for the same shape get one type.
 * ElementScope rewrites lambda parameters onto its element parameter, and DataGroup and
 * GroupItemWrapper describe group contents through ICustomTypeDescriptor.
 */
namespace SysaVo.WinForms.Data {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Data.Linq;
  using System.Linq;
  using System.Linq.Expressions;
  using System.Reflection;
  using System.Reflection.Emit;

  using SysaVo.WinForms.Data.Internal;
  using SysaVo.WinForms.Internal;

  public partial class QueryableProvider : IQueryableDataProvider, IObservableDataProvider, IRandomAccessDataProvider, IUpdateableDataProvider {
    private partial class ElementScope : QueryableProvider.ExpressionRewriter {
      /// <summary>
      /// Visits the whole tree, so every ParameterExpression in it passes through VisitParameter,
      /// and a single unresolvable parameter makes the entire bind throw.
      /// </summary>
      public Expression BindExpression(Expression expression) {
        return Visit(expression);
      }

      /// <summary>
      /// A parameter of the element type is replaced by the scope's parameter whatever its name.
      /// Any other parameter is matched case-insensitively against the element type's public
      /// properties. For example, a decimal parameter named "price" becomes parameter.Price when
      /// Price is a decimal property.
      /// </summary>
      protected override Expression VisitParameter(ParameterExpression node) {
        if (elementType == node.Type) {
          return parameter;
        }
        if (elementType != node.Type) {
          var propinfos = elementType.GetProperties();
          foreach (var propinfo in propinfos) {
            if (propinfo.Name.Equals(node.Name, StringComparison.OrdinalIgnoreCase)) {
              // The type must match exactly, because no conversion is inserted. The first name
              // match decides, so a type mismatch throws instead of trying other properties.
              if (propinfo.PropertyType == node.Type) {
                return Expression.MakeMemberAccess(parameter, propinfo);
              }
              throw new ArgumentException("Parameter type doesn't match field type", node.Name);
            }
          }
        }

        throw new ArgumentException("Parameter name doesn't match a field name", node.Name);
      }
    }
    private static class DynamicTypeFactory {
      /// <summary>
      /// Shared by both emitters so every type in the one module gets a distinct name. It is only
      /// incremented while syncRoot is held.
      /// </summary>
      private static int typeCounter = 0;
      /// <summary>
      /// Created lazily by EnsureAssembly, in memory only (AssemblyBuilderAccess.Run).
      /// </summary>
      private static ModuleBuilder moduleBuilder = null;
      private static AssemblyBuilder assemblyBuilder = null;
      /// <summary>
      /// Keyed by property count, so a lookup only scans types with the same number of names.
      /// </summary>
      private static ThreadSafeDictionary<int, List<Type>> typesByCount = null;
      private static ThreadSafeDictionary<Type, PropertyDescriptorCollection> descriptorCache = null;
      /// <summary>
      /// Guards type emission, assembly creation and writes to both caches. Reads of the caches
      /// happen without it.
      /// </summary>
      private static object syncRoot = new object();
      /// <summary>
      /// types and names are read index by index as parallel arrays. The cache is checked outside
      /// the lock and again inside it, so a type built by another thread in between is reused
      /// rather than duplicated.
      /// </summary>
      public static Type CreateDynamicType(Type[] types, string[] names) {
        Type type = FindCachedType(types, names);
        if (type == null) {
          lock (syncRoot) {
            type = FindCachedType(types, names);
            if (type == null) {
              EnsureAssembly();
              var typeBuilder = moduleBuilder.DefineType("__MyDynamicType" + typeCounter++, TypeAttributes.Sealed, typeof(DynamicTypeParent));
              // The constructor takes one argument per property, in array order.
              var constructorBuilder = typeBuilder.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, types);
              var ctorIl = constructorBuilder.GetILGenerator();
              ctorIl.Emit(OpCodes.Ldarg_0);
              ctorIl.Emit(OpCodes.Call, typeof(object).GetConstructor(Type.EmptyTypes));
              for (var index = 0; index < types.Length; index++) {
                var name = names[index];
                var propertyType = types[index];
                // The backing field is InitOnly, so a value can only be set by the constructor and
                // the emitted properties are read-only.
                var fieldBuilder = typeBuilder.DefineField("m_" + name, propertyType, FieldAttributes.Private | FieldAttributes.InitOnly);
                var propertyBuilder = typeBuilder.DefineProperty(name, PropertyAttributes.None, propertyType, null);
                // FamANDAssem (2) OR Family (4) gives 6, the same bits as Public, so the getters
                // are public.
                var getterAttributes = MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig | MethodAttributes.SpecialName;
                var getterBuilder = typeBuilder.DefineMethod("get_" + name, getterAttributes, propertyType, null);
                var getterIl = getterBuilder.GetILGenerator();
                getterIl.Emit(OpCodes.Ldarg_0);
                getterIl.Emit(OpCodes.Ldfld, fieldBuilder);
                getterIl.Emit(OpCodes.Ret);
                propertyBuilder.SetGetMethod(getterBuilder);
                ctorIl.Emit(OpCodes.Ldarg_0);
                // Argument 0 is the instance, so property i is argument i+1. Arguments 1 to 3 have
                // short opcodes; index 3 gives argument 4 and uses Ldarg_S 4, whose operand is one
                // byte.
                var argumentIndex = index + 1;
                switch (argumentIndex) {
                  case 1:
                    ctorIl.Emit(OpCodes.Ldarg_1);
                    break;
                  case 2:
                    ctorIl.Emit(OpCodes.Ldarg_2);
                    break;
                  case 3:
                    ctorIl.Emit(OpCodes.Ldarg_3);
                    break;
                  default:
                    ctorIl.Emit(OpCodes.Ldarg_S, (byte)argumentIndex);
                    break;
                }
                ctorIl.Emit(OpCodes.Stfld, fieldBuilder);
              }
              ctorIl.Emit(OpCodes.Ret);
              // The type is baked before caching, so lookups only ever see completed types.
              type = typeBuilder.CreateType();
              CacheType(type, names.Length);
            }
          }
        }

        return type;
      }

      /// <summary>
      /// Called only inside the syncRoot lock, so the assembly and module are created once.
      /// </summary>
      private static void EnsureAssembly() {
        if (moduleBuilder == null) {
          var assemblyName = new AssemblyName(typeof(QueryableProvider).FullName + ".DynamicAssembly");
          assemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);
          moduleBuilder = assemblyBuilder.DefineDynamicModule(assemblyName.Name, false);
        }
      }

      /// <summary>
      /// A cached type matches when its GetProperties results, in order, have the requested names
      /// and types. For example, types [int, string] and names ["Id", "Name"] match a type whose
      /// properties come back as Id:int then Name:string.
      /// </summary>
      private static Type FindCachedType(Type[] types, string[] names) {
        if (typesByCount != null) {
          // A null result is treated as no cached types of that count.
          var candidates = typesByCount[names.Length];
          if (candidates != null) {
            foreach (var type in candidates) {
              bool matches = true;
              var getProps = type.GetProperties();
              for (var index = 0; index < getProps.Length; index++) {
                var namesPropInf = getProps[index];
                if (namesPropInf.Name != names[index] || namesPropInf.PropertyType != types[index]) {
                  matches = false;
                  break;
                }
              }

              if (matches) {
                return type;
              }
            }
          }
        }

        return null;
      }

      /// <summary>
      /// Called only under syncRoot. A new count gets a fresh list, and an existing list is
      /// appended to.
      /// </summary>
      private static void CacheType(Type type, int count) {
        if (typesByCount == null) {
          typesByCount = new ThreadSafeDictionary<int, List<Type>>();
        }

        List<Type> list = typesByCount[count];
        if (list == null) {
          typesByCount[count] = new List<Type> { type };
        } else {
          list.Add(type);
        }
      }

      /// <summary>
      /// For each public property of the type, emits a sealed subclass of
      /// ChainingPropertyDescriptor, constructed around the standard TypeDescriptor descriptor of
      /// the same name. Its GetValue reads the property through its getter instead of reflection.
      /// The resulting collection is built once per type and cached.
      /// </summary>
      public static PropertyDescriptorCollection CreateDescriptors(Type type) {
        PropertyDescriptorCollection getProps = FindDescriptors(type);
        if (getProps == null) {
          lock (syncRoot) {
            getProps = FindDescriptors(type);
            if (getProps == null) {
              EnsureAssembly();
              var propDesc = TypeDescriptor.GetProperties(type);
              var propInfos = type.GetProperties();
              var propList = new List<PropertyDescriptor>(propInfos.Length);
              foreach (PropertyInfo propInfo in propInfos) {
                // Uses the same counter as the data types, so descriptor type names never collide
                // with them in the shared module.
                var typeName = string.Concat("__MyDynamicType", typeCounter++);
                var tbDyn = moduleBuilder.DefineType(typeName, TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.AutoClass | TypeAttributes.BeforeFieldInit, typeof(ChainingPropertyDescriptor));
                var constructorBuilder = tbDyn.DefineConstructor(MethodAttributes.Public | MethodAttributes.HideBySig | MethodAttributes.SpecialName | MethodAttributes.RTSpecialName, CallingConventions.Standard, new Type[] { typeof(PropertyDescriptor) });
                var ilg = constructorBuilder.GetILGenerator();
                ilg.Emit(OpCodes.Ldarg_0);
                ilg.Emit(OpCodes.Ldarg_1);
                // Calls the base class's non-public constructor that takes the wrapped
                // PropertyDescriptor.
                ilg.Emit(OpCodes.Call, typeof(ChainingPropertyDescriptor).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(PropertyDescriptor) }, null));
                ilg.Emit(OpCodes.Ret);
                var getVal = typeof(ChainingPropertyDescriptor).GetMethod("GetValue");
                var valMethod = tbDyn.DefineMethod(getVal.Name, MethodAttributes.Public | MethodAttributes.Final | MethodAttributes.Virtual | MethodAttributes.HideBySig, getVal.CallingConvention, getVal.ReturnType, new Type[] { typeof(object) });
                ilg = valMethod.GetILGenerator();
                ilg.Emit(OpCodes.Ldarg_1);
                // Casts the component to the property's declaring type, so passing an object of
                // another type throws InvalidCastException.
                ilg.Emit(OpCodes.Castclass, propInfo.DeclaringType);
                ilg.Emit(OpCodes.Call, propInfo.GetGetMethod());
                // GetValue returns object, so value-type results are boxed, while reference types
                // are returned as they are.
                if (propInfo.PropertyType.IsValueType) {
                  ilg.Emit(OpCodes.Box, propInfo.PropertyType);
                }
                ilg.Emit(OpCodes.Ret);
                // Binds the emitted method as the override of ChainingPropertyDescriptor.GetValue.
                tbDyn.DefineMethodOverride(valMethod, getVal);
                var t = tbDyn.CreateType();
                var ct = t.GetConstructor(new Type[] { typeof(PropertyDescriptor) });
                // The standard descriptor for the property is looked up by name and handed to the
                // emitted constructor.
                var propDescDyn = ct.Invoke(new object[] { propDesc[propInfo.Name] }) as PropertyDescriptor;
                propList.Add(propDescDyn);
              }

              getProps = new PropertyDescriptorCollection(propList.ToArray());
              CacheDescriptors(type, getProps);
            }
          }
        }

        return getProps;
      }

      /// <summary>
      /// Returns null until something has been cached, which makes CreateDescriptors build the
      /// collection.
      /// </summary>
      private static PropertyDescriptorCollection FindDescriptors(Type type) {
        if (descriptorCache == null) {
          return null;
        }

        return descriptorCache[type];
      }

      private static void CacheDescriptors(Type type, PropertyDescriptorCollection descriptors) {
        if (descriptorCache == null) {
          descriptorCache = new ThreadSafeDictionary<Type, PropertyDescriptorCollection>();
        }

        descriptorCache[type] = descriptors;
      }
    }
    private sealed partial class DataGroup : IDataGroup, IIndexableEnumerable, ICustomTypeDescriptor {
      private object source;
      private PropertyDescriptor groupProperty;
      private IDataGroupItem[] items;
      private PropertyDescriptorCollection properties;
      private DataField.GroupDefinition definition;
      private DataField field;
      private DataFieldCollection fields;
      private LambdaExpression keySelector;
      private GroupLevel[] levels;
      private ModifiedQueryFunction queryFunction;
      private IDataGroup parentGroupRef;

      /// <summary>
      /// field comes from the last entry of groupLevels, so the array must hold at least one level.
      /// The other arguments are stored as given.
      /// </summary>
      public DataGroup(object groupSource, PropertyDescriptor property, PropertyDescriptorCollection groupProperties, DataFieldCollection dataFields, LambdaExpression selector, GroupLevel[] groupLevels, ModifiedQueryFunction function) {
        source = groupSource;
        properties = groupProperties;
        groupProperty = property;
        field = groupLevels[groupLevels.Count() - 1].Field;
        fields = dataFields;
        keySelector = selector;
        levels = groupLevels;
        queryFunction = function;
      }

      PropertyDescriptorCollection IDataGroup.Properties {
        get {
          return properties;
        }
      }

      /// <summary>
      /// The definition is built on first read of Title and reused afterwards.
      /// </summary>
      string IDataGroup.Title {
        get {
          if (definition == null) {
            CreateDefinition();
          }

          return definition.Title;
        }
      }

      /// <summary>
      /// Always false: this group's contents are items, not nested groups.
      /// </summary>
      bool IDataGroup.ContainsGroups {
        get {
          return false;
        }
      }

      public IDataGroup Parent {
        get {
          return parentGroupRef;
        }
        set {
          parentGroupRef = value;
        }
      }

      /// <summary>
      /// Both enumerators call EnsureItems first, so items are filled only when the group is first
      /// enumerated.
      /// </summary>
      System.Collections.Generic.IEnumerator<IDataGroupItem> System.Collections.Generic.IEnumerable<IDataGroupItem>.GetEnumerator() {
        EnsureItems();
        return items.AsEnumerable().GetEnumerator();
      }

      IEnumerator IEnumerable.GetEnumerator() {
        EnsureItems();
        return items.GetEnumerator();
      }
    }

    /// <summary>
    /// Wraps one value for data binding. Its properties are the wrapped value's properties, each
    /// wrapped in a GroupPropertyDescriptor.
    /// </summary>
    private sealed class GroupItemWrapper : IDataGroupItem, ICustomTypeDescriptor {
      private object wrappedValue;
      private IDataGroup parentGroup;
      public object GetWrappedValue() {
        return wrappedValue;
      }

      public GroupItemWrapper(object value) {
        wrappedValue = value;
      }

      IDataGroup IDataGroupItem.Parent {
        get {
          return parentGroup;
        }
        set {
          parentGroup = value;
        }
      }

      public override string ToString() {
        return wrappedValue.ToString();
      }

      AttributeCollection ICustomTypeDescriptor.GetAttributes() {
        return new AttributeCollection(new Attribute[0]);
      }

      string ICustomTypeDescriptor.GetClassName() {
        // Reports DataGroup's class name, not this wrapper's.
        return typeof(QueryableProvider.DataGroup).Name;
      }

      string ICustomTypeDescriptor.GetComponentName() {
        return null;
      }

      TypeConverter ICustomTypeDescriptor.GetConverter() {
        return null;
      }

      EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() {
        return null;
      }

      PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() {
        return null;
      }

      object ICustomTypeDescriptor.GetEditor(Type editorBaseType) {
        return null;
      }

      EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) {
        return new EventDescriptorCollection(new EventDescriptor[0]);
      }

      EventDescriptorCollection ICustomTypeDescriptor.GetEvents() {
        return new EventDescriptorCollection(new EventDescriptor[0]);
      }

      /// <summary>
      /// Builds a new collection on each call from the wrapped value's current properties. The
      /// attributes filter is not applied, and each descriptor is created with null as its second
      /// argument.
      /// </summary>
      PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes) {
        var valueProperties = TypeDescriptor.GetProperties(wrappedValue);
        var descriptors = new PropertyDescriptor[valueProperties.Count];
        for (var index = 0; index < valueProperties.Count; index++) {
          descriptors[index] = new QueryableProvider.DataGroup.GroupPropertyDescriptor(valueProperties[index], null);
        }

        return new PropertyDescriptorCollection(descriptors);
      }

      PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() {
        return ((ICustomTypeDescriptor)this).GetProperties(null);
      }

      /// <summary>
      /// Returns the wrapper itself as the owner of every property.
      /// </summary>
      object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) {
        return this;
      }
    }
  }
}
