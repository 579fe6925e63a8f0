using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SysaVo.WinForms.Internal
{
  /// <summary>
  /// Base class for OrderedDictionary where position is equal to some key in collection
  /// </summary>
  /// <typeparam name="TKey">OrderedDictionary Key</typeparam>
  /// <typeparam name="TValue">OrderedDictionary Value</typeparam>
  public abstract class OrderedDictionary<TKey, TValue> : MonitoredCollection<TValue>
  {
    /// <summary>
    /// Lookup index kept beside the ordered list; every override below updates it before calling
    /// the base, so both stay in step.
    /// </summary>
    private Dictionary<TKey, TValue> keyedItems;

    /// <summary>
    /// Must return the same key for an item for as long as it is in the collection; if the key
    /// changes, call UpdateIdReference or lookups go stale.
    /// </summary>
    protected abstract TKey GetKeyFromValue(TValue key);

    /// <summary>
    /// Initializes a new instance of the System.Collections.ObjectModel.Collection class that is empty, has the default initial capacity, and uses the default equality comparer for the type of the key
    /// </summary>
    public OrderedDictionary()
    {
      keyedItems = new Dictionary<TKey, TValue>();
    }

    /// <summary>
    /// Initializes a new instance of the System.Collections.ObjectModel.Collection class that is empty, has the default initial capacity, and uses the specified System.Collections.Generic.IEqualityComparer.
    /// </summary>
    /// <param name="comparer">The implementation of the System.Collections.Generic.IEqualityComparer generic interface to use when comparing keys, or null to use the default System.Collections.Generic.EqualityComparer for the type of the key.</param>
    public OrderedDictionary(IEqualityComparer<TKey> comparer)
    {
      keyedItems = new Dictionary<TKey, TValue>(comparer);
    }

    /// <summary>
    /// Gets or sets item by key
    /// </summary>
    /// <param name="key">Item key</param>
    /// <returns>Item</returns>
    public virtual TValue this[TKey key]
    {
      get
      {
        TValue value;
        // A missing key returns default(TValue), null for reference types, instead of throwing.
        if (keyedItems.TryGetValue(key, out value))
          return value;
        else
          return default(TValue);
      }
    }
    #region Protected Methods

    protected override void ClearItems()
    {
      keyedItems.Clear();
      base.ClearItems();
    }

    protected override void RemoveItem(int index)
    {
      // The key is read from the item before it leaves the list, while Items[index] still holds
      // it.
      TKey key = GetKeyFromValue(Items[index]);
      TValue current;
      if (keyedItems.TryGetValue(key, out current) && EqualityComparer<TValue>.Default.Equals(current, Items[index]))
        keyedItems.Remove(key);
      base.RemoveItem(index);
      // Another item with the same key may remain in the list; it takes over the lookup entry.
      if (!keyedItems.ContainsKey(key))
        foreach (TValue other in Items)
          if (other != null && keyedItems.Comparer.Equals(GetKeyFromValue(other), key))
            keyedItems[key] = other;
    }

    protected override void SetItem(int index, TValue item)
    {
      TValue oldItem = Items[index];
      // A null slot has no key to remove, so it is skipped.
      if (oldItem != null)
        keyedItems.Remove(GetKeyFromValue(oldItem));

      TKey key = GetKeyFromValue(item);
      keyedItems[key] = item;

      base.SetItem(index, item);
    }

    protected override void InsertItem(int index, TValue item)
    {
      TKey key = GetKeyFromValue(item);
      // Indexer assignment, so an item whose key is already present takes over the lookup entry
      // while the list keeps both items.
      keyedItems[key] = item;
      base.InsertItem(index, item);
    }

    protected void UpdateIdReference(TKey oldKey, TKey newKey)
    {
      // Throws KeyNotFoundException if oldKey is not present; an existing entry under newKey is
      // overwritten.
      TValue value =  keyedItems[oldKey];
      keyedItems.Remove(oldKey);
      keyedItems[newKey] = value;
    }
    #endregion

    /// <summary>
    /// Determines whether the collection contains the specified item.
    /// </summary>
    public bool Contains(TValue item)
    {
      // No key can be taken from null, so null falls back to a linear search of the list.
      if (item == null)
        return base.Contains(item);

      TValue hasItem;
      if (!keyedItems.TryGetValue(GetKeyFromValue(item), out hasItem))
        return false;
      // A matching key alone is not enough; the stored item must also equal the one asked about.
      return EqualityComparer<TValue>.Default.Equals(item, hasItem);
    }
  }
}
