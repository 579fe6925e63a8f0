/*
 * Builds a drop-down page that edits one chart data field's place in the chart's sorting list:
 * whether it sorts ascending or descending, and where it sits in the sort order. LoadState takes
 * the field from the hosting SortingMenuItem, then UpdateFormLayout applies colors and
 * UpdateItemStatus reads the chart's sorting collection. Each button click changes the field or
 * the collection in place, moves the matching context-menu entry to mirror the new order, and
 * repaints the chart with a data bind. InitializeForm creates the controls and captures the
 * colors, so it has to run before LoadState.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ChartFX.WinForms.Properties;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;
using SysaVo.WinForms.Internal.UI;

namespace ChartFX.WinForms.Internal.UI
{
    partial class SortingForm : DropDownMenuForm
    {
        /// <summary>
        /// Steps passed to MoveItem: -1 moves the field one place earlier in the sort order, +1 one
        /// place later.
        /// </summary>
        private const int DataFieldMoveUp = -1;
        private const int DataFieldMoveDown = 1;
        /// <summary>
        /// Indexes into the 16x16 arrow strip that InitializeForm loads; the disabled variants are
        /// shown when a move is out of range.
        /// </summary>
        private const int UpImageIndex = 0;
        private const int DownImageIndex = 1;
        private const int DisabledUpImageIndex = 2;
        private const int DisabledDownImageIndex = 3;
        /// <summary>
        /// Indexes into the ascending/descending strip used by the two direction buttons.
        /// </summary>
        private const int HorizontalImageIndex = 0;
        private const int VerticalImageIndex = 1;
        private const int ImageWidth = 16;
        private const int ImageHeight = 16;

        /// <summary>
        /// Re-read from the chart in every UpdateItemStatus call, so it follows the chart's current
        /// sorting collection.
        /// </summary>
        private DataFieldCollection m_dataFieldCollection;
        /// <summary>
        /// The field this page edits, taken from the menu item's BoundField in LoadState.
        /// </summary>
        private DataField m_dataField;
        /// <summary>
        /// The context-menu entry for the field; it is moved together with the field so the menu
        /// order matches the sort order.
        /// </summary>
        private SortingMenuItem m_menuItem;
        private bool drawTopDottedLine;

        /// <summary>
        /// Gets or sets whether a dotted line is drawn along the top of the page, setting it off
        /// from the menu items above.
        /// </summary>
        private bool DrawTopDottedLine
        {
            get { return drawTopDottedLine; }
            // Invalidate forces OnPaint to run again, so the line appears or disappears at once.
            set
            {
                drawTopDottedLine = value;
                Invalidate();
            }
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // Drawn after the base paint so the one-pixel line at y = 0 lies on top of the
            // background.
            base.OnPaint(e);
            if (drawTopDottedLine)
            {
                using (System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.SystemColors.ControlDark))
                {
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                    e.Graphics.DrawLine(pen, 0, 0, Width, 0);
                }
            }
        }
        private Color m_submenuBorderColor;
        private Color m_highlighBorderColor;
        private Color m_highlightBackColor;
        private Color m_checkButtonBackHighlightColor;
        private Color m_controlButtonBackColor;
        private Color m_separatorColor;

        public SortingForm()
            : base()
        {
        }

        /// <summary>
        /// The field's position in the sort order. MoveItem adds a step to this value to get the
        /// target slot.
        /// </summary>
        private int IndexOfSelectedDataField
        {
            get { return m_dataFieldCollection.IndexOf(m_dataField); }
        }

        /// <summary>
        /// With an empty collection Up stays enabled, because OnMoveUpFieldClick adds the field as
        /// the first sort field in that case.
        /// </summary>
        private bool CanMoveUp
        {
            get { return IndexOfSelectedDataField > 0 || m_dataFieldCollection.Count == 0; }
        }

        /// <summary>
        /// For a field at index 2 of 3 fields, 2 + 1 &lt; 3 is false, so Down shows the disabled
        /// image.
        /// </summary>
        private bool CanMoveDown
        {
            get { return IndexOfSelectedDataField + 1 < m_dataFieldCollection.Count; }
        }

        private void UpdateItemStatus()
        {
            m_dataFieldCollection = Chart.DataSourceSettings.DataAnalysisTransformer.Sorting;
            // The position and direction controls are shown only while the field is part of the
            // sorting collection.
            m_contentPanel2.Visible = m_dataFieldCollection.Contains(m_dataField);
            // Any direction other than Ascending checks the descending button.
            bool downStatus = (m_dataField.SortDirection == SortDirection.Ascending);
            m_ascendingButton.Checked = downStatus;
            m_descendingButton.Checked = !downStatus;
            UpdateButtonImage();
        }

        protected override void LoadStrings(IAmbient ambient)
        {
            m_sortingOrderLabel.Text = ambient.GetStringFromTable("SortingOrder");
            m_positionLabel.Text = ambient.GetStringFromTable("Position");
            m_ascendingButton.Text = ambient.GetStringFromTable("AscendingSortingOrder");
            m_descendingButton.Text = ambient.GetStringFromTable("DescendingSortingOrder");
            m_moveUpButton.Text = ambient.GetStringFromTable("MoveUpSortingField");
            m_moveDownButton.Text = ambient.GetStringFromTable("MoveDownSortingField");
        }

        private void UpdateButtonImage()
        {
            // Only the image changes; the buttons stay clickable, and MoveItem ignores a move out
            // of range.
            m_moveUpButton.ImageIndex = (!CanMoveUp) ? DisabledUpImageIndex : UpImageIndex;
            m_moveDownButton.ImageIndex = (CanMoveDown) ? DownImageIndex : DisabledDownImageIndex;
        }

        public override void LoadState(object state)
        {
            base.LoadState(state);

            // The hosting menu item has to be a SortingMenuItem, or this cast throws
            // InvalidCastException.
            m_menuItem = (SortingMenuItem)ItemContainer.MenuItem;
            m_dataField = m_menuItem.BoundField;
            UpdateFormLayout();
        }

        private void OnAscendingButtonClick(object sender, EventArgs e)
        {
            // AutoCheck is off, so the check marks are set here by hand. Clicking the direction
            // that is already active returns early and skips the data-bind repaint.
            if (m_dataField.SortDirection != SortDirection.Ascending)
            {
                m_dataField.SortDirection = SortDirection.Ascending;
                m_ascendingButton.Checked = true;
                m_descendingButton.Checked = false;
                Chart.Repaint(RepaintFlags.DataBind);
            }
        }

        private void OnDescendingButtonClick(object sender, EventArgs e)
        {
            if (m_dataField.SortDirection != SortDirection.Descending)
            {
                m_dataField.SortDirection = SortDirection.Descending;
                m_descendingButton.Checked = true;
                m_ascendingButton.Checked = false;
                Chart.Repaint(RepaintFlags.DataBind);
            }
        }

        /// <summary>
        /// Example with fields [A, B, C], B selected and step -1: the target is 0, so B is removed
        /// ([A, C]) and then inserted at 0 ([B, A, C]). The menu item is moved to index 1, one past
        /// the field's index, as in OnMoveUpFieldClick.
        /// </summary>
        private void MoveItem(int step)
        {
            int itemIndex = IndexOfSelectedDataField + step;

            // A step past either end, such as +1 from the last field, does nothing at all.
            if (itemIndex >= 0 && itemIndex < m_dataFieldCollection.Count)
            {
                m_dataFieldCollection.Remove(m_dataField);
                m_dataFieldCollection.Insert(itemIndex, m_dataField);
                ContextMenuItemBase.MoveItem(m_menuItem, itemIndex + 1);
                UpdateButtonImage();
                // Menu positions are recalculated after the move so the entries are laid out in
                // their new order.
                ItemContainer.ContextMenu.RecalcItemLocation();
                Chart.Repaint(RepaintFlags.DataBind);
            }
        }

        private void OnMoveUpFieldClick(object sender, EventArgs e)
        {
            // With no sort fields, Up makes this field the only sort field instead of moving it.
            if (m_dataFieldCollection.Count == 0)
            {
                m_dataFieldCollection.Add(m_dataField);
                ItemContainer.ContextMenu.MenuItems.Remove(m_menuItem);
                // Inserts one past the field's new index in the sort collection, which is 0 after
                // the Add above, so the menu item follows the leading menu entry as in MoveItem.
                ItemContainer.ContextMenu.MenuItems.Insert(IndexOfSelectedDataField + 1, m_menuItem);
                UpdateButtonImage();
                ItemContainer.ContextMenu.RecalcItemLocation();
                // The menu is repainted explicitly after its item list is rebuilt here.
                ItemContainer.ContextMenu.Invalidate();
                Chart.Repaint(RepaintFlags.DataBind);
            }
            else
            {
                MoveItem(DataFieldMoveUp);
            }
        }

        private void OnMoveDownFieldClick(object sender, EventArgs e)
        {
            MoveItem(DataFieldMoveDown);
        }

        private void UpdateFormLayout()
        {
            // Applies the colors captured in InitializeForm. AutoCheck is turned off on the move
            // buttons so a click does not leave them checked.
            m_ascendingButton.CheckedBackColor = m_descendingButton.CheckedBackColor = m_checkButtonBackHighlightColor;
            m_ascendingButton.CheckedMouseOverBackColor = m_descendingButton.CheckedMouseOverBackColor = m_checkButtonBackHighlightColor;
            m_ascendingButton.UnCheckedMouseOverBackColor = m_descendingButton.UnCheckedMouseOverBackColor = BackColor;
            m_ascendingButton.CheckedMouseOverBorderColor = m_descendingButton.CheckedMouseOverBorderColor = m_highlighBorderColor;
            m_ascendingButton.UnCheckedMouseDownBackColor = m_descendingButton.UnCheckedMouseDownBackColor = m_highlightBackColor;
            m_moveUpButton.UnCheckedMouseDownBackColor = m_moveDownButton.UnCheckedMouseDownBackColor = m_highlightBackColor;
            m_moveUpButton.UnCheckedMouseOverBackColor = m_moveDownButton.UnCheckedMouseOverBackColor = m_highlightBackColor;
            m_moveUpButton.AutoCheck = m_moveDownButton.AutoCheck = false;

            UpdateItemStatus();
        }

        public override void InitializeForm()
        {
            InitializeComponent();

            ImageList leftImageList = new ImageList();
            ImageList rightImageList = new ImageList();
            leftImageList.ColorDepth = rightImageList.ColorDepth = ColorDepth.Depth32Bit;
            leftImageList.ImageSize = rightImageList.ImageSize = new Size(ImageWidth, ImageHeight);
            // AddStrip cuts the bitmap into 16x16 images in left-to-right order, and the
            // image-index constants refer to that order.
            leftImageList.Images.AddStrip(ImageResources.UpDownArrowsBitmap);
            rightImageList.Images.AddStrip(ImageResources.AscendingDescendingBitmap);
            m_moveDownButton.ImageList = m_moveUpButton.ImageList = leftImageList;
            m_ascendingButton.ImageList = m_descendingButton.ImageList = rightImageList;
            m_ascendingButton.ImageIndex = HorizontalImageIndex;
            m_descendingButton.ImageIndex = VerticalImageIndex;

            m_submenuBorderColor = MenuColors.MenuBorderHighlighted;
            m_separatorColor = MenuColors.MenuBorderSeparatorLight;
            m_highlighBorderColor = MenuColors.MenuBorderHighlighted;
            m_checkButtonBackHighlightColor = MenuColors.MenuBackHighlighted;
            m_highlightBackColor = ProfessionalColors.MenuStripGradientBegin;
            m_controlButtonBackColor = BackColor;
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the designer's components container, if one was created, before the base
            // class disposes.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

    }

    class SortingContainer : MenuContainer<SortingForm>
    {
        public SortingContainer()
            : base()
        {
            // GrowAndShrink lets the container follow the size of the hosted form, both growing
            // and shrinking with it.
            ApplyStandardControlStyles = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
        }
    }
}
