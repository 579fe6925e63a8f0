/*
 * Provides two context-menu entries that edit how chart data is laid out. YAxisSeriesMenuItem adds
 * or removes chart series for its bound field, moves itself across the menu's separator, and
 * repaints with flags that grow with the work done. PivotingMenuItem puts its field into the
 * pivoting list or the grouping list, chosen once at construction, or takes it out. It hands each
 * edit to PivotingForm and then rebuilds the sub-items.
 */
namespace ChartFX.WinForms.Internal.UI
{
	using System;
	using System.Windows.Forms;
	using SysaVo.WinForms.Internal;
	using SysaVo.WinForms.Data;

	sealed class YAxisSeriesMenuItem : ContextMenuItemBase
	{
		public YAxisSeriesMenuItem ( DataField dataField, int sortIndex, ContextMenuItemBase.MenuItemContext context )
			: base( dataField, sortIndex, context )
		{
			this.SetCloseOnClick ( false );
		}

		public override void OnClick ( MouseEventArgs args )
		{
			// A layout recalculation is always requested. A click before the separator that misses
			// the right icon repaints with only this flag.
			RepaintFlags repaintFlags = RepaintFlags.RecalcLayout;

			if ( !this.AfterSeparator && this.MenuItemPainter.InsideRightIcon ( this, args.Location ) )
			{
				// The item moves to just before the first item after the separator, or to the end
				// of the menu if there is none.
				this.MoveBesideSeparator ( false );

				SeriesAttributes seriesAttributes = this.ParentChart.FindSeriesByBinding( this.BoundField.ID );

				if ( seriesAttributes != null )
				{
					int index = this.ParentChart.SeriesAttributes.IndexOf ( seriesAttributes );
					int selectedCount = this.ParentChart.SeriesAttributes.CountActive();

					if ( selectedCount <= 0 )
						this.ParentChart.Data.RemoveSeries ( index );
					else
					{
						// Each removal shifts later series down by one, so a step of selectedCount
						// - 1 removes one series from each group of selectedCount. With index 1, 3
						// active and 9 series, the originals at 1, 4 and 7 go. With 1 active the
						// step is 0, and every series from index onward is removed.
						while ( index < this.ParentChart.SeriesAttributes.Count )
						{
							this.ParentChart.Data.RemoveSeries ( index );
							index += selectedCount - 1;
						}
					}
				}

				repaintFlags |= RepaintFlags.RecalcScale;
			}
			else if ( this.AfterSeparator )
			{
				// The field becomes a Y value before it is bound, and the item moves to the
				// separator's position.
				DataFieldChartExtensions.GetChartExtendedSettings ( this.BoundField ).Usage = DataFieldUsage.YValue;

				this.MoveBesideSeparator ( true );

				int selectedSeries = this.ParentChart.SeriesAttributes.CountActive();

				if ( selectedSeries > 0 )
				{
					for ( int i = 0; i < this.ParentChart.SeriesAttributes.Count; i++ )
					{
						SeriesAttributes.SeriesBindings seriesBindings

								=	this.ParentChart.SeriesAttributes[i].Bindings;

						// Series carrying an X, Y or YFrom binding stay. Any other series is
						// removed, and i is decremented so the series that shifts into its slot is
						// checked too.
						if ( seriesBindings != null
							&& ( seriesBindings.X != null || seriesBindings.Y != null || seriesBindings.YFrom != null ) )
							continue;

						this.ParentChart.Data.RemoveSeries ( i-- );
					}
				}

				DataFieldChartExtensions.BindDataFieldToChart ( this.BoundField, this.ParentChart );
				repaintFlags |= RepaintFlags.DataBind;
			}

			this.ParentChart.Repaint ( repaintFlags );
		}

		private void MoveBesideSeparator ( bool select )
		{
			// The first item marked AfterSeparator sets the target. Selecting takes that item's
			// index; deselecting takes the one before it, clamped at 0.
			for ( int index = 0; index < this.OwnerMenu.MenuItems.Count; index++ )
			{
				ContextMenuItemBase item = ( ContextMenuItemBase ) this.OwnerMenu.MenuItems[index];

				if ( item.AfterSeparator )
				{
					this.MoveToIndex ( select ? index : Math.Max ( 0, index - 1 ) );
					return;
				}
			}

			this.MoveToIndex ( this.OwnerMenu.MenuItems.Count - 1 );
		}

		public override string ControlTypeName
		{
			get { return typeof ( YAxisContainer ).AssemblyQualifiedName; }
		}

		public override bool IsAbsent
		{
			get { return this.ParentChart.FindSeriesByBinding( this.BoundField.ID ) == null; }
		}
	} 

	internal sealed class PivotingMenuItem : ContextMenuItemBase
	{
		/// <summary>
		/// Fixed at construction, this chooses whether ActiveFields is the pivoting list or the
		/// grouping list.
		/// </summary>
		private bool pivotingData;

		internal SysaVo.WinForms.Data.DataFieldCollection ActiveFields
		{
			get
			{
				if( pivotingData )
					return this.ParentChart.DataSourceSettings.DataAnalysisTransformer.Pivoting;
				return this.ParentChart.DataSourceSettings.DataAnalysisTransformer.Grouping;
			}
		}
		
		private DataFieldCollection DataFields
		{
			get { return this.ParentChart.DataSourceSettings.DataFields; }
		}

		private int TransformerInstanceIndex 
		{
			get { return this.ActiveFields.IndexOf(this.BoundField); }
		}
		
		public override string ControlTypeName
		{
			get { return typeof ( PivotingContainer ).AssemblyQualifiedName; }
		}

		public override bool IsAbsent
		{
			get { return !this.ActiveFields.Contains(this.BoundField); }
		}
		
		public PivotingMenuItem ( DataField dataField, int sortIndex, ContextMenuItemBase.MenuItemContext context, bool isPivoting )
			: base( dataField, sortIndex, context )
		{
			this.pivotingData = isPivoting;
			this.SetCloseOnClick( false );
		}
		
		public override void OnClick( MouseEventArgs args )
		{
			// A field already in the active list is removed only by a click on its right icon. A
			// field not in the list is added by any click.
			if( this.TransformerInstanceIndex >= 0 )
			{
				if( this.MenuItemPainter.InsideRightIcon( this, args.Location ) )
				{
					if( pivotingData )
						PivotingForm.RemoveFromPivoting( this.ParentChart, this.BoundField );
					else
						PivotingForm.RemoveFromGrouping( this.ParentChart, this.BoundField );
				}
			}
			else if( pivotingData )
				PivotingForm.MoveToPivoting( this.ParentChart, this.BoundField );
			else
				PivotingForm.AddToGrouping( this.ParentChart, this.BoundField );

			this.RebuildSubItems();
		}
	}
}
