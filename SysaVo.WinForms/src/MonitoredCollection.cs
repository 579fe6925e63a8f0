namespace SysaVo.WinForms.Internal
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;

  /// <summary>
  /// Listeners see every change through CollectionChanged; a replacement made through this class's
  /// indexer arrives as a delete and then an add at the same index.
  /// </summary>
  public class MonitoredCollection<T> : TraceableCollection<T>, IIndexableEnumerable<T>
  {
    // True if this is replacement of item by other (on the same place)
    public bool IsReplacing = false;

    protected override void InsertItem(int index, T item)
    {
      base.InsertItem(index, item);
      OnCollectionChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
    }

    protected override void SetItem(int index, T item)
    {
      base.SetItem(index, item);
      OnCollectionChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, index));
    }

    protected override void RemoveItem(int index)
    {
      // Raised after the base call, so handlers see the collection already changed.
      var oldItem = this[index];

      base.RemoveItem(index);
      OnCollectionChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
    }

    protected override void ClearItems()
    {
      base.ClearItems();
      // Reset carries index -1 because no single position applies.
      OnCollectionChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
    }

    // Occurs when collection data is changed (item added, removed, changed or whole collection is cleared). Event args depend on the kind of change (ListChangedType).
    public event ListChangedEventHandler CollectionChanged;

    protected virtual void OnCollectionChanged(ListChangedEventArgs e)
    {
      // The event is read twice here, so a handler removed between the check and the call leaves
      // null.
      if (CollectionChanged != null)
        CollectionChanged(this, e);
    }

    // Gets or sets item at specified index
    public new T this[int index]
    {
      get
      {
        return base[index];
      }
      set
      {
        // Replacement is done as RemoveAt then Insert, so listeners get ItemDeleted and then
        // ItemAdded, not ItemChanged; IsReplacing lets them tell this apart from a real removal.
        IsReplacing = true;
        RemoveAt(index);
        base.Insert(index, value);
        IsReplacing = false;
      }
    }

    public void AddRange(IEnumerable<T> collection)
    {
      // Each item goes through Add one at a time, so one event is raised per item; an empty
      // sequence raises none.
      foreach(T v in collection)
        base.Add(v);
    }
  }

  public class CollectionItemChangedEventArgs<T> : EventArgs
  {
    public T Item { get; private set; }

    public int Index { get; private set; }

    public CollectionItemChangedEventArgs(int index, T item)
    {
      Index = index;
      Item = item;
    }
  }
}
