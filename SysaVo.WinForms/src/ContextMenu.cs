/*
 * Shows a borderless drop-down menu form with a column of items on the left and, for an item that
 * names a control type, a hosted control in a panel beside that column. Callers get the shared
 * instance through GetMenu, fill MenuItems, set Command, FixedSize, Title and MenuContext, and
 * then call PrepareLayout. Layout loads each item's control by reflection, drops items whose
 * control declines to show, positions the remaining rows and sizes the form. When FixedSize is
 * positive and the items do not fit, only a window of rows is shown, and scroll buttons at the top
 * and bottom move that window. Mouse handlers track hover, pressed scroll buttons and clicks, and
 * OnPaint draws the background, title band, scroll buttons, the border joining the selected row to
 * its panel, the separator and each visible row.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.IO;

namespace SysaVo.WinForms.Internal
{
    public class ContextMenu : DropDownForm
    {
        /// <summary>
        /// Width of the gradient strip along the left edge; separator lines also start at this x.
        /// </summary>
        public const int SideGradientSize = 25;
        /// <summary>
        /// Gap between the bottom scroll button and the lower edge of the form.
        /// </summary>
        public const int BottomSeparation = 4;
        public const int TopSeparation    = 2;
        public const int RightSeparation  = 1;
        public const int TextSeparation   = 57;
        
        /// <summary>
        /// Extra height reserved in layout whenever scroll buttons are shown.
        /// </summary>
        public const int ScrollButtonSpace  = 10;
        /// <summary>
        /// Height of each scroll button, used both for hit tests and for painting.
        /// </summary>
        public const int ScrollButtonHeight = 8;

        /// <summary>
        /// Vertical offset of the list and panel when a title is set; the painted title band is 19
        /// pixels high.
        /// </summary>
        private const int SpacingBetweenTitleItem = 20;
        
        /// <summary>
        /// The Panel wrapping the shown IMenuControl; the control itself is always its first child,
        /// reached through Controls[0].
        /// </summary>
        private Control _CurrentControl = null;

        /// <summary>
        /// Row that owns the shown panel; only rows with a control type get here through
        /// SelectItem.
        /// </summary>
        private IContextMenuItem _CurrentMenuItem      = null;
        /// <summary>
        /// Row currently carrying the Highlighted flag, or null.
        /// </summary>
        private IContextMenuItem _CurrentHighlightItem = null;
        
        /// <summary>
        /// Rows in display order; PopulateMetrics removes the rows whose control declines to show.
        /// </summary>
        private List< IContextMenuItem > _MenuItems = null;
        /// <summary>
        /// Rows by ID, rebuilt on every layout; rows with ID -1 are left out.
        /// </summary>
        private Dictionary< Int32, IContextMenuItem > _MenuItemsPointer = null;
        
        /// <summary>
        /// Width of the list column including 2 pixels of border, set by PopulateControlMetrics.
        /// </summary>
        private Int32 _DesiredWidth    = 0;
        /// <summary>
        /// Index of the first row in the scroll window.
        /// </summary>
        private Int32 _ScrollPosition  = 0;
        /// <summary>
        /// Height of the first row, used as the row height for every window calculation.
        /// </summary>
        private Int32 _FixedItemHeight = 0;
        /// <summary>
        /// Cached DesiredHeight; -1 means it must be recomputed.
        /// </summary>
        private Int32 _DesiredHeight   = 0;

        private ScrollButtonState _TopXSButtonState = ScrollButtonState.Normal;
        private ScrollButtonState _BottomXSButtonState = ScrollButtonState.Normal;

        /// <summary>
        /// Width of the widest control that agreed to show; it only ever grows, through Math.Max.
        /// </summary>
        private Int32 _InternalItemMaxWidth = 0;
        
        /// <summary>
        /// Last menu created by GetMenu, which closes it before making the next one.
        /// </summary>
        private static ContextMenu _InternalMenu = null;

        /// <summary>
        /// Must be a Control, since it is cast to Control wherever it is used.
        /// </summary>
        private Object _Owner;

        private ICommand _Command;

        /// <summary>
        /// Row count of the scroll window; -1 by default, which disables scrolling.
        /// </summary>
        private Int32 _FixedSize = -1;
        
        /// <summary>
        /// One control per type name, created on first use and reused afterwards.
        /// </summary>
        private Dictionary< String, IMenuControl > _MenuControls;

        /// <summary>
        /// Static, so every menu shares the assemblies already found, keyed by simple assembly
        /// name.
        /// </summary>
        private static ThreadSafeDictionary< String, Assembly > _LoadedAssemblies = new ThreadSafeDictionary< String, Assembly >();

        private String _Title;

        /// <summary>
        /// Value handed to each control through ShouldShow and LoadContext.
        /// </summary>
        private Object _MenuContext;
        
        /// <summary>
        /// With createNew false, an existing menu is returned unchanged. Otherwise the previous
        /// instance is closed unless already disposed, dropped, and a new one is built for owner.
        /// With no previous menu, a new one is created either way.
        /// </summary>
        public static ContextMenu GetMenu(Object owner, Boolean createNew)
        {
            if (_InternalMenu != null)
            {
                if (!createNew) return _InternalMenu;
                if (!_InternalMenu.IsDisposed) { _InternalMenu.Close(); }
                _InternalMenu = null;
            }
            return ( _InternalMenu = new ContextMenu(owner) );
        }
        
        /// <summary>
        /// Always replaces any previous menu with a fresh one.
        /// </summary>
        public static ContextMenu GetMenu(Object owner)
        { return GetMenu(owner, true); }

        /// <summary>
        /// Private, so menus are only made through GetMenu. The form starts at 0 by 0 and is sized
        /// by AutoSize and by the layout code.
        /// </summary>
        private ContextMenu(Object owner)
        {            
            _Owner = owner;

            Size = new Size(0, 0);
            
            // Scaling is tied to a 96 DPI base, the same base later given to each hosted
            // UserControl in RepositionItem.
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);
            
            DoubleBuffered = true;
            
            _MenuControls = new Dictionary< String, IMenuControl >();
                
            FormBorderStyle = FormBorderStyle.None;
            
            AutoClose = false;
            
            AutoSize = true;

            ( (Control)_Owner ).VisibleChanged += new EventHandler( this.OnOwnerVisibleChanged );
        }

        /// <summary>
        /// Any change of the owner's visibility, shown or hidden, closes the menu; the handler
        /// detaches itself first.
        /// </summary>
        private void OnOwnerVisibleChanged(Object sender, EventArgs e)
        {
            ( (Control)_Owner ).VisibleChanged -= new EventHandler( this.OnOwnerVisibleChanged );
            this.Close();
        }
        
        /// <summary>
        /// True only when scrolling is on (FixedSize &gt; 0), the fixed window plus button space is
        /// less than DesiredHeight, and the current Height plus button space is less as well.
        /// Because it reads Height, the answer can change while layout resizes the form. Example:
        /// rows of 22, FixedSize 5 and 8 items give ComputedFixedHeight 131 and DesiredHeight 184;
        /// since 141 &lt; 184, the buttons show while Height is below 174.
        /// </summary>
        private Boolean ShouldDrawScrollButtons
        {
            get
            {
                if ( _FixedSize <= 0 ) return false;
                if ( ComputedFixedHeight + ScrollButtonSpace >= DesiredHeight ) return false;
                return ( this.Height + ScrollButtonSpace < DesiredHeight );
            }
        }
        
        /// <summary>
        /// Height the rows would need without scrolling: 3, plus each row's height, plus 3 once for
        /// the first row without a control type, plus 2. For example, 8 rows of 22 with at least
        /// one plain row give 3 + 176 + 3 + 2 = 184.
        /// </summary>
        private Int32 DesiredHeight
        {
            get
            {                
                // With a negative FixedSize the current Height is returned, and nothing is cached.
                if ( _FixedSize < 0 ) return Height;
                // The field starts at 0, which already counts as cached, so a real sum is produced
                // only after PrepareLayout or RecalcItemLocation sets it to -1.
                if ( _DesiredHeight >= 0 ) return _DesiredHeight;

                Int32 height = 3;
                Boolean separatorAdded = false;
                foreach ( IContextMenuItem item in this._MenuItems )
                {
                    height += item.Height;
                    
                    if ( String.IsNullOrEmpty( item.ControlTypeName ) && !separatorAdded )
                    {
                        separatorAdded = true;
                        height += 3;
                    }
                }

                height += 2;
                _DesiredHeight = height;
                return _DesiredHeight;
            }
        }
        
        /// <summary>
        /// Height of the scroll window: FixedSize rows of the first row's height, capped at the
        /// item count, plus 21 for borders and spacing. Example: rows of 22, FixedSize 5 and 3
        /// items give 22 × 3 + 21 = 87.
        /// </summary>
        private Int32 ComputedFixedHeight
        {
            get
            {
                return _FixedItemHeight *
                Math.Min( _FixedSize, _MenuItems.Count )
                + 16 + 2 + 3;
            }
        }

        public bool HasControls
        {
            get { return (_MenuControls.Count > 0); }
        }
        
        /// <summary>
        /// Created lazily. The layout members read _MenuItems directly, so rows should be added
        /// through this property before PrepareLayout.
        /// </summary>
        public List<IContextMenuItem> MenuItems
        {
            get
            {
                if ( _MenuItems == null ) _MenuItems = new List<IContextMenuItem>();
                return _MenuItems;
            }
        }
        
        /// <summary>
        /// Detaches the handlers on the owner's form and on the owner itself. Removing with a new
        /// delegate works because delegates compare equal by target and method. The owner is
        /// expected to be on a form when the menu closes.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            Form parent = ( (Control)_Owner ).FindForm();
            parent.MouseClick -= new MouseEventHandler(OnOutsideClick);
            parent.Move       -= new EventHandler(OnFormMove);

            ( (Control)_Owner ).MouseClick -= new MouseEventHandler(OnOutsideClick);
            ( (Control)_Owner ).VisibleChanged -= new EventHandler( this.OnOwnerVisibleChanged );
        }

        /// <summary>
        /// A visible menu closes whenever the watched form moves.
        /// </summary>
        internal void OnFormMove(Object sender, EventArgs evntArg)
        {
            if (Visible)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Control.MousePosition is in screen coordinates, so it is converted to client coordinates
        /// first. A click inside the client area is ignored; any other click closes a visible menu.
        /// </summary>
        internal void OnOutsideClick(object sender, EventArgs evntArg)
        {
            if (Visible)
            {
                Rectangle clientRect = this.ClientRectangle;
                if (clientRect.Contains(PointToClient(Control.MousePosition)))
                {
                    return;
                }
                this.Close();
            }
        }

        /// <summary>
        /// Rows without a control type always show. For the other rows, the control is created on
        /// first use and its ShouldShow decides, given MenuContext. A shown control widens
        /// _InternalItemMaxWidth, the width later given to the side panel. A declined control stays
        /// in _MenuControls.
        /// </summary>
        private Boolean ShouldShowItem(IContextMenuItem item)
        {
            String typeName = item.ControlTypeName;
            if (String.IsNullOrEmpty(typeName))
            {
                return true;
            }

            this.InitInternalContext(typeName, item);
            IMenuControl control = this._MenuControls[typeName];
            Boolean show = control.ShouldShow(this.MenuContext);

            if (show)
            {
                this._InternalItemMaxWidth = Math.Max(this._InternalItemMaxWidth, ( (Control)control ).Width);
            }
            return show;
        }

        /// <summary>
        /// Lighter relayout used when scrolling. Unlike PopulateMetrics, it does not ask controls
        /// whether to show, does not remove rows and does not resize the form. It rebuilds the ID
        /// map, reflows the window at the new offset and reselects. Here an ID match also picks a
        /// row after the separator.
        /// </summary>
        private void RecomputeLayout()
        {
            IContextMenuItem selectedItem = this._CurrentMenuItem;
            Boolean hasRegularItems = false;
            Boolean separatorFound  = false;

            if ( _MenuItems.Count > 0 )
            {
                _FixedItemHeight = _MenuItems[ 0 ].Height;
            }

            _MenuItemsPointer = new Dictionary<int, IContextMenuItem>();

            foreach ( IContextMenuItem item in _MenuItems )
            {
                // Dictionary.Add throws on a repeated key, so row IDs other than -1 must be
                // unique.
                if ( item.ID != -1 ) _MenuItemsPointer.Add( item.ID, item );

                item.Menu    = this;
                item.Visible = false;

                hasRegularItems |= !item.AfterSeparator;
                if ( item.AfterSeparator ) separatorFound = hasRegularItems;

                // Rows with an ID below -1 are never picked as the selected row by this loop.
                if ( item.ID < -1 ) continue;

                // Keeps the current selection, or takes the first eligible row if there is none; a
                // later row whose ID equals the command's stored index replaces it. Once a
                // candidate exists the second test reads Command, so Command must be set.
                if ( selectedItem == null || this.Command.SelectedItemIndex == item.ID )
                {
                    selectedItem = item;
                }
            }

            // A separator gap is only wanted when hosted controls exist. noSeparator true tells
            // PopulateControlMetrics the gap is already counted, so it adds none.
            separatorFound &= this._MenuControls.Count > 0;
            Boolean noSeparator = !separatorFound;
            this.PopulateControlMetrics( ref noSeparator );

            if ( selectedItem != null )
            {
                this.SelectItem( selectedItem );
            }
        }

        /// <summary>
        /// Full layout run by PrepareLayout and RecalcItemLocation. Height is set to 1 first so
        /// that ShouldDrawScrollButtons and contentHeight are not judged from a previous size.
        /// Controls created during filtering can raise Height again.
        /// </summary>
        private void PopulateMetrics()
        {
            this.Height = 1;

            IContextMenuItem selectedItem = this._CurrentMenuItem;
            Boolean separatorFound  = false;
            Boolean hasRegularItems = false;
            
            if ( _MenuItems.Count > 0 )
            {
                _FixedItemHeight = _MenuItems[ 0 ].Height;
            }

            // The ID map is filled before declined rows are removed, so GetItem can still return a
            // row that was filtered out.
            _MenuItemsPointer = new Dictionary<int, IContextMenuItem>();
            // Removal waits until after the loop, because the list cannot change while foreach
            // runs over it.
            List< IContextMenuItem > toRemove = new List< IContextMenuItem >();

            foreach ( IContextMenuItem item in _MenuItems )
            {
                if ( item.ID != -1 ) _MenuItemsPointer.Add( item.ID, item );

                item.Menu    = this;
                item.Visible = false;

                if ( !this.ShouldShowItem( item ) )
                {
                    toRemove.Add( item );
                    continue;
                }

                hasRegularItems |= !item.AfterSeparator;
                if ( item.AfterSeparator ) separatorFound = hasRegularItems;

                if ( item.ID < -1 ) continue;

                // Same choice as in RecomputeLayout, except that an ID match only wins for rows
                // before the separator.
                if ( selectedItem == null
                     || ( this.Command.SelectedItemIndex == item.ID && !item.AfterSeparator ) )
                {
                    selectedItem = item;
                }
            }

            foreach ( IContextMenuItem item in toRemove )
            {
                _MenuItems.Remove( item );
            }

            separatorFound &= this._MenuControls.Count > 0;
            Boolean noSeparator = !separatorFound;
            // noSeparator comes back true if the 3-pixel gap before the first after-separator row
            // was placed.
            Int32 menuHeight = this.PopulateControlMetrics( ref noSeparator );

            // If a separator is wanted but the gap was not placed, for instance because the rows
            // after it lie outside the scroll window, the 3 pixels are still reserved while scroll
            // buttons show.
            if ( !noSeparator && separatorFound && ShouldDrawScrollButtons )
            {
                menuHeight += 3;
            }

            // Every hosted control gets the common width and at least the list height, so all of
            // them share one panel size.
            foreach ( IMenuControl mc in _MenuControls.Values )
            {
                Control control = ( Control )mc;
                control.Height = Math.Max( menuHeight, control.Height );
                control.Width  = _InternalItemMaxWidth;
            }

            // Two pixels for the frame, then the scroll-button and title allowances on top of the
            // height returned by the row layout.
            menuHeight += 2;

            if ( ShouldDrawScrollButtons ) menuHeight += ScrollButtonSpace;
            if ( HasTitle ) menuHeight += SpacingBetweenTitleItem;

            // MinimumSize keeps the form at least this size; the width can still grow when
            // SelectItem places a panel beside the list.
            this.Size        = new Size( _DesiredWidth, menuHeight );
            this.MinimumSize = new Size( _DesiredWidth, menuHeight );

            // Selecting a row with a control type also builds and places its panel through
            // RepositionItem.
            if ( selectedItem != null )
            {
                this.SelectItem( selectedItem );
            }
        }
        
        /// <summary>
        /// Places the visible rows and returns the list height. The ref flag means the separator
        /// gap was already added: false allows one 3-pixel gap before the first after-separator
        /// row, and the flag comes back true once that gap is added. Rows start below the scroll
        /// space and title band at x = 1 and are stacked by height.
        /// </summary>
        private Int32 PopulateControlMetrics( ref Boolean titleAdded )
        {
            Int32 menuWidth = 0, menuHeight = 3;

            if ( ShouldDrawScrollButtons ) menuHeight += ScrollButtonSpace;
            if ( HasTitle ) menuHeight += SpacingBetweenTitleItem;

            // contentHeight is the minimum list height: the largest of the fixed window, the form
            // height less 12, and each hosted control's height less 12. For example, a 200-pixel
            // control against a window of 131 gives 188.
            Int32 titleHeight = 12,
            contentHeight     = Math.Max
            (
                ComputedFixedHeight,
                this.Height - titleHeight
            );
            
            foreach ( IMenuControl control in _MenuControls.Values )
            {
                contentHeight = Math.Max
                (
                    contentHeight,
                    ( ( Control )control ).Height - titleHeight
                );
            }

            // True when any row lies before the separator, which is required before a gap is
            // added.
            Boolean hasAssocMenuCtrl = false;
            foreach ( IContextMenuItem candidate in _MenuItems )
            {
                hasAssocMenuCtrl |= !candidate.AfterSeparator;
                candidate.Visible = false;
            }

            // Keeps the offset no greater than Count − FixedSize, and resets it to 0 without
            // scroll buttons. Example: 8 rows with FixedSize 5 allow offsets 0 to 3.
            _ScrollPosition = ShouldDrawScrollButtons
                                ? Math.Min( _ScrollPosition, _MenuItems.Count - _FixedSize )
                                : 0;

            for ( Int32 i = 0; i < _MenuItems.Count; i++ )
            {
                Int32 index = i + _ScrollPosition;
                if ( index >= _MenuItems.Count ) break;

                IContextMenuItem candidate = _MenuItems[ index ];

                // With scroll buttons, placement stops once the next fixed-height row would pass
                // contentHeight, which ends the window.
                if ( ShouldDrawScrollButtons && _FixedItemHeight + menuHeight > contentHeight ) break;

                candidate.Visible = true;

                if ( hasAssocMenuCtrl && !titleAdded && candidate.AfterSeparator )
                {
                    menuHeight += 3;
                    titleAdded = true;
                }
                
                // The column is as wide as its widest visible row; every row, hidden ones
                // included, then gets that width, so rows scrolled in later match.
                menuWidth = Math.Max( menuWidth, candidate.Width );
                
                candidate.Location = new Point(1, menuHeight);
                menuHeight += candidate.Height;
            }

            foreach ( IContextMenuItem candidate in _MenuItems )
            {
                candidate.Width = menuWidth;
            }

            // Two pixels for the left and right border.
            _DesiredWidth = menuWidth + 2;
            menuHeight = Math.Max( menuHeight, contentHeight );

            // When the panel sits beside the list, the form is widened to list + panel + 1, and
            // the panel moves to the list's right edge, below the title band if there is one.
            if ( !DisplaySubControlOnly && _CurrentControl != null )
            {
                this.Width = _DesiredWidth + _InternalItemMaxWidth + 1;
                _CurrentControl.Location = new Point( _DesiredWidth, HasTitle ? SpacingBetweenTitleItem : 1 );
            }

            return menuHeight;
        }

        /// <summary>
        /// Shows the control registered for typeName in a new panel that replaces the previous one.
        /// Each time, the control is re-initialized, bound to the owner and the row, and loaded
        /// with MenuContext. It must be a UserControl because of the casts below. The same control
        /// instance is reused, so adding it to a new panel moves it there.
        /// </summary>
        private void RepositionItem( String typeName, Int32 commandId, IContextMenuItem item )
        {
            IMenuControl menuControl = this._MenuControls[ typeName ];
            menuControl.InitializeSubControls();
            menuControl.Owner = _Owner;
            menuControl.Reset();
            menuControl.MenuItem = item;
            menuControl.LoadContext( this.MenuContext );

            this.SuspendLayout();
            if ( this._CurrentControl != null ) { this.Controls.Remove( this._CurrentControl ); }

            Panel panel = new Panel();
            panel.AutoSize = true;
            panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panel.Controls.Add( ( Control )menuControl );
            this.Controls.Add( panel );

            ( ( UserControl )menuControl ).AutoScaleDimensions = new SizeF( 96f, 96f );
            ( ( UserControl )menuControl ).AutoScaleMode = AutoScaleMode.Dpi;

            Int32 height = Math.Max( this.Height, ( ( Control )menuControl ).Height );
            // Panel height follows the taller of the form and the control, less 4 and less the
            // title offset; for example, a 200-pixel form with a title gives 200 − 4 − 20 = 176.
            panel.MinimumSize = new Size( _InternalItemMaxWidth, height - 4 - ( HasTitle ? SpacingBetweenTitleItem : 0 ) );
            this._CurrentControl = panel;

            // In control-only mode the panel keeps its default position, and the form is not
            // widened.
            if ( !this.DisplaySubControlOnly )
            {
                Int32 left = _DesiredWidth;
                this.Width = _DesiredWidth + _InternalItemMaxWidth + 1;
                this._CurrentControl.Location = new Point( left, ( !HasTitle ) ? 1 : SpacingBetweenTitleItem );
            }

            // Stores the choice in the command so that the next full layout reselects this row.
            this.Command.SelectedItemIndex = commandId;
            this.ResumeLayout( true );
            this.Invalidate();
        }

        /// <summary>
        /// Returns false when the same row, or null again, is hovered; otherwise it moves the
        /// Highlighted flag and returns true.
        /// </summary>
        internal Boolean SetHoveredItem( IContextMenuItem item )
        {
            if ( object.ReferenceEquals( item, this._CurrentHighlightItem ) )
            {
                return false;
            }

            if ( this._CurrentHighlightItem != null )
            {
                // The previous row got the flag through |= below, so the XOR clears it.
                this._CurrentHighlightItem.State ^= DrawItemCmdState.Highlighted;
            }

            if ( item != null )
            {
                item.State |= DrawItemCmdState.Highlighted;
            }

            this._CurrentHighlightItem = item;
            return true;
        }
    
        /// <summary>
        /// Runs after the row's own OnClick. The menu closes if the row asks for it. Otherwise the
        /// rows are laid out again with the separator gap allowed, hover is refreshed at the click
        /// point, and the shown panel is updated.
        /// </summary>
        private void OnMenuItemMouseUp( IContextMenuItem item, MouseEventArgs evntArg )
        {
            item.OnClick( evntArg );

            if ( item.CloseOnClick ) { Close(); return; }

            Boolean separatorAdded = false;
            this.PopulateControlMetrics( ref separatorAdded );
            this.HighlightItemAt( evntArg.Location );

            Boolean hasAssocMenuCtrl = !String.IsNullOrEmpty( item.ControlTypeName );
            Boolean isCurrent = object.ReferenceEquals( this._CurrentMenuItem, item );

            // Clicking an after-separator row while it, or another after-separator row, is
            // selected moves the selection back to the first row.
            if ( item.AfterSeparator )
            {
                if ( isCurrent || ( this._CurrentMenuItem != null && this._CurrentMenuItem.AfterSeparator ) )
                {
                    this.SelectItem( this._MenuItems[ 0 ] );
                }
            }
            else if ( hasAssocMenuCtrl )
            {
                // A different row that is still in the list swaps the panel. Clicking the current
                // row again only reloads MenuContext into the shown control.
                if ( !isCurrent && this._MenuItems.Contains( item ) )
                {
                    this.SelectItem( item );
                }
                else
                {
                    ( ( IMenuControl )this._CurrentControl.Controls[ 0 ] ).LoadContext( this.MenuContext );
                }
            }

            this.Invalidate();
        }

        /// <summary>
        /// Moves the Selected flag from the old row to the new one; selecting the same row again
        /// does nothing.
        /// </summary>
        private void SetSelectedItem( IContextMenuItem item )
        {
            if ( object.ReferenceEquals( this._CurrentMenuItem, item ) ) return;

            if ( this._CurrentMenuItem != null )
            {
                this._CurrentMenuItem.Selected = false;
            }

            this._CurrentMenuItem = item;

            if ( item != null )
            {
                item.Selected = true;
            }
        }

        /// <summary>
        /// Null clears the selection. A row without a control type is ignored and leaves the
        /// selection unchanged, so only rows with controls become selected, and each such selection
        /// rebuilds its panel.
        /// </summary>
        private void SelectItem( IContextMenuItem item )
        {
            if ( item == null )
            {
                this.SetSelectedItem( null );
                return;
            }

            if ( String.IsNullOrEmpty( item.ControlTypeName ) ) return;

            this.SetSelectedItem( item );
            this.RepositionItem( item.ControlTypeName, item.ID, item );
        }

        /// <summary>
        /// Passes the close on to the shown control, the panel's first child.
        /// </summary>
        protected override void OnClosed( EventArgs e )
        {
            base.OnClosed( e );
            if ( this._CurrentControl != null )
            {
                ( ( IMenuControl )this._CurrentControl.Controls[ 0 ] ).OnClosed( e );
            }
        }

        /// <summary>
        /// Moves the shown control along with the form.
        /// </summary>
        protected override void SetLocation( Point newLocation )
        {
            base.SetLocation( newLocation );
            if ( this._CurrentControl != null )
            {
                ( ( IMenuControl )this._CurrentControl.Controls[ 0 ] ).SetLocation( newLocation );
            }
        }

        /// <summary>
        /// Without a panel this returns false without consulting the base form. With a panel, the
        /// control's own dependent windows are checked first.
        /// </summary>
        protected override Boolean HasDependantWindows
        {
            get
            {
                if ( this._CurrentControl == null ) return false;
                if ( ( ( IMenuControl )this._CurrentControl.Controls[ 0 ] ).HasDependantWindows ) return true;
                return base.HasDependantWindows;
            }
        }
    
        /// <summary>
        /// Updates the hover state of both scroll buttons and of the rows; a pressed button keeps
        /// its state until mouse up. The top button spans (3, 3, Width − 6, 8), and the bottom one
        /// sits BottomSeparation above the lower edge, for example at Y = 200 − 4 − 8 = 188 on a
        /// 200-pixel form.
        /// </summary>
        protected override void OnMouseMove( MouseEventArgs e )
        {
            base.OnMouseMove( e );

            if ( DisplaySubControlOnly )
            {
                return;
            }
        
            Rectangle buttonArea = new Rectangle(
                3,
                3,
                Width - 6,
                ScrollButtonHeight
            );

            if ( _TopXSButtonState != ScrollButtonState.Pressed )
            {
                _TopXSButtonState = buttonArea.Contains( e.Location )
                                        ? ScrollButtonState.Hovered
                                        : ScrollButtonState.Normal;
            }

            buttonArea.Y = Height - BottomSeparation - buttonArea.Height;

            if ( _BottomXSButtonState != ScrollButtonState.Pressed )
            {
                _BottomXSButtonState = buttonArea.Contains( e.Location )
                                        ? ScrollButtonState.Hovered
                                        : ScrollButtonState.Normal;
            }

            this.HighlightItemAt( e.Location );
            this.Invalidate();
        }

        /// <summary>
        /// A point inside the hosted panel clears the hover; otherwise the first visible row under
        /// the point is hovered, or none.
        /// </summary>
        private void HighlightItemAt( Point p )
        {
            IContextMenuItem currentlyHighlighted = null;

            if ( this._CurrentControl == null || !this._CurrentControl.Bounds.Contains( p ) )
            {
                foreach ( IContextMenuItem candidate in this._MenuItems )
                {
                    if ( !candidate.Visible ) continue;

                    Rectangle menuRegion = new Rectangle( candidate.Location, new Size( candidate.Width, candidate.Height ) );
                    if ( menuRegion.Contains( p ) ) { currentlyHighlighted = candidate; break; }
                }
            }

            this.SetHoveredItem( currentlyHighlighted );
        }
    
        /// <summary>
        /// Leaving the form clears the hover so that no row stays highlighted.
        /// </summary>
        protected override void OnMouseLeave( EventArgs evnt )
        {
            base.OnMouseLeave( evnt );

            SetHoveredItem(null);

            this.Invalidate();
        }
    
        /// <summary>
        /// Both buttons return to Hovered. While the buttons are shown, a release on one of them
        /// scrolls by one row; otherwise the first visible row under the point gets the click.
        /// OnPaint turns a button back to Disabled at the end of the range.
        /// </summary>
        protected override void OnMouseUp( MouseEventArgs e )
        {
            base.OnMouseUp( e );

            if ( DisplaySubControlOnly )
            {
                return;
            }

            _BottomXSButtonState = ScrollButtonState.Hovered;
            _TopXSButtonState    = ScrollButtonState.Hovered;

            Rectangle topBtn = new Rectangle( 3, 3, Width - 6, ScrollButtonHeight );

            if ( ShouldDrawScrollButtons && topBtn.Contains( e.Location ) )
            {
                this.DecreaseScrollPosition();
                return;
            }

            topBtn.Y = this.Height - BottomSeparation - topBtn.Height;

            if ( ShouldDrawScrollButtons && topBtn.Contains( e.Location ) )
            {
                this.IncreaseScrollPosition();
                return;
            }

            foreach ( IContextMenuItem item in _MenuItems )
            {
                Rectangle mouseRect = new Rectangle
                ( item.Location, new Size( item.Width, item.Height ) );

                if ( !item.Visible )
                {
                    continue;
                }
                
                if ( mouseRect.Contains( e.Location ) )
                {
                    OnMenuItemMouseUp( item, e );
                    Invalidate();
                    break;
                }
            }
        }

        /// <summary>
        /// When disposing, detaches from the owner's VisibleChanged; removing a handler that is not
        /// attached has no effect.
        /// </summary>
        protected override void Dispose( Boolean disposing )
        {
            if ( disposing ) ( (Control)_Owner ).VisibleChanged -= new EventHandler( this.OnOwnerVisibleChanged );
            base.Dispose( disposing );
        }
    
        /// <summary>
        /// A press on either button rectangle marks that button Pressed and does not reach the base
        /// handler.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            Rectangle topBtn = new Rectangle( 3, 3, Width - 6, ScrollButtonHeight );

            if ( topBtn.Contains( e.Location ) )
            {
                _TopXSButtonState = ScrollButtonState.Pressed;
                this.Invalidate();
                return;
            }

            topBtn.Y = Height - BottomSeparation - topBtn.Height;

            if ( topBtn.Contains( e.Location ) )
            {
                _BottomXSButtonState = ScrollButtonState.Pressed;
                this.Invalidate();
                return;
            }

            base.OnMouseDown(e);
        }
    
        /// <summary>
        /// Stops at Count − FixedSize, the last offset that still fills the window. Then it relays
        /// out without resizing the form.
        /// </summary>
        private void IncreaseScrollPosition()
        {
            if ( _ScrollPosition == _MenuItems.Count - _FixedSize ) return;

            _ScrollPosition++;
            this.RecomputeLayout();
            this.Invalidate();
        }
    
        /// <summary>
        /// Stops at offset 0, then relays out and repaints.
        /// </summary>
        private void DecreaseScrollPosition()
        {
            if ( _ScrollPosition == 0 ) return;
        
            _ScrollPosition--;
            this.RecomputeLayout();
            this.Invalidate();
        }

        /// <summary>
        /// Draws nothing in control-only mode. Otherwise it paints, in order: background, title
        /// band, scroll buttons, the link between the selected row and its panel, the rows with
        /// their separator, and an outer border.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if ( DisplaySubControlOnly ) return;

            this.PaintBackground( e, true );

            Point pos = new Point( 0, 0 );

            if (HasTitle)
            {
                Graphics g = e.Graphics;

                // The title band covers the area right of the list and is 19 pixels high; the bold
                // title is centred across the band at y = 10.
                Rectangle r = new Rectangle
                    (
                        _DesiredWidth - 1,
                        0,
                        Width - _DesiredWidth,
                        19
                    );

                using ( Pen borderPen = new Pen(MenuColors.MenuBorderSelected) )
                {
                    using ( Brush bgBrush = new SolidBrush(SystemColors.Control) )
                    {
                        g.FillRectangle(bgBrush, r);
                        g.DrawRectangle(borderPen, r);
                        g.DrawLine(SystemPens.Control, new Point(_DesiredWidth, 19), new Point(Width - 1, 19));
                    }
                }

                using ( Brush textBrush = new SolidBrush(SystemColors.ControlText) )
                {
                    Font boldFont = new Font(Font, FontStyle.Bold);
                    SizeF textSize = g.MeasureString(Title, boldFont);
                    g.DrawString(
                        Title,
                        boldFont,
                        textBrush,
                        new PointF(
                            _DesiredWidth + r.Width / 2 - textSize.Width / 2f,
                            10f - textSize.Height / 2f
                        )
                    );
                    // Moves the connector line's start below the title band.
                    pos.Y += 19;
                    boldFont.Dispose();
                }
            }

            // At either end of the scroll range the matching button is forced to Disabled, which
            // also keeps PaintScrollButtons from drawing it.
            if ( ShouldDrawScrollButtons )
            {
                _TopXSButtonState = ( _ScrollPosition == 0 )
                                        ? ( ScrollButtonState.Disabled )
                                        : ( _TopXSButtonState );

                _BottomXSButtonState = ( _ScrollPosition == _MenuItems.Count - _FixedSize )
                                        ? ( ScrollButtonState.Disabled )
                                        : ( _BottomXSButtonState );
            
                PaintScrollButtons( e );
            }
        
            // Draws the vertical border at x = _DesiredWidth − 1 between the list and the panel.
            // Along the selected row it is erased with the row background, so the row opens into
            // its panel. Example: a row at Y = 40, height 22 gets border from the top down to 40,
            // background from 41 to 60, and border again from 60 downward. A row outside the
            // window gets one line over the full height.
            if ( _CurrentMenuItem != null )
            {
                Rectangle invalidatedArea = e.ClipRectangle;

                Graphics g = e.Graphics;

                Int32 saveX = _DesiredWidth - 1;
                Point itemLocation = _CurrentMenuItem.Location;
                Int32 saveY = itemLocation.Y;
            
                pos.X = saveX;

                itemLocation = new Point(saveX, saveY);
            
                using ( Pen trianglePen = new Pen(MenuColors.MenuBorderSelected) )
                {
                    Point itemBottom = new Point(saveX, saveY + _CurrentMenuItem.Height - 2);
                    Point areaBottom = new Point(saveX, invalidatedArea.Height);

                    if (_CurrentMenuItem.Visible)
                    {
                        g.DrawLine
                        (
                            trianglePen,
                            pos,
                            itemLocation
                        );

                        itemLocation.Y += 1;

                        using (Pen cleanerPen = new Pen(MenuColors.MenuBackSelected))
                        {
                            g.DrawLine(cleanerPen, itemLocation, itemBottom);
                        }

                        areaBottom.Y += 1;
                        g.DrawLine(trianglePen, itemBottom, areaBottom);
                    }
                    else
                    {
                        g.DrawLine(trianglePen, pos, areaBottom);
                    }
                }
            }

            // The separator is drawn once, before the first visible after-separator row that
            // follows a regular row. With no hosted controls, separatorDrawn starts true, so none
            // is drawn.
            Boolean hasRegularItem = false;
            Boolean separatorDrawn = ( _MenuControls.Count == 0 );

            foreach ( IContextMenuItem candidate in _MenuItems )
            {
                if ( !candidate.Visible ) continue;

                hasRegularItem |= !candidate.AfterSeparator;

                if ( hasRegularItem && !separatorDrawn && candidate.AfterSeparator )
                {
                    separatorDrawn = this.DrawSeparator( e, candidate );
                }

                Rectangle scanRect = new Rectangle
                (
                    2,
                    candidate.Location.Y,
                    candidate.Width,
                    candidate.Height
                );

                // Only rows touching the invalid area are painted. Each is clipped to its own
                // rectangle starting at x = 2, and the Graphics state is restored so one row's
                // clip does not carry over to the next.
                if ( e.ClipRectangle.IntersectsWith( scanRect ) )
                {
                    GraphicsState save = e.Graphics.Save();
                    e.Graphics.SetClip( scanRect );

                    candidate.OnPaint( new PaintEventArgs( e.Graphics, scanRect ) );

                    e.Graphics.Restore( save );
                }
            }
        
            using ( Pen blackPen = new Pen( MenuColors.MenuBorderSelected ) )
            { e.Graphics.DrawRectangle( blackPen, new Rectangle( e.ClipRectangle.X, e.ClipRectangle.Y, e.ClipRectangle.Width - 1, e.ClipRectangle.Height - 1 ) ); }
        }
    
        /// <summary>
        /// Two dashed lines, light then dark, just above the row, running from the gradient's right
        /// edge to the list's right edge. It returns true so the caller records the separator as
        /// drawn.
        /// </summary>
        private Boolean DrawSeparator( PaintEventArgs e, IContextMenuItem candidate )
        {
            using ( Pen lightGrey = new Pen( MenuColors.MenuBorderSeparatorLight, 1F ) )
            {
                lightGrey.DashStyle = DashStyle.Dash;
                e.Graphics.DrawLine
                (
                    lightGrey,
                    new Point( SideGradientSize, e.ClipRectangle.Y + candidate.Location.Y - 2 ),
                    new Point( _DesiredWidth - 2, e.ClipRectangle.Y + candidate.Location.Y - 2 )
                );
            }

            using ( Pen darkGrey = new Pen( MenuColors.MenuBorderSeparatorDark, 1F ) )
            {
                darkGrey.DashStyle = DashStyle.Dash;
                e.Graphics.DrawLine
                (
                    darkGrey,
                    new Point( SideGradientSize, e.ClipRectangle.Y + candidate.Location.Y - 1 ),
                    new Point( _DesiredWidth - 2, e.ClipRectangle.Y + candidate.Location.Y - 1 )
                );
            }

            return true;
        }
    
        /// <summary>
        /// Scroll buttons span only the list column and are _DesiredWidth − 7 wide. A disabled
        /// button is skipped, a pressed one gets a highlighted fill, a non-normal one gets a
        /// border, and every drawn button gets a filled arrow. Example: _DesiredWidth 150 puts the
        /// up arrow's tip at x = 3 + 75 = 78.
        /// </summary>
        private void PaintScrollButtons( PaintEventArgs e )
        {
            Color topColor    = this.GetButtonColor( this._TopXSButtonState );
            Color bottomColor = this.GetButtonColor( this._BottomXSButtonState );

            Int32 regionX = _DesiredWidth - 1;

            Rectangle btnRegion = new Rectangle
            (
                3,
                3,
                regionX - 6,
                ScrollButtonHeight
            );

            if ( _TopXSButtonState != ScrollButtonState.Disabled )
            {
                if ( _TopXSButtonState == ScrollButtonState.Pressed )
                {
                    using ( Brush scrollBackground = new SolidBrush( MenuColors.MenuBackHighlighted ) )
                    {
                        e.Graphics.FillRectangle( scrollBackground, btnRegion );
                    }
                }

                using ( Pen scrollBorders = new Pen( topColor ) )
                {
                    if ( _TopXSButtonState != ScrollButtonState.Normal )
                    {
                        e.Graphics.DrawRectangle( scrollBorders, btnRegion );
                    }

                    using ( Brush scrollArrows = new SolidBrush( topColor ) )
                    {
                        // Top arrow path
                        GraphicsPath path = new GraphicsPath();
                        path.AddLines(new Point[] { new Point(btnRegion.X + _DesiredWidth / 2 - 4, btnRegion.Y + 7), // Lower left
                                                    new Point(btnRegion.X + _DesiredWidth / 2, btnRegion.Y + 2),     // Upper center
                                                    new Point(btnRegion.X + _DesiredWidth / 2 + 4, btnRegion.Y + 7)  // Lower right
                        });

                        e.Graphics.FillPath(scrollArrows, path);
                    }
                }
            }

            if ( _BottomXSButtonState == ScrollButtonState.Disabled )
            {
                return;
            }

            // Placed from the clip rectangle's height, which matches the form height when the
            // whole form is repainted.
            btnRegion.Y = e.ClipRectangle.Height - BottomSeparation - btnRegion.Height;

            using ( Pen scrollBorders = new Pen( bottomColor ) )
            {
                if ( _BottomXSButtonState == ScrollButtonState.Pressed )
                {
                    using ( Brush scrollBackground = new SolidBrush( MenuColors.MenuBackHighlighted ) )
                    {
                        e.Graphics.FillRectangle( scrollBackground, btnRegion );
                    }
                }

                if ( _BottomXSButtonState != ScrollButtonState.Normal )
                {
                    e.Graphics.DrawRectangle( scrollBorders, btnRegion );
                }

                using ( Brush scrollArrows = new SolidBrush( bottomColor ) )
                {
                    // Down arrow path
                    GraphicsPath path = new GraphicsPath();
                    path.AddLines(new Point[] { new Point(btnRegion.X + btnRegion.Width / 2 - 4, btnRegion.Y + 2), // Upper left
                                                new Point(btnRegion.X + btnRegion.Width / 2, btnRegion.Y + 6),     // Lower center
                                                new Point(btnRegion.X + btnRegion.Width / 2 + 4, btnRegion.Y + 2)  // Upper right
                    });

                    e.Graphics.FillPath(scrollArrows, path);
                }
            }
        }

        /// <summary>
        /// Pressed and Disabled have their own colours; Normal and Hovered share ControlDark.
        /// </summary>
        private Color GetButtonColor(ScrollButtonState arrowState)
        {
            Color returnedValue;
            switch (arrowState)
            {
                case ScrollButtonState.Pressed:
                    returnedValue = MenuColors.MenuBorderHighlighted;
                    break;

                case ScrollButtonState.Disabled:
                    returnedValue = MenuColors.MenuBorderSeparatorLight;
                    break;

                default:
                    returnedValue = SystemColors.ControlDark;
                    break;
            }
            return returnedValue;
        }

        /// <summary>
        /// Clears to the selected background, then fills the gradient strip and the plain
        /// background. With withGradient false only one fill is used, chosen by whether the area
        /// starts within the strip.
        /// </summary>
        private void PaintBackground( PaintEventArgs e, Boolean withGradient )
        {
            Rectangle area = e.ClipRectangle;
            Graphics g = e.Graphics;

            LinearGradientBrush gradientBrush = new LinearGradientBrush
            (
                new Point( 0, 0 ),
                new Point( SideGradientSize, 0 ),
                MenuColors.MenuGradientStart,
                MenuColors.MenuGradientEnd
            );
            Brush backBrush = new SolidBrush( MenuColors.MenuBackNotSelected );

            g.Clear( MenuColors.MenuBackSelected );

            if ( withGradient )
            {
                g.FillRectangle( gradientBrush, area );
                // Only X moves, so this fill reaches past the area's right edge and covers the
                // gradient right of the strip.
                area.X = SideGradientSize;
                g.FillRectangle( backBrush, area );
            }
            else if ( area.X <= 24 )
            {
                g.FillRectangle( gradientBrush, area );
            }
            else
            {
                g.FillRectangle( backBrush, area );
            }

            backBrush.Dispose();
            gradientBrush.Dispose();
        }

        /// <summary>
        /// Call before showing the menu. It resets the cached height and the size, then runs the
        /// full layout, or in control-only mode just loads and shows the command's control.
        /// </summary>
        public void PrepareLayout()
        {
            this._DesiredHeight = -1;
            this.Size = new Size( 0, 0 );

            if ( !this.DisplaySubControlOnly ) this.PopulateMetrics();
            else this.SetupDefaultMenuItems();
        }
    
        /// <summary>
        /// Like PrepareLayout but without zeroing Size or taking the control-only branch; a repaint
        /// follows.
        /// </summary>
        public void RecalcItemLocation()
        {
            this._DesiredHeight = -1;
        
            this.PopulateMetrics();
            this.Invalidate();
        }

        public void Select( IContextMenuItem item )
        {
            this.SelectItem( item );
        }

        /// <summary>
        /// Returns null for an unknown ID. The map exists only after a layout has run.
        /// </summary>
        public IContextMenuItem GetItem(Int32 id)
        {
            IContextMenuItem retValue;
            this._MenuItemsPointer.TryGetValue(id, out retValue);

            return retValue;
        }

        public String Title
        {
            get { return this._Title; }
            set { this._Title = value; }
        }
    
        /// <summary>
        /// A null or empty title means no title band and no title spacing.
        /// </summary>
        private Boolean HasTitle { get { return !String.IsNullOrEmpty( this.Title ); } }

        /// <summary>
        /// True when the command names a control and has no sub-items, so the control is shown
        /// alone and no row list is painted.
        /// </summary>
        public Boolean DisplaySubControlOnly
        {
            get
            {
                if ( this.Command == null ) return false;
                if ( String.IsNullOrEmpty( this.Command.ControlTypeName ) ) return false;
                return !this.Command.HasMenuSubItems;
            }
        }

        /// <summary>
        /// Creates the control that hosts an item's content, once per type name. The resolved
        /// string is split at commas into type and assembly. The assembly comes from the static
        /// cache, or from the assemblies already loaded in the AppDomain whose simple name matches
        /// and that sit in the same directory as IMenuControl's assembly. Nothing is loaded from
        /// disk here.
        /// </summary>
        private void InitInternalContext(String typeName, IContextMenuItem relatedItem)
        {
            if (String.IsNullOrEmpty(typeName))
            {
                return;
            }

            if (this._MenuControls.ContainsKey(typeName))
            {
                return;
            }

            String resolvedName = AssemblyAuthorizer.ResolveControlType(typeName);
            String[] resolvedType = resolvedName.Split(',');
            // Example: "Ns.Panel, Lib" gives the type "Ns.Panel" and the assembly name "Lib".
            resolvedType[1] = resolvedType[1].Trim();

            Assembly internalCache = null;

            if (_LoadedAssemblies.ContainsKey(resolvedType[1]))
            {
                internalCache = _LoadedAssemblies[resolvedType[1]];
            }
            else
            {
                Assembly[] loaded = AppDomain.CurrentDomain.GetAssemblies();
                String location = Path.GetDirectoryName(typeof(IMenuControl).Assembly.Location);
                foreach (Assembly a in loaded)
                {
                    if (a.GetName().Name != resolvedType[1])
                    {
                        continue;
                    }

                    if (Path.GetDirectoryName(a.Location) != location)
                    {
                        continue;
                    }

                    internalCache = a;
                    _LoadedAssemblies[resolvedType[1]] = internalCache;
                    break;
                }
            }

            Type t = internalCache.GetType(resolvedType[0]);

            // Activator.CreateInstance needs a public parameterless constructor on the type.
            IMenuControl menuControl = (IMenuControl)Activator.CreateInstance(t);

            if (menuControl == null)
            {
                return;
            }

            menuControl.ContextMenu = this;
            menuControl.Owner = _Owner;

            if (relatedItem != null)
            {
                menuControl.CommandId = relatedItem.ID;
            }

            (menuControl as Control).Size = menuControl.RequiredSize;

            // The form grows to fit the control's required size; it never shrinks here.
            this.Height = Math.Max(((Control)menuControl).Height, this.Height);
            this.Width  = Math.Max(((Control)menuControl).Width, this.Width);

            // Keyed by the caller's type name, not the resolved one, because that is the key
            // ShouldShowItem and RepositionItem look up.
            this._MenuControls.Add(typeName, menuControl);
        }

        public Object MenuContext
        {
            get { return this._MenuContext; }
            set { this._MenuContext = value; }
        }

        public ICommand Command
        {
            get { return this._Command; }
            // Setting the command invalidates the form; layout and painting read it for the
            // selected index and for control-only mode.
            set
            {
                this._Command = value;
                this.Invalidate(this.Bounds);
            }
        }

        /// <summary>
        /// Zero or less turns scrolling off; a negative value also makes DesiredHeight follow the
        /// form height.
        /// </summary>
        public Int32 FixedSize
        {
            get { return this._FixedSize; }
            set { this._FixedSize = value; }
        }

        /// <summary>
        /// Control-only layout: loads the command's control with no related row and shows it under
        /// the command's ID.
        /// </summary>
        private void SetupDefaultMenuItems()
        {
            this.InitInternalContext( this.Command.ControlTypeName, null );
            this.RepositionItem( this.Command.ControlTypeName, this.Command.ID, null );
        }

        /// <summary>
        /// Drawing state of a scroll button; OnPaint sets Disabled at the ends of the scroll range.
        /// </summary>
        private enum ScrollButtonState
        {
            Normal   = 0,
            Hovered  = 1,
            Pressed  = 2,
            Disabled = 3,
        }
    }
}
