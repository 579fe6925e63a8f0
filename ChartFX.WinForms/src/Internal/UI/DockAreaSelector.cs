using System;

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal.UI {
    /// <summary>
    /// Represents the control for choosing the docking side and position of an element.
    /// </summary>
    internal sealed class DockAreaSelector : Control {

        /// <summary>
        /// Thickness of the selector cells placed around the icon.
        /// </summary>
        private const Int32 ButtonSizeCenter = 8;

        #region Fields

        /// <summary>
        /// Column count.
        /// </summary>
        private Int32 columnCount;
        /// <summary>
        /// Selected index.
        /// </summary>
        private Int32 selectedIndex;
        /// <summary>
        /// Selected area.
        /// </summary>
        private DockArea selectedArea;
        /// <summary>
        /// Anchor.
        /// </summary>
        private AnchorStyles anchor;
        /// <summary>
        /// Target buttons.
        /// </summary>
        private SelectorCell[] targetButtons;
        /// <summary>
        /// Background image.
        /// </summary>
        private Image backImage;

        /// <summary>
        /// Gets whether focus cues should be shown or not.
        /// </summary>
        private Boolean showFocusCues;

        /// <summary>
        /// Element of change event.
        /// </summary>
        private EventHandler changed;

        /// <summary>
        /// A container required for the standard Control.Dispose.
        /// </summary>
        private IContainer components;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="DockAreaSelector"/> class.
        /// </summary>
        public DockAreaSelector() {
            // User painting with double buffering, all done in WM_PAINT, avoids flicker when the
            // control repaints.
            SetStyle(
                ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor |
                ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer,
                true
            );
            columnCount = 1;
            selectedIndex = 0;
            anchor = AnchorStyles.None;
            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="DockArea"/> this <see cref="DockAreaSelector"/> is currently pointing to.
        /// </summary>
        public DockArea SelectedArea {
            get {
                return selectedArea;
            }
            set {
                selectedArea = value;
                // Setting the value does not raise SelectionChanged; only user input does.
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the position index this <see cref="DockAreaSelector"/> is currently pointing to.
        /// </summary>
        public Int32 SelectedIndex {
            get {
                return selectedIndex;
            }
            set {
                selectedIndex = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="AnchorStyles"/> the <see cref="DockAreaSelector"/> should point to.
        /// </summary>
        public AnchorStyles AllowedAnchors {
            get {
                return anchor;
            }
            set {
                anchor = value;
                // The allowed sides decide how many cells exist and where they go, so the layout
                // is rebuilt.
                targetButtons = null;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the column count.
        /// </summary>
        public Int32 ColumnCount {
            get {
                return columnCount;
            }
            set {
                columnCount = value;
                // The column count changes cell count and size, so the layout is rebuilt.
                targetButtons = null;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the icon <see cref="Image"/> drawn in the center.
        /// </summary>
        public Image GalleryIcon {
            get {
                return backImage;
            }
            set {
                backImage = value;
                // Cell positions derive from the icon size, so the layout is rebuilt.
                targetButtons = null;
                Invalidate();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Calculates button positions.
        /// </summary>
        private void CalculateButtons() {
            // Cleared first so every early return leaves no stale cells. OnPaint then skips
            // drawing buttons.
            targetButtons = null;
            // Going through the property setter also nulls targetButtons, which is harmless
            // because the layout is built after this.
            if (backImage == null)
                GalleryIcon = new Bitmap(typeof(Chart), "Res.galleryicon.png");
            if (backImage == null)
                return;

            Int32 colCount = 0;
            for (DockArea docking = DockArea.Left; docking <= DockArea.Bottom; docking++)
                if ((DockAreaSelector.GetAnchorsFor(docking) & anchor) != 0)
                    colCount++;
            // With no allowed side or zero columns there are no cells, and targetButtons stays
            // null.
            if (colCount * columnCount == 0)
                return;

            // Cell size splits the framed icon edge (image plus the 2-pixel frame) into
            // columnCount cells with a 1-pixel gap between neighbours. With a 32-pixel icon and 3
            // columns: (34 - 2) / 3 = 10 pixels per cell.
            Int32 calcCellWidth = (backImage.Width + 2 - (columnCount - 1)) / columnCount;
            Int32 calcCellHeight = (backImage.Height + 2 - (columnCount - 1)) / columnCount;

            targetButtons = new SelectorCell[colCount * columnCount];

            Int32 k = 0;
            for (DockArea docking = DockArea.Left; docking <= DockArea.Bottom; docking++) {
                if ((DockAreaSelector.GetAnchorsFor(docking) & anchor) == 0)
                    continue;
                for (Int32 i = 0; i < columnCount; ++i) {
                    targetButtons[k].Area = docking;
                    targetButtons[k].Index = i;
                    switch (docking) {
                    case DockArea.Top:
                        // The x-position skips the 8-pixel left strip and the first frame pixel,
                        // then steps by cell width plus the 1-pixel gap. For i = 2 and a 10-pixel
                        // cell: 8 + 20 + 2 + 1 = 31.
                        targetButtons[k].Bounds = new Rectangle(ButtonSizeCenter + i * calcCellWidth + i + 1, 0, calcCellWidth, ButtonSizeCenter);
                        break;
                    case DockArea.Bottom:
                        // The bottom row starts below the framed icon (8 + 1 + H + 2) plus a
                        // 1-pixel gap. For a 32-pixel icon: 32 + 2 + 8 + 2 = 44.
                        targetButtons[k].Bounds = new Rectangle(ButtonSizeCenter + i * calcCellWidth + i + 1, backImage.Height + 2 + ButtonSizeCenter + 2, calcCellWidth, ButtonSizeCenter);
                        break;
                    case DockArea.Left:
                        targetButtons[k].Bounds = new Rectangle(0, ButtonSizeCenter + i * calcCellHeight + i + 1, ButtonSizeCenter, calcCellHeight);
                        break;
                    case DockArea.Right:
                        // The right column mirrors the bottom row: it sits past the framed icon
                        // width plus a 1-pixel gap.
                        targetButtons[k].Bounds = new Rectangle(backImage.Width + 2 + ButtonSizeCenter + 2, ButtonSizeCenter + i * calcCellHeight + i + 1, ButtonSizeCenter, calcCellHeight);
                        break;
                    }
                    ++k;
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="AnchorStyles"/> the given <see cref="DockArea"/> points to.
        /// </summary>
        /// <param name="area">The <see cref="DockArea"/>.</param>
        /// <returns>The <see cref="AnchorStyles"/>.</returns>
        public static AnchorStyles GetAnchorsFor(DockArea area) {
            switch (area) {
            case DockArea.Left:
                return AnchorStyles.Left;
            case DockArea.Top:
                return AnchorStyles.Top;
            case DockArea.Right:
                return AnchorStyles.Right;
            }
            // Any area not listed above maps to Bottom.
            return AnchorStyles.Bottom;
        }

        #endregion

        #region Event handling

        /// <summary>
        /// Occurs when the selection changed.
        /// </summary>
        public event EventHandler SelectionChanged {
            // Synchronized locks the instance while the handler list changes.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                changed += value;
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                changed -= value;
            }
        }

        /// <summary>
        /// Invokes the <see cref="SelectionChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/>.</param>
        private void OnChanged(EventArgs e) {
            // Callers must set SelectedArea and SelectedIndex before raising the event, so
            // handlers read the new choice.
            if (changed != null)
                changed(this, e);
        }

        #endregion

        #region Events overrides

        /// <summary>
        /// Raises the <see cref="Control.MouseDown"/> event.
        /// </summary>
        /// <param name="e">The <see cref="MouseEventArgs"/>.</param>
        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown(e);

            if (targetButtons == null)
                return;

            for (Int32 i = 0; i < targetButtons.Length; ++i)
                if (targetButtons[i].Bounds.Contains(e.Location)) {
                    DockArea docking = targetButtons[i].Area;
                    Int32 index = targetButtons[i].Index;

                    // The event is raised only when the clicked cell differs from the current
                    // selection.
                    if (docking != SelectedArea || index != SelectedIndex) {
                        SelectedArea = docking;
                        SelectedIndex = index;
                        OnChanged(EventArgs.Empty);
                    }
                    break;
                }

            // Focus is taken even when the click misses every cell, so the arrow keys work
            // afterwards.
            Focus();
        }

        /// <summary>
        /// Raises the <see cref="Control.Paint"/> event.
        /// </summary>
        /// <param name="e">The <see cref="PaintEventArgs"/>.</param>
        protected override void OnPaint(PaintEventArgs e) {

            // The layout is built lazily. Setters that affect geometry null the cells so the next
            // paint rebuilds them.
            if (targetButtons == null)
                CalculateButtons();

            // set positions
            Rectangle backRect = new Rectangle(ButtonSizeCenter + 1, ButtonSizeCenter + 1, backImage.Width + 2, backImage.Height + 2);

            // draw frame and image
            Pen penFrame;
            if (Enabled)
                penFrame = SystemPens.ControlDark;
            else
                penFrame = SystemPens.InactiveBorder;
            // Width and height are reduced by one because DrawRectangle covers one pixel more than
            // the given size.
            e.Graphics.DrawRectangle(penFrame, backRect.X, backRect.Y, backRect.Width - 1, backRect.Height - 1);
            // Shrinks the rectangle to the inside of the frame so the image sits within it.
            backRect.Inflate(-1, -1);

            if (Enabled)
                e.Graphics.DrawImageUnscaled(backImage, backRect);
            else
                BorderColors.DrawDisabledImage(e.Graphics, backImage, backRect);

            if (targetButtons == null)
                return;

            // draw border and buttons
            Pen penBorder;
            if (!Enabled)
                penBorder = SystemPens.InactiveBorder;
            else
                penBorder = new Pen(MenuColors.MenuBorderHighlighted, 1);

            Brush brushButtons;
            if (!Enabled)
                brushButtons = SystemBrushes.ControlDark;
            else
                brushButtons = new SolidBrush(MenuColors.MenuBackHighlighted);

            Rectangle rectButton = Rectangle.Empty;
            for (Int32 i = 0; i < targetButtons.Length; ++i) {
                Rectangle r = targetButtons[i].Bounds;
                e.Graphics.DrawRectangle(penBorder, r.X, r.Y, r.Width - 1, r.Height - 1);
                if (targetButtons[i].Area == selectedArea && targetButtons[i].Index == selectedIndex) {
                    rectButton = r;
                    e.Graphics.FillRectangle(brushButtons, r.X + 1, r.Y + 1, r.Width - 2, r.Height - 2);
                }
            }

            // Only the pen and brush created here are disposed. System pens and brushes are shared
            // and must not be disposed.
            if (Enabled) {
                brushButtons.Dispose();
                penBorder.Dispose();
            }

            // The focus rectangle is drawn only when the UI cues allow it, the control has focus,
            // and the selection matches an existing cell.
            if (this.showFocusCues)
                if (Focused)
                    if (!rectButton.IsEmpty)
                        ControlPaint.DrawFocusRectangle(e.Graphics, rectButton);
        }

        #endregion

        #region UI Handling
        /// <summary>
        /// Raises the <see cref="Control.ChangeUICues"/> event.
        /// </summary>
        /// <param name="e">The <see cref="UICuesEventArgs"/>.</param>
        protected override void OnChangeUICues(UICuesEventArgs e) {
            base.OnChangeUICues(e);
            // Stored for the next paint. The focus rectangle is drawn only when the cues allow it.
            this.showFocusCues = e.ShowFocus;
        }

        /// <summary>
        /// Raises the <see cref="GotFocus"/> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/>.</param>
        protected override void OnGotFocus(EventArgs e) {
            base.OnGotFocus(e);
            // Repaints so the focus rectangle appears.
            Invalidate();
        }

        /// <summary>
        /// Raises the <see cref="LostFocus"/> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/>.</param>
        protected override void OnLostFocus(EventArgs e) {
            base.OnLostFocus(e);
            // Repaints so the focus rectangle is removed.
            Invalidate();
        }

        /// <summary>
        /// Determines whether the specified key is an input key.
        /// </summary>
        /// <param name="keyData">One of the <see cref="Keys"/> values.</param>
        /// <returns>True if <paramref name="keyData"/> argument is <see cref="Keys.Left"/>, <see cref="Keys.Up"/>, <see cref="Keys.Right"/> or <see cref="Keys.Down"/>. 
        /// Otherwise the base class method is called.</returns>
        protected override Boolean IsInputKey(Keys keyData) {
            // Arrow keys are claimed as input so they reach OnKeyDown instead of being used for
            // focus navigation.
            if (keyData == Keys.Left || keyData == Keys.Up || keyData == Keys.Right || keyData == Keys.Down)
                return true;
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Raises the <see cref="KeyDown"/> event.
        /// </summary>
        /// <param name="e">The <see cref="KeyEventArgs"/>.</param>
        protected override void OnKeyDown(KeyEventArgs e) {
            base.OnKeyDown(e);

            Int32 offset = 0;
            Keys key = e.KeyCode;

            switch (key) {
            case Keys.Left:
                offset--;
                break;
            case Keys.Up:
                offset--;
                break;

            case Keys.Right:
                offset++;
                break;
            case Keys.Down:
                offset++;
                break;

            default:
                return;
            }

            // Stay on the current side while the new index is within 0..columnCount-1. Otherwise
            // move to the next allowed side, entering at its last slot when moving backward and at
            // its first slot when moving forward.
            if (selectedIndex + offset < columnCount && selectedIndex + offset >= 0)
                selectedIndex += offset;
            else {
                if (offset < 0)
                    selectedIndex = columnCount - 1;
                else
                    selectedIndex = 0;

                if (offset < 0)
                    offset = 3;
                // Adding 3 modulo 4 steps back one area, so Left and Up walk the areas in reverse.
                // The loop skips areas whose anchor is not in AllowedAnchors.
                if ((anchor & (AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom)) != 0)
                    do
                        selectedArea = (DockArea)(((Int32)selectedArea + offset) % 4);
                    while ((GetAnchorsFor(selectedArea) & anchor) == 0);
            }
            Invalidate();
            // Raised for every arrow key, even when the selection ends on the same cell it started
            // from.
            OnChanged(EventArgs.Empty);
        }
        #endregion

        #region Standard stuff

        /// <summary>
        /// Disposes the <see cref="DockAreaSelector"/>.
        /// </summary>
        /// <param name="disposing">Set to true when explicit disposing.</param>
        protected override void Dispose(Boolean disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes control.
        /// </summary>
        private void InitializeComponent() {
            this.Name = "DockedSelector";
        }
        #endregion

        /// <summary>
        /// Represents a cell clickable on <see cref="DockAreaSelector"/> control which represents a dock place.
        /// </summary>
        private struct SelectorCell {
            /// <summary>
            /// Gets or sets the coordinates of this cell.
            /// </summary>
            public Rectangle Bounds;
            /// <summary>
            /// Gets or sets the <see cref="DockArea"/> of this cell.
            /// </summary>
            public DockArea Area;
            /// <summary>
            /// Gets or sets the position index of this cell.
            /// </summary>
            public Int32 Index;
        }
    }
}
