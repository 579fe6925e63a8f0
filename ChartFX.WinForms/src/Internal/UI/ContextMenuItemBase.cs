/*
 * A menu item bound to a data field implements IContextMenuItem with plain backing fields that the
 * menu reads and writes. Measuring and drawing go through the painter in a MenuItemContext shared
 * by the items, which also supplies the chart. The constructor must set Context before Initialize,
 * since measuring reads the painter from it. Static helpers walk the ParentField hierarchy to find
 * a field's descendants and its ancestors missing from a collection. MoveItem and RebuildSubItems
 * reorder or refill the owning menu's item list.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SysaVo.WinForms;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Properties;

namespace ChartFX.WinForms.Internal.UI
{
    abstract partial class ContextMenuItemBase : IContextMenuItem
    {
        /// <summary>
        /// Read only through IContextMenuItem.CloseOnClick and written through SetCloseOnClick, so
        /// subclasses decide per click whether the menu closes.
        /// </summary>
        private bool closeOnClick;
        private int id;
        private Point location;
        private bool selected;
        private bool visible;
        private int imageIndex;
        private SysaVo.WinForms.Internal.ContextMenu menu;
        private bool forceList;
        private int width;
        private int height;
        private DrawItemCmdState state;

        /// <summary>
        /// The image index comes from the field's kind and picks a cell in the context's 16x16
        /// image strip. Initialize runs last so that measuring sees the context and image index.
        /// </summary>
        protected ContextMenuItemBase(DataField dataField, int id, MenuItemContext context)
        {
            this.Context = context;
            this.BoundField = dataField;
            this.SetId(id);
            this.SetImageIndex(DataFieldChartExtensions.GetDataFieldKind(this.BoundField));
            this.Closeable = true;
            this.Initialize();
        }
        internal MenuItemContext Context { get; private set; }
        public Chart ParentChart { get { return this.Context.Chart; } }
        bool IContextMenuItem.CloseOnClick { get { return this.closeOnClick; }}
        public void SetCloseOnClick(bool value) { this.closeOnClick = value; }
        public DataField BoundField { get; private set; }
        int IContextMenuItem.ID { get { return this.id; } }
        private void SetId(int value) { this.id = value; }
        Point IContextMenuItem.Location { get { return this.location; } set { this.location = value; } }
        bool IContextMenuItem.Selected { get { return this.selected; } set { this.selected = value; } }
        bool IContextMenuItem.Visible { get { return this.visible; } set { this.visible = value; } }

        string IContextMenuItem.Text
        {
            get
            {
            // A null field gives null text rather than an exception.
            return this.BoundField == null? null: this.BoundField.DisplayName;
            }
        }
        string IContextMenuItem.AlternateText { get { return null; } }
        int IContextMenuItem.ImageIndex { get { return this.imageIndex; } }
        private void SetImageIndex(int value) { this.imageIndex = value; }
        SysaVo.WinForms.Internal.ContextMenu IContextMenuItem.Menu { get { return this.menu; } set { this.menu = value; } }
        /// <summary>
        /// Only items after the separator report a right image; the strip used is the red X bitmap.
        /// </summary>
        MenuItemRightImageMode IContextMenuItem.RightImageMode { get { return  this.AfterSeparator ? MenuItemRightImageMode.Image : MenuItemRightImageMode.None; } }
        Size IContextMenuItem.RightImageSize { get { return new Size(16, 16); } }
        bool IContextMenuItem.Checked { get { return false; } }
        bool IContextMenuItem.ForceList { get { return this.forceList; } set { this.forceList = value; } }

        /// <summary>
        /// Returns every field in the collection that descends from the given field at any depth,
        /// in collection order, without the field itself; e.g. with A as parent of B and B as
        /// parent of C, GetChildFields(A) yields B and C.
        /// </summary>
        public static List<DataField> GetChildFields(DataField field, DataFieldCollection fields)
        {
            List<DataField> result = new List<DataField>();
            foreach (DataField item in fields)
                if (item != field)
                    if (IsAncestorField(field, item))
                        result.Add(item);
            return result;
        }
        /// <summary>
        /// The walk starts at the field's parent, so a field is never its own ancestor, and a field
        /// with no parent gives false.
        /// </summary>
        public static bool IsAncestorField(DataField ancestor, DataField field)
        {
            DataField parent = field.ParentField;
            while (parent != null)
            {
                if (ancestor == parent)
                    return true;
                parent = parent.ParentField;
            }
            return false;
        }
        /// <summary>
        /// Climbs from the parent and stops at the first ancestor already in the collection.
        /// Inserting at 0 makes the list root-first; e.g. for C under B under A with none listed,
        /// the result is [A, B], and if B is listed it is empty.
        /// </summary>
        public static List<DataField> GetParentChain(DataField field, DataFieldCollection fields)
        {
            List<DataField> result = new List<DataField>();
            DataField parent = field.ParentField;
            while (parent != null && !fields.Contains(parent))
            {
                result.Insert(0, parent);
                parent = parent.ParentField;
            }
            return result;
        }

        protected IMenuItemPaint MenuItemPainter { get { return this.Context.Painter; } }
        /// <summary>
        /// Subclasses override this and GetHiliteFlags to change the flags passed to both measuring
        /// and drawing.
        /// </summary>
        protected virtual CommandPaintFlags GetPaintFlags()
        {
            return (CommandPaintFlags)298;
        }
        protected virtual HiliteFlags GetHiliteFlags()
        {
            return default(HiliteFlags);
        }

        int IContextMenuItem.Width { get { return this.width; } set { this.width = value; } }
        int IContextMenuItem.Height { get { return this.height; } set { this.height = value; } }
        DrawItemCmdState IContextMenuItem.State { get { return this.state; } set { this.state = value; } }
        Image IContextMenuItem.RightImageStrip { get { return ImageResources.RedXButtonBitmap; } }

        private void Initialize()
        {
            this.MeasureItem();
        }
        protected void MoveToIndex(int index)
        {
            MoveItem(this, index);
        }
        /// <summary>
        /// Refilling creates new item instances, so the matching item is found by BoundField
        /// instead of by reference. PrepareLayout runs after the selection so the new list is laid
        /// out.
        /// </summary>
        internal void RebuildSubItems()
        {
            this.OwnerMenu.MenuItems.Clear();
            ((Command)this.OwnerMenu.Command).FillMenuSubItemsDelegate(new FillCommandMenuSubItemsArgs(this.OwnerMenu.MenuItems, this.OwnerMenu.MenuContext));
            foreach (IContextMenuItem item in this.OwnerMenu.MenuItems)
            {
                ContextMenuItemBase menuItem = item as ContextMenuItemBase;
                if (menuItem != null && menuItem.BoundField == this.BoundField)
                {
                    this.OwnerMenu.Select(menuItem);
                    break;
                }
            }
            this.OwnerMenu.PrepareLayout();
        }
        /// <summary>
        /// Removal comes first, so the index refers to the list without the item.
        /// </summary>
        internal static void MoveItem(IContextMenuItem item, int index)
        {
            item.Menu.MenuItems.Remove(item);
            item.Menu.MenuItems.Insert(index, item);
        }
        protected virtual void MeasureItem()
        {
            // The 1x1 bitmap only supplies a Graphics for text measurement.
            Image image = new Bitmap(1, 1);
            Graphics graphics = Graphics.FromImage(image);
            MeasureItemEventArgs measureArgs = new MeasureItemEventArgs(graphics, this.ItemIndex);
            MeasureItemCmdEventArgs args = new MeasureItemCmdEventArgs(measureArgs.Graphics, null, this.ItemIndex, this.ItemIndex);
            this.MenuItemPainter.OnMeasureItem(args, this.GetPaintFlags(), this);
            ((IContextMenuItem)this).Width = args.ItemWidth;
            this.ItemHeight = args.ItemHeight;
        }
        public virtual void OnPaint(PaintEventArgs e)
        {
            // The draw state starts with a flag for an active item. It gains another bit when the
            // cursor, converted to menu client coordinates, lies inside the item's measured
            // bounds.
            DrawItemCmdEventArgs args = new DrawItemCmdEventArgs(e.Graphics, null, e.ClipRectangle, this.ItemIndex, default(DrawItemCmdState), this.ItemIndex, 0);
            args.State = args.State | (this.IsActive ? (DrawItemCmdState)1 : default(DrawItemCmdState));
            Rectangle bounds = new Rectangle(this.ItemLocation.X, this.ItemLocation.Y, ((IContextMenuItem)this).Width, this.ItemHeight);
            if (bounds.Contains(((Control)this.OwnerMenu).PointToClient(Control.MousePosition)))
                args.State |= (DrawItemCmdState)16384;
            this.MenuItemPainter.OnDrawItem(args, this.GetPaintFlags(), this.GetHiliteFlags(), this);
        }

        /// <summary>
        /// One context serves all items of a menu. It holds the chart and a painter already loaded
        /// with the 16x16 data-field-type image strip.
        /// </summary>
        internal class MenuItemContext
        {
            public MenuItemContext(Chart chart)
            {
                this.Chart = chart;
                this.Painter = new PaintXP();
                this.Painter.SetImage(ImageResources.DataFieldTypeBitmap, 16, 16);
            }
            public Chart Chart { get; set; }
            public IMenuItemPaint Painter { get; set; }
        }
    }
}
