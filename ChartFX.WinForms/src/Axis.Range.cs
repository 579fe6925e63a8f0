/*
 * Works out the value range and on-screen layout of one chart axis. LayoutScales sets minValue and
 * maxValue, either from the point count for label axes or from Min and Max, and passes that range
 * to every scale. ArrangeAxis and PaintAxis both run LayoutScales first, so the scale calculator
 * and the thickness measurement always see the current range. BuildLayout gathers margins, 3D
 * wall, scroll bar, label and title sizes into an AxisLayout, whose Trim is the thickness that
 * MeasureThickness reports and that PaintAxis subtracts from the plot rectangle. repaintFlags
 * records the margin the axis occupies, and labelFormatter caches the calculator.
 */
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;
using SysaVo.WinForms.Internal;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Represents a single axis of the <see cref="Chart" />.
	/// </summary>
	public abstract partial class Axis : AxisSectionBase, IRequiresIndex, IDisposable, IPersistable, ILegendItemCollection, IVisualHitTestElement, IScrollBarContainer, IHighlightObject, IChartCommandContext, IUIObjPaint, ITrackableHitTestElement, IPropertyManagerContainer
	{
		internal void LayoutScales( ScaleInfoBase info )
		{
			// Label axes use one unit per point, centered on whole numbers: with no fixed Min and
			// 4 points the range is 0.5 to 4.5.
			if( ShouldDrawLabels( info.m_useXData ) && info.m_pointCount > 0 )
			{
				minValue = ( double )( HasFixedMin ? Min : ( DataUnit )1.0 );
				minValue -= 0.5;
				maxValue = minValue + info.m_pointCount;
			}
			else
			{
				minValue = ( double )Min;
				maxValue = ( double )Max;
			}
			// Reset first so the proportions of the scales are summed fresh on each layout.
			totalProportion = 0;
			foreach( AxisScale scale in scales )
			{
				scale.SetViewRange( minValue, maxValue, ShouldDrawLabels( info.m_useXData ) );
				totalProportion += scale.Proportion;
			}
		}

		/// <summary>
		/// Adds the range start: with minValue 0.5, position 2 gives 2.5, or 3.0 when centered.
		/// </summary>
		internal double ToPhysicalPosition( int position, bool center )
		{
			double tmp = position + minValue;
			if( center )
				tmp += 0.5;
			return tmp;
		}

		/// <summary>
		/// Widens min and max so they include value, and reports whether either bound moved; after
		/// ResetDataRange the first value sets both bounds.
		/// </summary>
		private static bool ExtendRange( double value, ref double min, ref double max )
		{
			bool changed = false;
			if( value < min )
			{
				min = value;
				changed = true;
			}
			if( value > max )
			{
				max = value;
				changed = true;
			}
			return changed;
		}

		internal Boolean HasData
		{
			get
			{
				// True only once both bounds have moved off the starting values written by
				// ResetDataRange.
				return dataMin != double.MaxValue && dataMax != -1.79769313486231E+308;
			}
		}

		private static void ResetDataRange( ref double min, ref double max )
		{
			// Starting from extreme values means the first value passed to ExtendRange replaces
			// both bounds.
			min = double.MaxValue;
			max = -1.79769313486231E+308;
		}

		internal double DataMin
		{
			get
			{
				return dataMin;
			}
		}

		internal double DataMax
		{
			get
			{
				return dataMax;
			}
		}

		private bool Zoomed
		{
			get
			{
				return zoomed;
			}
			set
			{
				// The stored value is whatever the property manager returns for property id 20.
				zoomed = propertyManager.Set( value, 20 );
			}
		}

		internal int TotalSizeInPixels
		{
			get
			{
				return totalSizeInPixels;
			}
			set
			{
				// Routed through the property manager as id 23, like Zoomed.
				totalSizeInPixels = propertyManager.Set( value, 23 );
			}
		}

		void IDisposable.Dispose()
		{
			InvalidateLabels();
			DisposeSections();
			DisposeHitHelper();
			BorderColors.DisposeObject( title );
			BorderColors.DisposeObject( scrollBar );
			BorderColors.DisposeObject( title );
			BorderColors.DisposeFont( ref customFont, true );
		}

		void IRequiresIndex.SetIndex( int value )
		{
			index = value;
		}

		private RepaintFlags AffectedMargins
		{
			get
			{
				return repaintFlags;
			}
		}
		private bool HasStyle( AxisStyles style )
		{
			// True if any bit of style is set, not only when all bits are set.
			return ( styles & style ) != 0;
		}

		private void SetStyleFlag( AxisStyles style, Boolean value )
		{
			ApplyStyle( style, value, true );
		}

		private void ApplyStyle( AxisStyles style, Boolean value, Boolean notify )
		{
			// Setting ORs the current styles into the new bits, and clearing removes the given
			// bits from the current styles, so the other flags are kept either way.
			if( value )
				style |= styles;
			else
				style = styles & ~style;
			if( notify )
				styles = propertyManager.Set( style, 1 );
			else
				styles = style;
		}

		internal void ArrangeAxis( ScaleInfoBase info, IGraphicsEx graphics, int width, int height, int padding, int inset, IScrollBarContainer container, bool resetMargins )
		{
			// Negative margins are clamped to zero only when a reset is asked for.
			if( resetMargins )
			{
				if( marginFromMin < 0 )
				{
					marginFromMin = 0;
				}
				if( marginFromMax < 0 )
				{
					marginFromMax = 0;
				}
			}
			LayoutScales( info );
			DockTitle( info );
			// The calculator is rebuilt after LayoutScales so it uses the range just set.
			labelFormatter = CreateScale( info, null );
			bottomPadding = padding;
			endInset = inset;
			// Available length runs along the axis, minus padding and inset: a main axis 400 high
			// with padding 10 and inset 5 gets 385.
			int num2 = isMainAxis ? height : width;
			num2 -= bottomPadding + endInset;
			Size size;
			ILabelCollection collection = MeasureLabels( graphics, false, out size );
			// Uses the label extent that runs across the axis orientation.
			int num3 = IsOrientationMatch( info ) ? size.Width : size.Height;
			int num4 = CalculateScaleLayout( info, num2, num3 );
			if( Visible )
			{
				LayoutLabels( info, graphics, num4, collection, size );
				if( IsScrollBarVisible( info ) )
				{
					ConfigureScrollBar( info, num2, container );
				}
			}
			// ORs this axis's margin into the margins used so far, so flags from several axes add
			// up.
			info.m_usedMargins = ( UsedMargins )( ( int )info.m_usedMargins | ( int )repaintFlags );
		}

		/// <summary>
		/// Creates the calculator lazily, and ResetScale2 clears it so the next call builds a new
		/// one.
		/// </summary>
		private IScaleCalculator GetOrCreateScale( ScaleInfoBase info )
		{
			if( labelFormatter == null )
			{
				labelFormatter = CreateScale( info, null );
			}
			return labelFormatter;
		}

		private void ResetScale2()
		{
			labelFormatter = null;
		}

		internal IScaleCalculator CreateScale( ScaleInfoBase info, IData data )
		{
			IDataElement xData;
			int points;
			IScaleCalculator calculator;
			ILabelCollection collection = GetLabels();
			// Explicit labels take priority over the numeric, date and time calculators.
			if( !collection.IsEmpty )
			{
				calculator = new LabelAxisScale( this, collection );
			}
			else
			{
				if( data != null )
				{
					xData = data.X;
					points = data.Points;
				}
				else
				{
					// Without explicit data, X values are used only for the main X axis when info
					// does not use X data.
					xData = ( IsMainXAxis && !info.m_useXData ) ? info.m_data.X : null;
					points = info.m_pointCount;
				}
				// Relies on enum order: formats before Date are numeric, TimeSpan gets the time
				// scale, and any other value from Date on gets the date scale.
				if( valueFormat.Format < AxisFormat.Date )
				{
					calculator = new AxisRangeCalculator( this, xData, points );
				}
				else if( valueFormat.Format != AxisFormat.TimeSpan )
				{
					calculator = new DateAxisScale( this, xData, points );
				}
				else
				{
					calculator = new TimeAxisScale( this, xData, points );
				}
			}
			return calculator;
		}

		internal ValueFormat GetEffectiveFormat()
		{
			// A data format, when set, overrides the value format.
			return ( dataFormat ?? valueFormat );
		}

		[SuppressMessage( "Microsoft.Maintainability", "CA1502" )]
		private void UpdateAffectedMargins( ScaleInfoBase info )
		{
			bool flag = IsOrientationMatch( info );
			bool flag2 = IsPositionReversed( info );
			// Reversed axes take the top or right margin, and the others take the bottom or left
			// one, depending on orientation.
			if( flag2 )
			{
				repaintFlags = ( flag ? RepaintFlags.TopMargin : RepaintFlags.RightMargin );
			}
			else
			{
				repaintFlags = ( flag ? RepaintFlags.BottomMargin : RepaintFlags.LeftMargin );
			}
			valueFormat.AffectedMargins = repaintFlags;
			if( ( dataFormat != null ) )
			{
				dataFormat.AffectedMargins = repaintFlags;
			}
		}

		internal void PaintAxis( ScaleInfoBase info, IGraphicsEx graphics, ref Rectangle rect, RepaintFlags flags )
		{
			UpdateAffectedMargins( info );
			// Only lays out and trims when this axis's margin is among the requested flags.
			if( ( repaintFlags & flags ) != 0 )
			{
				LayoutScales( info );
				ChartRectangles.AdjustForMargin( ref rect, repaintFlags, MeasureThickness( info, graphics ) );
				if( customGridLines != null )
				{
					customGridLines.MeasureBounds( info, this, flags, ref rect, graphics );
				}
			}
		}

		private void RequestRepaint()
		{
			Repaint( repaintFlags | RepaintFlags.SizeChanged | RepaintFlags.Invalidate );
		}

		internal int MeasureThickness( ScaleInfoBase info, IGraphicsEx graphics )
		{
			// An axis without a valid range takes no space.
			if( !HasValidRange() )
			{
				return 0;
			}
			Rectangle[] marginsArray = info.GetMarginsArray();
			AxisLayout layout = BuildLayout( info, graphics, info.IsFlag( AttributesFlags.Show3D ), marginsArray );
			return layout.Trim;
		}

		internal ILabelCollection GetLabels()
		{
			ILabelCollection collection;
			// IgnoreLabels forces the empty collection, so callers never receive null.
			if( ( ( styles & AxisStyles.IgnoreLabels ) != 0 ) )
			{
				collection = null;
			}
			else
			{
				bool flag = false;
				collection = keyLabels;
				// Key labels win only when non-empty, and otherwise the regular labels are used.
				if( keyLabels != null )
				{
					flag = !keyLabels.IsEmpty;
				}
				if( !flag )
				{
					collection = labels;
				}
			}
			if( collection == null )
			{
				collection = EmptyLabelCollection.GetInstance();
			}
			return collection;
		}

		private ILabelCollection MeasureLabels( IGraphicsEx graphics, Boolean vertical, out Size size )
		{
			ILabelCollection collection = GetLabels();
			// Explicit labels are measured from their text, and otherwise the overload measures
			// the values the axis would show.
			if( !collection.IsEmpty )
			{
				size = collection.GetTextExtent( graphics, Font, true, out bool _ );
			}
			else
			{
				size = MeasureLabels( graphics, Font, vertical );
			}
			return collection;
		}

		private AxisLayout BuildLayout( ScaleInfoBase info, IGraphicsEx graphics, bool show3D, Rectangle[] margins )
		{
			AxisLayout layout = new AxisLayout
			{
				Graphics = graphics,
				IsHighlighted = show3D,
				Cache = LayoutFlags.Choice0,
				IsStaggered = ( Position == AxisPosition.Far ),
				IsVisible = IsOrientationMatch( info ),
				IsMainAxis2 = IsScrollBarVisible( info )
			};
			layout.IsInverted = ( layout.IsMainAxis2 && show3D && info.IsStyle( ChartStyles.ScrollBars ) && !layout.IsStaggered && IsMainAxis );
			layout.LabelStart = info.LogicalToPhysical( 1 );
			layout.Spacing = info.LogicalToPhysical( separation );
			// Reserves 8 pixels for the scroll bar, unless the inverted 3D scroll bar layout
			// applies.
			int num2 = layout.IsMainAxis2 ? 8 : 0;
			int num = layout.IsInverted ? 0 : num2;
			int wallWidth = info.LogicalToPhysical( info.m_wallWidth );
			// In 3D the wall width replaces the 6-unit label gap, and the gap is used only when
			// there is no wall.
			if( show3D && layout.IsInverted )
			{
				layout.LabelEnd = 0;
				layout.ValueIndex = info.LogicalToPhysical( System.Math.Max( info.m_wallWidth, 8 ) );
			}
			else if( show3D )
			{
				layout.ValueIndex = wallWidth;
				if( layout.ValueIndex == 0 )
				{
					layout.LabelEnd = info.LogicalToPhysical( 6 );
				}
				else
				{
					layout.LabelEnd = 0;
				}
			}
			else
			{
				layout.ValueIndex = 0;
				layout.LabelEnd = info.LogicalToPhysical( 6 );
			}
			layout.IsFirst = false;
			// Picks the margin rectangle that this side of the axis borders; HasTitle is true when
			// that margin sits one pixel away from margins[4].
			if( layout.IsVisible )
			{
				if( layout.IsStaggered )
				{
					layout.PageSize = info.m_zWall;
					// Far axes place their offsets on the other side, so LabelEnd is negated, and
					// LabelStart follows its sign later on.
					layout.LabelEnd = -layout.LabelEnd;
					layout.ScrollOffset = 1;
					layout.PointCount = ( margins[ layout.ScrollOffset ].Bottom - num );
					layout.HasTitle = ( ( margins[ 1 ].Bottom + 1 ) == margins[ 4 ].Top );
				}
				else
				{
					layout.PageSize = ( info.HasFloor ? ( ( info.m_zSig > 0 ) ? 0 : info.m_zMax ) : info.m_zWall );
					layout.ScrollOffset = 3;
					layout.PointCount = ( margins[ layout.ScrollOffset ].Top + num );
					layout.HasTitle = ( ( margins[ 3 ].Top - 1 ) == margins[ 4 ].Bottom );
				}
			}
			else
			{
				if( layout.IsStaggered )
				{
					layout.PointCount = ( margins[ 2 ].Left + num );
					layout.LabelEnd = -layout.LabelEnd;
					layout.ScrollOffset = 2;
					layout.HasTitle = ( ( margins[ 2 ].Left - 1 ) == margins[ 4 ].Right );
				}
				else
				{
					layout.PointCount = margins[ 0 ].Right - num;
					layout.ScrollOffset = 0;
					layout.HasTitle = ( ( margins[ 0 ].Right + 1 ) == margins[ 4 ].Left );
				}
				layout.IsFirst = ( layout.IsStaggered != ( info.m_zSig < 0 ) );
				// IsStaggered is reused here for the reversed position, which also sets
				// MaxSizePercent below.
				layout.IsStaggered = IsPositionReversed( info );
				layout.PageSize = ( ( info.m_x3DSig > 0 ) != layout.IsStaggered ) ? info.m_zMax : 0;
			}
			layout.LabelStart = ( layout.LabelEnd < 0 ) ? -layout.LabelStart : layout.LabelStart;
			if( title != null )
			{
				layout.Level = title.GetThickness( graphics );
			}
			else
			{
				layout.Level = 0;
			}
			layout.HasLabels2 = ( ( styles & AxisStyles.Show2Levels ) != 0 );
			// Clipping applies unless NotClipped is set and steps are fully automatic.
			layout.IsZoomed = ( ( ( styles & AxisStyles.NotClipped ) == 0 ) && ( !FirstScale.IsAutoStep || ( FirstScale.CustomSteps != null ) ) );
			layout.MaxSizePercent = layout.IsStaggered ? -1 : 1;
			layout.LabelSource = MeasureLabels( graphics, false, out layout.Size );
			ApplyClipping( margins, layout );
			if( LabelAngle != 0 )
			{
				// Turns the label box by the label angle before the thickness is taken from it.
				RotateSizeBounds( layout.IsVisible, ref layout.Size, ( int )LabelAngle );
			}
			layout.ShowGrid = !layout.LabelSource.IsEmpty;
			layout.Angle = layout.IsVisible ? layout.Size.Height : layout.Size.Width;
			layout.Offset = 0;
			// Starts from the smaller bound, so reversed ranges work as well.
			layout.Scale = ( minValue < maxValue ) ? minValue : maxValue;
			layout.MarginMin = 0;
			layout.Baseline2 = 0;
			layout.LineSpace = 0d;
			// Thickness adds up as label size (0 when text is hidden, doubled for two levels),
			// plus 8 for the scroll bar, spacing, both label gaps and the title: 12 doubled to 24,
			// plus 8, 2, 1, 6 and 14 gives 55.
			layout.Trim = layout.Angle;
			if( ( styles & AxisStyles.HideText ) != 0 )
			{
				layout.Trim = 0;
			}
			else if( ( styles & AxisStyles.Show2Levels ) != 0 )
			{
				layout.Trim *= 2;
			}
			if( !layout.IsInverted && layout.IsMainAxis2 )
			{
				layout.Trim += 8;
			}
			layout.Trim += ( ( ( ( ( layout.Spacing + System.Math.Abs( layout.LabelStart ) ) + System.Math.Abs( layout.LabelEnd ) ) + layout.Level ) ) );
			return layout;
		}
	}
}
