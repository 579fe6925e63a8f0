/*
 * An owner-drawn list box that keeps its own check state, shows a remove button on the row under
 * the mouse, and lets the user edit a row's text in a floating text box. Check state is a list of
 * item indexes, so it refers to positions and is cleared when the data source changes. A mouse
 * press records whether it hit the check box or the remove button; those flags suppress selection
 * events and click handling, and the release then toggles the check or raises ItemRemoved. Editing
 * starts from two clicks on the same row, a double click, F2 or Return. The control raises
 * ItemTextChanged and ItemRemoved but never changes Items itself.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;

namespace SysaVo.WinForms.Data.Internal
{
    public class EditableCheckedListBox : ListBox
    {
        #region private data

        /// <summary>
        /// Extra pixels added to the item height in the constructor.
        /// </summary>
        private const Int32 AdditionalSpace = 6;
        /// <summary>
        /// Width of the remove button hit area at the right edge of a row; OnDrawItem uses the same
        /// width as a literal 22.
        /// </summary>
        private const Int32 RemoveButtonAdditionalSpace = 22;

        /// <summary>
        /// Positions of checked items, not the items themselves, kept in the order they were
        /// checked; ResetProperties replaces it with an empty list.
        /// </summary>
        private List<Int32> m_checkedIndexes;
        /// <summary>
        /// Index of the row under the mouse, or -1; it selects the hot check box state and decides
        /// which row draws the remove image.
        /// </summary>
        private Int32 m_lastItemIndex;
        /// <summary>
        /// Count of single clicks on m_lastItemClickedIndex; the second click on the same row opens
        /// the editor.
        /// </summary>
        private Int32 m_clicksOnItem;
        private Int32 m_lastItemClickedIndex;
        /// <summary>
        /// Set on mouse down when the press hits the check box or the remove button, then read by
        /// the selection overrides and the click handlers to tell such presses from ordinary item
        /// clicks.
        /// </summary>
        private Boolean m_clickOnCheckBox;
        private Boolean m_clickOnButton;
        private TextBox m_editTextBox;
        private ImageList m_removeImageList;

        #endregion

        #region public properties

        [System.ComponentModel.DefaultValue(false)]
        public Boolean ShowRemoveButton { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public Boolean ShowRemoveButtonOnLast { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public Boolean EnableEdit { get; set; }

        [System.ComponentModel.DefaultValue(true)]
        public Boolean ShowCheckBox { get; set; }

        #endregion

        #region public events

        public event EventHandler ItemTextChanged;

        public event EventHandler ItemRemoved;

        public event ItemCheckEventHandler ItemCheck;

        #endregion

        #region public methods

        public EditableCheckedListBox()
        {
            // OwnerDrawVariable routes painting to OnDrawItem; the enlarged ItemHeight is the row
            // height used by every layout calculation below.
            DrawMode = DrawMode.OwnerDrawVariable;
            ItemHeight += AdditionalSpace;

            // The edit box is a hidden child control that is moved over a row only while editing;
            // Multiline lets its height be set to the row height.
            m_editTextBox = new TextBox();
            m_editTextBox.Visible = false;
            m_editTextBox.Multiline = true;
            m_editTextBox.LostFocus += EditTextBox_LostFocus;
            m_editTextBox.KeyDown += EditTextBox_KeyDown;
            ShowCheckBox = true;

            HorizontalScrollbar = true;

            // Create and populate the ImageList
            m_removeImageList = new ImageList();
            m_removeImageList.ColorDepth = ColorDepth.Depth32Bit;
            m_removeImageList.ImageSize = new Size(16, 16);
            // AddStrip cuts the image into 16x16 frames; OnDrawItem uses frame 0 normally and
            // frame 1 while the button is pressed.
            m_removeImageList.Images.AddStrip(Resources.redXButton);

            Controls.Add(m_editTextBox);

            ResetProperties();
        }

        private void EditTextBox_KeyDown(Object sender, KeyEventArgs e)
        {
            // Return commits through HideEditTextBox; Escape only hides the box, and because
            // HideEditTextBox checks visibility first, the LostFocus that follows does not raise
            // the event.
            if (e.KeyData == Keys.Return)
            {
                HideEditTextBox();
            }
            else if (e.KeyData == Keys.Escape)
            {
                m_editTextBox.Visible = false;
            }
        }

        private void EditTextBox_LostFocus(Object sender, EventArgs e)
        {
            HideEditTextBox();
        }

        private void OnItemRemoved()
        {
            if (ItemRemoved != null)
            {
                ItemRemoved(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised before m_checkedIndexes changes, so handlers still see the previous state; a
        /// NewValue set by a handler is not read back.
        /// </summary>
        private void OnItemCheckedChanged(Int32 index, CheckState newState, CheckState currentState)
        {
            if (ItemCheck != null)
            {
                ItemCheck(this, new ItemCheckEventArgs(index, newState, currentState));
            }
        }

        /// <summary>
        /// Items come back in the order they were checked, not in list order.
        /// </summary>
        public List<Object> GetCheckedItems()
        {
            List<Object> res = new List<Object>();
            foreach (Int32 index in m_checkedIndexes)
            {
                res.Add(Items[index]);
            }

            return res;
        }

        /// <summary>
        /// Programmatic counterpart of a check box click. It raises ItemCheck only on a real change
        /// and repaints just that row; checking an already checked index does nothing.
        /// </summary>
        public void CheckItem(Int32 index, Boolean value)
        {
            if (value && !m_checkedIndexes.Contains(index))
            {
                OnItemCheckedChanged(index, CheckState.Checked, CheckState.Unchecked);

                m_checkedIndexes.Add(index);

                Invalidate(GetItemRectangle(index));
            }
            else if (!value && m_checkedIndexes.Contains(index))
            {
                OnItemCheckedChanged(index, CheckState.Unchecked, CheckState.Checked);

                m_checkedIndexes.Remove(index);

                Invalidate(GetItemRectangle(index));
            }
        }

        public void ShowEditTextBox()
        {
            // Relies on SelectedIndex naming an item; the internal callers check that range before
            // opening the editor.
            Rectangle r = GetItemRectangle(SelectedIndex);

            ShowEditTextBox(r, SelectedIndex);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Runs in the constructor and on every data source change; the horizontal extent restarts
        /// at 0 and grows again as rows are drawn.
        /// </summary>
        private void ResetProperties()
        {
            m_lastItemIndex = -1;
            m_lastItemClickedIndex = -1;
            m_checkedIndexes = new List<Int32>();
            m_clicksOnItem = 0;

            HorizontalExtent = 0;
        }

        /// <summary>
        /// Hit-tests a glyph-sized square at the left edge of the row, centred vertically as
        /// OnDrawItem places the glyph. Always false while check boxes are hidden.
        /// </summary>
        private Boolean CheckBoxPressed(MouseEventArgs e, Rectangle r)
        {
            if (!ShowCheckBox)
                return false;

            using (Graphics g = CreateGraphics())
            {
                Size glyphSize = CheckBoxRenderer.GetGlyphSize(g, System.Windows.Forms.VisualStyles.CheckBoxState.CheckedHot);
                r.Y += (r.Height - glyphSize.Height) / 2;
                r.Width = glyphSize.Width;
                r.Height = glyphSize.Height;
            }

            return r.Contains(e.Location);
        }

        /// <summary>
        /// Hit-tests a 22-pixel strip at the right edge of the control, moved left by the scroll
        /// bar width when all rows together are taller than the control. Example: a 200-pixel-wide
        /// control without a scroll bar accepts x from 178 to 199. Always false while
        /// ShowRemoveButton is off.
        /// </summary>
        private Boolean ButtonPressed(MouseEventArgs e, Rectangle r, Int32 index)
        {
            if (!ShowRemoveButton)
                return false;

            using (Graphics g = CreateGraphics())
            {
                if (ShowCheckBox)
                {
                    Size glyphSize = CheckBoxRenderer.GetGlyphSize(g, System.Windows.Forms.VisualStyles.CheckBoxState.CheckedHot);
                    r.X += glyphSize.Width + 2;
                }

                Object item = Items[index] ?? "";
                String strItemValue = item.ToString();
                SizeF fItemValue = g.MeasureString(strItemValue, this.Font);

                r.Width = RemoveButtonAdditionalSpace;
                r.X = this.Width - r.Width - (Items.Count * ItemHeight > this.Height ? ScrollBarRenderer.GetSizeBoxSize(g, System.Windows.Forms.VisualStyles.ScrollBarState.Disabled).Width : 0);
            }

            return r.Contains(e.Location);
        }

        /// <summary>
        /// Places the box over the text area of the row, right of the check box glyph plus 2
        /// pixels, loads the item's text fully selected and gives it focus. Does nothing while
        /// EnableEdit is off.
        /// </summary>
        private void ShowEditTextBox(Rectangle r, Int32 index)
        {
            if (!EnableEdit)
                return;

            Object item = Items[index] ?? "";
            String strItemValue = item.ToString();

            if (ShowCheckBox)
            {
                using (Graphics g = CreateGraphics())
                {
                    Size glyphSize = CheckBoxRenderer.GetGlyphSize(g, System.Windows.Forms.VisualStyles.CheckBoxState.CheckedHot);
                    r.X += glyphSize.Width + 2;
                    r.Width -= glyphSize.Width + 2;
                }
            }

            m_editTextBox.Location = new Point(r.X, r.Y);
            m_editTextBox.Size = new Size(r.Width, r.Height);
            m_editTextBox.Text = strItemValue;
            m_editTextBox.SelectAll();
            m_editTextBox.Visible = true;
            m_editTextBox.Focus();
        }

        /// <summary>
        /// The Visible check makes this run once per edit: hiding the box and focusing the list
        /// make the box lose focus, which calls back here and finds it hidden. The event's sender
        /// is the text box, so handlers read the new text from it; the item itself is not updated.
        /// </summary>
        private void HideEditTextBox()
        {
            if (m_editTextBox.Visible)
            {
                m_editTextBox.Visible = false;
                this.Focus();

                if (ItemTextChanged != null)
                {
                    ItemTextChanged(m_editTextBox, EventArgs.Empty);
                }
            }
        }

        #endregion

        #region protected methods

        protected override void OnDataSourceChanged(EventArgs e)
        {
            // Check indexes and click tracking refer to positions in the old data, so they are
            // dropped before the base raises its events.
            ResetProperties();

            base.OnDataSourceChanged(e);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            // Swallows the event when OnMouseDown saw a press on the check box or the remove
            // button, and clears both flags.
            if (m_clickOnCheckBox || m_clickOnButton)
            {
                m_clickOnCheckBox = false;
                m_clickOnButton = false;
                return;
            }

            base.OnSelectedIndexChanged(e);
        }

        protected override void OnSelectedValueChanged(EventArgs e)
        {
            if (m_clickOnCheckBox || m_clickOnButton)
            {
                m_clickOnCheckBox = false;
                m_clickOnButton = false;
                return;
            }

            base.OnSelectedValueChanged(e);
        }

        /// <summary>
        /// Paints the background, check box, text and, for the hovered row, the remove image, then
        /// widens HorizontalExtent to fit the check box plus the text. The extent only grows here.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // exit if there is no items
            Int32 index = e.Index;
            if (index < 0 || index >= Items.Count)
                return;

            Graphics g = e.Graphics;
            Rectangle r = e.Bounds;
            r.X += 1;

            Boolean isItemSelected = ((e.State & DrawItemState.Selected) != 0);
            if (isItemSelected)
                g.FillRectangle(new SolidBrush(SystemColors.Highlight), r);
            else
                g.FillRectangle(new SolidBrush(SystemColors.Window), r);

            Boolean mouseOver = index == m_lastItemIndex;

            Int32 postString = 0;

            // draw check box
            if (ShowCheckBox)
            {
                Boolean itemChecked = m_checkedIndexes.Contains(index);
                CheckBoxState cbState = mouseOver ? (itemChecked ? CheckBoxState.CheckedHot : CheckBoxState.UncheckedHot) : (itemChecked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
                Size glyphSize = CheckBoxRenderer.GetGlyphSize(g, cbState);
                // Vertical centring. With bounds Y=20, height 19 and a 13-pixel glyph, (20 + 39 -
                // 13) / 2 = 23, three pixels below the top.
                CheckBoxRenderer.DrawCheckBox(g, new Point(r.X, (r.Y + r.Bottom - glyphSize.Height) / 2), cbState);
                postString += glyphSize.Width + 2;

                r.X += postString;
                r.Width -= postString;
            }

            // draw item text
            Object item = Items[index] ?? "";
            String strItemValue = item.ToString();
            SizeF fItemValue = g.MeasureString(strItemValue, e.Font);
            Color textColor = isItemSelected ? SystemColors.HighlightText : SystemColors.WindowText;
            using (Brush textBrush = new SolidBrush(textColor))
                g.DrawString(strItemValue, e.Font, textBrush, new Point(r.X, (r.Y + r.Bottom - (Int32)fItemValue.Height) / 2));

            // draw remove button
            if (ShowRemoveButton)
            {
                if (mouseOver)
                {
                    // The last row gets no remove image unless ShowRemoveButtonOnLast is set.
                    if (ShowRemoveButtonOnLast || index < (Items.Count - 1))
                    {
                        r.Width = 22;
                        r.X = this.Width - r.Width - (Items.Count * ItemHeight > this.Height ? ScrollBarRenderer.GetSizeBoxSize(g, System.Windows.Forms.VisualStyles.ScrollBarState.Disabled).Width : 0);
                        // Centres the 16-pixel image within the row height.
                        r.Y += (ItemHeight - 16) / 2;
                        g.DrawImage(m_clickOnButton ? m_removeImageList.Images[1] : m_removeImageList.Images[0], r.Location);
                    }
                }
            }

            // The remove button width is not counted in the extent.
            postString += (Int32)fItemValue.Width;
            HorizontalExtent = Math.Max(HorizontalExtent, postString);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Int32 index = IndexFromPoint(e.X, e.Y);
            if (index < 0 || index >= Items.Count)
                return;

            Rectangle r = GetItemRectangle(index);

            // Both hit tests are stored for the selection overrides and the click handlers that
            // run after this press.
            m_clickOnCheckBox = CheckBoxPressed(e, r);
            m_clickOnButton = ButtonPressed(e, r, index);

            if (m_clickOnButton)
            {
                // Repaints the row so the pressed image is shown.
                Invalidate(r);
            }

            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            Int32 index = IndexFromPoint(e.X, e.Y);
            if (index < 0 || index >= Items.Count)
                return;

            Rectangle r = GetItemRectangle(index);

            m_clickOnCheckBox = CheckBoxPressed(e, r);
            // The press is over, so the repaint below draws the normal image; the button hit is
            // tested again directly instead of through the flag.
            m_clickOnButton = false;

            // Toggling raises ItemCheck with the old state before the list is updated.
            if (m_clickOnCheckBox)
            {
                if (m_checkedIndexes.Contains(index))
                {
                    OnItemCheckedChanged(index, CheckState.Unchecked, CheckState.Checked);

                    m_checkedIndexes.Remove(index);
                }
                else
                {
                    OnItemCheckedChanged(index, CheckState.Checked, CheckState.Unchecked);

                    m_checkedIndexes.Add(index);
                }
            }
            else if (ButtonPressed(e, r, index))
            {
                OnItemRemoved();
            }

            // Repaints the row to show the new check state or to release the pressed image.
            Invalidate(r);

            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            Int32 index = IndexFromPoint(e.Location);
            if (index < 0 || index >= Items.Count)
                return;

            // Only a move onto a different row repaints, both the old and the new row, so the
            // hover effects follow the mouse.
            if (index != m_lastItemIndex)
            {
                if (m_lastItemIndex >= 0)
                    Invalidate(GetItemRectangle(m_lastItemIndex));

                m_lastItemIndex = index;
                Invalidate(GetItemRectangle(index));
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            if (m_lastItemIndex >= 0)
            {
                Invalidate(GetItemRectangle(m_lastItemIndex));
                m_lastItemIndex = -1;
            }
        }

        /// <summary>
        /// Two single clicks on the same row open the editor, however far apart in time. Example:
        /// clicking row 3 sets the count to 1, and clicking row 3 again reaches 2, opens the editor
        /// and resets the count to 0. Clicking row 3 and then row 5 restarts the count at 1 for row
        /// 5.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            if (SelectedIndex < 0 || SelectedIndex >= Items.Count)
                return;

            // Clicks on the check box or the remove button do not count and skip the base Click
            // event.
            if (m_clickOnCheckBox || m_clickOnButton)
                return;

            if (m_lastItemClickedIndex != SelectedIndex)
            {
                m_clicksOnItem = 0;
                m_lastItemClickedIndex = SelectedIndex;
            }

            if (++m_clicksOnItem == 2)
            {
                m_clicksOnItem = 0;
                Rectangle r = GetItemRectangle(SelectedIndex);

                ShowEditTextBox(r, SelectedIndex);
            }

            base.OnClick(e);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            if (SelectedIndex < 0 || SelectedIndex >= Items.Count)
                return;

            if (m_clickOnCheckBox || m_clickOnButton)
                return;

            Rectangle r = GetItemRectangle(SelectedIndex);

            ShowEditTextBox(r, SelectedIndex);

            base.OnDoubleClick(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Return opens the editor here; while the edit box has focus, Return is handled by
            // EditTextBox_KeyDown instead.
            if (e.KeyData == Keys.F2 || e.KeyData == Keys.Return)
            {
                if (SelectedIndex >= 0 && SelectedIndex < Items.Count)
                {
                    Rectangle r = GetItemRectangle(SelectedIndex);

                    ShowEditTextBox(r, SelectedIndex);
                }
            }
            else if (e.KeyData == Keys.Delete)
            {
                // Delete only raises ItemRemoved, with no argument naming the item; the list
                // itself is left unchanged.
                OnItemRemoved();
            }

            base.OnKeyDown(e);
        }

        #endregion
    }
}
