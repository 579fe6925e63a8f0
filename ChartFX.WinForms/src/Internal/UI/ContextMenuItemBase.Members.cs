using System.Drawing;
using System.Windows.Forms;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal.UI
{
	/// <summary>
	/// The item state shared by the field menu items: the menu holding the item, its place and
	/// size there, and the two things each kind of item says about its field: whether the field
	/// is left out of what the menu edits (such items are listed after the separator) and the
	/// type of the control the item opens.
	/// </summary>
	abstract partial class ContextMenuItemBase
	{
		/// <summary>True while the bound field is not part of what the menu edits.</summary>
		public abstract bool IsAbsent { get; }

		/// <summary>The assembly-qualified name of the control the item opens.</summary>
		public abstract string ControlTypeName { get; }

		public abstract void OnClick(MouseEventArgs e);

		/// <summary>Items whose field is left out are listed after the separator.</summary>
		public bool AfterSeparator
		{
			get { return IsAbsent; }
		}

		/// <summary>Gets or sets whether a click closes the menu.</summary>
		public bool Closeable
		{
			get { return closeOnClick; }
			set { closeOnClick = value; }
		}

		/// <summary>The menu the item is in.</summary>
		internal SysaVo.WinForms.Internal.ContextMenu OwnerMenu
		{
			get { return menu; }
		}

		protected int ItemIndex
		{
			get { return menu == null ? -1 : menu.MenuItems.IndexOf(this); }
		}

		protected string ItemText
		{
			get { return ((IContextMenuItem)this).Text; }
		}

		protected int ItemHeight
		{
			get { return height; }
			set { height = value; }
		}

		protected Point ItemLocation
		{
			get { return location; }
		}

		protected bool IsActive
		{
			get { return selected; }
		}

		bool IContextMenuItem.AfterSeparator
		{
			get { return AfterSeparator; }
		}

		string IContextMenuItem.ControlTypeName
		{
			get { return ControlTypeName; }
		}

		void IContextMenuItem.OnClick(MouseEventArgs e)
		{
			OnClick(e);
		}
	}
}
