/*
 * Drives a context-menu entry that adds its bound data field to the chart's sorting list or takes
 * it out. Clicking an unsorted field adds its visible parent fields first and then the field
 * itself. Clicking the right icon of a sorted field removes its sorted child fields and then the
 * field. Both paths end by rebuilding the sub-items.
 */
namespace ChartFX.WinForms.Internal.UI
{
	using System.Windows.Forms;
	using SysaVo.WinForms.Internal;
	using SysaVo.WinForms.Data;

	internal sealed class SortingMenuItem : ContextMenuItemBase
	{
		private SysaVo.WinForms.Data.DataFieldCollection SortingData
		{
			get { return this.ParentChart.DataSourceSettings.DataAnalysisTransformer.Sorting; }
		}
		
		private DataFieldCollection DataFields
		{
			get { return this.ParentChart.DataSourceSettings.DataFields; }
		}

		private int SortingDataIndex 
		{
			get { return this.SortingData.IndexOf(this.BoundField); }
		}
		
		public override string ControlTypeName
		{
			get { return typeof ( SortingContainer ).AssemblyQualifiedName; }
		}

		public override bool IsAbsent
		{
			get { return !this.SortingData.Contains(this.BoundField); }
		}

		public SortingMenuItem ( DataField dataField, int sortIndex, ContextMenuItemBase.MenuItemContext context )
			: base( dataField, sortIndex, context )
		{
			this.SetCloseOnClick( false );
		}
		
		public override void OnClick( MouseEventArgs args )
		{
			DataFieldCollection orderedFields = this.DataFields;

			// A negative index means the field is not in the sorting list. A click on a sorted
			// field that misses the right icon changes nothing.
			if( this.SortingDataIndex >= 0 )
			{
				if( this.MenuItemPainter.InsideRightIcon( this, args.Location ) )
				{
					// Children leave the list before the field itself. The loop stops early once
					// the sorting list is empty, because nothing is left to remove.
					foreach( DataField item in GetChildFields( this.BoundField, orderedFields ) )
					{
						if( !this.SortingData.Contains( item ) )
							continue;

						int sortingCollectionIndex = orderedFields.IndexOf( item );

						this.OwnerMenu.GetItem( sortingCollectionIndex );

						SortingData.Remove( item );

						if( SortingData.Count == 0 )
							break;
					}

					SortingData.Remove( this.BoundField );
				}
			}
			else
			{
				// Parents go in ahead of the bound field, so they sort first. Hidden fields are
				// skipped, as are fields with no menu item at their DataFields position. For a
				// chain A, B with B hidden, the list gains A and then the field.
				foreach( DataField item in GetParentChain( this.BoundField, this.SortingData ) )
				{
					if ( !item.Visible )
						continue;

					int sortingCollectionIndex = orderedFields.IndexOf( item );

					IContextMenuItem contextMenuItemForDataField = this.OwnerMenu.GetItem ( sortingCollectionIndex );

					if ( contextMenuItemForDataField != null )
						SortingData.Add( item );
				}

				SortingData.Add( this.BoundField );
			}

			this.RebuildSubItems();
		}
	} 
}
