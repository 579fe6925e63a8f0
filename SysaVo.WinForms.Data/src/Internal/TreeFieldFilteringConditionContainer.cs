/*
 * Wraps a single, possibly null filtering condition so it can be treated as a condition,
 * persisted, and tracked by a PropertyManager. Tree, Evaluate, DataField and Mandatory pass
 * through to the wrapped condition and fall back to neutral results when it is empty. The
 * PropertyManager records changes to Condition, saves and restores that state for the
 * IPropertyManagerContainer callers, and decides whether Save writes and Load reads the Condition
 * entry.
 */
namespace SysaVo.WinForms.Data.Internal
{
  using System.Collections.Generic;
  using SysaVo;
  using SysaVo.WinForms;
  using SysaVo.WinForms.Internal;
  using SysaVo.WinForms.Data;
  using SysaVo.WinForms.Data.Expressions;

  /// <summary>
  /// A named list of containers that adds no members of its own.
  /// </summary>
  internal sealed class TreeFieldFilteringConditionContainerList : List<TreeFieldFilteringConditionContainer>
  {
  }

  public sealed class TreeFieldFilteringConditionContainer : ITreeFieldFilteringCondition, IPersistable, IPropertyManagerContainer
  {
    /// <summary>
    /// The PropertyManager addresses properties by position, so each entry here must match its
    /// constant in PropertyIndex.
    /// </summary>
    private static readonly string[] PropertyNames = 
    {
      "Condition", 
    };
    
    private static class PropertyIndex
    {
      public const int Condition = 0;
    }

#pragma warning disable 169, 414
    /// <summary>
    /// Holds set and dirty state for Condition. That state is reported and cleared by the
    /// IPropertyManagerContainer members and consulted by Save and Load.
    /// </summary>
    private PropertyManager Properties = new PropertyManager (PropertyNames, 
      /* Dependent Property Indices: None */
      new int[0]);
#pragma warning restore 169, 414


    private ITreeFieldFilteringCondition m_condition;
    
    public ITreeFieldFilteringCondition Condition
    {
      get {return m_condition;}
      // Assignment goes through Properties.Set with the Condition index, and the value it returns
      // is what gets stored, so the manager sees every change made through this setter.
      set {m_condition = Properties.Set (value, PropertyIndex.Condition);}
    }
    
    public IOperand<bool> Tree
    {
      // An empty container returns a null tree instead of throwing.
      get {return Condition != null ? Condition.Tree : null;}
    }

    public bool Evaluate (object dataRow, DataFieldCollection dataFields)
    {
      // With no condition, every row passes, so an empty container filters nothing out.
      return (Condition == null) ? true : Condition.Evaluate (dataRow, dataFields);
    }
    
    public DataField DataField
    {
      get {return Condition != null ? Condition.DataField : null;}
    }
    
    public bool Mandatory
    {
      // Without a wrapped condition, this reads false and assignments are ignored.
      get {return Condition != null && Condition.Mandatory;}
      set {if (Condition != null) Condition.Mandatory = value;}
    }


    public event ConditionChangedEventHandler ConditionChanged;
    private void OnConditionChanged (ConditionChangedEventArgs args)
    {
      ConditionChangedEventHandler handler = ConditionChanged;
      if (handler != null) handler (this, args);
    }
    
    public static implicit operator TreeFieldFilteringConditionContainer (TreeFieldFilteringCondition condition)
    {
      // Wraps the condition through the Condition setter so the change is tracked. A null
      // condition maps to null rather than to an empty container.
      return condition != null ? new TreeFieldFilteringConditionContainer {Condition = condition} : null;
    }


    #region IPropertyManagerContainer implementation
    private PropertyManager.ContainerCollection GetPropertyManagerContainers()
    {
      return null;
    }
    
    private void ResolveNestedProperties (System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
    {
      // Saves this container's property state under the given level and index, then reports
      // whether any property is set or dirty.
      Properties.SaveState (savedPropertyManagers, level, index);
      isAnyPropertySet = Properties.IsAnySet;
      isAnyPropertyDirty = Properties.IsAnyDirty;
    }
    void IPropertyManagerContainer.ResolveNestedProperties (System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
    {
      ResolveNestedProperties (savedPropertyManagers, level, index, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
    }


    private void RestorePropertyManagers (System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
    {
      // Reads back the state that ResolveNestedProperties saved, so both must be called with
      // matching level and index.
      Properties.RestoreFromState (savedPropertyManagers, level, index);
    }
    void IPropertyManagerContainer.RestorePropertyManagers (System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
    {
      RestorePropertyManagers (savedPropertyManagers, level, index, reverseOperations);
    }


    private void ResetDirty()
    {
      Properties.ResetDirty();
    }
    void IPropertyManagerContainer.ResetDirty()
    {
      ResetDirty();
    }


    private void MakeSetDirty()
    {
      Properties.MakeSetDirty();
    }
    void IPropertyManagerContainer.MakeSetDirty()
    {
      MakeSetDirty();
    }
    #endregion // IPropertyManagerContainer implementation  


    void IPersistable.Save (IPersistWriter writer)
    {
      Save (writer);
    }
    private void Save (IPersistWriter writer)
    {
      bool hasBeenPersisted = false;
      if (hasBeenPersisted) return;
      
      // Property-manager state is written before the Condition entry, and Load reads them in the
      // same order, so the two methods must stay in step.
      Properties.Save (writer);

      var persistableObjectGraph = writer.Style; // Prevent optimizer to remove

      if (Properties.ShouldSerialize (writer, PropertyIndex.Condition))
        writer.WriteObject ("Condition", m_condition, null);
    }
    
    
    void IPersistable.Load (IPersistReader reader)
    {
      Load (reader);
    }
    private void Load (IPersistReader reader)
    {
      bool hasBeenPersisted = false;
      if (hasBeenPersisted) return;
      
      Properties.Load (reader);

      var persistableObjectGraph = reader.Style; // Prevent optimizer to remove
      var resetProperties = (persistableObjectGraph & PersistableStyle.KeepOldValues) == 0;
      bool conditionPersisted = false;
      if (Properties.ShouldSerialize (reader, PropertyIndex.Condition))
      {
        // The current condition is passed in as the existing object, and conditionPersisted tells
        // whether the stream really held an entry.
        var conditionValue = (ITreeFieldFilteringCondition) reader.ReadObject ("Condition", m_condition, null, out conditionPersisted);
        // Only a value actually found in the stream replaces the current condition.
        if (conditionPersisted) m_condition = Properties.Set (conditionValue, PropertyIndex.Condition);
      }

      // Example: when the reader style includes KeepOldValues, a condition missing from the stream
      // is kept. Without that flag, Properties.Reset sets it to null.
      if (resetProperties && !conditionPersisted) m_condition = Properties.Reset (PropertyIndex.Condition, (ITreeFieldFilteringCondition)null);
      
    }
  }
  
}
