namespace SysaVo.WinForms.Data.Internal
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Provides a PropertyDescriptor that chains its data to another PropertyDescriptor.
    /// </summary>
    /// <remarks>
    /// PropertyDescriptor-derived objects describe a feature of a component.
    /// They are useful for controlling the design-time behavior of a component
    /// or in any sitaution where the properties of a component are examined.
    /// PropertyDescriptor-derived objects are used in conjunction with the
    /// PropertyDescriptorCollection object, which holds an array of
    /// PropertyDescriptor-derived objects.
    /// </remarks>
    public abstract class ChainingPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// Refernce to the wrapped property descriptor.
        /// </summary>
        private readonly PropertyDescriptor _innerProperty;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChainingPropertyDescriptor"/> class
        /// with the given property descriptor.
        /// </summary>
        /// <param name="innerProperty">
        /// A <see cref="PropertyDescriptor"/> to be wrapped by this class.
        /// </param>
        protected ChainingPropertyDescriptor(PropertyDescriptor innerProperty)
            : base(innerProperty)
        {
            // The base(innerProperty) call copies the name and attributes at construction, while
            // the overrides below read from the inner descriptor on every access.
            _innerProperty = innerProperty;
        }

        /// <summary>
        /// Adds the specified <see cref="EventHandler"/> to the component.
        /// </summary>
        /// <param name="component">
        /// The component to add the handler to.
        /// </param>
        /// <param name="handler">
        /// The delegate to add as a listener.
        /// </param>
        public override void AddValueChanged(object component, EventHandler handler)
        {
            // Handlers are registered on the inner descriptor, so value-change notifications come
            // from it rather than from this wrapper.
            _innerProperty.AddValueChanged(component, handler);
        }

        /// <summary>
        /// Gets the collection of attributes for this member.
        /// </summary>
        /// <remarks>
        /// <para>This property defaults to the original member descriptor's properties.</para>
        ///
        /// <para>To add additional attributes, this property should be overridden.
        /// For example, in the following case we add the
        /// <see cref="System.ComponentModel.Design.ReadOnlyDataObjectFieldAttribute"/> attribute.
        /// This class also chains through to the base class and contains the
        /// attributes from the base class.
        /// <code>
        /// public override AttributeCollection Attributes
        /// {
        ///    get {
        ///       ArrayList list = new ArrayList(base.Attributes);
        ///       list.Add(new ReadOnlyDataObjectFieldAttribute(true));
        ///       return new AttributeCollection((Attribute[])list.ToArray());
        ///       }
        ///   }
        /// }
        /// </code>
        /// </para>
        /// </remarks>
        public override AttributeCollection Attributes
        {
            get
            {
                // Returns the inner descriptor's collection directly, so an override that adds
                // attributes must build a new collection rather than change this one.
                return _innerProperty.Attributes;
            }
        }

        /// <summary>
        /// Determines whether resetting the object will change its value.
        /// </summary>
        /// <param name="component">
        /// The component to test for reset capability.
        /// </param>
        /// <returns>
        /// true if resetting the component changes its value,
        /// otherwise returns false.
        /// </returns>
        public override bool CanResetValue(object component)
        {
            // Every member delegates to the wrapped descriptor; a subclass overrides only the
            // members it needs to change.
            return _innerProperty.CanResetValue(component);
        }

        /// <summary>
        /// Gets the name of the category that the
        /// member belongs to, as specified in the
        /// <see cref="CategoryAttribute"/>.
        /// </summary>
        /// <returns>
        /// The name of the category that the property belongs to,
        /// or "Misc" if the property has no category.
        /// </returns>
        public override string Category
        {
            get
            {
                return _innerProperty.Category;
            }
        }

        /// <summary>
        /// Gets the type of the component this property is bound to.
        /// </summary>
        /// <returns>
        /// A <see cref="Type"/> that represents the type of component this property is bound to.
        /// </returns>
        public override Type ComponentType
        {
            get
            {
                return _innerProperty.ComponentType;
            }
        }

        /// <summary>
        /// Gets a type converter for this property.
        /// </summary>
        /// <returns>
        /// A <see cref="TypeConverter"/> that is used to convert the
        /// <see cref="PropertyType"/> of this property.
        /// </returns>
        public override TypeConverter Converter
        {
            get
            {
                return _innerProperty.Converter;
            }
        }

        /// <summary>
        /// Gets the description of the member as specified in the
        /// <see cref="DescriptionAttribute"/>.
        /// </summary>
        /// <returns>
        /// The description of the member,
        /// or the default value if the member has
        /// no description.
        /// </returns>
        public override string Description
        {
            get
            {
                return _innerProperty.Description;
            }
        }

        /// <summary>
        /// Indicates whether this property should be displayed
        /// only at design time, as specified in the
        /// <see cref="DesignOnlyAttribute"/>.
        /// </summary>
        /// <returns>
        /// true if this property should be
        /// shown only at design time; false
        /// if it should be shown at run time as well.
        /// </returns>
        public override bool DesignTimeOnly
        {
            get
            {
                return _innerProperty.DesignTimeOnly;
            }
        }

        /// <summary>
        /// Gets the display name for this property.
        /// </summary>
        /// <returns>
        /// If there is a
        /// <see cref="DisplayNameAttribute"/>
        /// for
        /// this property, this property returns that
        /// value. Otherwise, it returns the name
        /// of the property.
        /// </returns>
        public override string DisplayName
        {
            get
            {
                return _innerProperty.DisplayName;
            }
        }

        /// <summary>
        /// Compares the wrapped property descriptor to a given object.
        /// </summary>
        /// <returns>
        /// true if the objects are the same;
        /// false otherwise.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Equality is delegated, so the wrapper is not equal to the inner descriptor when
            // compared from the inner side; the comparison is one-way.
            return _innerProperty.Equals(obj);
        }

        /// <summary>
        /// Gets an array of <see cref="PropertyDescriptor"/>
        /// objects representing the sub-properties for this
        /// property.
        /// </summary>
        /// <param name="instance">
        /// The object to get the properties for.
        /// </param>
        /// <param name="filter">
        /// The array of attributes to use as a filter. This can be null.
        /// </param>
        /// <returns>
        /// A PropertyDescriptorCollection containing the sub-properties
        /// for this property, or an empty collection if there are
        /// no sub-properties.
        /// </returns>
        public override PropertyDescriptorCollection GetChildProperties(object instance, Attribute[] filter)
        {
            return _innerProperty.GetChildProperties(instance, filter);
        }

        /// <summary>
        /// Gets an editor of the specified type.
        /// </summary>
        /// <param name="editorBaseType">
        /// A System.Type that represents the editor to get.
        /// </param>
        /// <returns>
        /// An object of the specified type that is the property editor,
        /// or null if the editor cannot be found.
        /// </returns>
        public override object @GetEditor(Type editorBaseType)
        {
            return _innerProperty.GetEditor(editorBaseType);
        }

        /// <summary>
        /// Calculates a hash code for the current <see cref="ChainingPropertyDescriptor"/>.
        /// </summary>
        /// <returns>A 32-bit signed hash code.</returns>
        public override int @GetHashCode()
        {
            // Kept consistent with Equals by hashing the inner descriptor, so lookups in hashed
            // collections find the wrapper.
            return _innerProperty.GetHashCode();
        }

        /// <summary>
        /// Gets the current value of the property on
        /// the component, as returned by the wrapped property descriptor.
        /// </summary>
        /// <param name="component">
        /// The component with the property for which to retrieve the value.
        /// </param>
        /// <returns>
        /// The value of a property for a given component.
        /// </returns>
        public override object @GetValue(object component)
        {
            // Reads go straight to the inner descriptor, with no conversion or caching in between.
            return _innerProperty.GetValue(component);
        }

        /// <summary>
        /// Gets a value indicating whether this member
        /// should be browsable. This only applies when
        /// the PropertyBrowser is being used.
        /// </summary>
        /// <returns>
        /// The value of the wrapped property descriptor.
        /// </returns>
        public override bool IsBrowsable
        {
            get
            {
                return _innerProperty.IsBrowsable;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this property should be
        /// localized, as specified in the
        /// <see cref="LocalizableAttribute"/>.
        /// </summary>
        /// <returns>
        /// true if the member is marked with the
        /// <see cref="LocalizableAttribute"/>
        /// set to true; otherwise, false.
        /// </returns>
        public override bool IsLocalizable
        {
            get
            {
                return _innerProperty.IsLocalizable;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this property is read-only.
        /// </summary>
        /// <returns>
        /// true if the property is read-only; otherwise, false.
        /// </returns>
        public override bool IsReadOnly
        {
            get
            {
                // A subclass that makes the property read-only should also override SetValue,
                // because SetValue still writes through to the inner descriptor.
                return _innerProperty.IsReadOnly;
            }
        }

        /// <summary>
        /// Gets the name of the member.
        /// </summary>
        /// <returns>
        /// The name of the member.
        /// </returns>
        public override string Name
        {
            get
            {
                return _innerProperty.Name;
            }
        }

        /// <summary>
        /// Gets a value indicating the type of the property.
        /// </summary>
        /// <returns>
        /// A <see cref="Type"/> that represents the property type for this property.
        /// </returns>
        public override Type PropertyType
        {
            get
            {
                return _innerProperty.PropertyType;
            }
        }

        /// <summary>
        /// Removes the <see cref="EventHandler"/> previously
        /// added with AddValueChanged.
        /// </summary>
        /// <param name="component">
        /// The component with which to remove the handler.
        /// </param>
        /// <param name="handler">
        /// The delegate to remove as a listener.
        /// </param>
        public override void RemoveValueChanged(object component, EventHandler handler)
        {
            _innerProperty.RemoveValueChanged(component, handler);
        }

        /// <summary>
        /// Resets the value for this property of the component to the
        /// default value.
        /// </summary>
        /// <param name="component">
        /// The component with the property value that is to be reset set to the default value.
        /// </param>
        public override void ResetValue(object component)
        {
            _innerProperty.ResetValue(component);
        }

        /// <summary>
        /// Sets the value of the component to a different value.
        /// </summary>
        /// <param name="component">
        /// The component with the property value that is to be set.
        /// </param>
        /// <param name="value">
        /// The new value.
        /// </param>
        public override void SetValue(object component, object value)
        {
            // Writes to the inner descriptor, which raises change events to handlers registered
            // through AddValueChanged.
            _innerProperty.SetValue(component, value);
        }

        /// <summary>
        /// Should Serialize value.
        /// </summary>
        /// <param name="component">
        /// The component to test for serialization.
        /// </param>
        /// <returns>
        /// true if the property should be persisted; otherwise, false.
        /// </returns>
        public override bool ShouldSerializeValue(object component)
        {
            return _innerProperty.ShouldSerializeValue(component);
        }

        /// <summary>
        /// Gets a value indicating whether this member supports
        /// change notifications.
        /// </summary>
        /// <returns>
        /// true if this member supports change notifications;
        /// otherwise, false.
        /// </returns>
        public override bool SupportsChangeEvents
        {
            get
            {
                return _innerProperty.SupportsChangeEvents;
            }
        }

        /// <summary>
        /// Gets the string representation of the member.
        /// </summary>
        /// <returns>
        /// A string of the member, or a null reference (Nothing in Visual Basic)
        /// if the member will represent itself with an empty string.
        /// </returns>
        public override string ToString()
        {
            return _innerProperty.ToString();
        }
    }
}
