/*
 * Holds a fixed set of property metadata: flags, strings and an order number, each read and
 * written through a Get/Set method pair. Because the accessors are methods rather than properties,
 * an attribute usage can only call the parameterless constructor. Any value other than a default
 * can therefore be set only on an instance in code. The Conditional attribute makes the compiler
 * drop each application unless the NEVER symbol is defined where it is applied, so reflection
 * normally finds none.
 */
using System;

namespace SysaVo.WinForms.Internal {

  /// <summary>
  /// Applications compile to nothing unless NEVER is defined at the usage site.
  /// </summary>
  [System.Diagnostics.Conditional( "NEVER" )]
  [AttributeUsage( AttributeTargets.Property )]
  sealed class PropertyMetadataAttribute : Attribute {
    /// <summary>
    /// Fields keep the language defaults unless a setter changes them: false, null, or 0.
    /// </summary>
    bool isBrowsable;
    bool isEnabled;
    string category;
    string displayName;
    bool isBindable;
    bool isDesignOnly;
    bool isMergeable;
    string group;
    string editor;
    bool isReadOnly;
    string tag;
    string format;
    string label;
    bool isHidden;
    bool isRequired;
    bool isSealed;
    bool isCached;
    bool isDirty;
    /// <summary>
    /// Stored as given; no range is checked, so negative values are kept.
    /// </summary>
    int order;
    bool isNullable;
    bool isSearchable;
    bool isSortable;

    /// <summary>
    /// Only these two flags start true; every other bool is false, every string null and the order
    /// 0.
    /// </summary>
    public PropertyMetadataAttribute() {
      SetIsEnabled( true );
      SetIsReadOnly( true );
    }

    public bool GetIsBrowsable() {
      return isBrowsable;
    }

    public void SetIsBrowsable( bool value ) {
      isBrowsable = value;
    }

    public bool GetIsEnabled() {
      return isEnabled;
    }

    /// <summary>
    /// Overrides the enabled default of true set by the constructor.
    /// </summary>
    public void SetIsEnabled( bool value ) {
      isEnabled = value;
    }

    public string GetCategory() {
      return category;
    }

    public void SetCategory( string value ) {
      category = value;
    }

    public string GetDisplayName() {
      return displayName;
    }

    public void SetDisplayName( string value ) {
      displayName = value;
    }

    public bool GetIsBindable() {
      return isBindable;
    }

    public void SetIsBindable( bool value ) {
      isBindable = value;
    }

    public bool GetIsDesignOnly() {
      return isDesignOnly;
    }

    public void SetIsDesignOnly( bool value ) {
      isDesignOnly = value;
    }

    public bool GetIsMergeable() {
      return isMergeable;
    }

    public void SetIsMergeable( bool value ) {
      isMergeable = value;
    }

    public string GetGroup() {
      return group;
    }

    public void SetGroup( string value ) {
      group = value;
    }

    public string GetEditor() {
      return editor;
    }

    public void SetEditor( string value ) {
      editor = value;
    }

    public bool GetIsReadOnly() {
      return isReadOnly;
    }

    /// <summary>
    /// Overrides the read-only default of true; without this call every instance reports read-only.
    /// </summary>
    public void SetIsReadOnly( bool value ) {
      isReadOnly = value;
    }

    public string GetTag() {
      return tag;
    }

    public void SetTag( string value ) {
      tag = value;
    }

    public string GetFormat() {
      return format;
    }

    public void SetFormat( string value ) {
      format = value;
    }

    public string GetLabel() {
      return label;
    }

    public void SetLabel( string value ) {
      label = value;
    }

    public bool GetIsHidden() {
      return isHidden;
    }

    public void SetIsHidden( bool value ) {
      isHidden = value;
    }

    public bool GetIsRequired() {
      return isRequired;
    }

    public void SetIsRequired( bool value ) {
      isRequired = value;
    }

    public bool GetIsSealed() {
      return isSealed;
    }

    public void SetIsSealed( bool value ) {
      isSealed = value;
    }

    public bool GetIsCached() {
      return isCached;
    }

    public void SetIsCached( bool value ) {
      isCached = value;
    }

    public bool GetIsDirty() {
      return isDirty;
    }

    public void SetIsDirty( bool value ) {
      isDirty = value;
    }

    public int GetOrder() {
      return order;
    }

    public void SetOrder( int value ) {
      order = value;
    }

    public bool GetIsNullable() {
      return isNullable;
    }

    public void SetIsNullable( bool value ) {
      isNullable = value;
    }

    public bool GetIsSearchable() {
      return isSearchable;
    }

    public void SetIsSearchable( bool value ) {
      isSearchable = value;
    }

    public bool GetIsSortable() {
      return isSortable;
    }

    /// <summary>
    /// Like the other setters, this only stores the value; nothing else reads it inside this class.
    /// </summary>
    public void SetIsSortable( bool value ) {
      isSortable = value;
    }
  }
}
