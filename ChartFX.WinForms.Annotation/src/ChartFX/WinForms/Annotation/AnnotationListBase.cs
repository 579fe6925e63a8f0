using System;
using System.Drawing;

namespace ChartFX.WinForms.Annotation
{
	/// <summary>
	/// Annotation collection.
	/// </summary>
	public abstract class AnnotationListBase : SysaVo.WinForms.Internal.TraceableCollection<AnnotationObject>, IDisposable
	{
		internal bool modified;

		Annotations annotations;

		/// <summary>
		/// Constructs the annotation list.
		/// </summary>
		/// <param name="annotations">Owning annotations object.</param>
		protected AnnotationListBase(Annotations annotations)
		{
			this.annotations = annotations;
		}

		internal virtual Annotations Annotations
		{
			get
			{
				return annotations;
			}
			set
			{
				annotations = value;
			}
		}

		#region IDisposable Members

		void IDisposable.Dispose()
		{
			// Only items that implement IDisposable are released; the list itself keeps them.
			foreach (AnnotationObject obj in this.Items)
			{
				IDisposable item = obj as IDisposable;
				if (item != null)
					item.Dispose();
			}
		}

		#endregion

		#region Core
		/// <summary>
		/// Remove the specified item.
		/// </summary>
		/// <param name="index">Index of the element to be removed.</param>
		protected override void RemoveItem(int index)
		{
			AnnotationObject item = Items[index] as AnnotationObject;
			if (item != null)
			{
				// Clears the selection before the item leaves the list.
				item.ResetSelected(false);
			}

			base.RemoveItem(index);
			modified = true;
		}

		/// <summary>
		/// Inserts an item in the collection.
		/// </summary>
		/// <param name="index">Index at which to insert item.</param>
		/// <param name="item">Item to insert.</param>
		protected override void InsertItem(int index, AnnotationObject item)
		{
			base.InsertItem(index, item);
			if (item != null)
			{
				// Only non-null items get an owner; a null item is still inserted.
				item.SetAnnotationOwner(annotations);
			}
			modified = true;
		}

		/// <summary>
		/// Clear all items.
		/// </summary>
		protected override void ClearItems()
		{
			// Items are dropped without clearing selection or disposing, unlike RemoveItem.
			base.ClearItems();
			modified = true;
		}

		#endregion

		#region HitTest
		/// <summary>
		/// Performs a hit test on the list items and returns an annotation if the mouse pointer is over it.
		/// </summary>
		/// <param name="ptMouse">Mouse location in pixels.</param>
		/// <param name="lpwHitState">Returned hit test state.</param>
		/// <returns>Hit annotation object.</returns>
		public AnnotationObject HitTest(Point ptMouse, ref HitFlag lpwHitState)
		{
			// Walks from the last item to the first, so the item added latest, which lies on top,
			// wins when several overlap. An empty list returns null.
			for (int i = this.Count - 1; i >= 0; i--)
			{
				AnnotationObject ao = this[i];
				// The hit state is overwritten on every item, so on a miss it holds the last
				// tested result rather than its value on entry.
				lpwHitState = (HitFlag)ao.HitUpdate(ptMouse);
				if (lpwHitState > 0)
					return ao;
			}
			return null;
		}
		#endregion
	}
}
