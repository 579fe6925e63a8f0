using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;

using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Annotation
{
	/// <summary>
	/// The annotations of a chart, painted in list order (the last on top), with the ones the user
	/// selected and the type the next drawn annotation gets.
	/// </summary>
	public class AnnotationList : AnnotationListBase
	{
		// Offset of pasted annotations from the ones copied.
		private const int PasteOffset = 10;

		private SelectionList selection;
		private Type newObjectType;
		private Color defaultColor = Color.White;
		private Color defaultBorderColor = Color.Black;
		private int updating;

		public AnnotationList(Annotations annotations) : base(annotations)
		{
			selection = new SelectionList(annotations);
		}

		/// <summary>
		/// The annotations the user selected.
		/// </summary>
		public SelectionList Selection
		{
			get { return selection; }
		}

		/// <summary>
		/// The annotation type a drag on the chart draws; null selects instead.
		/// </summary>
		public Type NewObjectType
		{
			get { return newObjectType; }
			set { newObjectType = value; }
		}

		/// <summary>
		/// The fill of new annotations (and what the fill colour command sets without a selection).
		/// </summary>
		public Color DefaultColor
		{
			get { return defaultColor; }
			set { defaultColor = value; }
		}

		public Color DefaultBorderColor
		{
			get { return defaultBorderColor; }
			set { defaultBorderColor = value; }
		}

		protected override void RemoveItem(int index)
		{
			AnnotationObject item = this[index];
			base.RemoveItem(index);
			selection.Remove(item);
			if (item != null)
				item.RefreshAll();
		}

		protected override void InsertItem(int index, AnnotationObject item)
		{
			base.InsertItem(index, item);
			if (item != null)
			{
				item.UpdateAttached();
				item.RefreshAll();
			}
		}

		// ~ Selection -------------------------------------------------------------------------------

		internal bool HasSelection()
		{
			return selection.Count > 0;
		}

		internal bool IsMultipleSelection()
		{
			return selection.Count > 1;
		}

		internal bool IsGroupSelected()
		{
			foreach (AnnotationObject item in selection)
			{
				if (item.IsContainer())
					return true;
			}
			return false;
		}

		/// <summary>
		/// Selects item; unless add is set the earlier selection is dropped first. A null item only
		/// drops the selection. The toolbar's commands follow the new selection.
		/// </summary>
		public void Select(AnnotationObject item, bool add)
		{
			if (!add)
				selection.ResetAllItems();
			if (!add)
				selection.Clear();
			if (item != null && !item.selected)
			{
				item.selected = true;
				selection.Add(item);
				item.RefreshAll();
			}
			if (Annotations != null)
				Annotations.UpdateCommandStates();
		}

		public void ClearSelection()
		{
			Select(null, false);
		}

		/// <summary>
		/// While updating, the annotations do not invalidate the chart one by one; the end of the
		/// update repaints it once.
		/// </summary>
		internal void SetUpdating(bool on)
		{
			updating += on ? 1 : -1;
			if (updating == 0 && Annotations != null)
				Annotations.Invalidate(Rectangle.Empty);
		}

		internal bool IsUpdating
		{
			get { return updating > 0; }
		}

		// ~ Commands --------------------------------------------------------------------------------

		internal void BringToFront()
		{
			Reorder(true);
		}

		internal void SendToBack()
		{
			Reorder(false);
		}

		private void Reorder(bool front)
		{
			List<AnnotationObject> moved = new List<AnnotationObject>();
			foreach (AnnotationObject item in this)
			{
				if (item.selected)
					moved.Add(item);
			}
			int index = 0;
			foreach (AnnotationObject item in moved)
			{
				Items.Remove(item);
				if (front)
					Items.Add(item);
				else
					Items.Insert(index++, item);
				item.RefreshAll();
			}
			modified = true;
		}

		internal void DeleteSelection()
		{
			AnnotationObject[] items = selection.ToArray();
			ClearSelection();
			foreach (AnnotationObject item in items)
			{
				Remove(item);
				item.Dispose();
			}
		}

		/// <summary>
		/// Replaces the selected annotations by one group of them, selected.
		/// </summary>
		internal void GroupSelection()
		{
			if (selection.Count < 2)
				return;
			AnnotationObject[] items = selection.ToArray();
			ClearSelection();
			int index = Count;
			foreach (AnnotationObject item in items)
			{
				index = Math.Min(index, IndexOf(item));
				Remove(item);
			}
			AnnotationGroup group = new AnnotationGroup(items);
			Insert(index, group);
			Select(group, false);
		}

		/// <summary>
		/// Puts the members of each selected group back in the list in its place, selected.
		/// </summary>
		internal void UngroupSelection()
		{
			AnnotationObject[] items = selection.ToArray();
			ClearSelection();
			foreach (AnnotationObject item in items)
			{
				AnnotationGroup group = item as AnnotationGroup;
				if (group == null)
				{
					Select(item, true);
					continue;
				}
				int index = IndexOf(group);
				AnnotationObject[] members = group.Selection.ToArray();
				Remove(group);
				foreach (AnnotationObject member in members)
				{
					Insert(index++, member);
					Select(member, true);
				}
			}
		}

		/// <summary>
		/// Sets the fill (or border) colour of the selection, or without one the colour new
		/// annotations get.
		/// </summary>
		internal void ApplyColor(bool fill, Color color)
		{
			if (!HasSelection())
			{
				if (fill)
					defaultColor = color;
				else
					defaultBorderColor = color;
				return;
			}
			foreach (AnnotationObject item in selection)
			{
				if (fill)
					item.Color = color;
				else
				{
					item.Border.Color = color;
					item.RefreshAll();
				}
			}
		}

		/// <summary>
		/// Puts the selection on the clipboard as a binary stream.
		/// </summary>
		internal void CopySelection()
		{
			MemoryStream stream = new MemoryStream();
			PersistBinaryWrite writer = new PersistBinaryWrite(stream);
			writer.Start(selection, "ANN");
			writer.WriteCollection("List", selection, typeof(SelectionList), null);
			Clipboard.SetDataObject(new DataObject(new StreamRewinder(stream)));
		}

		/// <summary>
		/// Adds the annotations on the clipboard, moved a little, as the new selection.
		/// </summary>
		internal void Paste()
		{
			StreamRewinder rewinder = Clipboard.GetDataObject().GetData(typeof(StreamRewinder)) as StreamRewinder;
			if (rewinder == null)
				return;
			SelectionList pasted = new SelectionList(null);
			PersistBinaryRead reader = new PersistBinaryRead(rewinder.GetStreamFromStart());
			bool read;
			reader.Start(pasted, "ANN");
			reader.ReadCollection("List", pasted, typeof(SelectionList), null, out read);
			ClearSelection();
			foreach (AnnotationObject item in pasted.ToArray())
			{
				item.MoveBy(PasteOffset, PasteOffset, false, false);
				Add(item);
				Select(item, true);
			}
		}

		/// <summary>
		/// Draws a new annotation of NewObjectType at r, in the default colours.
		/// </summary>
		internal AnnotationObject CreateObject(Rectangle r)
		{
			AnnotationObject item = (AnnotationObject)Activator.CreateInstance(newObjectType);
			item.Color = defaultColor;
			item.Border.Color = defaultBorderColor;
			item.Bounds = r;
			Add(item);
			return item;
		}

		// ~ Painting --------------------------------------------------------------------------------

		/// <summary>
		/// Places the attached annotations, then paints all of them and the frame of each selected
		/// one.
		/// </summary>
		internal void Paint(IGraphicsEx gx)
		{
			foreach (AnnotationObject item in this)
				item.UpdateAttached();
			foreach (AnnotationObject item in this)
			{
				item.Draw(gx);
				item.PaintChildren(gx);
			}
			if (selection.Count == 0)
				return;
			Pen pen = new Pen(SystemColors.Highlight);
			pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
			foreach (AnnotationObject item in selection)
			{
				Rectangle r = item.Bounds;
				gx.PaintRectangle(null, pen, r.X, r.Y, r.Width, r.Height);
			}
			pen.Dispose();
		}
	}
}
