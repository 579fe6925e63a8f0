/*
 * Draws an editable row of intervals as boxes whose widths follow each interval's numeric size,
 * between a left panel (add-before and lower-group buttons) and a right panel (add-after and
 * upper-group buttons). It works on one of two groupings, a generic sized one or a string one;
 * wherever both are checked, the string grouping is tested first. The box list is built lazily
 * through the Rectangles property and cached until UpdateIntervals drops it, so any change to the
 * intervals must be followed by UpdateIntervals before the next paint or hit test. Mouse, key and
 * button handlers change the selected interval or insert and delete intervals, then raise
 * SelectedIntervalChanged or the group events so the owner can react.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using SysaVo.WinForms.Internal.UI;

namespace SysaVo.WinForms.Data
{
    internal class IntervalEditUserControl<TValue, TSize> : UserControl
        where TValue : struct, IComparable<TValue>
    {
        /// <summary>
        /// Turns on user painting with double buffering, then cuts the resource strip into 16x16
        /// images and gives one to each of the four buttons by its index in the strip.
        /// </summary>
        public IntervalEditUserControl()
        {
            InitializeComponent();
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            ImageList imageList = new System.Windows.Forms.ImageList();
            imageList.ColorDepth = ColorDepth.Depth32Bit;
            imageList.ImageSize = new System.Drawing.Size(16, 16);
            imageList.Images.AddStrip(Resources.intervalEditImages);
            m_pictureBoxAddAfter.Image = imageList.Images[2];
            m_pictureBoxAddBefore.Image = imageList.Images[3];
            m_pictureBoxLowerGroup.Image = imageList.Images[1];
            m_pictureBoxUpperGroup.Image = imageList.Images[0];
        }

        /// <summary>
        /// Box under the pointer; Rectangle.Empty means no hover, and OnPaint draws no hover frame
        /// then.
        /// </summary>
        private Rectangle m_rectangleOver = new Rectangle();
        /// <summary>
        /// Box of the selected interval, or Rectangle.Empty when nothing is selected;
        /// GetIntervalRectangles sets it again from the selected interval's index each time the
        /// boxes are rebuilt.
        /// </summary>
        private Rectangle m_rectangleSelected = new Rectangle();
        /// <summary>
        /// Cached layout, one box per interval in list order; null means it must be rebuilt.
        /// </summary>
        private List<Rectangle> m_rectangles;
        private DataField.VariableSizeIntervalGrouping<TValue, TSize> m_groupMembership;
        private StringDataField.IntervalGrouping m_stringGroupMembership;

        /// <summary>
        /// Builds the boxes on first use after UpdateIntervals has set the cache to null, so hit
        /// tests and painting always agree on the same list.
        /// </summary>
        private List<Rectangle> Rectangles
        {
            get
            {
                if(m_rectangles == null)
                {
                    m_rectangles = GetIntervalRectangles();
                }

                return m_rectangles;
            }
        }

        /// <summary>
        /// Sums the sizes of the active grouping and passes the free space between the two side
        /// panels to the layout overload. One is added to each size so that an interval of size
        /// zero still takes a share of the width.
        /// </summary>
        private List<Rectangle> GetIntervalRectangles()
        {
            double totalSize = 0;
            int intervalCount = 0;

            if(StringGroupMembership != null)
            {
                // String groupings have no lower or upper group, so their buttons are hidden once;
                // the Visible check keeps the panels from shrinking again on later rebuilds.
                if(m_pictureBoxLowerGroup.Visible)
                {
                    HideArrows();
                }

                intervalCount = StringGroupMembership.Intervals.Count;
                foreach(StringDataField.IntervalDefinition t in StringGroupMembership.Intervals)
                {
                    totalSize += StringGroupMembership.ToNumericSize(t.From, t.To) + 1;
                }
            }
            else
            {
                intervalCount = GroupMembership.Intervals.Count;
                foreach(DataField.IntervalDefinition<TSize> t in GroupMembership.Intervals)
                {
                    totalSize += GroupMembership.ToNumericSize(t.Size) + 1;
                }
            }

            Rectangle bounds = Bounds;
            // One pixel is taken off the height and two off the width so the right and bottom
            // border lines of the boxes fall inside the control.
            bounds.Height -= 1;
            bounds.Width -= m_panelUpperGroup.Width + m_panelLowerGroup.Width + 2;
            return GetIntervalRectangles(bounds, totalSize, intervalCount);
        }

        /// <summary>
        /// Lays the boxes out left to right starting at the left panel's right edge, each box as
        /// wide as its share of totalSize but never narrower than minSize. If the enlarged boxes
        /// then overrun bounds.Width, it shrinks the boxes that can still give up width until the
        /// row fits. It returns an empty list when totalSize is zero or less, and records the
        /// selected interval's box in m_rectangleSelected.
        /// </summary>
        private List<Rectangle> GetIntervalRectangles(Rectangle bounds, double totalSize, int intervalCount)
        {
            List<Rectangle> rectangles = new List<Rectangle>();

            if(totalSize > 0)
            {
                int enlargeCount = 0;
                int selectedZone = -1;
                int lastUpdatedZone = m_panelLowerGroup.Width;
                // minSize is 10 pixels unless the intervals cannot all get that much, then it is
                // an equal share; for example 3 intervals in 100 pixels give Math.Min(10, 33) =
                // 10.
                int minSize = Math.Min(10, (int)Math.Floor(bounds.Width / (double)intervalCount));

                if(StringGroupMembership != null)
                {
                    // IndexOf returns -1 when no interval is selected, which leaves
                    // m_rectangleSelected unchanged below.
                    selectedZone = StringGroupMembership.Intervals.IndexOf(SelectedStringInterval);

                    foreach(StringDataField.IntervalDefinition t in StringGroupMembership.Intervals)
                    {
                        double intervalSize = StringGroupMembership.ToNumericSize(t.From, t.To) + 1;
                        // For example, with width 100 and sizes 1, 1 and 99 (total 101), the
                        // widths come out as 1, 1 and 98, and the first two are raised to minSize
                        // 10.
                        int newWidth = (int)Math.Round((bounds.Width * intervalSize) / totalSize);

                        if(newWidth < minSize)
                        {
                            ++enlargeCount;
                            newWidth = minSize;
                        }

                        rectangles.Add(new Rectangle(lastUpdatedZone, 0, newWidth, bounds.Height));
                        lastUpdatedZone += newWidth;
                    }
                }
                else
                {
                    selectedZone = GroupMembership.Intervals.IndexOf(SelectedInterval);

                    foreach(DataField.IntervalDefinition<TSize> t in GroupMembership.Intervals)
                    {
                        double intervalSize = GroupMembership.ToNumericSize(t.Size) + 1;
                        int newWidth = (int)Math.Round((bounds.Width * intervalSize) / totalSize);

                        if(newWidth < minSize)
                        {
                            ++enlargeCount;
                            newWidth = minSize;
                        }

                        rectangles.Add(new Rectangle(lastUpdatedZone, 0, newWidth, bounds.Height));
                        lastUpdatedZone += newWidth;
                    }
                }
                // Removes the starting offset, so lastUpdatedZone now holds the total width used;
                // in the example above it is 10 + 10 + 98 = 118.
                lastUpdatedZone -= m_panelLowerGroup.Width;

                if(lastUpdatedZone - bounds.Width > 0)
                {
                    // The overrun is spread over the boxes that were not enlarged; in the example
                    // the overrun of 18 over one such box gives 18.
                    int reduceWidth = (int)Math.Ceiling((lastUpdatedZone - bounds.Width) / (double)Math.Max(1, (intervalCount - enlargeCount)));

                    // Each pass takes reduceWidth from every box that stays at least minSize wide,
                    // stopping once the row fits. In the example, the third box goes from 98 to 80
                    // and the total reaches 100. A pass that shrinks nothing halves reduceWidth,
                    // so the loop ends at zero even when no box can give up any more width.
                    while(reduceWidth > 0 && lastUpdatedZone > bounds.Width)
                    {
                        bool flag = false;
                        int i;
                        for(i = 0; i < rectangles.Count && lastUpdatedZone > bounds.Width; ++i)
                        {
                            Rectangle r = rectangles[i];

                            if((r.Width - reduceWidth) >= minSize)
                            {
                                rectangles.RemoveAt(i);
                                rectangles.Insert(i, new Rectangle(r.X, r.Y, r.Width - reduceWidth, r.Height));
                                lastUpdatedZone -= reduceWidth;
                                flag = true;

                                // Every box after the shrunk one is moved left by the same amount
                                // so the row stays gap-free.
                                for(int j = i + 1; j < rectangles.Count; ++j)
                                {
                                    r = rectangles[j];

                                    rectangles.RemoveAt(j);
                                    rectangles.Insert(j, new Rectangle(r.X - reduceWidth, r.Y, r.Width, r.Height));
                                }
                            }
                        }

                        if(!flag)
                        {
                            reduceWidth = reduceWidth / 2;
                        }
                    }
                }

                if(selectedZone >= 0)
                {
                    m_rectangleSelected = rectangles[selectedZone];
                }
            }

            return rectangles;
        }

        /// <summary>
        /// Takes the hidden buttons' widths off both panels, so the boxes start further left and
        /// get more room.
        /// </summary>
        private void HideArrows()
        {
            m_panelLowerGroup.Width -= m_pictureBoxLowerGroup.Width;
            m_panelUpperGroup.Width -= m_pictureBoxUpperGroup.Width;
            m_pictureBoxLowerGroup.Visible = false;
            m_pictureBoxUpperGroup.Visible = false;
        }

        /// <summary>
        /// Drops the hover frame from all four buttons.
        /// </summary>
        private void ClearPictureBox()
        {
            m_pictureBoxAddBefore.BorderStyle = BorderStyle.None;
            m_pictureBoxAddAfter.BorderStyle = BorderStyle.None;
            m_pictureBoxLowerGroup.BorderStyle = BorderStyle.None;
            m_pictureBoxUpperGroup.BorderStyle = BorderStyle.None;
        }

        /// <summary>
        /// Marks the lower group as chosen and clears any interval selection. In generic mode the
        /// cached boxes are rebuilt only if an interval was selected; LowerGroupSelected is raised
        /// only in generic mode.
        /// </summary>
        private void PictureBoxLowerGroup_Click(object sender, EventArgs e)
        {
            m_pictureBoxLowerGroup.BackColor = ControlStyleUtils.HighlightBackgroundColor;
            m_pictureBoxUpperGroup.BackColor = SystemColors.Control;

            m_rectangleSelected = new Rectangle();

            if(GroupMembership != null)
            {
                if(SelectedInterval != null)
                {
                    SelectedInterval = null;
                    UpdateIntervals();
                }

                if(LowerGroupSelected != null)
                {
                    LowerGroupSelected(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Same as the lower-group handler, but for the upper group and UpperGroupSelected.
        /// </summary>
        private void PictureBoxUpperGroup_Click(object sender, EventArgs e)
        {
            m_pictureBoxLowerGroup.BackColor = SystemColors.Control;
            m_pictureBoxUpperGroup.BackColor = ControlStyleUtils.HighlightBackgroundColor;

            m_rectangleSelected = new Rectangle();

            if(GroupMembership != null)
            {
                if(SelectedInterval != null)
                {
                    SelectedInterval = null;
                    UpdateIntervals();
                }

                if(UpperGroupSelected != null)
                {
                    UpperGroupSelected(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Inserts an empty interval in front of the selected one and selects it, then rebuilds the
        /// boxes and raises SelectedIntervalChanged.
        /// </summary>
        private void PictureBoxAddBefore_Click(object sender, EventArgs e)
        {
            m_pictureBoxLowerGroup.BackColor = SystemColors.Control;
            m_pictureBoxUpperGroup.BackColor = SystemColors.Control;

            if(StringGroupMembership != null)
            {
                // With no selection IndexOf gives -1, which is raised to 0, so the new interval
                // goes first.
                int index = Math.Max(0, StringGroupMembership.Intervals.IndexOf(SelectedStringInterval));

                StringDataField.IntervalDefinition newInterval = new StringDataField.IntervalDefinition();

                StringGroupMembership.Intervals.Insert(index, newInterval);
                SelectedStringInterval = newInterval;
            }
            else
            {
                int index = Math.Max(0, GroupMembership.Intervals.IndexOf(SelectedInterval));

                DataField.IntervalDefinition<TSize> newInterval = new DataField.IntervalDefinition<TSize>();

                GroupMembership.Intervals.Insert(index, newInterval);
                SelectedInterval = newInterval;
            }

            UpdateIntervals();

            if(SelectedIntervalChanged != null)
            {
                SelectedIntervalChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Inserts an empty interval after the selected one and selects it, then rebuilds the boxes
        /// and raises SelectedIntervalChanged.
        /// </summary>
        private void PictureBoxAddAfter_Click(object sender, EventArgs e)
        {
            m_pictureBoxLowerGroup.BackColor = SystemColors.Control;
            m_pictureBoxUpperGroup.BackColor = SystemColors.Control;

            if(StringGroupMembership != null)
            {
                // With three intervals and the last selected, IndexOf + 1 = 3 appends at the end;
                // with no selection -1 + 1 = 0 inserts at the start.
                int index = Math.Min(StringGroupMembership.Intervals.Count, StringGroupMembership.Intervals.IndexOf(SelectedStringInterval) + 1);

                StringDataField.IntervalDefinition newInterval = new StringDataField.IntervalDefinition();

                StringGroupMembership.Intervals.Insert(index, newInterval);
                SelectedStringInterval = newInterval;
            }
            else
            {
                int index = Math.Min(GroupMembership.Intervals.Count, GroupMembership.Intervals.IndexOf(SelectedInterval) + 1);

                DataField.IntervalDefinition<TSize> newInterval = new DataField.IntervalDefinition<TSize>();

                GroupMembership.Intervals.Insert(index, newInterval);
                SelectedInterval = newInterval;
            }

            UpdateIntervals();

            if(SelectedIntervalChanged != null)
            {
                SelectedIntervalChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears the other buttons first, so only the hovered one shows a single-line frame.
        /// </summary>
        private void PictureBox_MouseEnter(object sender, EventArgs e)
        {
            ClearPictureBox();

            PictureBox pictureBox = (PictureBox)sender;
            pictureBox.BorderStyle = BorderStyle.FixedSingle;

            Invalidate(pictureBox.ClientRectangle);
        }

        private void PictureBox_MouseLeave(object sender, EventArgs e)
        {
            ClearPictureBox();

            Invalidate();
        }

        /// <summary>
        /// Leaving the control removes both the button frames and the hover box, then repaints.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            ClearPictureBox();

            m_rectangleOver = new Rectangle();

            Invalidate();
        }

        /// <summary>
        /// Sets the hover box and repaints when the pointer enters a box that differs from the
        /// current hover box.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            ClearPictureBox();

            Point p = e.Location;
            foreach(Rectangle r in Rectangles)
            {
                if(r.Contains(p) && m_rectangleOver != r)
                {
                    m_rectangleOver = r;

                    Invalidate();

                    return;
                }
            }

            m_rectangleOver = new Rectangle();
        }

        /// <summary>
        /// Hit-tests the release point against the boxes in order; pos ends as the matching
        /// interval's index, or as the box count when the point hits no box. Because there is one
        /// box per interval, the second case clears the selection. The intervals are compared by
        /// reference, so SelectedIntervalChanged is raised only when the selection really moves.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            Point p = e.Location;

            int pos = 0;
            m_rectangleSelected = new Rectangle();
            foreach(Rectangle r in Rectangles)
            {
                if(r.Contains(p))
                {
                    m_rectangleSelected = r;
                    m_pictureBoxLowerGroup.BackColor = SystemColors.Control;
                    m_pictureBoxUpperGroup.BackColor = SystemColors.Control;
                    break;
                }

                ++pos;
            }

            bool changed = false;

            if(StringGroupMembership != null)
            {
                if(pos < StringGroupMembership.Intervals.Count)
                {
                    if((object)SelectedStringInterval != StringGroupMembership.Intervals[pos])
                    {
                        SelectedStringInterval = StringGroupMembership.Intervals[pos];
                        changed = true;
                    }
                }
                else
                {
                    if(SelectedStringInterval != null)
                    {
                        SelectedStringInterval = null;
                        changed = true;
                    }
                }
            }
            else if(pos < GroupMembership.Intervals.Count)
            {
                if((object)SelectedInterval != GroupMembership.Intervals[pos])
                {
                    SelectedInterval = GroupMembership.Intervals[pos];
                    changed = true;
                }
            }
            else
            {
                if(SelectedInterval != null)
                {
                    SelectedInterval = null;
                    changed = true;
                }
            }

            if(changed)
            {
                Invalidate();

                SelectedIntervalChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The Delete key removes the selected interval through DeleteInterval.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            if(e.KeyCode == Keys.Delete)
            {
                DeleteInterval();
            }
        }

        /// <summary>
        /// Paints nothing until a grouping is set. An empty grouping gets a single blank frame
        /// between the side panels. Otherwise each box gets a border and a window-colored inside.
        /// The hover frame is drawn one pixel inside its box. The selected box is highlighted last,
        /// with borders on both its outer and its inset edge, so it covers both the hover frame and
        /// the plain fill.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if(GroupMembership == null && StringGroupMembership == null)
            {
                return;
            }

            if(Rectangles.Count == 0)
            {
                using(Pen pen = new Pen(ControlStyleUtils.BorderHoverColor))
                {
                    int t = m_panelLowerGroup.Width;
                    int w = Width - m_panelUpperGroup.Width - m_panelLowerGroup.Width;

                    Rectangle r = new Rectangle(t, 0, w - 1, Height - 1);

                    e.Graphics.DrawRectangle(pen, r);

                    r.Inflate(-1, -1);
                    using(Brush brush = new SolidBrush(SystemColors.Window))
                    {
                        e.Graphics.FillRectangle(brush, r);
                    }
                }
            }

            using(Pen pen = new Pen(ControlStyleUtils.BorderHoverColor))
            {
                foreach(Rectangle r in Rectangles)
                {
                    e.Graphics.DrawRectangle(pen, r);

                    Rectangle inner = r;
                    inner.Inflate(-1, -1);
                    using(Brush brush = new SolidBrush(SystemColors.Window))
                    {
                        e.Graphics.FillRectangle(brush, inner);
                    }
                }
            }

            if(m_rectangleOver != Rectangle.Empty)
            {
                using(Pen pen = new Pen(ControlStyleUtils.BorderHoverColor))
                {
                    Rectangle r = m_rectangleOver;
                    r.Inflate(-1, -1);

                    e.Graphics.DrawRectangle(pen, r);
                }
            }

            if(m_rectangleSelected != Rectangle.Empty)
            {
                using(Pen pen = new Pen(ControlStyleUtils.BorderHighlightColor))
                {
                    Rectangle r = m_rectangleSelected;

                    e.Graphics.DrawRectangle(pen, r);

                    r.Inflate(-1, -1);

                    using(Brush brush = new SolidBrush(ControlStyleUtils.HighlightBackgroundColor))
                    {
                        e.Graphics.FillRectangle(brush, r);
                    }

                    e.Graphics.DrawRectangle(pen, r);
                }
            }
        }

        /// <summary>
        /// Drops the cached boxes and asks for a repaint; the next use of Rectangles rebuilds them
        /// and sets the selected box again.
        /// </summary>
        public void UpdateIntervals()
        {
            m_rectangles = null;
            Invalidate();
        }

        /// <summary>
        /// Removes the selected interval and selects the one that moves into its place, or the new
        /// last one. For example, deleting index 2 of 3 leaves 2 intervals, and Math.Min(2, 1)
        /// selects index 1. The generic selection is checked before the string one.
        /// </summary>
        public void DeleteInterval()
        {
            int index;

            if(SelectedInterval != null)
            {
                index = GroupMembership.Intervals.IndexOf(SelectedInterval);

                GroupMembership.Intervals.Remove(SelectedInterval);

                if(GroupMembership.Intervals.Count > 0)
                {
                    SelectedInterval = GroupMembership.Intervals[Math.Min(index, GroupMembership.Intervals.Count - 1)];
                }
                else
                {
                    SelectedInterval = null;
                }

                m_rectangleSelected = new Rectangle();

                UpdateIntervals();

                SelectedIntervalChanged(this, EventArgs.Empty);
            }
            else if(SelectedStringInterval != null)
            {
                index = StringGroupMembership.Intervals.IndexOf(SelectedStringInterval);

                StringGroupMembership.Intervals.Remove(SelectedStringInterval);

                if(StringGroupMembership.Intervals.Count > 0)
                {
                    SelectedStringInterval = StringGroupMembership.Intervals[Math.Min(index, StringGroupMembership.Intervals.Count - 1)];
                }
                else
                {
                    SelectedStringInterval = null;
                }

                m_rectangleSelected = new Rectangle();

                UpdateIntervals();

                SelectedIntervalChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Setting a grouping that has intervals selects its first interval and raises
        /// SelectedIntervalChanged.
        /// </summary>
        public DataField.VariableSizeIntervalGrouping<TValue, TSize> GroupMembership
        {
            get
            {
                return m_groupMembership;
            }

            set
            {
                m_groupMembership = value;

                if(m_groupMembership != null && m_groupMembership.Intervals.Count > 0)
                {
                    SelectedInterval = m_groupMembership.Intervals[0];
                    SelectedIntervalChanged(this, EventArgs.Empty);
                }
            }
        }

        public DataField.IntervalDefinition<TSize> SelectedInterval { get; private set; }

        /// <summary>
        /// Setting a grouping that has intervals selects its first interval and raises
        /// SelectedIntervalChanged, as the generic setter does.
        /// </summary>
        public StringDataField.IntervalGrouping StringGroupMembership
        {
            get
            {
                return m_stringGroupMembership;
            }

            set
            {
                m_stringGroupMembership = value;

                if(m_stringGroupMembership != null && m_stringGroupMembership.Intervals.Count > 0)
                {
                    SelectedStringInterval = m_stringGroupMembership.Intervals[0];
                    SelectedIntervalChanged(this, EventArgs.Empty);
                }
            }
        }

        public StringDataField.IntervalDefinition SelectedStringInterval { get; private set; }

        public event EventHandler SelectedIntervalChanged;

        public event EventHandler UpperGroupSelected;

        public event EventHandler LowerGroupSelected;

        /// <summary>
        /// Releases the component container together with the control when disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.Panel m_panelUpperGroup;
        private System.Windows.Forms.Panel m_panelLowerGroup;
        private System.Windows.Forms.PictureBox m_pictureBoxAddAfter;
        private System.Windows.Forms.PictureBox m_pictureBoxUpperGroup;
        private System.Windows.Forms.PictureBox m_pictureBoxAddBefore;
        private System.Windows.Forms.PictureBox m_pictureBoxLowerGroup;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Builds the layout: two 36-pixel panels docked left and right, each holding two 18-pixel
        /// buttons. All four buttons share the same enter and leave handlers, and each has its own
        /// click handler.
        /// </summary>
        private void InitializeComponent()
        {
            m_panelUpperGroup = new Panel();
            m_pictureBoxAddAfter = new PictureBox();
            m_pictureBoxUpperGroup = new PictureBox();
            m_panelLowerGroup = new Panel();
            m_pictureBoxAddBefore = new PictureBox();
            m_pictureBoxLowerGroup = new PictureBox();
            m_panelUpperGroup.SuspendLayout();
            ((ISupportInitialize)m_pictureBoxAddAfter).BeginInit();
            ((ISupportInitialize)m_pictureBoxUpperGroup).BeginInit();
            m_panelLowerGroup.SuspendLayout();
            ((ISupportInitialize)m_pictureBoxAddBefore).BeginInit();
            ((ISupportInitialize)m_pictureBoxLowerGroup).BeginInit();
            SuspendLayout();
            // 
            // m_panelUpperGroup
            // 
            m_panelUpperGroup.Controls.Add(m_pictureBoxAddAfter);
            m_panelUpperGroup.Controls.Add(m_pictureBoxUpperGroup);
            m_panelUpperGroup.Dock = DockStyle.Right;
            m_panelUpperGroup.Location = new Point(206, 0);
            m_panelUpperGroup.Margin = new Padding(0);
            m_panelUpperGroup.Name = "m_panelUpperGroup";
            m_panelUpperGroup.Size = new System.Drawing.Size(36, 40);
            m_panelUpperGroup.TabIndex = 2;
            // 
            // m_pictureBoxAddAfter
            // 
            m_pictureBoxAddAfter.Dock = DockStyle.Right;
            m_pictureBoxAddAfter.Location = new Point(0, 0);
            m_pictureBoxAddAfter.Name = "m_pictureBoxAddAfter";
            m_pictureBoxAddAfter.Size = new System.Drawing.Size(18, 40);
            m_pictureBoxAddAfter.SizeMode = PictureBoxSizeMode.CenterImage;
            m_pictureBoxAddAfter.TabIndex = 5;
            m_pictureBoxAddAfter.TabStop = false;
            m_pictureBoxAddAfter.Click += PictureBoxAddAfter_Click;
            m_pictureBoxAddAfter.MouseEnter += PictureBox_MouseEnter;
            m_pictureBoxAddAfter.MouseLeave += PictureBox_MouseLeave;
            // 
            // m_pictureBoxUpperGroup
            // 
            m_pictureBoxUpperGroup.Dock = DockStyle.Right;
            m_pictureBoxUpperGroup.Location = new Point(18, 0);
            m_pictureBoxUpperGroup.Name = "m_pictureBoxUpperGroup";
            m_pictureBoxUpperGroup.Size = new System.Drawing.Size(18, 40);
            m_pictureBoxUpperGroup.SizeMode = PictureBoxSizeMode.CenterImage;
            m_pictureBoxUpperGroup.TabIndex = 4;
            m_pictureBoxUpperGroup.TabStop = false;
            m_pictureBoxUpperGroup.Click += PictureBoxUpperGroup_Click;
            m_pictureBoxUpperGroup.MouseEnter += PictureBox_MouseEnter;
            m_pictureBoxUpperGroup.MouseLeave += PictureBox_MouseLeave;
            // 
            // m_panelLowerGroup
            // 
            m_panelLowerGroup.Controls.Add(m_pictureBoxAddBefore);
            m_panelLowerGroup.Controls.Add(m_pictureBoxLowerGroup);
            m_panelLowerGroup.Dock = DockStyle.Left;
            m_panelLowerGroup.Location = new Point(0, 0);
            m_panelLowerGroup.Margin = new Padding(0);
            m_panelLowerGroup.Name = "m_panelLowerGroup";
            m_panelLowerGroup.Size = new System.Drawing.Size(36, 40);
            m_panelLowerGroup.TabIndex = 3;
            // 
            // m_pictureBoxAddBefore
            // 
            m_pictureBoxAddBefore.Dock = DockStyle.Left;
            m_pictureBoxAddBefore.Location = new Point(18, 0);
            m_pictureBoxAddBefore.Name = "m_pictureBoxAddBefore";
            m_pictureBoxAddBefore.Size = new System.Drawing.Size(18, 40);
            m_pictureBoxAddBefore.SizeMode = PictureBoxSizeMode.CenterImage;
            m_pictureBoxAddBefore.TabIndex = 3;
            m_pictureBoxAddBefore.TabStop = false;
            m_pictureBoxAddBefore.Click += PictureBoxAddBefore_Click;
            m_pictureBoxAddBefore.MouseEnter += PictureBox_MouseEnter;
            m_pictureBoxAddBefore.MouseLeave += PictureBox_MouseLeave;
            // 
            // m_pictureBoxLowerGroup
            // 
            m_pictureBoxLowerGroup.Dock = DockStyle.Left;
            m_pictureBoxLowerGroup.Location = new Point(0, 0);
            m_pictureBoxLowerGroup.Name = "m_pictureBoxLowerGroup";
            m_pictureBoxLowerGroup.Size = new System.Drawing.Size(18, 40);
            m_pictureBoxLowerGroup.SizeMode = PictureBoxSizeMode.CenterImage;
            m_pictureBoxLowerGroup.TabIndex = 2;
            m_pictureBoxLowerGroup.TabStop = false;
            m_pictureBoxLowerGroup.Click += PictureBoxLowerGroup_Click;
            m_pictureBoxLowerGroup.MouseEnter += PictureBox_MouseEnter;
            m_pictureBoxLowerGroup.MouseLeave += PictureBox_MouseLeave;
            // 
            // IntervalEditUserControl
            // 
            Controls.Add(m_panelLowerGroup);
            Controls.Add(m_panelUpperGroup);
            Margin = new Padding(0);
            Name = "IntervalEditUserControl";
            Size = new System.Drawing.Size(242, 40);
            m_panelUpperGroup.ResumeLayout(false);
            ((ISupportInitialize)m_pictureBoxAddAfter).EndInit();
            ((ISupportInitialize)m_pictureBoxUpperGroup).EndInit();
            m_panelLowerGroup.ResumeLayout(false);
            ((ISupportInitialize)m_pictureBoxAddBefore).EndInit();
            ((ISupportInitialize)m_pictureBoxLowerGroup).EndInit();
            ResumeLayout(false);
        }
    }
}
