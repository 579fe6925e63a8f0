/*
 * Holds a chart's panes and keeps the pane at position 0 in place, because removing index 0 and
 * clearing both leave it there. Layout, margin, paint and hit-test calls are passed to every pane
 * in collection order. Resize first adds up the minimum extents and proportions of the visible
 * panes, then shares out the remaining height. Persistence uses a single "index" key and grows the
 * collection when an index past the end is used.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using SysaVo.WinForms;
using ChartFX.WinForms.Adornments.Internal;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	internal sealed class PaneCollection : RequiresAmbientCollection<Pane>, IListPersist, ICollectionEditable
	{
		internal PaneCollection(IAmbient ambient, bool addMainPane)
			: base(ambient, true, RepaintFlags.LeftMargin | RepaintFlags.TopMargin | RepaintFlags.RightMargin | RepaintFlags.BottomMargin | RepaintFlags.Invalidate | RepaintFlags.RecalcLayout)
		{
			if(addMainPane)
				Add(new Pane(Ambient));
		}

		internal PaneCollection(IAmbient ambient)
			:this(ambient, true)
		{}
		
		#region IPersistList Members
		int IListPersist.GetIndexes(out string[] indexesNames)
		{
			indexesNames = new string[]{"index"};
			return 1;
		}
		
		void IListPersist.SetItem(int[] index, object item)
		{
			int i = index[0];

			// An index at or past Count appends, so setting index 5 on a two-pane collection puts
			// the pane at position 2.
			if(i >= Count)
				Add((Pane)item);
			else this[i] = (Pane)item;
		}
		
		void IListPersist.EnumeratedItemToIndex(object enumeratedItem, out int[] index, out object item)
		{
			index = new int[1];
			item = enumeratedItem;
			if(enumeratedItem != null)
				index[0] = ((Pane)enumeratedItem).Index;
		}
		
		object IListPersist.ItemFromIndex(int[] index)
		{
			int i = index[0];

			// Only one pane is added, so this path returns the new pane when i equals Count.
			if(i >= Count)
				Add(new Pane());

			return this[i];
		}
		#endregion
	
		#region ICollectionEditable Members
		void ICollectionEditable.EndEdit()
		{
			// After editing, any series whose pane is no longer in the collection has its pane
			// cleared to null.
			foreach(SeriesAttributes me in ((Chart)Ambient).Series)
				if(IndexOf(me.Pane) == -1)
					me.Pane = null;
		}
		#endregion	

		#region Margins
		internal void AdjustMargins(ScaleInfoBase scaleInfo, IGraphicsEx gx, RepaintFlags affectedMargins, ref Rectangle r)
		{
			// Each pane adjusts its own copy of r, and each field keeps the largest value seen.
			// For example, X values of 14 and 12 from two panes against an r.X of 10 give 14.
			Rectangle r2 = r;

			foreach(Pane pane in this)
			{
				Rectangle r3 = r;
				pane.AdjustLayoutMargins(scaleInfo, gx, affectedMargins, ref r3);
				r2.X = Math.Max(r2.X, r3.X);
				r2.Y = Math.Max(r2.Y, r3.Y);
				r2.Width = Math.Max(r2.Width, r3.Width);
				r2.Height = Math.Max(r2.Height, r3.Height);
			}
			r = r2;
		}
		#endregion Margins

		#region Resize
		internal void Resize(ScaleInfoBase scaleInfo, IGraphicsEx gx, int width, int height, bool resetMargins)
		{
			int totalExtentsSize = 0, totalMinimumSize = 0;
			double totalProportion = 0;
			bool firstPane = true;

			foreach(Pane pane in this)
				if(pane.Visible)
				{
					pane.UpdateTitleDock(scaleInfo);
					// True is passed only for the first visible pane.
					totalMinimumSize += pane.CalculateExtent(gx, firstPane);
					totalProportion += pane.Proportion;

					firstPane = false;
				}

			if(height > 0)
			{
				// Calculate the width and height for each pane
				int extentsLeft = height - totalMinimumSize;

				// This shrinks after each pane, so ComputeOffsets sees the proportion left from
				// that pane onward. With proportions 1 and 3, the panes see 4 and then 3.
				double tempProportion = totalProportion;
				
				foreach(Pane pane in this)
					if(pane.Visible)
					{
						pane.ComputeOffsets(extentsLeft, tempProportion, totalProportion, ref totalExtentsSize, ref totalMinimumSize);
						tempProportion -= pane.Proportion;
					}
			}
			else
			{
				// With zero or negative height, every pane is reset, hidden ones included.
				foreach(Pane pane in this)
					pane.ResetOffsets();
			}

			foreach(Pane pane in this)
				pane.ResizeLayout(scaleInfo, gx, width, height, resetMargins);
		}
		#endregion Resize

		#region Paint

		internal LayoutFlags Paint(SeriesPainter pms, Rectangle[] margins, LayoutFlags axisPaint)
		{
			LayoutFlags returnAxes = LayoutFlags.Choice0;

			foreach(Pane pane in EnumeratePanesForPainting(margins))
				returnAxes |= pane.PaintAxes(pms, margins, axisPaint);

			return returnAxes;
		}

		internal void PaintBackground(SeriesPainter pms, IAdornment adornmentInside, bool paintAxis)
		{
			foreach(Pane pane in this)
				pane.PaintAdornment(pms, adornmentInside, paintAxis);
		}
		
		internal IHitTestElement HitTest(SeriesPainter pms, Rectangle[] margins, int x, int y, bool frontOnly)
		{
			IHitTestElement bestResult = null;

			foreach(Pane pane in EnumeratePanesForPainting(margins))
			{
				IHitTestElement hitTestResult = pane.HitTest(pms, margins, x, y, frontOnly);

				// Later panes overwrite earlier hits, so the last pane in order that reports a hit
				// wins.
				if(hitTestResult != null)
					bestResult = hitTestResult;
			}

			return bestResult;
		}

		private IEnumerable<Pane> EnumeratePanesForPainting(Rectangle[] margins)
		{
			// Every pane starts from the caller's original margins. The smallest rectangles seen
			// across all panes are written back only after enumeration runs to its end.
			Rectangle[] workingMargins = new Rectangle[margins.Length];
			Rectangle[] savedMargins = new Rectangle[margins.Length];

			margins.CopyTo(workingMargins, 0);
			margins.CopyTo(savedMargins, 0);

			foreach(Pane pane in this)
			{
				workingMargins.CopyTo(margins, 0);

				yield return pane;

				ChartRectangles.KeepSmallerRectangles(savedMargins, margins);
			}

			savedMargins.CopyTo(margins, 0);
		}
		#endregion Paint

		#region ToString
		public override string ToString()
		{
			return "Panes";
		}
		#endregion ToString

		#region Protected methods
		protected override void InsertItem(int index, Pane item)
		{
			// A non-null pane whose Index is 0 replaces the pane at position 0 instead of being
			// inserted, unless the collection is empty.
			if(item == null || item.Index != 0 || Count == 0)
				base.InsertItem(index, item);
			else base.SetItem(0, item);
		}

		protected override void RemoveItem(int index)
		{
			// Requests to remove index 0 are ignored.
			if(index != 0)
				base.RemoveItem(index);
		}

		protected override void ClearItems()
		{
			// The pane at position 0 is read before clearing and added back afterwards.
			Pane pane = this[0];

			base.ClearItems();

			Add(pane);
		}
		#endregion Protected methods

		#region HitTestForResize
		internal Splitter HitTestForResize(int x, int y)
		{
			if(!Ambient.ScaleInfo.m_plotAreaBounds.Contains(x, y))
				return null;

			bool horizontalChart = Ambient.ScaleInfo.m_horizontalChart;
			Pane previousPane = null;
			
			foreach(Pane pane in this)
			{
				Rectangle rect = pane.BoundingRectangle;

				// A point inside any pane is not on a gap between panes.
				if(rect.Contains(x, y))
					return null;

				if(previousPane != null)
				{
					// Horizontal charts test for x past the pane's left edge within its vertical
					// span. Otherwise the test is for y above the pane's top within its horizontal
					// span.
					if(horizontalChart)
					{
						if(x > rect.X && y > rect.Y && y < rect.Bottom)
							return new Splitter(previousPane, pane, horizontalChart);
					}
					else
					{
						if(y < rect.Y && x > rect.X && x < rect.Right)
							return new Splitter(previousPane, pane, horizontalChart);
					}
				}

				previousPane = pane;
			}

			return null;
		}
		#endregion

		#region HitTest
		/// <summary>
		/// Returns the first pane whose bounds contain the point, or null.
		/// </summary>
		internal Pane HitTest(int x, int y)
		{
			Pane me = null;

			foreach(Pane pane in this)
			{
				Rectangle r = pane.BoundingRectangle;

				if (r.Contains(x, y))
				{
					me = pane;
					break;
				}
			}

			if (me != null)
				return me;
			else
				return null;
		}
		#endregion HitTest
	}
}
