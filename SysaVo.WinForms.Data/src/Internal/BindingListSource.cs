/*
 * Adapts a random-access data provider and a selection provider to WinForms data binding as a
 * read-only list. Without groups, the bound columns are just the provider's item properties. With
 * groups, the top level exposes five list-valued properties: All, Current, CurrentDetail,
 * ToolTipCurrent and ToolTipCurrentDetail. Each is a MultiViewPropertyDescriptor whose value is a
 * child binding list that recomputes its rows on every access from the provider, the selected item
 * or the tooltip item. A selection change raises Reset on this list and ItemChanged on the
 * affected child, while editing, sorting and searching calls throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using SysaVo.WinForms.Internal;

namespace SysaVo.WinForms.Data.Internal
{
	public class BindingListSource : IBindingList, ITypedList
	{
		/// <summary>
		/// Fixed at construction. It chooses between the flat column schema and the five-view
		/// schema in GetItemProperties.
		/// </summary>
		private bool m_hasGroups;

		public BindingListSource(IRandomAccessDataProvider dataProvider, IItemSelectionProvider selectionProvider, bool hasGroups)
		{
			DataProvider = dataProvider;
			SelectionProvider = selectionProvider;
			// Stays null when selectionProvider does not implement IToolTipSelectionProvider. The
			// two ToolTip views read it when they compute their rows, so they need such a
			// provider.
			ToolTipSelectionProvider = selectionProvider as IToolTipSelectionProvider;
			m_hasGroups = hasGroups;
		}

		private IRandomAccessDataProvider DataProvider { get; set; }

		private IItemSelectionProvider SelectionProvider { get; set; }

		private IToolTipSelectionProvider ToolTipSelectionProvider { get; set; }

		public string Name { get; set; }

		#region ITypedList Members

		/// <summary>
		/// Built on the first top-level request in grouped mode and reused afterwards. As a result,
		/// each view's descriptor, child list and selection subscription are created once per
		/// source.
		/// </summary>
		private PropertyDescriptorCollection m_views;
		PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			// In flat mode listAccessors is ignored, and a new collection of the provider's
			// properties is built on each call.
			if (!m_hasGroups)
			{
				// simple case - just ItemProperties
				return new PropertyDescriptorCollection(DataProvider.GetItemProperties().ToArray(), true);
			}
			else
			{
				// create inner views
				if (listAccessors == null || listAccessors.Length == 0)
				{
					if (m_views == null)
					{
						PropertyDescriptor[] props = new PropertyDescriptor[] {
						new MultiViewPropertyDescriptor("All", this, SourceForBinding.All),
						new MultiViewPropertyDescriptor("Current", this, SourceForBinding.Current),
						new MultiViewPropertyDescriptor("CurrentDetail", this, SourceForBinding.CurrentDetail),
						new MultiViewPropertyDescriptor("ToolTipCurrent", this, SourceForBinding.ToolTipCurrent),
						new MultiViewPropertyDescriptor("ToolTipCurrentDetail", this, SourceForBinding.ToolTipCurrentDetail),};
						m_views = new PropertyDescriptorCollection(props, true);
					}
					return m_views;
				}
				else
				{
					// A nested request is assumed to come through one of this source's views, so
					// the cast throws InvalidCastException for any other descriptor. Only the
					// first accessor is considered.
					MultiViewPropertyDescriptor pd = (MultiViewPropertyDescriptor)listAccessors[0];
					// The columns of a child view are those its descriptor reports through
					// ItemProperties for that view.
					return new PropertyDescriptorCollection(pd.ItemProperties.ToArray(), true);
				}
			}
		}

		string ITypedList.GetListName(PropertyDescriptor[] listAccessors)
		{
			// Name is returned for every accessor path, including nested views.
			return Name;
		}

		#endregion


		#region IList Members

		int IList.Add(object value)
		{
			throw new NotSupportedException();
		}

		void IList.Clear()
		{
			throw new NotSupportedException();
		}

		bool IList.Contains(object value)
		{
			throw new NotSupportedException();
		}

		int IList.IndexOf(object value)
		{
			throw new NotSupportedException();
		}

		void IList.Insert(int index, object value)
		{
			throw new NotSupportedException();
		}

		bool IList.IsFixedSize
		{
			get { return true; }
		}

		bool IList.IsReadOnly
		{
			get { return true; }
		}

		void IList.Remove(object value)
		{
			throw new NotSupportedException();
		}

		void IList.RemoveAt(int index)
		{
			throw new NotSupportedException();
		}

		object IList.this[int index]
		{
			get
			{
				return null;
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		#endregion


		#region ICollection Members


		void ICollection.CopyTo(Array array, int index)
		{
			throw new NotSupportedException();
		}

		int ICollection.Count
		{
			// Count comes straight from the provider on each call.
			get { return DataProvider.Count; }
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			// Code that locks SyncRoot locks the provider object itself.
			get { return DataProvider; }
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return null;
		}

		#endregion



		#region IBindingList Members

		void IBindingList.AddIndex(PropertyDescriptor property)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Private, so it can be subscribed to only through the explicit IBindingList.ListChanged
		/// accessor below.
		/// </summary>
		private event ListChangedEventHandler ListChanged;
		protected virtual void OnListChanged(object sender, EventArgs e)
		{
			{
				if (ListChanged != null)
				{
					// The incoming EventArgs is dropped. Subscribers always get a Reset with index
					// -1, which tells bound controls to rebuild the whole list.
					ListChanged(sender, new ListChangedEventArgs(ListChangedType.Reset, -1));
				}
			}
		}

		event ListChangedEventHandler IBindingList.ListChanged
		{
			add { ListChanged += value; }
			remove { ListChanged -= value; }
		}

		void IBindingList.RemoveIndex(PropertyDescriptor property)
		{
			throw new NotSupportedException();
		}

		object IBindingList.AddNew()
		{
			return null;
		}

		bool IBindingList.AllowEdit
		{
			get { return false; }
		}

		bool IBindingList.AllowNew
		{
			get { return false; }
		}

		bool IBindingList.AllowRemove
		{
			get { return false; }
		}

		int IBindingList.Find(PropertyDescriptor property, object key)
		{
			throw new NotSupportedException();
		}

		bool IBindingList.IsSorted
		{
			get { throw new NotSupportedException(); }
		}

		void IBindingList.RemoveSort()
		{
			throw new NotSupportedException();
		}

		ListSortDirection IBindingList.SortDirection
		{
			get { throw new NotSupportedException(); }
		}

		PropertyDescriptor IBindingList.SortProperty
		{
			get { throw new NotSupportedException(); }
		}

		bool IBindingList.SupportsChangeNotification
		{
			get { return false; }
		}

		bool IBindingList.SupportsSearching
		{
			get { return false; }
		}

		bool IBindingList.SupportsSorting
		{
			get { return false; }
		}

		void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
			throw new NotSupportedException();
		}

		#endregion



		/// <summary>
		/// Read-only descriptor for one view in grouped mode. Its value is the same child binding
		/// list for every component.
		/// </summary>
		private class MultiViewPropertyDescriptor: TypedPropertyDescriptor
		{
			/// <summary>
			/// Child list for one view. It keeps no rows of its own: every Count, indexer and
			/// enumerator call recomputes Items from the current view kind.
			/// </summary>
			class BindingListFromIEnumerable: IBindingList
			{
				private BindingListSource m_listSource;
				private SourceForBinding m_currentItem;
				public BindingListFromIEnumerable(BindingListSource listSource, SourceForBinding currentItem)
				{
					m_listSource = listSource;
					m_currentItem = currentItem;
					// Only Current and ToolTipCurrent subscribe, and both subscribe to
					// SelectionProvider.SelectionChanged; the detail views and All raise no change
					// events. The handler is never removed, so the provider keeps this list alive.
					if (currentItem == SourceForBinding.Current || currentItem == SourceForBinding.ToolTipCurrent)
					{
						listSource.SelectionProvider.SelectionChanged += delegate(object sender, EventArgs e)
						{
							// The parent list is notified first, with Reset, and then this child,
							// with ItemChanged.
							m_listSource.OnListChanged(m_listSource, e);
							this.OnListChanged(this, e);
						};
					}
				}

				/// <summary>
				/// Example: if the selected item X is itself IIndexableEnumerable, Current yields
				/// the one-element list [X] while CurrentDetail yields X, so X's elements become
				/// the rows. If X is a plain object, both yield [X]. With no selection, both yield
				/// null.
				/// </summary>
				private IIndexableEnumerable Items
				{
					get 
					{
						switch (m_currentItem)
						{
							case SourceForBinding.All:
								return m_listSource.DataProvider;
							case SourceForBinding.Current:
							case SourceForBinding.CurrentDetail:
								object selectedItem = m_listSource.SelectionProvider.SelectedItem;
								if (selectedItem == null)
								{
									return null;
								}
								IIndexableEnumerable enumerable = selectedItem as IIndexableEnumerable;
								if (enumerable == null || m_currentItem == SourceForBinding.Current)
								{
									enumerable = (IIndexableEnumerable)IndexableEnumerable<object>.FromList(new List<object> { selectedItem });
								}
								return enumerable;
							case SourceForBinding.ToolTipCurrent:
							case SourceForBinding.ToolTipCurrentDetail:
								// The same rule as above, applied to the tooltip item.
								object toolTipSelectedItem = m_listSource.ToolTipSelectionProvider.ToolTipSelectedItem;
								if (toolTipSelectedItem == null)
								{
									return null;
								}
								IIndexableEnumerable toolTipEnumerable = toolTipSelectedItem as IIndexableEnumerable;
								if (toolTipEnumerable == null || m_currentItem ==SourceForBinding.ToolTipCurrent)
								{
									toolTipEnumerable = (IIndexableEnumerable)IndexableEnumerable<object>.FromList(new List<object> { toolTipSelectedItem });
								}
								return toolTipEnumerable;
						}
						// Any other view value yields no items.
						return null;
					}
				}

				/// <summary>
				/// Changing CurrentItem switches where rows come from on the next access. It does
				/// not add or remove the selection subscription made in the constructor.
				/// </summary>
				public SourceForBinding CurrentItem
				{
					get { return m_currentItem; }
					set { m_currentItem = value; }
				}

				#region IBindingList Members

				public void AddIndex(PropertyDescriptor property)
				{
					throw new NotSupportedException();
				}

				public object AddNew()
				{
					throw new NotSupportedException();
				}

				public bool AllowEdit
				{
					get { return false; }
				}

				public bool AllowNew
				{
					get { return false; }
				}

				public bool AllowRemove
				{
					get { return false; }
				}

				public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
				{
					throw new NotSupportedException();
				}

				public int Find(PropertyDescriptor property, object key)
				{
					throw new NotSupportedException();
				}

				public bool IsSorted
				{
					get { throw new NotSupportedException(); }
				}

				public event ListChangedEventHandler ListChanged;
				protected virtual void OnListChanged(object sender, EventArgs e)	
				{
					{
						if (ListChanged != null)
						{
							// Always raises ItemChanged with index -1, whatever arguments came in.
							ListChanged(sender,new ListChangedEventArgs(ListChangedType.ItemChanged, -1));
						}
					}
				}
				
				public void RemoveIndex(PropertyDescriptor property)
				{
					throw new NotSupportedException();
				}

				public void RemoveSort()
				{
					throw new NotSupportedException();
				}

				public ListSortDirection SortDirection
				{
					get { throw new NotSupportedException(); }
				}

				public PropertyDescriptor SortProperty
				{
					get { throw new NotSupportedException(); }
				}

				public bool SupportsChangeNotification
				{
					get { return true; }
				}

				public bool SupportsSearching
				{
					get { return false; }
				}

				public bool SupportsSorting
				{
					get { return false; }
				}

				#endregion

				#region IList Members

				public int Add(object value)
				{
					throw new NotSupportedException();
				}

				public void Clear()
				{
					throw new NotSupportedException();
				}

				public bool Contains(object value)
				{
					throw new NotSupportedException();
				}

				public int IndexOf(object value)
				{
					throw new NotSupportedException();
				}

				public void Insert(int index, object value)
				{
					throw new NotSupportedException();
				}

				public bool IsFixedSize
				{
					get { throw new NotSupportedException(); }
				}

				public bool IsReadOnly
				{
					get { throw new NotSupportedException(); }
				}

				public void Remove(object value)
				{
					throw new NotSupportedException();
				}

				public void RemoveAt(int index)
				{
					throw new NotSupportedException();
				}

				public object this[int index]
				{
					get 
					{
						// Items is read once into a local, so the bounds check and the lookup use
						// the same computed list.
						IIndexableEnumerable items = Items;
						if (items == null)
						{
							return null;
						}
						// Example: with 3 items, an index of 3 or more returns null rather than
						// throwing. A negative index is passed through to items.
						if (items.Count <= index)
						{
							return null;
						}
						else
						{
							return items[index]; 
						}
					}
					set
					{
						throw new NotSupportedException();
					}
				}

				#endregion

				#region ICollection Members

				public void CopyTo(Array array, int index)
				{
					throw new NotSupportedException();
				}

				public int Count
				{
					get
					{
						// Zero when the view has no source, such as Current with nothing selected.
						IIndexableEnumerable items = Items;
						if (items != null)
						{
							return items.Count;
						}
						else
						{
							return 0;
						}
					}
				}

				public bool IsSynchronized
				{
					get { throw new NotSupportedException(); }
				}

				public object SyncRoot
				{
					get { throw new NotSupportedException(); }
				}
				#endregion

				#region IEnumerable Members

				public IEnumerator GetEnumerator()
				{
					// With no items, an enumerator over a new empty list is returned, so
					// enumeration yields nothing rather than failing.
					IIndexableEnumerable items = Items;
					if (items != null)
					{
						return ((IEnumerable)Items).GetEnumerator();
					}
					else
					{
						return new List<object>().GetEnumerator();
					}
				}

				#endregion
			}

			/// <summary>
			/// Created once per descriptor and returned from GetValue for every component, so all
			/// bindings to this view share one list.
			/// </summary>
			private IBindingList m_bindingList;
			private BindingListSource m_listSource;//must be a BindingListSource
			public MultiViewPropertyDescriptor(string name, BindingListSource listSource, SourceForBinding currentItem)
				: base(name, typeof(IBindingList))
			{
				m_listSource = listSource; 
				m_bindingList = new BindingListFromIEnumerable(listSource, currentItem);
			}

			public ItemProperties ItemProperties
			{
				get
				{
					// A multi-view provider can give each view its own columns, chosen by the
					// child list's CurrentItem. Any other provider gives every view the same item
					// properties.
					IMultiViewDataProvider multiViewDataProvider = m_listSource.DataProvider as IMultiViewDataProvider;
					if (multiViewDataProvider != null)
					{
						return multiViewDataProvider.GetItemProperties(((BindingListFromIEnumerable)m_bindingList).CurrentItem);
					}
					return m_listSource.DataProvider.GetItemProperties();
				}
			}

			public override object GetValue(object component)
			{
				return m_bindingList;
			}
		}
	}
}
