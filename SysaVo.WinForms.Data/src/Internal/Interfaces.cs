/*
 * Declares the contracts that connect data providers, data fields, groups, filter conditions and
 * editing consumers. A provider is at minimum an enumerable source that reports its
 * ItemProperties, and optional interfaces add change notification, multiple binding views,
 * pushed-down querying and row editing. Field filter conditions pair a DataField with a tree whose
 * root is an IOperand<bool>, and the same operand type also selects rows for bulk updates and
 * deletes. Editing passes keys and values as EditingDetailsCollection instances, and
 * DataEditingCapability states whether none, one or many rows are supported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using SysaVo.WinForms.Data.Expressions;
using SysaVo.WinForms.Internal;

namespace SysaVo.WinForms.Data.Internal
{
  /// <summary>
  /// The property only has a setter, so code holding this interface can hand over a provider but
  /// cannot read it back.
  /// </summary>
  public interface IAssignDataProvider
  {
    IDataProvider DataProvider { set; }
  }

  public interface IDataGroupItem
  {
    IDataGroup Parent { get; set; }
  }

  /// <summary>
  /// Because a group is itself an IDataGroupItem with a Parent, groups can contain other groups and
  /// form a tree that can be walked upward.
  /// </summary>
  public interface IDataGroup : IDataGroupItem, IIndexableEnumerable<IDataGroupItem>, IEnumerable<IDataGroupItem>, IEnumerable
  {
    bool ContainsGroups { get; }

    string Title { get; }

    string GetDisplayValue( DataField field );

    PropertyDescriptorCollection Properties { get; }
  }

  public interface IColumnarDataGroup : IDataGroup, IDataGroupItem, IIndexableEnumerable<IDataGroupItem>, IEnumerable<IDataGroupItem>, IEnumerable
  {
    object GetData( int columnIndex );

    bool IsPivoted { get; }

    int PivotCount { get; }
  }

  public interface IDataBoundPropertyDescriptor
  {
    bool IsPrimaryKey { get; }

    bool AllowNull { get; }

    object UnderlyingObject { get; }
  }

  public interface IDataFieldContainer
  {
    DataFieldCollection DataFields { get; }

    void InvalidateData( ListChangedEventArgs e );
  }

  /// <summary>
  /// Marked as not CLS compliant, so languages limited to CLS rules are not guaranteed to be able
  /// to use this interface.
  /// </summary>
  [CLSCompliant( false )]
  public interface IDataFieldEx
  {
    IPersistable GetDynamicProperty( string propertyName );

    void SetDynamicProperty( string propertyName, IPersistable propertyValue );

    PropertyDescriptor[] PropertyDescriptors { get; set; }

    PropertyDescriptor ItemDescriptor { get; }

    FormatStringExpander.IRenderableItem CreateRenderableItem();

    /// <summary>
    /// The overload without an argument lets callers create a leaf without supplying a value.
    /// </summary>
    ILeafOperand CreateLeafOperand( object value );

    ILeafOperand CreateLeafOperand();

    DataField Clone();

    ConditionEditorContainer GetFilterEditor();

    ConditionEditorContainer GetFilterEditor( TreeFieldFilteringConditionContainer condition );

    IDataFieldContainer Container { get; }

    int PropertyDescriptorCount { get; }

    NumericConverter DoubleConverter { get; }
  }

  public interface IDataProvider : IEnumerable
  {
    ItemProperties GetItemProperties();
  }

  /// <summary>
  /// Adds an overload that takes a SourceForBinding, so one provider can describe different item
  /// sets, such as all items or only the current detail.
  /// </summary>
  public interface IMultiViewDataProvider : IDataProvider, IEnumerable
  {
    ItemProperties GetItemProperties( SourceForBinding sourceForBinding );
  }

  public interface IObservableDataProvider : IDataProvider, IEnumerable
  {
    event ListChangedEventHandler DataChanged;
  }

  /// <summary>
  /// Each query step is a separate call that returns a bool. The sorting, grouping and filtering
  /// calls also receive the full field set alongside the fields they act on.
  /// </summary>
  public interface IQueryableDataProvider : IDataProvider, IEnumerable
  {
    bool ApplyPaging( int startItem, int count );

    bool ApplySorting( IIndexableEnumerable<DataField> sortingFields, ISortingExpression sortingExpression, IIndexableEnumerable<DataField> allFields );

    bool ApplyGroupping( IIndexableEnumerable<DataField> groupingFields, IIndexableEnumerable<DataField> allFields );

    bool ApplyItemLevelFiltering( IFilteringCondition filterExpression, IIndexableEnumerable<DataField> allFields );

    bool ApplyGroupLevelFiltering( IFilteringCondition filterExpression, IIndexableEnumerable<DataField> allFields );

    void Reset();
  }

  public interface ITreeFieldFilteringCondition : ITreeFilteringCondition, IFilteringCondition
  {
    DataField DataField { get; }

    bool Mandatory { get; set; }
  }

  public interface ITypedTreeFieldFilteringCondition<T> : ITreeFieldFilteringCondition, ITreeFilteringCondition, IFilteringCondition
  {
    T Value { get; set; }
  }

  /// <summary>
  /// Fixes the value type to VariableDateTime and adds a DateTimeLevel, which sets how finely dates
  /// are compared.
  /// </summary>
  public interface IDateTimeFilteringCondition : ITypedTreeFieldFilteringCondition<VariableDateTime>, ITreeFieldFilteringCondition, ITreeFilteringCondition, IFilteringCondition
  {
    DateTimeLevel Level { get; set; }
  }

  internal interface IDayOfWeekEditor
  {
    CheckBox[] Checks { get; }
  }

  internal interface IWeekOfMonthEditor
  {
    CheckBox[] Checks { get; }
  }

  public interface IGroupMembershipEx
  {
    Control GetInputControls();

    /// <summary>
    /// Combines two leaf operands into a boolean operand, the same node type used as the root of
    /// ITreeFilteringCondition.Tree.
    /// </summary>
    IOperand<bool> CreateFilterCondition( ILeafOperand left, ILeafOperand right );
  }

  internal interface IGroupPropertyDescriptor
  {
    PropertyDescriptor InnerPropertyDescriptor { get; }
  }

  public interface IUpdateableConsumer
  {
    bool Delete( EditingDetailsCollection key );

    int Insert( EditingDetailsCollection[] rows );

    bool Update( EditingDetailsCollection key, EditingDetailsCollection updatedItems );

    DataEditingCapability DeleteSupport { get; }

    DataEditingCapability InsertSupport { get; }

    DataEditingCapability UpdateSupport { get; }
  }

  /// <summary>
  /// Unlike IUpdateableConsumer, this interface adds bulk deletes and updates that select rows with
  /// an IOperand&lt;bool&gt;, plus Validate and Format steps for EditingDetailsCollection data.
  /// </summary>
  public interface IUpdateableDataProvider
  {
    bool Delete( EditingDetailsCollection keyData );

    int DeleteMultiple( IOperand<bool> deletionCriteria );

    bool Update( EditingDetailsCollection keyData, EditingDetailsCollection updatedValues );

    int UpdateMultiple( IOperand<bool> filteringCondition, EditingDetailsCollection updatedValues );

    int Insert( EditingDetailsCollection[] rowData );

    void Validate( EditingDetailsCollection data );

    void Format( EditingDetailsCollection data );

    DataEditingCapability InsertSupport { get; }

    DataEditingCapability UpdateSupport { get; }

    DataEditingCapability DeleteSupport { get; }
  }
}
