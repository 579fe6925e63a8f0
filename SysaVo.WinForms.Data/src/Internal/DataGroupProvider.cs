using System;
using System.ComponentModel;
using System.Collections;
using SysaVo.WinForms.Internal;

namespace SysaVo.WinForms.Data.Internal
{
	/// <summary>Provides an implementation wrapper for an <see cref="IDataGroup" /> derived data source.</summary>
	/// <preliminary />
	/// <seealso cref="IDataGroup" />
	/// <evaluated setting="1.04" added="1.04" />
	public sealed class DataGroupProvider : IObservableDataProvider, IIndexableEnumerable
	{
		#region Fields and Properties

		/// <summary>A reference to the <see cref="IObservableDataProvider.DataChanged" /> event.</summary>
		/// <evaluated setting="1.03" added="1.03" />
		private ListChangedEventHandler m_DataChangedDelegates;

		/// <summary>Gets or sets the data group to wrap the outer data provider around.</summary>
		/// <value>When this member is set, it replaces the current data group with the specified set of new
		/// data the <see cref="IDataProvider" /> based methods.</value>
		/// <seealso cref="Group" />
		/// <evaluated setting="1.04" added="1.04" />
		public IDataGroup Group{ get; set; }
		#endregion


		#region Constructors and Destructors

		/// <summary>Constructor.</summary>
		/// <evaluated setting="1.04" added="1.04" />
		public DataGroupProvider()
		{
		}


		/// <summary>Constructor.</summary>
		/// <param name="group">An initial group to wrap around the provider interface.</param>
		/// <evaluated setting="1.04" added="1.04" />
		public DataGroupProvider(IDataGroup group)
		{
			// Assigning Group here, or later through the property, raises no DataChanged event
			// from this class.
			this.Group = group;
		}
		#endregion


		#region Events and Delegate Implementions

		/// <summary>Forwards any <see cref="IObservableDataProvider.DataChanged" /> event onto any attached delegates.</summary>
		/// <param name="sender">See <see cref="ListChangedEventHandler" /></param>
		/// <param name="e">See <see cref="ListChangedEventArgs" /></param>
		/// <evaluated setting="1.04" added="1.04" />
		private void OnDataChanged(object sender, ListChangedEventArgs e)
		{
			if(this.m_DataChangedDelegates!=null)
				this.m_DataChangedDelegates(sender, e);
		}


		/// <summary>Occurs when the data is changed.</summary>
		/// <evaluated setting="1.03" added="1.03" />
		public event ListChangedEventHandler DataChanged
		{
			// Synchronized instance accessors lock on this instance, so adding and removing
			// handlers from several threads are serialized.
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				this.m_DataChangedDelegates += value;
			}
			[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				this.m_DataChangedDelegates -= value;
			}
		}
		#endregion

		#region IDataProvider Implementation


		/// <summary>Gets the item properties of the current data provider.</summary>
		/// <returns>The current item properties, or <see langword="null" /> if there is no current data.</returns>
		/// <seealso cref="Count" />
		/// <evaluated setting="1.04" added="1.04" />
		public ItemProperties GetItemProperties()
		{
			if(this.Group == null)
				return null;
			// Group.Properties must be castable to IList, or this throws an InvalidCastException.
			return new ItemProperties((IList) this.Group.Properties);
		}


		/// <summary>Returns an enumerator that iterates through the collection.</summary>
		/// <returns>An <see cref="IEnumerator" />, or <see langword="null" /> if there is no current data.</returns>
		/// <seealso cref="Count" />
		/// <evaluated setting="1.04" added="1.04" />
		public IEnumerator GetEnumerator()
		{
			// A null enumerator is returned rather than an empty one when there is no group, so
			// callers have to check for it before enumerating.
			if(this.Group == null)
				return null;
			// The group must implement the generic enumerable of IDataGroupItem, or the cast
			// throws an InvalidCastException.
			return ((System.Collections.Generic.IEnumerable<IDataGroupItem>) this.Group).GetEnumerator();
		}


		/// <summary>Gets the number of records managed by the <see cref="IDataProvider" />.</summary>
		/// <value>This member is the current <see cref="IDataGroup.Count" />, or zero if there is no current data.</value>
		/// <seealso cref="GetEnumerator" />
		/// <evaluated setting="1.04" added="1.04" />
		public int Count
		{
			get
			{
				if(this.Group == null)
					return 0;
				return this.Group.Count;
			}
		}
		#endregion


		#region IIndexableEnumerable Implementation

		/// <summary>Gets a data item from the data provider using an index value.</summary>
		/// <param name="index">A zero-based index of the item to return.</param>
		/// <value>Data is returned from the current <see cref="IDataGroup" /> object, or <see langword="null" /> if there is no current data.</value>
		/// <evaluated setting="1.04" added="1.04" />
		public object this[int index]
		{
			get
			{
				if(this.Group == null)
					return null;
				// Range checking of index is left entirely to the group.
				return this.Group[index];
			}
		}
		#endregion
	}
}
