using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SysaVo.WinForms.Internal.UI
{
    /// <summary>
    /// A button that opens a drop-down panel with selectable image options.
    /// </summary>
    [ToolboxItem(false)]
    public class DropDownImageButton : DropdownButton
    {
        const int BORDER_SIZE = 2;
        const int PANEL_MAX_HEIGHT = 200;

        /// <summary>
        /// Created lazily through Items, so the field may still be null.
        /// </summary>
        private List<DropDownButtonOption> items;
        private DropDownButtonOption selectedItem;
        private EventHandler selectedValueChanged;
        private bool respectImageSize;
        private int itemsPerRow;
        private Image buttonImage;

        /// <summary>
        /// Gets or sets the on-value-changed event handler.
        /// </summary>
        public event EventHandler SelectedValueChanged { [MethodImpl(MethodImplOptions.Synchronized)] add { this.selectedValueChanged += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { this.selectedValueChanged -= value; } }

        /// <summary>
        /// Gets reference to the drop-down items
        /// </summary>
        public List<DropDownButtonOption> Items { get { return items ?? (items = new List<DropDownButtonOption>()); } }

        /// <summary>
        /// Gets or sets the index of the selected item.
        /// </summary>
        public int SelectedIndex
        {
            // Returns -1 when nothing is selected, since IndexOf of null finds no item unless the
            // list contains a null entry.
            get { return Items.IndexOf(selectedItem); }
            set
            {
                if (value < 0)
                    selectedItem = null;
                else
                {
                    // An out-of-range index clears the selection instead of throwing, and the
                    // change event is raised either way.
                    if (value >= Items.Count)
                        selectedItem = null;
                    else
                        selectedItem = Items[value];
                }

                OnSelectedValueChanged(this.selectedItem);
            }
        }

        /// <summary>
        /// Gets or sets the selected value.
        /// </summary>
        [Browsable(false)]
        public object SelectedValue
        {
            get { return SelectedItem == null ? null : SelectedItem.Value; }
            set
            {
                // Matching first checks reference equality, then Equals; options with a null value
                // only match a null value. The first match wins, and no match leaves the selection
                // empty.
                selectedItem = null;

                foreach (var item in Items)
                    if (item.Value == value)
                    {
                        selectedItem = item;
                        break;
                    }
                    else if (item.Value == null)
                        continue;
                    else if (item.Value.Equals(value))
                    {
                        selectedItem = item;
                        break;
                    }

                OnSelectedValueChanged(this.selectedItem);
            }
        }

        /// <summary>
        /// Gets the selected item.
        /// </summary>
        protected DropDownButtonOption SelectedItem { get { return this.selectedItem; } }

        /// <summary>
        /// Invoked when the selected value changes.
        /// </summary>
        /// <param name="sender"></param>
        protected virtual void OnSelectedValueChanged(object sender)
        {
            // Set the image
            if (selectedItem != null)
                this.ButtonImage = selectedItem.Image;

            // Dispatch the event
            if (this.selectedValueChanged != null)
                this.selectedValueChanged(this, EventArgs.Empty);

            // Repaint so the new image or text shows on the button.
            this.Invalidate();
        }

        /// <summary>
        /// Gets or sets a value indicating wether the assigned image should define the size of the button.
        /// </summary>
        public bool RespectImageSize
        {
            get { return respectImageSize; }
            set { respectImageSize = value; }
        }

        /// <summary>
        /// Gets or sets the number of items shown on each row of the drop-down.
        /// </summary>
        public int ItemsPerRow
        {
            get { return itemsPerRow; }
            set { itemsPerRow = value; }
        }

        /// <summary>
        /// Gets or sets the image drawn on the button.
        /// </summary>
        public Image ButtonImage
        {
            get { return buttonImage; }
            set { buttonImage = value; }
        }

        /// <summary>
        /// Returns an instance of <see cref="DropDownImageButton"/>
        /// </summary>
        public DropDownImageButton()
        {
            ItemsPerRow = 1;
        }

        /// <summary>
        /// Paints the inner part of the button.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="drawingRect"></param>
        /// <param name="clipRectangle"></param>
        protected override void DrawInnerImage(Graphics g, Rectangle drawingRect, Rectangle clipRectangle)
        {
            if (DesignMode)
                return;

            if (ButtonImage == null)
            {
                // With no image, the selected option's text is drawn instead; nothing is drawn
                // when neither exists.
                if (selectedItem == null || string.IsNullOrEmpty(selectedItem.Text))
                    return;
                
                SizeF textSize = g.MeasureString(this.selectedItem.Text, ControlStyleUtils.UIFont);
                var sizL = new SizeF(drawingRect.Width, textSize.Height);
                // The text is centered vertically on the clip rectangle rather than on the drawing
                // rectangle.
                var pos = new PointF(drawingRect.X, clipRectangle.Y + clipRectangle.Height / 2 - textSize.Height / 2f);

                // Draw the text
                g.DrawString(this.selectedItem.Text, ControlStyleUtils.UIFont, Enabled ? SystemBrushes.ControlText : SystemBrushes.GrayText, new RectangleF(pos, sizL));
            }
            else
            {
                Rectangle rc;

                // When set, the image keeps its own size and may draw beyond the drawing
                // rectangle.
                if (RespectImageSize)
                    rc = new Rectangle(drawingRect.Location, ButtonImage.Size);
                else
                    rc = drawingRect;

                // Draw the image
                g.DrawImage(ButtonImage, rc);
            }
        }

        /// <summary>
        /// Fills the Drop-down menu inner part.
        /// </summary>
        protected override void FillPanel()
        {
            int maxW = 0, maxH = 0;
            int counterX = 0, counterY = 0;

            // Create an inner contents
            Panel.Controls.Clear();
            var ctl = new Panel();
            ctl.Dock = DockStyle.Fill;
            ctl.Padding = new Padding(BORDER_SIZE);
            Panel.Controls.Add(ctl);

            // Fill the panel controls
            foreach (var item in Items)
            {
                var li = new DropDownButtonItem(item);
                // This first placement is provisional; the items are laid out again in a grid at
                // the end.
                li.Location = new Point(0, li.Height * counterX++);

                // Map the select mutation
                EventHandler antoSet;
                // The closure captures this item, so each item sets its own value and then closes
                // the panel.
                antoSet = new EventHandler(delegate { this.SelectedValue = li.Value; Panel.Close(); });
                li.Click += antoSet;

                ctl.Controls.Add(li);

                // Calculate the max width and height
                maxW = Math.Max(li.Width, maxW);
                maxH = Math.Max(li.Height, maxH);
            }

            // Set background color
            Panel.BackColor = MenuColors.MenuBackNotSelected;

            // Set the width of the drop-down
            Panel.Width = Math.Max(this.Width, maxW * ItemsPerRow);
            // Rows are rounded up, plus a border allowance. For example, 7 items with 3 per row
            // and 20-pixel items give 3 rows, so 60 + 6 = 66 pixels.
            Panel.Height = (int)(maxH * Math.Ceiling((decimal)Items.Count / (decimal)ItemsPerRow)) + BORDER_SIZE * 3;

            // Taller content is moved into a scrolling holder and the panel is capped at 200
            // pixels, so long lists scroll instead of growing off the screen.
            if (Panel.Height > PANEL_MAX_HEIGHT)
            {
                // Go and inflate the panels
                Panel.Controls.Remove(ctl);
                // The inner panel keeps its full height inside the holder so the holder has
                // something to scroll.
                ctl.Dock = DockStyle.Top;
                ctl.Height = Panel.Height;

                // Create another holder
                var ctl2 = new Panel()
                    {
                        Dock = DockStyle.Fill,
                        AutoScroll = true,
                        VerticalScroll = { Enabled = true, Visible = true },
                        HorizontalScroll = { Enabled = false, Visible = false },
                    };
                ctl2.Controls.Add(ctl);
                Panel.Controls.Add(ctl2);
                Panel.Height = PANEL_MAX_HEIGHT;
            }

            // Calculate the new position
            counterX = 0;
            counterY = 0;

            // Setup the positions
            foreach (DropDownButtonItem item in ctl.Controls)
            {
                // Position
                item.Location = new Point(counterX * maxW, counterY * maxH);

                // Rebuild the width
                item.Width = this.ItemsPerRow == 1 ? Panel.Width : maxW;

                // Increase horizontal count and wrap
                counterX++;
                // Wraps to the next row after every ItemsPerRow items; a value of zero would
                // divide by zero here and in the height calculation above.
                counterX %= this.ItemsPerRow;

                // Wrap horizontal
                if (counterX == 0)
                    counterY++;
            }
        }
    }
}
