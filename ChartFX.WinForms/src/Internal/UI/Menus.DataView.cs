/*
 * Provides two context-menu items that draw themselves through this.owner.Painter. EmptyMenuItem
 * is a placeholder: it ignores clicks, never closes the menu, reports no image and paints with ID
 * -1. DataAnalysisViewMenuItem stands for one DataAnalysisView. A click on its right icon opens
 * the view editor and keeps the menu open. A click anywhere else makes its view the chart's
 * current view and lets the menu close. Either kind of click rebuilds the whole menu through
 * PopulateMenu. When painted, the item marks the current view with image index 4 and adds a hover
 * bit while the mouse is over its bounds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;
using ContextMenu = SysaVo.WinForms.Internal.ContextMenu;

namespace ChartFX.WinForms.Internal.UI {
	internal sealed partial class EmptyMenuItem : IContextMenuItem {

		#region Attributes

		private bool afterSeparator;
		private int id;
		private int height;
		private string text;
		private bool visible;
		private int width;
		private ContextMenu menu;
		private bool selected;
		private Point location;
		private DrawItemCmdState state;

		#endregion

		#region Private properties

		/// <summary>
		/// The combined flag value sums to 33066. It is the same set DataAnalysisViewMenuItem uses,
		/// plus the 32768 bit.
		/// </summary>
		private CommandPaintFlags PaintFlags {
			get {
				return (CommandPaintFlags)(2 + 8 + 32 + 256 + 32768);
			}
		}

		#endregion

		#region IContextMenuItem implementation

		bool IContextMenuItem.AfterSeparator {
			get {
				return this.afterSeparator;
			}
		}

		public void SetAfterSeparator(bool value) {
			this.afterSeparator = value;
		}

		int IContextMenuItem.ID {
			get {
				return this.id;
			}
		}

		public void SetId(int value) {
			this.id = value;
		}

		int IContextMenuItem.Height {
			get {
				return this.height;
			}
			set {
				this.height = value;
			}
		}

		string IContextMenuItem.Text {
			get {
				return this.text;
			}
		}

		public void SetText(string value) {
			this.text = value;
		}

		bool IContextMenuItem.Visible {
			get {
				return this.visible;
			}
			set {
				this.visible = value;
			}
		}

		int IContextMenuItem.Width {
			get {
				return this.width;
			}
			set {
				this.width = value;
			}
		}

		string IContextMenuItem.AlternateText {
			get {
				return null;
			}
		}

		bool IContextMenuItem.Checked {
			get {
				return false;
			}
		}

		bool IContextMenuItem.CloseOnClick {
			get {
				return false;
			}
		}

		string IContextMenuItem.ControlTypeName {
			get {
				return null;
			}
		}

		/// <summary>
		/// Always reports true; assignments are discarded.
		/// </summary>
		bool IContextMenuItem.ForceList {
			get {
				return true;
			}
			set {
			}
		}

		int IContextMenuItem.ImageIndex {
			get {
				return -1;
			}
		}

		ContextMenu IContextMenuItem.Menu {
			get {
				return this.menu;
			}
			set {
				this.menu = value;
			}
		}

		MenuItemRightImageMode IContextMenuItem.RightImageMode {
			get {
				return (MenuItemRightImageMode)2;
			}
		}

		Size IContextMenuItem.RightImageSize {
			get {
				return Size.Empty;
			}
		}

		Image IContextMenuItem.RightImageStrip {
			get {
				return null;
			}
		}

		bool IContextMenuItem.Selected {
			get {
				return this.selected;
			}
			set {
				this.selected = value;
			}
		}

		Point IContextMenuItem.Location {
			get {
				return this.location;
			}
			set {
				this.location = value;
			}
		}

		DrawItemCmdState IContextMenuItem.State {
			get {
				return this.state;
			}
			set {
				this.state = value;
			}
		}

		void IContextMenuItem.OnClick(MouseEventArgs e) {
		}

		/// <summary>
		/// Passes -1 for both ID arguments and null for the second argument, so the painter gets no
		/// command identity for this placeholder.
		/// </summary>
		void IContextMenuItem.OnPaint(PaintEventArgs e) {
			DrawItemCmdEventArgs drawItemCmdEventArgs = new DrawItemCmdEventArgs(
				e.Graphics, null, e.ClipRectangle, -1, (DrawItemCmdState)32, -1, 0);
			this.owner.Painter.OnDrawItem(drawItemCmdEventArgs, this.PaintFlags, (HiliteFlags)0, this);
		}

		#endregion

	}		// class EmptyMenuItem

	internal sealed partial class DataAnalysisViewMenuItem : IContextMenuItem {

		#region Attributes
		
		private bool afterSeparator;
		private int id;
		private int width;
		private int height;
		private bool visible;
		private DrawItemCmdState state;
		/// <summary>
		/// The view this item selects or edits. OnPaint compares it by reference with the chart's
		/// current view.
		/// </summary>
		private DataAnalysisView view;
		private bool selected;
		/// <summary>
		/// Written only by OnClick, so CloseOnClick reflects the most recent click: false after an
		/// icon click, true after a click on the rest of the item.
		/// </summary>
		private bool closeOnClick;
		private ContextMenu menu;
		/// <summary>
		/// Recomputed on every OnPaint rather than kept from construction, so it follows changes to
		/// the current view.
		/// </summary>
		private int imageIndex;
		private Point location;
		private string text;
		
		#endregion

		#region Private properties

		private CommandPaintFlags PaintFlags {
			get {
				return (CommandPaintFlags)(2 + 8 + 32 + 256);
			}
		}
		
		#endregion

		#region IContextMenuItem implementation

		bool IContextMenuItem.AfterSeparator {
			get {
				return this.afterSeparator;
			}
		}

		public void SetAfterSeparator(bool value) {
			this.afterSeparator = value;
		}

		int IContextMenuItem.ID {
			get {
				return this.id;
			}
		}

		public void SetId(int value) {
			this.id = value;
		}

		int IContextMenuItem.Height {
			get {
				return height;
			}
			set {
				this.height = value;
			}
		}

		string IContextMenuItem.Text {
			get {
				return text;
			}
		}

		public void SetText(string value) {
			this.text = value;
		}

		bool IContextMenuItem.Visible {
			get {
				return this.visible;
			}
			set {
				this.visible = value;
			}
		}

		int IContextMenuItem.Width {
			get {
				return this.width;
			}
			set {
				this.width = value;
			}
		}

		string IContextMenuItem.AlternateText {
			get {
				return null;
			}
		}

		bool IContextMenuItem.Checked {
			get {
				return false;
			}
		}

		bool IContextMenuItem.CloseOnClick {
			get {
				return this.closeOnClick;
			}
		}
		private void SetCloseOnClick(bool value) {
			closeOnClick = value;
		}

		string IContextMenuItem.ControlTypeName {
			get {
				return null;
			}
		}

		bool IContextMenuItem.ForceList {
			get {
				return true;
			}
			set {
			}
		}

		int IContextMenuItem.ImageIndex {
			get {
				return this.imageIndex;
			}
		}

		private void SetImageIndex(int value) {
			this.imageIndex = value;
		}

		ContextMenu IContextMenuItem.Menu {
			get {
				return this.menu;
			}
			set {
				this.menu = value;
			}
		}

		MenuItemRightImageMode IContextMenuItem.RightImageMode {
			get {
				// An ID equal to "Default View" selects mode 1; every other view gets mode 0.
				if (view.ID == "Default View") {
					return (MenuItemRightImageMode)1;
				}
				return (MenuItemRightImageMode)0;
			}
		}

		Size IContextMenuItem.RightImageSize {
			get {
				return new Size(16, 16);
			}
		}

		Image IContextMenuItem.RightImageStrip {
			get {
				return ChartFX.WinForms.Properties.ImageResources.RedXButtonBitmap;
			}
		}

		bool IContextMenuItem.Selected {
			get {
				return selected;
			}
			set {
				selected = value;
			}
		}

		Point IContextMenuItem.Location {
			get {
				return this.location;
			}
			set {
				this.location = value;
			}
		}

		DrawItemCmdState IContextMenuItem.State {
			get {
				return state;
			}
			set {
				this.state = value;
			}
		}

		void IContextMenuItem.OnClick(MouseEventArgs e) {
			// Hit-tests the click against the item's right icon to choose between editing the view
			// and switching to it.
			if (this.owner.Painter.InsideRightIcon(this, e.Location)) {
				ChartViewHelper.EditView(this.owner.Chart, view);
				this.SetCloseOnClick(false);
			}
			else {
				this.owner.Chart.DataAnalysisViews.Current = view;
				this.SetCloseOnClick(true);
			}
			// Runs after both branches. disable is true when the chart has no views, and in that
			// case PopulateMenu also clears the menu's selection.
			DataAnalysisViewMenuItem.PopulateMenu(((IContextMenuItem)this).Menu, this.owner.Chart.DataAnalysisViews.Count == 0);
		}

		/// <summary>
		/// Clears the items first so the refill does not duplicate entries. It then asks the menu's
		/// command to fill the sub-items for the menu's context, and calls PrepareLayout last so
		/// that sizes are computed for the new items.
		/// </summary>
		internal static void PopulateMenu(ContextMenu menu, bool disable) {
			menu.MenuItems.Clear();
			if (disable)
				menu.Select(null);
			((SysaVo.WinForms.Command)menu.Command).FillMenuSubItemsDelegate(
				new FillCommandMenuSubItemsArgs(menu.MenuItems, menu.MenuContext));
			menu.PrepareLayout();
		}

		void IContextMenuItem.OnPaint(PaintEventArgs e) {
			DrawItemCmdEventArgs drawItemCmdEventArgs = new DrawItemCmdEventArgs(
				e.Graphics, null, e.ClipRectangle, ((IContextMenuItem)this).ID, (DrawItemCmdState)32, ((IContextMenuItem)this).ID, 0);

			// Bounds come from the item's Location, Width and Height. For example, an item at (0,
			// 40) of size 150×20 counts as hovered for client points with X from 0 to 149 and Y
			// from 40 to 59.
			Point location = ((IContextMenuItem)this).Location;
			Rectangle bounds = new Rectangle(location.X, location.Y, ((IContextMenuItem)this).Width, ((IContextMenuItem)this).Height);
			// Control.MousePosition is in screen coordinates, so it is converted to the menu's
			// client space before the test.
			if (bounds.Contains(((IContextMenuItem)this).Menu.PointToClient(Control.MousePosition))) {
				drawItemCmdEventArgs.State |= (DrawItemCmdState)16384;
			}
			// Reference equality: a different view object with the same ID does not get image 4.
			if (ReferenceEquals(view, this.owner.Chart.DataAnalysisViews.Current)) {
				this.SetImageIndex(4);
			}
			else {
				this.SetImageIndex(-1);
			}
			this.owner.Painter.OnDrawItem(drawItemCmdEventArgs, this.PaintFlags, (HiliteFlags)0, this);
		}
		#endregion

	}		// class DataAnalysisViewMenuItem

}		// namespace ChartFX.WinForms.Internal.UI
