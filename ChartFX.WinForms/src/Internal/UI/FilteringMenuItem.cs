/*
 * Drives a context-menu entry that switches a data field's filter on or off. The item reaches its
 * field's filter state through the shared FilteringContext, looked up by the bound field. The
 * constructor, the click handler and IsAbsent all read or write that same filter object, and every
 * click ends by rebuilding the menu's sub-items.
 */
using System.Windows.Forms;

namespace ChartFX.WinForms.Internal.UI
{
	using SysaVo.WinForms.Internal;
	using SysaVo.WinForms.Data;
	using SysaVo.WinForms.Data.Internal;

	sealed class FilteringMenuItem : ContextMenuItemBase
	{
		public FilteringMenuItem ( DataField dataField, int sortIndex, FilteringMenuItem.FilteringContext context )
			: base( dataField, sortIndex, context )
		{
			// A filter that already has conditions and is enabled starts switched on, so the item
			// is shown as present from creation.
			if( this.FieldFilter.Conditions.Count != 0 
				&& this.FieldFilter.Enabled )
				this.FieldFilter.FilterOn = true;
		}
		
		private bool Filtering
		{
			get
			{
				// Being switched on is not enough: with FilterOn set but no conditions the field
				// counts as not filtering, and IsAbsent is true.
				return this.FieldFilter.FilterOn
					? this.FieldFilter.Conditions.Count > 0
					: false;
			}
		}
		
		internal FieldFiltering FieldFilter
		{
			get { return this.FilterContext.Conditions[this.BoundField]; }
		}

		internal FilteringContext FilterContext
		{
			// The cast throws if the item was built with a context of another kind.
			get	{ return ( FilteringContext ) this.Context; }
		}

		public override string ControlTypeName
		{
			get { return typeof ( FilteringContainer ).AssemblyQualifiedName; }
		}
		
		public override bool IsAbsent
		{
			get { return !this.Filtering; }
		}
		
		override public void OnClick ( MouseEventArgs args )
		{
			// A click on an item after the separator switches filtering on. A click on the right
			// icon of an item before it also clears Enabled, so a newly built item will not turn
			// the filter back on. Any other click changes nothing but still rebuilds.
			if ( this.AfterSeparator )
				this.FieldFilter.FilterOn = true;
			else if ( this.MenuItemPainter.InsideRightIcon ( this, args.Location ) )
			{
				this.FieldFilter.FilterOn = false;
				this.FieldFilter.Enabled = false;
			}

			this.RebuildSubItems ();
		}
		
		internal sealed class FilteringContext : ContextMenuItemBase.MenuItemContext
		{
			private FilterConditionCollection fConditions;

			public FilterConditionCollection Conditions
			{
				get { return fConditions; }
				set { fConditions = value; }
			}

			private bool fSignedFilter;
			
			public FilteringContext ( Chart chartControl, FilterConditionCollection filtering, bool isSigned )
				: base( chartControl )
			{
				this.Conditions = filtering;
				fSignedFilter = isSigned;
			}
		}
	}
}
