/*
 * Keeps a legend box's custom items and tells each item its collection and position. Every item is
 * renumbered after each insert, replace, remove or clear, so each item's ILegendItem.Index follows
 * list order. When an ambient is set, it is passed to new items and the legend is reloaded and
 * repainted. On the legend side, the collection shows only when it holds items, measures the
 * largest text and description, and gives no highlight data. Dispose only drops the ambient, and
 * after that, changes no longer repaint.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// The custom items of a legend box (LegendBox.CustomItems).
	/// </summary>
	public sealed class CustomLegendItemCollection : Collection<CustomLegendItem>, ILegendItemCollection, IRequiresAmbient, IDisposable
	{
		/// <summary>
		/// Null under the public constructor until SetAmbient supplies one, and null again after
		/// Dispose.
		/// </summary>
		private IAmbient ambient;

		internal CustomLegendItemCollection(IAmbient ambient)
		{
			this.ambient = ambient;
		}

		public CustomLegendItemCollection()
		{
		}

		private void Changed()
		{
			// All items are renumbered, not just the changed one, because an insert or removal
			// shifts the index of every later item.
			for (int i = 0; i < Count; i++)
				this[i].Attach(this, i);
			if (ambient != null)
			{
				ambient.ReloadLegendBox();
				ambient.Repaint(RepaintFlags.LegendBox | RepaintFlags.Invalidate);
			}
		}

		protected override void InsertItem(int index, CustomLegendItem item)
		{
			base.InsertItem(index, item);
			if (ambient != null)
				((IRequiresAmbient)item).SetAmbient(ambient);
			Changed();
		}

		protected override void SetItem(int index, CustomLegendItem item)
		{
			base.SetItem(index, item);
			if (ambient != null)
				((IRequiresAmbient)item).SetAmbient(ambient);
			Changed();
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			Changed();
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			Changed();
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
			foreach (CustomLegendItem item in Items)
				((IRequiresAmbient)item).SetAmbient(ambient);
		}

		public void Dispose()
		{
			ambient = null;
		}

		#region ILegendItemCollection

		bool ILegendItemCollection.ShowInLegend
		{
			// An empty collection hides itself from the legend.
			get { return Count > 0; }
		}

		bool ILegendItemCollection.HasKeyLegends
		{
			get
			{
				foreach (CustomLegendItem item in Items)
				{
					if (!string.IsNullOrEmpty(item.Description))
						return true;
				}
				return false;
			}
		}

		bool ILegendItemCollection.GetHighlightArgs(Chart chart, int item, HighlightEventArgs args)
		{
			return false;
		}

		Size ILegendItemCollection.GetTextExtent(IGraphicsEx gx, Font font, out bool freshSize, out Size sizeKey)
		{
			// sizeKey collects the largest description extent and stays empty when no item has a
			// description. Example: texts measuring 40x12 and 25x14 give a size of 40x14.
			freshSize = true;
			Size size = Size.Empty;
			sizeKey = Size.Empty;
			foreach (CustomLegendItem item in Items)
			{
				Size s = gx.MeasureString(item.Text ?? string.Empty, font, 0, false).ToSize();
				size.Width = Math.Max(size.Width, s.Width);
				size.Height = Math.Max(size.Height, s.Height);
				if (!string.IsNullOrEmpty(item.Description))
				{
					Size k = gx.MeasureString(item.Description, font, 0, false).ToSize();
					sizeKey.Width = Math.Max(sizeKey.Width, k.Width);
					sizeKey.Height = Math.Max(sizeKey.Height, k.Height);
				}
			}
			return size;
		}

		IEnumerable<ILegendItem> ILegendItemCollection.GetItems(bool inverted, bool currentViewOnly, bool includeHidden)
		{
			List<ILegendItem> items = new List<ILegendItem>();
			for (int i = 0; i < Count; i++)
			{
				// Items are attached again before being handed out, so each Index matches its list
				// position. Reversing afterwards does not change those indexes, so they stay list
				// positions rather than display order.
				this[i].Attach(this, i);
				items.Add(this[i]);
			}
			if (inverted)
				items.Reverse();
			return items;
		}

		#endregion
	}
}
