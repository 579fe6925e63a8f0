/*
 * Lays out a column of editor controls, each optionally followed by a small "x" remove button, and
 * rebuilds that layout whenever the row collection changes. Adding, removing, replacing or
 * clearing rows goes through ItemCollection, which calls Rebuild after the base change, so the
 * child controls and the list's height follow the collection. A remove button takes its row out of
 * the collection, which rebuilds the list again, and then raises RemoveItem with that row's
 * control.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace ChartFX.WinForms.Internal.UI
{
	/// <summary>
	/// A vertical list of editor controls, each with a remove button (RemoveItem is raised when
	/// it is clicked).
	/// </summary>
	internal sealed class EditableList : UserControl
	{
		/// <summary>One row of the list: an editor control and whether it can be removed.</summary>
		internal sealed class ListItem
		{
			private readonly Control control;

			internal ListItem(Control control)
			{
				this.control = control;
				ShowRemoveIcon = true;
			}

			internal Control Control
			{
				get { return control; }
			}

			internal bool ShowRemoveIcon { get; set; }
		}

		private sealed class ItemCollection : Collection<ListItem>
		{
			private readonly EditableList owner;

			internal ItemCollection(EditableList owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Each hook lets the base change the collection first, so Rebuild lays out the rows as
			/// they now are.
			/// </summary>
			protected override void InsertItem(int index, ListItem item)
			{
				base.InsertItem(index, item);
				owner.Rebuild();
			}

			protected override void RemoveItem(int index)
			{
				base.RemoveItem(index);
				owner.Rebuild();
			}

			protected override void SetItem(int index, ListItem item)
			{
				base.SetItem(index, item);
				owner.Rebuild();
			}

			protected override void ClearItems()
			{
				base.ClearItems();
				owner.Rebuild();
			}
		}

		private const int RemoveButtonSize = 16;
		private readonly ItemCollection items;

		public EditableList()
		{
			items = new ItemCollection(this);
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
		}

		internal Collection<ListItem> Items
		{
			get { return items; }
		}

		/// <summary>Raised when the remove button of a row is clicked.</summary>
		internal event EditableListEventHandler RemoveItem;

		private void Rebuild()
		{
			SuspendLayout();
			Controls.Clear();
			int y = 0;
			foreach (ListItem item in items)
			{
				Control control = item.Control;
				control.Location = new Point(0, y);
				// Editors get the width left after the remove button and a 4-pixel gap, but at
				// least 10; for example, a list 200 wide gives editors 180.
				control.Width = Math.Max(10, Width - RemoveButtonSize - 4);
				Controls.Add(control);
				if (item.ShowRemoveIcon)
				{
					Button remove = new Button();
					remove.Text = "x";
					remove.FlatStyle = FlatStyle.Flat;
					remove.Size = new Size(RemoveButtonSize, RemoveButtonSize);
					// Centres the button on rows taller than 16 pixels; shorter rows keep it at
					// the row's top.
					remove.Location = new Point(Width - RemoveButtonSize, y + Math.Max(0, (control.Height - RemoveButtonSize) / 2));
					// Copied to a local so each button's handler removes its own row.
					ListItem row = item;
					remove.Click += delegate
					{
						// Removing rebuilds the list before the event is raised, so handlers see
						// the row already gone.
						items.Remove(row);
						if (RemoveItem != null)
							RemoveItem(new EditableListEventArgs(row.Control));
					};
					Controls.Add(remove);
				}
				// Rows are stacked with a 2-pixel gap, and the running total becomes the list's
				// height.
				y += control.Height + 2;
			}
			Height = y;
			ResumeLayout(true);
		}
	}
}
