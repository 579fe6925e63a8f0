/*
 * Shows a one-row strip of fixed-size swatch thumbnails between two scroll buttons. Images arrive
 * through AddImageStrip, and each one becomes a PictureBox. UpdateImages then puts into the middle
 * panel only the boxes that fit, starting at _firstShowingImageIndex. The two buttons move that
 * offset by one and rebuild the panel. Clicking a box sets SelectedIndex, which recolors the
 * chosen box and raises SelectionChanged. Mouse handlers tint unselected boxes on hover and swap
 * each button's background among its normal, pressed and hover images.
 */
using SysaVo.WinForms.Internal.UI;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ChartFX.WinForms.Internal.UI
{
    internal class ImageScrollPanel : UserControl
    {
        private ImageList _m_imageListSwatches;
        private ImageList _m_imageListScrollBtns;
        /// <summary>
        /// Index of the leftmost image on screen. It stays between 0 and the last offset that still
        /// fills every slot.
        /// </summary>
        private int _firstShowingImageIndex;
        private int m_currentImageKey;
        /// <summary>
        /// Holds one box per swatch, where box i always shows image i. It stays null until
        /// UpdateImages runs with at least one image loaded.
        /// </summary>
        private PictureBox[] m_showingPictureBoxes;
        /// <summary>
        /// The box drawn in the highlight color. The hover handlers compare boxes against it by
        /// reference, so the selected box keeps its color.
        /// </summary>
        private PictureBox _m_pictureBoxCurrentSelected;
        private IContainer components;
        private Button button1;
        private Button button2;
        private Panel panel1;
        private const int ImageWidth = 46;

        public ImageScrollPanel()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            InitializeComponent();
            _m_imageListSwatches = new ImageList();
            _m_imageListSwatches.ImageSize = new Size(ImageWidth, ImageWidth);
            _m_imageListScrollBtns = new ImageList();
            // Slices the button bitmap into 8x54 images. Indices 0, 1 and 2 are button1's normal,
            // pressed and hover looks, and 3, 4 and 5 are button2's.
            _m_imageListScrollBtns.ImageSize = new Size(8, 54);
            _m_imageListScrollBtns.Images.AddStrip(Properties.ImageResources.ImageListButtonBitmap);
            button1.BackgroundImage = _m_imageListScrollBtns.Images[0];
            button2.BackgroundImage = _m_imageListScrollBtns.Images[3];
            ControlStyleUtils.ApplyButtonStyles(button1, ButtonStyles.None);
            ControlStyleUtils.ApplyButtonStyles(button2, ButtonStyles.None);
            // The swatch list is still empty at this point, so this call returns at once. No boxes
            // exist until AddImageStrip is called.
            UpdateImages();
            this._firstShowingImageIndex = 0;
        }

        private void UpdateImages()
        {
            // With no images the panel is left as it is, and m_showingPictureBoxes stays null.
            if (_m_imageListSwatches.Images.Count == 0) return;

            this.SuspendLayout();
            // This only detaches the boxes from the panel. The same box objects are added back
            // below unless the image count changed.
            panel1.Controls.Clear();
            int num = 0;
            int count = _m_imageListSwatches.Images.Count;
            // Room left for thumbnails once both scroll buttons are taken out; num4 is how many
            // 54-pixel slots (image plus padding) fit in it.
            int num3 = this.Width - (button1.Width + button2.Width);
            // For example, a width of 130 minus two 11-pixel buttons leaves 108 pixels, and 108 /
            // 54 gives 2 slots.
            int num4 = num3 / (ImageWidth + 8);
            // Caps the shown count at the images left after the offset. For example, 5 images at
            // offset 4 show only 1.
            int num5 = Math.Min(num4, count - this._firstShowingImageIndex);
            int shown = 0;
            // Boxes are built on the first call with images present and rebuilt whenever later
            // AddImageStrip calls change the image count.
            if (this.m_showingPictureBoxes == null || this.m_showingPictureBoxes.Length != count)
            {
                bool hadSelection = this._m_pictureBoxCurrentSelected != null;
                this.m_showingPictureBoxes = CreatePictureArray(count);
                // CreatePictureArray clears the selection reference, so this points it again at
                // the new box for the stored index.
                if (hadSelection) this._m_pictureBoxCurrentSelected = this.m_showingPictureBoxes[this.m_currentImageKey];
            }
            foreach (PictureBox box in this.m_showingPictureBoxes)
            {
                if (num >= this._firstShowingImageIndex && shown < num5)
                {
                    this.panel1.Controls.Add(box);
                    if (box == this._m_pictureBoxCurrentSelected)
                    {
                        this._m_pictureBoxCurrentSelected = box;
                        this._m_pictureBoxCurrentSelected.BackColor = ControlStyleUtils.BorderHighlightColor;
                    }
                    else
                    {
                        box.BackColor = ControlStyleUtils.BorderInactiveColor;
                    }
                    shown++;
                }
                num++;
            }

            this.ResumeLayout();
        }

        private PictureBox[] CreatePictureArray(int count)
        {
            PictureBox[] boxes = new PictureBox[count];
            // The old boxes are being replaced, so the selection reference is dropped here.
            // UpdateImages restores it afterwards.
            _m_pictureBoxCurrentSelected = null;
            for (int i = 0; i < count; i++)
            {
                // The for-loop variable is shared across iterations, so this copy gives each click
                // handler its own index.
                int index = i;
                PictureBox showingPB = new PictureBox();
                showingPB.Click += new EventHandler(delegate (object sender, EventArgs e)
                {
                    SelectedIndex = index;
                });

                showingPB.MouseMove += new MouseEventHandler(MouseTrack_SwatchIcon_MouseMove);
                showingPB.MouseLeave += new EventHandler(delegate (object sender1, EventArgs e1)
                {
                    if (showingPB != _m_pictureBoxCurrentSelected) showingPB.BackColor = Color.Empty;
                    else return;
                });
                // Box i always shows image i, whatever the current offset.
                Image img1 = _m_imageListSwatches.Images[i];
                showingPB.Image = img1;
                showingPB.Size = img1.Size;
                // Adds 8 pixels for the 4-pixel padding on each side. This makes each slot 54
                // pixels wide, matching the slot math in UpdateImages.
                showingPB.Width += 8;

                showingPB.Padding = new Padding(4, 4, 4, 4);
                showingPB.BorderStyle = BorderStyle.None;
                showingPB.Dock = DockStyle.Right;
                boxes[i] = showingPB;
            }
            return boxes;
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // Rounds the width down to whole 54-pixel slots and adds 22 pixels for the two
            // 11-pixel buttons. Height is always forced to 56. For example, a request of 200
            // becomes 3 * 54 + 22 = 184.
            width = (((width / 54) * 54)) + 22;
            base.SetBoundsCore(x, y, width, 56, specified);
        }

        private void button1_Click(object sender, MouseEventArgs e)
        {
            // At offset 0 there is nothing further left to show.
            bool flag = this._firstShowingImageIndex > 0;
            if (!flag) return;

            this._firstShowingImageIndex--;
            this.UpdateImages();
            Invalidate();
        }

        private void button2_Click(object sender, MouseEventArgs e)
        {
            // Nothing to scroll until the boxes have been built.
            if (m_showingPictureBoxes == null) return;

            int num = this.Width - (button1.Width + button2.Width);
            int num2 = num / (ImageWidth + 8);
            int num3 = m_showingPictureBoxes.Length;
            // The offset may rise only while images remain past the last visible slot. For
            // example, with 5 boxes and 2 slots, it stops at offset 3.
            bool flag = this._firstShowingImageIndex < (num3 - num2);
            if (!flag) return;

            this._firstShowingImageIndex++;
            this.UpdateImages();
            Invalidate();
        }

        /// <summary>
        /// Wired to MouseLeave, so leaving button2 restores its normal image.
        /// </summary>
        private void button2_MouseUp(object sender, EventArgs e)
        {
            button2.BackgroundImage = _m_imageListScrollBtns.Images[3];
        }

        private void button2_MouseMove(object sender, MouseEventArgs e)
        {
            button2.BackgroundImage = _m_imageListScrollBtns.Images[5];
        }

        private void button1_MouseUp(object sender, EventArgs e)
        {
            button1.BackgroundImage = _m_imageListScrollBtns.Images[0];
        }

        private void button1_MouseDown(object sender, MouseEventArgs e)
        {
            button1.BackgroundImage = _m_imageListScrollBtns.Images[1];
        }

        private void button1_MouseMove(object sender, MouseEventArgs e)
        {
            button1.BackgroundImage = _m_imageListScrollBtns.Images[2];
        }

        private void button2_MouseDown(object sender, MouseEventArgs e)
        {
            button2.BackgroundImage = _m_imageListScrollBtns.Images[4];
        }

        private void InitializeComponent()
        {
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.Color.Transparent;
            this.button1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.button1.Dock = System.Windows.Forms.DockStyle.Left;
            this.button1.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button1.ForeColor = System.Drawing.SystemColors.Control;
            this.button1.Location = new System.Drawing.Point(0, 0);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(11, 50);
            this.button1.TabIndex = 0;
            this.button1.UseVisualStyleBackColor = false;
            this.button1.MouseClick += new MouseEventHandler(this.button1_Click);
            this.button1.MouseDown += new MouseEventHandler(this.button1_MouseDown);
            this.button1.MouseLeave += new EventHandler(button1_MouseUp);
            this.button1.MouseMove += new MouseEventHandler(this.button1_MouseMove);
            // 
            // button2
            // 
            this.button2.BackColor = System.Drawing.Color.Transparent;
            this.button2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.button2.Dock = System.Windows.Forms.DockStyle.Right;
            this.button2.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.button2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button2.ForeColor = System.Drawing.SystemColors.Control;
            this.button2.Location = new System.Drawing.Point(225, 0);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(11, 50);
            this.button2.TabIndex = 1;
            this.button2.UseVisualStyleBackColor = false;
            this.button2.MouseClick += new MouseEventHandler(this.button2_Click);
            this.button2.MouseDown += new MouseEventHandler(this.button2_MouseDown);
            this.button2.MouseLeave += new EventHandler(button2_MouseUp);
            this.button2.MouseMove += new MouseEventHandler(this.button2_MouseMove);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(11, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(214, 50);
            this.panel1.TabIndex = 2;
            // 
            // ImageScrollPanel
            // 
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Name = "ImageScrollPanel";
            this.Size = new System.Drawing.Size(236, 50);
            this.ResumeLayout(false);

        }

        void MouseTrack_SwatchIcon_MouseMove(object sender, MouseEventArgs e)
        {
            // Only unselected boxes get the hover tint, so the highlight of the selected box is
            // never overwritten.
            if (sender != this._m_pictureBoxCurrentSelected)
                ((Control)sender).BackColor = ControlStyleUtils.HighlightBackgroundColor;
            else return;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The index of the chosen swatch. Setting it updates the highlight and notifies listeners
        /// even when the value is unchanged.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return this.m_currentImageKey;
            }
            set
            {
                // Builds the boxes on demand; with no images loaded the array stays null and the
                // highlight is skipped.
                if (m_showingPictureBoxes == null)
                {
                    UpdateImages();
                }
                // An index at or past the box count changes no highlight, but it is still stored
                // and the event still fires.
                if (m_showingPictureBoxes != null && value < m_showingPictureBoxes.Length)
                {
                    if (_m_pictureBoxCurrentSelected != null)
                    {
                        _m_pictureBoxCurrentSelected.BackColor = ControlStyleUtils.BorderInactiveColor;
                    }
                    _m_pictureBoxCurrentSelected = m_showingPictureBoxes[value];
                    _m_pictureBoxCurrentSelected.BackColor = ControlStyleUtils.BorderHighlightColor;
                }
                this.m_currentImageKey = value;
                if (SelectionChanged != null)
                {
                    this.SelectionChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler SelectionChanged;

        /// <summary>
        /// AddStrip cuts the strip into 46x46 swatches, so a 138-pixel-wide strip adds 3. The new
        /// count then forces UpdateImages to rebuild the boxes.
        /// </summary>
        public void AddImageStrip(Image strip)
        {
            _m_imageListSwatches.Images.AddStrip(strip);
            UpdateImages();
            Invalidate();
        }
    }
}
