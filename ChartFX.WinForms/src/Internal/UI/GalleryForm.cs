/*
 * Shows a drop-down gallery of chart-type items for one category. It splits the items that apply
 * to the current chart between a 2D and a 3D image strip, and radio buttons switch between the two
 * strips. InitializeForm builds the controls and fills the strips once. LoadState clears the
 * selection and picks which strip is visible. Picking an item applies it to the chart and closes
 * the owning menu. All forms share one strip bitmap, counted in s_galleryImageUsers and released
 * when the last form is disposed.
 */
using System;
using System.Windows.Forms;
using ChartFX.WinForms.Adornments;
using System.Drawing;
using ChartFX.WinForms.Internal.Galleries;
using ChartFX.WinForms.Properties;

namespace ChartFX.WinForms.Internal.UI
{
	internal class GalleryForm : DropDownMenuForm
	{
		/// <summary>
		/// Pixel side of each item image; the cells in Refresh_ are sized from it.
		/// </summary>
		private const int ImageItemSize = 48;
		private string m_galleryCategory;
		private bool m_hasItems;
		private bool m_itemsLoaded;
		private static Image s_galleryImage;
		/// <summary>
		/// Number of forms holding s_galleryImage; Dispose frees the bitmap when this drops to zero
		/// or below.
		/// </summary>
		private static int s_galleryImageUsers;
		private bool m_usesGalleryImage;
		/// <summary>
		/// True while LoadState adjusts the strips, so a selection event raised then applies the
		/// item but leaves the menu open.
		/// </summary>
		private bool m_toggling;
		private System.ComponentModel.IContainer components = null;
		private FlowLayoutPanel m_2D3DRadiosPanel;
		private RadioButton m_radio2D;
		private RadioButton m_radio3D;
		private ImageStrip m_imageList2D;
		private ImageStrip m_imageList3D;
		private Label m_separator;

		/// <summary>
		/// Clears and reconfigures both strips before filling them; after one full load
		/// m_itemsLoaded stays true, so this does nothing on later calls.
		/// </summary>
		private void LoadItems()
		{
			if (m_itemsLoaded)
				return;
			Refresh_();
			PopulateItems(false);
		}
		internal void PopulateItems(bool updateOnlyCount)
		{
			if (m_itemsLoaded)
				return;
			// A count-only pass leaves m_itemsLoaded false, so IsCategoryVisible can run first
			// without blocking the later full fill.
			m_itemsLoaded = !updateOnlyCount;
			// With no category name, items come from the extension category keyed by the
			// container's command id; otherwise they come from the named category.
			GalleryItem[] items = (String.IsNullOrEmpty(m_galleryCategory))
				? Chart.Extensions.GalleryCategories[ItemContainer.CommandId].GalleryItems
				: GalleryItems.GetCategory(m_galleryCategory);
			m_hasItems = false;
			for (int pos = 0; pos < items.Length; pos++)
			{
				GalleryItem gi = items[pos];
				// Items that do not fit the chart are skipped; the data analysis transformer is
				// passed only when the chart has one.
				if (!GalleryItemHelper.ItemAppliesForChartType(gi, Chart, Chart.DataSourceSettings.HasDataAnalysisTransformer ? Chart.DataSourceSettings.DataAnalysisTransformer : null))
					continue;
				if (!updateOnlyCount)
				{
					if (gi.Is3D)
						m_imageList3D.Items.Add(gi);
					else
						m_imageList2D.Items.Add(gi);
				}
				// Set even in count-only mode, so m_hasItems ends true only if at least one item
				// passed the filter.
				m_hasItems = true;
			}
		}
		private void Refresh_()
		{
			Refresh_(m_imageList2D);
			Refresh_(m_imageList3D);
		}
		private void Refresh_(ImageStrip imageList)
		{
			imageList.Items.Clear();
			imageList.ColumnCount = 3;
			imageList.Spacing = 3;
			imageList.ImageSize = new Size(ImageItemSize, ImageItemSize);
			// With 48-pixel images each cell is 76 by 88, leaving a margin around every image.
			imageList.CellSize = new Size(ImageItemSize + 28, ImageItemSize + 40);
			Init(imageList);
		}
		/// <summary>
		/// The 2D/3D switch is only useful when both strips have items.
		/// </summary>
		private bool IsAttached3DVisible
		{
			get
			{
				return m_imageList2D.Items.Count > 0 && m_imageList3D.Items.Count > 0;
			}
		}
		/// <summary>
		/// An empty 2D strip gives true and an empty 3D strip gives false; with both filled,
		/// View3D.Enabled decides, so 4 2D and 2 3D items on a 3D chart open on the 3D strip.
		/// </summary>
		private bool Show3DByDefault
		{
			get
			{
				if (m_imageList2D.Items.Count == 0)
					return true;
				if (m_imageList3D.Items.Count <= 0)
					return false;
				return Chart.View3D.Enabled;
			}
		}
		/// <summary>
		/// A hidden category is reported invisible without counting; otherwise a count-only pass
		/// decides.
		/// </summary>
		internal bool IsCategoryVisible(object ItemContainer)
		{
			if (Chart.Extensions.HiddenCategories.Contains(m_galleryCategory))
				return false;
			PopulateItems(true);
			return m_hasItems;
		}
		private void ApplySelection(ImageStrip imageList)
		{
			GalleryItem item = (GalleryItem)imageList.SelectedItem;
			if (item != null)
			{
				item.Apply(Chart);
				Chart.Data.SetCounts(0, 0, false);
			}
		}
		public GalleryForm(string category)
		{
			m_galleryCategory = category;
		}
		private void ImageList_ItemClick(object sender, EventArgs e)
		{
			ApplySelection((ImageStrip)sender);
			if (m_toggling)
				return;
			((Form)ItemContainer.ContextMenu).Close();
		}
		private void m_radio3D_CheckedChanged(object sender, EventArgs e)
		{
			m_imageList3D.Visible = m_radio3D.Checked;
			m_imageList2D.Visible = !m_radio3D.Checked;
		}
		private void Init(ImageStrip imageList)
		{
			imageList.DisplayImage = s_galleryImage;
		}
		#region DropDownMenu Overrides
		public override void LoadState(Object State)
		{
			base.LoadState(State);
			m_toggling = true;
			m_imageList2D.SuspendLayout();
			m_imageList3D.SuspendLayout();
			LoadItems();
			// Clearing both selections means no item shows as picked when the form appears.
			m_imageList2D.SelectedIndex = m_imageList3D.SelectedIndex = -1;
			m_imageList3D.ResumeLayout(true);
			m_imageList2D.ResumeLayout(true);
			m_2D3DRadiosPanel.Visible = IsAttached3DVisible;
			// Both strips start hidden and 2D starts checked, so when 3D is not the default no
			// CheckedChanged fires and the handler is called directly to show the 2D strip.
			if (!Show3DByDefault)
				m_radio3D_CheckedChanged(m_radio3D, EventArgs.Empty);
			else
				m_radio3D.Checked = true;
			m_toggling = false;
		}
		public override System.Drawing.Size DefaultSize
		{
			get
			{
				return new System.Drawing.Size(252, 313);
			}
		}
		public override void InitializeForm()
		{
			// The shared bitmap is loaded on first use and loaded again after the last user has
			// disposed it.
			if (s_galleryImage == null)
				s_galleryImage = ImageResources.GalleryStripBitmap;
			// The flag limits each form to one increment of the user count, matched by one
			// decrement in Dispose.
			if (!m_usesGalleryImage)
			{
				m_usesGalleryImage = true;
				s_galleryImageUsers++;
			}
			InitializeComponent();
			LoadItems();
			m_imageList2D.AddSelectionChanged(new EventHandler(this.ImageList_ItemClick));
			m_imageList3D.AddSelectionChanged(new EventHandler(this.ImageList_ItemClick));
		}
		#endregion
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
				if (m_usesGalleryImage)
				{
					m_usesGalleryImage = false;
					s_galleryImageUsers--;
				}
				if (s_galleryImage != null && s_galleryImageUsers <= 0)
				{
					// The strip image is static and shared, so it is released only when the last
					// form using it is disposed; the next InitializeForm reloads it.
					s_galleryImage.Dispose();
					s_galleryImage = null;
				}
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.m_radio2D = new System.Windows.Forms.RadioButton();
			this.m_radio3D = new System.Windows.Forms.RadioButton();
			this.m_2D3DRadiosPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.m_separator = new System.Windows.Forms.Label();
			this.m_imageList2D = new ImageStrip();
			this.m_imageList3D = new ImageStrip();
			this.m_2D3DRadiosPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_radio2D
			// 
			this.m_radio2D.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.m_radio2D.AutoSize = true;
			this.m_radio2D.BackColor = System.Drawing.Color.Transparent;
			this.m_radio2D.Checked = true;
			this.m_2D3DRadiosPanel.SetFlowBreak(this.m_radio2D, true);
			this.m_radio2D.Location = new System.Drawing.Point(142, 0);
			this.m_radio2D.Margin = new System.Windows.Forms.Padding(0);
			this.m_radio2D.Name = "m_radio2D";
			this.m_radio2D.Size = new System.Drawing.Size(55, 24);
			this.m_radio2D.TabIndex = 2;
			this.m_radio2D.TabStop = true;
			this.m_radio2D.Text = "&2D";
			this.m_radio2D.UseVisualStyleBackColor = false;
			// 
			// m_radio3D
			// 
			this.m_radio3D.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.m_radio3D.AutoSize = true;
			this.m_radio3D.BackColor = System.Drawing.Color.Transparent;
			this.m_radio3D.Location = new System.Drawing.Point(197, 0);
			this.m_radio3D.Margin = new System.Windows.Forms.Padding(0);
			this.m_radio3D.Name = "m_radio3D";
			this.m_radio3D.Size = new System.Drawing.Size(55, 24);
			this.m_radio3D.TabIndex = 3;
			this.m_radio3D.Text = "3D";
			this.m_radio3D.UseVisualStyleBackColor = false;
			this.m_radio3D.CheckedChanged += new System.EventHandler(this.m_radio3D_CheckedChanged);
			// 
			// m_2D3DRadiosPanel
			// 
			this.m_2D3DRadiosPanel.AutoSize = true;
			this.m_2D3DRadiosPanel.Controls.Add(this.m_radio3D);
			this.m_2D3DRadiosPanel.Controls.Add(this.m_radio2D);
			this.m_2D3DRadiosPanel.Controls.Add(this.m_separator);
			this.m_2D3DRadiosPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_2D3DRadiosPanel.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
			this.m_2D3DRadiosPanel.Location = new System.Drawing.Point(0, 0);
			this.m_2D3DRadiosPanel.Margin = new System.Windows.Forms.Padding(0);
			this.m_2D3DRadiosPanel.Name = "m_2D3DRadiosPanel";
			this.m_2D3DRadiosPanel.Size = new System.Drawing.Size(252, 25);
			this.m_2D3DRadiosPanel.TabIndex = 6;
			// 
			// m_separator
			// 
			this.m_separator.BackColor = System.Drawing.SystemColors.ControlDark;
			this.m_2D3DRadiosPanel.SetFlowBreak(this.m_separator, true);
			this.m_separator.Location = new System.Drawing.Point(-1, 24);
			this.m_separator.Name = "m_separator";
			this.m_separator.Size = new System.Drawing.Size(250, 1);
			this.m_separator.TabIndex = 10;
			// 
			// m_imageList2D
			// 
			this.m_imageList2D.AutoSizeEnabled = true;
			this.m_imageList2D.ColumnCount = 3;
			this.m_imageList2D.CellSize = new System.Drawing.Size(0, 0);
			this.m_imageList2D.ImageSize = new System.Drawing.Size(0, 0);
			this.m_imageList2D.DisplayImage = null;
			this.m_imageList2D.Spacing = 10;
			this.m_imageList2D.Location = new System.Drawing.Point(0, 28);
			this.m_imageList2D.Margin = new System.Windows.Forms.Padding(0);
			this.m_imageList2D.Name = "m_imageList2D";
			this.m_imageList2D.Size = new System.Drawing.Size(252, 289);
			this.m_imageList2D.TabIndex = 7;
			this.m_imageList2D.Visible = false;
			// 
			// m_imageList3D
			// 
			this.m_imageList3D.AutoSizeEnabled = true;
			this.m_imageList3D.ColumnCount = 3;
			this.m_imageList3D.CellSize = new System.Drawing.Size(0, 0);
			this.m_imageList3D.ImageSize = new System.Drawing.Size(0, 0);
			this.m_imageList3D.DisplayImage = null;
			this.m_imageList3D.Spacing = 10;
			this.m_imageList3D.Location = new System.Drawing.Point(0, 28);
			this.m_imageList3D.Margin = new System.Windows.Forms.Padding(0);
			this.m_imageList3D.Name = "m_imageList3D";
			this.m_imageList3D.Size = new System.Drawing.Size(252, 288);
			this.m_imageList3D.TabIndex = 8;
			this.m_imageList3D.Visible = false;
			// 
			// GalleryForm
			// 
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.m_2D3DRadiosPanel);
			this.Controls.Add(this.m_imageList3D);
			this.Controls.Add(this.m_imageList2D);
			this.Name = "GalleryForm";
			this.Size = new System.Drawing.Size(252, 317);
			this.Controls.SetChildIndex(this.m_imageList2D, 0);
			this.Controls.SetChildIndex(this.m_imageList3D, 0);
			this.Controls.SetChildIndex(this.m_2D3DRadiosPanel, 0);
			this.m_2D3DRadiosPanel.ResumeLayout(false);
			this.m_2D3DRadiosPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
