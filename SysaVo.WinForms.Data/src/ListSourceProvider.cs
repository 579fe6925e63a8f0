/*
 * Adapts an IListSource to the provider interfaces used for data binding. GetItemProperties must
 * be called first: it resolves the list, optionally narrows it to the child list named by
 * DataMember, and subscribes to change events. Count, the indexer and the enumerator all read that
 * resolved list. Change notifications from IBindingList sources are forwarded through DataChanged
 * with the list as sender.
 */
namespace SysaVo.WinForms.Data
{
    using SysaVo.WinForms.Data.Internal;
    using SysaVo.WinForms.Internal;
    using System.Collections;
    using System.ComponentModel;

    public sealed class ListSourceProvider : IRandomAccessDataProvider, IObservableDataProvider
    {
        private IList m_list;
        private ListChangedEventHandler dataChanged;

        public ListSourceProvider() { }

        public ListSourceProvider(IListSource listSource, string dataMember)
        {
            this.ListSource = listSource;
            this.DataMember = dataMember;
        }

        public IListSource ListSource { get; set; }

        public string DataMember { get; set; }

        #region IDataProvider Members

        ItemProperties IDataProvider.GetItemProperties()
        {
            // Unsubscribes from the previous list before it is replaced. This keeps repeated calls
            // from leaving a handler on the old list or subscribing twice.
            AttachDetachChangeEvents(false);
            m_list = ListSource.GetList();
            var itemList = m_list as ITypedList;
            // Passing null asks for the properties of the list's own items.
            var properties = itemList.GetItemProperties(null);

            if (ListSource.ContainsListCollection)
            {
                if (!string.IsNullOrEmpty(DataMember))
                {
                    // The PropertyDescriptorCollection indexer returns null for an unknown name,
                    // and the top-level list is then kept unchanged.
                    var dsProperty = properties[DataMember];

                    if (dsProperty != null)
                    {
                        // Reads the child list from the first top-level item, then requests the
                        // child's properties by passing the descriptor as the accessor path.
                        m_list = (IList)dsProperty.GetValue(m_list[0]);
                        properties = itemList.GetItemProperties(new[] { dsProperty });
                    }
                }
                AttachDetachChangeEvents(true);
                return new ItemProperties(properties);
            }

            AttachDetachChangeEvents(true);
            return new ItemProperties(properties);
        }

        private void AttachDetachChangeEvents(bool attach)
        {
            if (m_list != null)
            {
                var raiseEvents = m_list as IRaiseItemChangedEvents;

                // Subscribes only to lists that both report item change events and implement
                // IBindingList. Other lists never raise DataChanged.
                if (raiseEvents != null && raiseEvents.RaisesItemChangedEvents)
                {
                    var list = m_list as IBindingList;
                    if (list != null)
                    {
                        if (attach)
                        {
                            list.ListChanged += OnDataChanged;
                        }
                        else
                        {
                            list.ListChanged -= OnDataChanged;
                        }
                    }
                }
            }
        }
        #endregion IDataProvider Members

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        #endregion IEnumerable Members

        #region IIndexableEnumerable Members

        int IIndexableEnumerable.Count
        {
            get { return m_list.Count; }
        }

        object IIndexableEnumerable.this[int index]
        {
            get { return m_list[index]; }
        }

        #endregion IIndexableEnumerable Members

        private void OnDataChanged(object sender, ListChangedEventArgs e)
        {
            // Passes on the original sender, which is the bound list rather than this provider.
            if (dataChanged != null)
                dataChanged(sender, e);
        }

        #region IObservableDataProvider Members

        /// <summary>
        /// The add and remove accessors just combine and remove handlers on the private delegate
        /// that OnDataChanged invokes.
        /// </summary>
        public event ListChangedEventHandler DataChanged
        {
            add { dataChanged += value; }
            remove { dataChanged -= value; }
        }

        #endregion
    }
}
