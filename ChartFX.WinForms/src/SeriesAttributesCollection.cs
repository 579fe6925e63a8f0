using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;
using SysaVo.WinForms.Internal;
using System;
using System.Collections.Generic;


namespace ChartFX.WinForms
{
	/// <summary>
	/// Represents a collection of SeriesAttributes objects.
	/// </summary>
	internal sealed partial class SeriesAttributesCollection : LabelAwareCollection<SeriesAttributes>, IListPersist, ICollectionEditable, ILegendItemCollection, ILabelCollection
	{
		/// <summary>
		/// Initializes a new instance of the SeriesAttributesCollection class.
		/// </summary>
		public SeriesAttributesCollection()
			: this(null)
		{ }

		/// <summary>
		/// Initializes a new instance of the SeriesAttributesCollection class.
		/// </summary>
		internal SeriesAttributesCollection(IAmbient ambient) :
			base(ambient, true, RepaintFlags.Invalidate | RepaintFlags.RecalcLayout | RepaintFlags.ApplyToAll)
		{ }

		internal bool ApplyToItem(int index, AttributesBase sample)
		{
			return (index < Count && index >= 0 ? this[index].Apply(sample) : false);
		}

		internal SeriesAttributes ItemAt(int index)
		{
			// Only the upper bound is checked; a negative index goes on to the indexer.
			return (index < Count ? this[index] : null);
		}

		internal bool RemoveAttributeFromAll(AttributeCode code)
		{
			int count = 0;
			foreach (SeriesAttributes sa in this)
			{
				// A null entry or a successful removal both count, so the result is true only when
				// every item was handled.
				if (sa != null && !sa.RemoveAttribute(code)) continue;
				count++;
			}
			return count == Count;
		}			

		internal int CountActive()
		{
			int count = 0;
			foreach (SeriesAttributes attr in this)
			{
				if (attr.HasMultipleDataFields()) count++;
			}
			return count;
		}

		internal void ReorderByBindings()
		{
			int last = 0;
			for (int i = 0; i < Count; i++)
			{
				SeriesAttributes attr = this[i];
				if (attr.Bindings != null)
				{
					if (attr.Bindings.Y != null || attr.Bindings.YFrom != null)
					{
						// Moves a bound series up to sit just after the previous bound one, so
						// series with Y or YFrom bindings end up in one run after the first of
						// them, keeping their relative order.
						if (last + 1 < i)
						{
							RemoveAt(i);
							Insert(last + 1, attr);
						}
						// Records the position the series now occupies, so the next bound series
						// is placed right after it.
						last = Math.Min(last + 1, i);
					}
				}
			}
		}

		/// <summary>
		/// Perform tasks before adding a new item to the SeriesAttributesCollection.
		/// </summary>
		/// <param name="item">The new item to be added to the SeriesAttributesCollection.</param>
		/// <param name="index">The index of the item in the SeriesAttributesCollection.</param>
		protected override void PrepareItemBeforeAdding(SeriesAttributes item, int index)
		{
			// An index of -1 means append, so the base preparation is given the position the item
			// will actually take.
			if (index == -1) index = Count;
			base.PrepareItemBeforeAdding(item, index);
			if (item != null) item.Reassign();
		}

		internal void SyncWithData(IData data)
		{
			// A data series count of zero leaves the collection untouched, so no series are
			// removed.
			if (data.Series != 0)
			{
				int series = data.Series;
				int count = Count;

				if (series > count)
				{
					for (int j = count; j < series; j++)
					{
						Add(new SeriesAttributes());
					}
				}
				else if (series < count)
				{
					for (int i = series; i < count; i++)
					{
						// Each pass removes whatever now sits at index series, so the list is cut
						// back to exactly series items without shifting the loop bound.
						RemoveAt(series);
					}
				}
			}
		}

		/// <summary>
		/// Removes the series at the specified index.
		/// </summary>
		internal void RemoveAndShift(int index)
		{
			// Read before removal so every later original position and series index can be shifted
			// down by one to close the gap.
			int pos = this[index].OriginalPosition;
			RemoveAt(index);
			for (int i = 0, count = Count; i < count; i++)
			{
				SeriesAttributes attr = this[i];
				if (attr.OriginalPosition >= pos) attr.OriginalPosition--;
				if (attr.Series >= index) attr.Series--;
			}
		}

		void ICollectionEditable.EndEdit()
		{
			if (this.Ambient.DesignMode)
			{
				((Chart)this.Ambient).RandomData.Series = base.Count;
			}
			if (this.Ambient.ScaleInfo != null)
			{
				if (this.Ambient.ScaleInfo is ChartScaleInfo)
				{
					((ChartScaleInfo)this.Ambient.ScaleInfo).ReorderSeriesByOrder();
				}
			}
		}

		protected override void InsertItem(int index, SeriesAttributes item)
		{
			base.InsertItem(index, item);
			Repaint(RepaintFlags.ReorderSeries);
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			Repaint(RepaintFlags.ReorderSeries);
		}

		/// <summary>
		/// Sorts the series by their series index.
		/// </summary>
		public void SortByIndex()
		{
			((List<SeriesAttributes>)base.Items).Sort(new SeriesIndexComparer());

			Repaint(RepaintFlags.ReorderSeries);
		}

		int IListPersist.GetIndexes(out string[] indexedPropertyNames)
		{
			indexedPropertyNames = new[] { "index" };
			return 1;
		}

		void IListPersist.SetItem(int[] index, object element)
		{
			int idx = index[0];
			// An index at or past the end appends instead of assigning, so items loaded in order
			// grow the list one by one.
			if (idx >= Count)
			{
				// Sequencial access
				Add((SeriesAttributes)element);
			}
			else
			{
				this[idx] = (SeriesAttributes)element;
			}
		}

		void IListPersist.EnumeratedItemToIndex(object o, out int[] index, out object value)
		{
			index = new int[1];
			value = o;
			if (o != null)
			{
				index[0] = IndexOf((SeriesAttributes)o);
			}
		}

		object IListPersist.ItemFromIndex(int[] index)
		{
			int idx = index[0];
			// Asking for the next index past the end creates a default series first, which lets
			// loaders fill the list in order.
			if (idx >= Count)
			{
				// Sequencial access
				Add(new SeriesAttributes());
			}
			return this[index[0]];
		}

		void ILabelCollection.Clear()
		{
			ResetLabels();
		}

		/// <summary>
		/// Removes the text of every series and calls ClearCount().
		/// </summary>
		internal void ResetLabels()
		{
			this.RemoveAttributeFromAll(AttributeCode.Text);
			ClearCount();
		}

		/// <summary>
		/// Exchanges two series (BringToFront / SendToBack step by adjacent swaps).
		/// </summary>
		internal void Swap(int index, int target)
		{
			SeriesAttributes first = this[index];
			SeriesAttributes second = this[target];
			SetItem(index, second);
			SetItem(target, first);
		}

		internal void ResetEach()
		{
			foreach (SeriesAttributes attr in this)
			{
				attr.ResetBindings();
			}
		}

		public override bool Equals(object obj)
		{
			// Any two collections of the same type count as equal, whatever items they hold, and
			// the hash code matches this.
			return obj != null && this.GetType().Equals(obj.GetType());
		}

		public override int GetHashCode()
		{
			return this.GetType().GetHashCode();
		}

		public override string ToString()
		{
			return "Series Attributes";
		}

		private class SeriesIndexComparer : IComparer<SeriesAttributes>
		{
			public int Compare(SeriesAttributes x, SeriesAttributes y)
			{
				// Plain subtraction of series indexes; for example 5 and 2 give 3, so the larger
				// index sorts later.
				return x.Series - y.Series;
			}
		}
	}
}
