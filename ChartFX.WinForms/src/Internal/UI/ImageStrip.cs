/*
 * A WinForms control that lays out one selectable image cell per entry of Items in a
 * TableLayoutPanel grid. The constructor installs a monitored collection whose change events
 * create or remove cell panels and grow or shrink the table's rows and columns one step at a time,
 * while setting ColumnCount rebuilds all row and column styles. The CellSize, Spacing and
 * ImageSize setters apply the padded cell size to every style and cell. Clicking a cell or either
 * of its labels sets SelectedIndex, which raises the selection event and moves a dark border to
 * that panel. Each image is drawn from its item's own Image or as one slice of the shared
 * DisplayImage strip.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal.UI
{
	class ImageStrip : Control
	{
		/// <summary>
		/// Panel that currently shows the selection border, or null when nothing is selected;
		/// CellMouseLeave checks it so leaving the selected cell keeps its border.
		/// </summary>
		HighlightBorderPanel selectedPanel;
		const int BorderPadding = 2;
		Size cellSize;
		Size imageSize;
		int columnCount;
		int spacing;
		int selectedIndex;
	
		/// <summary>
		/// One entry per added item, looked up by SelectedIndex in UpdateSelection and walked by
		/// LayoutCells.
		/// </summary>
		List<ImageCell> cells;
		List<Label> labels;
	
		TableLayoutPanel table;
		/// <summary>
		/// Subscribers are added through AddSelectionChanged and RemoveSelectionChanged and called
		/// from OnSelectionChanged.
		/// </summary>
		EventHandler selectionChanged;

		IList<ImageListItem> items;

		/// <summary>
		/// Horizontal strip of images, each ImageSize wide; an ImageBox with no Image of its own
		/// crops its slice by ImageIndex.
		/// </summary>
		Image displayImage;

		bool autoSizeEnabled;

		public int SelectedIndex
		{
			get
			{
				return selectedIndex;
			}
			set
			{
				// No range check here: -1 or any index past the last item just leaves no cell
				// bordered in UpdateSelection.
				selectedIndex = value;
				UpdateSelection();
			}
		}
	
		public object SelectedItem
		{
			get
			{
				if(SelectedIndex < 0)
					return null;

				return Items[SelectedIndex];
			}
		}
	
		public Size CellSize
		{
			get
			{
				return cellSize;
			}
			set
			{
				cellSize = value;
				LayoutCells();
			}
		}
	
		public int Spacing
		{
			get
			{
				return spacing;
			}
			set
			{
				spacing = value;
				LayoutCells();
			}
		}
	
		public Size ImageSize
		{
			get
			{
				return imageSize;
			}
			set
			{
				imageSize = value;

				// An empty CellSize takes the image size, so the cell is the image plus padding;
				// that nested setter already runs LayoutCells once.
				if(CellSize.IsEmpty)
					CellSize = value;

				LayoutCells();
			}
		}
	
		public int ColumnCount
		{
			get
			{
				return columnCount;
			}
			set
			{
				// BuildGrid divides the item count by ColumnCount, so zero or negative values are
				// rejected.
				if(value < 1)
					throw new ArgumentException("There must be at least one column");

				columnCount = value;
				BuildGrid();
			}
		}
	
		public IList<ImageListItem> Items
		{
			get
			{
				return items;
			}
			set
			{
				items = value;
			}
		}
	
		public ImageStrip()
		{
			table = new TableLayoutPanel();
			table.Location = new Point(0, 0);
			table.Margin = new Padding(0);
			table.TabIndex = 0;
			this.Controls.Add(table);
			this.Margin = new Padding(0);
	
			// Routing the collection's change events to Items_Collection_Changed keeps cells and
			// table controls in step with added or removed items.
			MonitoredCollection<ImageListItem> items = new MonitoredCollection<ImageListItem>();
			items.CollectionChanged += new ListChangedEventHandler(Items_Collection_Changed);
	
			Items = items;

			cells = new List<ImageCell>();
			// The table starts with no rows, columns or styles; they are added as items arrive.
			table.ColumnCount = table.RowCount = 0;
			table.RowStyles.Clear();
			table.ColumnStyles.Clear();

			labels = new List<Label>();

			this.Spacing = 10;
			table.Padding = new Padding(0);
			SelectedIndex = -1;
			// With no items yet this builds an empty grid: min(3, 0) = 0 columns and ceil(0 / 3) =
			// 0 rows.
			ColumnCount = 3;
		}

		/// <summary>
		/// Adds 4 pixels each way, room for the 2 pixel border CreateCell sets on both sides; a
		/// 32x32 cell becomes 36x36.
		/// </summary>
		Size PaddedCellSize()
		{
			Size size = CellSize;
			return new Size(size.Width + 4, CellSize.Height + 4);
		}

		void CellMouseDown(object sender, MouseEventArgs args)
		{
			// The handlers in CreateCell pass the panel as sender, so its position among the
			// table's controls is the selected index.
			SelectedIndex = table.Controls.IndexOf((Control)sender);
		}
	
		void CellMouseLeave(HighlightBorderPanel sender, EventArgs args)
		{
			sender.BackColor = Color.Transparent;

			if(sender != selectedPanel)
				sender.SetShowBorder(false);

			Invalidate();
		}
	
		void CellMouseEnter(HighlightBorderPanel sender, EventArgs args)
		{
			sender.BackColor = MenuColors.MenuBackHighlighted;
			sender.SetShowBorder(true);
			Invalidate();
		}
	
		/// <summary>
		/// The event is raised before the borders move, so handlers already see the new
		/// SelectedIndex while the old panel is still bordered.
		/// </summary>
		void UpdateSelection()
		{
			OnSelectionChanged(EventArgs.Empty);

			if(selectedPanel != null)
			{
				selectedPanel.SetShowBorder(false);
				selectedPanel.SetBorderColor(MenuColors.MenuBorderHighlighted);
				selectedPanel.Refresh();
				selectedPanel = null;
			}
	
			if(SelectedIndex >= 0 && SelectedIndex < Items.Count)
			{
				selectedPanel = cells[SelectedIndex].Panel;
				selectedPanel.SetShowBorder(true);
				selectedPanel.SetBorderColor(SystemColors.ControlText);
				selectedPanel.Refresh();
			}
		}
	
		void LayoutCells()
		{
			ResizeStyles();

			foreach(ImageCell cell in cells)
				LayoutCell(cell);
		}
	
		/// <summary>
		/// Only resizes the existing styles; row and column counts stay as they are.
		/// </summary>
		void ResizeStyles()
		{
			Size sz = PaddedCellSize();

			int height = sz.Height;
			int width = sz.Width;

			foreach (RowStyle rowStyle in table.RowStyles)
				rowStyle.Height = (float) height;

			foreach (ColumnStyle columnStyle in table.ColumnStyles)
				columnStyle.Width = (float) width;

			UpdateSize();
		}
	
		void UpdateSize()
		{
			Size sz = PaddedCellSize();

			int width = sz.Width;
			int height = sz.Height;

			// For example 3 columns and 4 rows of 36x36 cells give a 108x144 table; the control
			// itself follows only when AutoSizeEnabled is set.
			table.Size = new Size(table.ColumnCount * width, table.RowCount * height);

			if(AutoSizeEnabled)
			{
				Size = table.Size;
			}
		}
	
		void BuildGrid()
		{
			Size sz = PaddedCellSize();
			int height = sz.Height;
			int width = sz.Width;
	
			table.RowStyles.Clear();
			table.ColumnStyles.Clear();
			// Columns are capped at the item count, so two items with three columns give two
			// columns.
			table.ColumnCount = Math.Min(ColumnCount, Items.Count);
	
			for(int x = 0; x < table.ColumnCount; x++)
			{
				table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, width));
			}
	
			int y = 0;
	
			// Rows round up: 7 items over 3 columns give ceil(7 / 3) = 3 rows.
			table.RowCount = (int) Math.Ceiling((double) Items.Count / (double) (ColumnCount));
			for(y = 0; y < table.RowCount; y++)
			{
				table.RowStyles.Add(new RowStyle(SizeType.Absolute, height));
			}
			
			UpdateSize();
		}
	
		void Items_Collection_Changed(object sender, ListChangedEventArgs args)
		{
			Size sz = PaddedCellSize();
			int width = sz.Width;
			int height = sz.Height;

			switch(args.ListChangedType)
			{
				// A reset drops every cell and empties the grid.
				case ListChangedType.Reset:
					table.Controls.Clear();
					cells.Clear();
					table.RowCount = table.ColumnCount = 0;
					break;
				case ListChangedType.ItemAdded:
					ImageListItem item = Items[args.NewIndex];
					ImageCell cell = CreateCell(item);
					cells.Add(cell);
	
					table.Controls.Add(cell.Panel);
					table.Controls.SetChildIndex(cell.Panel, args.NewIndex);

					if(Items.Count == 1)
					{
						table.ColumnCount = table.RowCount = 1;
						table.RowStyles.Add(new RowStyle(SizeType.Absolute, height));
						table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, width));
					}
					else if(Items.Count <= ColumnCount)
					{
						// While all items fit in one row, each addition widens the table by one
						// column.
						table.ColumnCount = Items.Count;
						table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, width));
					}
					else if(Items.Count / ColumnCount >= table.RowCount)
					{
						// Integer division decides when a new row is needed: with 3 columns and 1
						// row, the fourth item gives 4 / 3 = 1 >= 1, so a second row is added; the
						// fifth gives 1 < 2 and adds none.
						table.RowCount += 1;
						table.RowStyles.Add(new RowStyle(SizeType.Absolute, height));
					}
					break;
				case ListChangedType.ItemDeleted:
					table.Controls.RemoveAt(args.OldIndex);
					cells.RemoveAt(args.OldIndex);

					// Dropping below ColumnCount items removes the last column, for example 3
					// items falling to 2 with 3 columns.
					if(Items.Count < ColumnCount)
					{
						table.ColumnCount -= 1;
						table.ColumnStyles.RemoveAt(table.ColumnCount);
					}
					else if(Items.Count % ColumnCount == 0)
					{
						// A zero remainder means the last row just emptied: going from 4 items to
						// 3 with 3 columns removes the row style at index 1.
						table.RowCount -= 1;
						table.RowStyles.RemoveAt(Items.Count / ColumnCount);
					}
					break;
			}

			UpdateSize();
		}

		/// <summary>
		/// Every cell gets an ImageBox and gets a text label only when ShowText is set; all of its
		/// parts forward mouse events to the panel, so hovering or clicking the image or text acts
		/// on the whole cell.
		/// </summary>
		ImageCell CreateCell(ImageListItem li)
		{
			ImageCell cell;

			Label imgLabel;
	
			HighlightBorderPanel panel = new HighlightBorderPanel();
			panel.Margin = new Padding(0);
			panel.SetBorderColor(MenuColors.MenuBorderHighlighted);
			panel.SetBorderWidth(2);
	
			Label textLabel = null;
			ImageBox imageBox = new ImageBox(this);
			imageBox.ImageIndex = li.ImageIndex;
			imageBox.Image = li.Image;
			imgLabel = imageBox;

			panel.Controls.Add(imgLabel);

			cell = new ImageCell();
			cell.Panel = panel;
			cell.Item = li;
			cell.ImageLabel = imgLabel;
	
			if(li.ShowText)
			{
				textLabel = new Label();
				textLabel.Text = li.Text;
				textLabel.TextAlign = ContentAlignment.TopCenter;
				textLabel.Margin = new Padding(0);

				panel.Controls.Add(textLabel);
				cell.TextLabel = textLabel;

				textLabel.MouseDown += new MouseEventHandler((sender, e) => CellMouseDown(panel, e));
				textLabel.MouseEnter += new EventHandler((sender, e) => CellMouseEnter(panel, e));
				textLabel.MouseLeave += new EventHandler((sender, e) => CellMouseLeave(panel, e));
			}

			LayoutCell(cell);

			panel.MouseDown += new MouseEventHandler((sender, e) => CellMouseDown(panel, e));
			imgLabel.MouseDown += new MouseEventHandler((sender, e) => CellMouseDown(panel, e));
			panel.MouseEnter += new EventHandler((sender, e) => CellMouseEnter(panel, e));
			imgLabel.MouseEnter += new EventHandler((sender, e) => CellMouseEnter(panel, e));
			panel.MouseLeave += new EventHandler((sender, e) => CellMouseLeave(panel, e));
			imgLabel.MouseLeave += new EventHandler((sender, e) => CellMouseLeave(panel, e));

			return cell;
		}

		/// <summary>
		/// The image is centred horizontally just below the top border, and any text sits Spacing
		/// below it, filling the rest inside the border. With a 32x48 cell, 32x32 image, border 2
		/// and spacing 10, the panel is 36x52, the image is at (2, 2), and the text is at y 44, 32
		/// wide and 52 - 44 - 2 = 6 high.
		/// </summary>
		void LayoutCell(ImageCell item)
		{
			Size szRect;
			Size szImage;
			Label lb;
			Label tb;

			Size imageRectSize = ImageSize;
			szRect = new Size(imageRectSize.Width, imageRectSize.Height);
			szImage = PaddedCellSize();
			HighlightBorderPanel panel = item.Panel;
			panel.Size = new Size(szImage.Width, szImage.Height);

			lb = item.ImageLabel;
			tb = item.TextLabel;

			lb.Size = szRect;
			int x = (int) ((panel.Width - szRect.Width) / 2.0);
			int y = panel.GetBorderWidth();
			
			lb.Location = new Point(x, y);

			if(tb != null)
			{
				tb.Width = szImage.Width - 2 * panel.GetBorderWidth();
				
				int x1 = panel.GetBorderWidth();
				int y1 = Spacing + y + szRect.Height;
				
				tb.Location = new Point(x1, y1);
				tb.Height = panel.Height - y1 - panel.GetBorderWidth();
			}
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams createParams = base.CreateParams;
				// enable double buffering and paint child controls first
				createParams.ExStyle |= 0x02000000; // WS_EX_COMPOSITED
				return createParams;
			}
		}

		protected void OnSelectionChanged(EventArgs e)
		{
			if(selectionChanged != null)
				selectionChanged(this, e);
		}

		/// <summary>
		/// Groups a cell's panel, item and labels; TextLabel stays null when the item hides its
		/// text.
		/// </summary>
		sealed class ImageCell
		{
			public HighlightBorderPanel Panel
			{
				get
				{
					return panel;
				}
				set
				{
					panel = value;
				}
			}
	
			public ImageListItem Item
			{
				get
				{
					return item;
				}
				set
				{
					item = value;
				}
			}
	
			public Label ImageLabel
			{
				get
				{
					return imageLabel;
				}
				set
				{
					imageLabel = value;
				}
			}
	
			public Label TextLabel
			{
				get
				{
					return textLabel;
				}
				set
				{
					textLabel = value;
				}
			}
	
			HighlightBorderPanel panel;
			ImageListItem item;
			Label imageLabel;
			Label textLabel;
		}

		/// <summary>
		/// The new ImageIndex and Image members hide Label's own, so only this OnPaint draws the
		/// picture, from these fields.
		/// </summary>
		sealed class ImageBox : Label
		{
			public ImageBox(ImageStrip owner)
			{
				SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
				this.owner = owner;
			}

			public new int ImageIndex
			{
				get
				{
					return imageIndex;
				}
				set
				{
					imageIndex = value;
				}
			}

			public new Image Image
			{
				get
				{
					return this.image;
				}
				set
				{
					this.image = value;
				}
			}
	
			protected override void OnPaint(PaintEventArgs e)
			{
				Size sz1 = owner.ImageSize;

				if(this.Image != null)
				{
					e.Graphics.DrawImage(this.Image, e.ClipRectangle, new Rectangle(0, 0, sz1.Width, sz1.Height), GraphicsUnit.Pixel);
				}
				else
				{
					// Picks slice ImageIndex of the strip: with 16 pixel wide images, index 2
					// starts at x = 32.
					e.Graphics.DrawImage(owner.DisplayImage, e.ClipRectangle, new Rectangle(sz1.Width * this.ImageIndex, 0, sz1.Width, sz1.Height), GraphicsUnit.Pixel);
				}
			}

			ImageStrip owner;
			int imageIndex;
			Image image;
		}

		/// <summary>
		/// Read by UpdateSize only; changing it does not resize the control until the next layout
		/// or item change.
		/// </summary>
		public bool AutoSizeEnabled
		{
			get
			{
				return autoSizeEnabled;
			}
			set
			{
				autoSizeEnabled = value;
			}
		}

		public Image DisplayImage
		{
			get
			{
				return displayImage;
			}
			set
			{
				displayImage = value;
			}
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);

			if(this.Visible)
			{
				// Repaints at once when shown so the cells and borders are drawn fresh.
				this.Refresh();
			}
		}

		public void AddSelectionChanged(EventHandler value)
		{
			selectionChanged += value;
		}

		public void RemoveSelectionChanged(EventHandler value)
		{
			selectionChanged -= value;
		}
	}
}
