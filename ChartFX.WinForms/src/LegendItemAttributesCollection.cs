using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// The legend item attributes of a legend box, found by the group they describe:
	/// <c>chart.LegendBox.ItemAttributes[chart.Series].Visible = false</c> hides the series.
	/// </summary>
	public sealed class LegendItemAttributesCollection : Collection<LegendItemAttributes>, IRequiresAmbient
	{
		private IAmbient ambient;

		internal LegendItemAttributesCollection(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		public LegendItemAttributesCollection()
		{
		}

		/// <summary>The attributes of a group of legend items (created on first use).</summary>
		public LegendItemAttributes this[object collection]
		{
			get { return GetOrCreate(collection as ILegendBoxItemCollection, -1); }
		}

		/// <summary>The attributes of one item of a group (created on first use).</summary>
		public LegendItemAttributes this[object collection, int index]
		{
			get { return GetOrCreate(collection as ILegendBoxItemCollection, index); }
		}

		private LegendItemAttributes GetOrCreate(ILegendBoxItemCollection collection, int index)
		{
			if (collection == null)
				throw new ArgumentException("collection");
			LegendItemAttributes attributes = FindLegendItemAttributes(collection, index);
			if (attributes == null)
			{
				attributes = new LegendItemAttributes(collection, index);
				Add(attributes);
			}
			return attributes;
		}

		internal LegendItemAttributes FindLegendItemAttributes(ILegendBoxItemCollection collection)
		{
			return FindLegendItemAttributes(collection, -1);
		}

		internal LegendItemAttributes FindLegendItemAttributes(ILegendBoxItemCollection collection, int index)
		{
			foreach (LegendItemAttributes item in Items)
			{
				if (item.Collection == collection && item.Index == index)
					return item;
			}
			return null;
		}

		/// <summary>Orders legend groups by their Sorting value (stable for equal values).</summary>
		internal Comparison<ILegendItemCollection> GetComparison()
		{
			return delegate(ILegendItemCollection x, ILegendItemCollection y)
			{
				LegendItemAttributes ax = FindLegendItemAttributes(x);
				LegendItemAttributes ay = FindLegendItemAttributes(y);
				int sx = ax == null ? 0 : ax.Sorting;
				int sy = ay == null ? 0 : ay.Sorting;
				return sx.CompareTo(sy);
			};
		}

		protected override void InsertItem(int index, LegendItemAttributes item)
		{
			base.InsertItem(index, item);
			if (ambient != null)
				((IRequiresAmbient)item).SetAmbient(ambient);
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
			foreach (LegendItemAttributes item in Items)
				((IRequiresAmbient)item).SetAmbient(ambient);
		}
	}
}
