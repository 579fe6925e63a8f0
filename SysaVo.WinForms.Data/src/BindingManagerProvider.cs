/*
 * Adapts a Windows Forms BindingManagerBase to the indexable, enumerable and observable data
 * provider interfaces. Item properties come from the binding manager, except that a list of simple
 * values gets one synthetic column. Items are read straight from the list when the manager is a
 * CurrencyManager; otherwise they are read by moving the manager's Position. Only CurrencyManager
 * list changes are passed on through DataChanged.
 */
namespace SysaVo.WinForms.Data
{
  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.Windows.Forms;
  using SysaVo.WinForms.Internal;
  using SysaVo.WinForms.Data.Internal;

  public class BindingManagerProvider : IRandomAccessDataProvider, IIndexableEnumerable, IObservableDataProvider, IDataProvider, IEnumerable
  {
    private BindingManagerBase m_bindingManager;

    public BindingManagerProvider (BindingManagerBase bindingManager)
    {
      m_bindingManager = bindingManager;
      // Other kinds of binding manager raise no ListChanged here, so DataChanged never fires for
      // them.
      CurrencyManager currencyManager = bindingManager as CurrencyManager;
      if (currencyManager != null)
        currencyManager.ListChanged += OnDataChanged;
    }

    ItemProperties IDataProvider.GetItemProperties()
    {
      PropertyDescriptorCollection properties = m_bindingManager.GetItemProperties();
      // With no descriptors and a current item of a simple type (any TypeCode other than Object,
      // such as int or string), no columns would show, so a single Field0 column of the item's
      // type is returned instead.
      if (properties.Count == 0 && m_bindingManager.Current != null)
      {
        Type itemType = m_bindingManager.Current.GetType();
        if (Type.GetTypeCode (itemType) != TypeCode.Object)
          return new ItemProperties (new PropertyDescriptor[] {new TypedPropertyDescriptor ("Field0", itemType)});
      }
      return new ItemProperties ((IList)properties);
    }

    private void ListChanged (object sender, ListChangedEventArgs e)
    {
      OnDataChanged (this, e);
    }

    public event ListChangedEventHandler DataChanged;
    private void OnDataChanged (object sender, ListChangedEventArgs e)
    {
      if (DataChanged != null) DataChanged (sender, e);
    }

    private object RetrieveItem (int index)
    {
      CurrencyManager currencyManager = m_bindingManager as CurrencyManager;
      if (currencyManager != null)
        return currencyManager.List[index];
      
      // Reading this way moves the manager's current item as a side effect. A negative Position
      // after the assignment yields null.
      m_bindingManager.Position = index;
      return m_bindingManager.Position >= 0 ? m_bindingManager.Current : null;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      CurrencyManager currencyManager = m_bindingManager as CurrencyManager;
      if (currencyManager != null)
      {
        foreach (object item in currencyManager.List)
          yield return item;
      }
      else
      {
        // The manager's Position steps from 0 to Count - 1, so it is left on the last item. If
        // setting 0 does not take, nothing is yielded.
        m_bindingManager.Position = 0;
        if (m_bindingManager.Position == 0)
        {
          for (int i = 0; i < m_bindingManager.Count; i++)
          {
            yield return m_bindingManager.Current;
            m_bindingManager.Position += 1;
          }
        }
      }
    }

    object IIndexableEnumerable.this[int index]
    {
      get {return RetrieveItem (index);}
    }

    int IIndexableEnumerable.Count
    {
      get {return m_bindingManager.Count;}
    }
  }
}
