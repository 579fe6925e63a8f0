namespace ChartFX.WinForms
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using SysaVo.WinForms.Internal;
	using ChartFX.WinForms.Internal;
	using ChartFX.WinForms.Internal.Highlight;
#if !_DT && !_PRO && !_GEO
	using ChartFX.WinForms.Adornments;
#endif

sealed public partial class DataGrid : DockableBar,
		IPropertyManagerContainer,
		IRequiresAmbient,
		IHitTestElement,
		IScrollBarContainer,
		IChartCommandContext,
		IHighlightSource,
		IHighlightListener,
		IDockableBarMouse,
		IHitTest
	{
	// Methods
	private int GetWrappedIndex( int xIndex, bool columns )
	{
		if( columns != isHighlighted )
		{
			return xIndex;
		}

		if( !HasHiddenSeries )
		{
			return xIndex;
		}

		int physicalMax = 0;
		int graphicsIndex = -1;
		int physicalStep = isHorizontal ? 2 : 1;

		while( physicalMax <= xIndex )
		{
			graphicsIndex ++;
			if( IsVisible( graphicsIndex ) )
			{
				physicalMax += physicalStep;
			}
		}

		return graphicsIndex * physicalStep + xIndex % physicalStep;
	}

	private void PaintContent( SysaVo.WinForms.Internal.IGraphicsEx gx )
	{
		gx.CurrentObject = this;

		if( this.CanAdvanceHorizontal() )
		{
			PaintHorizontalGrid( gx );
		}
		else
		{
			bodyTarget.ScrollBar = null;
		}

		if( this.CanAdvanceVertical() )
		{
			PaintVerticalGrid( gx );
		}
		else
		{
			columnCursor.ScrollBar = null;
		}

		gx.CurrentObject = null;
	}

	private bool CanAdvanceHorizontal()
	{
		if( bodyTarget.VisibleCount >= bodyTarget.TotalCount )
		{
			return false;
		}
		if( isHighlighted )
		{
			return true;
		}
		return !isSeriesTrimmed;
	}

	private bool CanAdvanceVertical()
	{
		if( columnCursor.VisibleCount >= columnCursor.TotalCount )
		{
			return false;
		}
		if( !isHighlighted )
		{
			return true;
		}
		return !isSeriesTrimmed;
	}

	private void PaintHorizontalGrid( SysaVo.WinForms.Internal.IGraphicsEx gx )
	{
		Rectangle dest = new Rectangle( bodyBounds.X, bodyBounds.Bottom,
			bodyBounds.Width, 8 );
			bodyTarget.EnsureScrollBar( this, true );
			bodyTarget.ScrollBar.Paint( gx, BackColorData,
				HorizontalGridColor, ref dest );
	}

	private void PaintVerticalGrid( SysaVo.WinForms.Internal.IGraphicsEx gx )
	{
		Rectangle dest = new Rectangle( bodyBounds.Right, bodyBounds.Y,
			8, bodyBounds.Height );
			columnCursor.EnsureScrollBar( this, false );
			columnCursor.ScrollBar.Paint( gx, BackColorData,
					VerticalGridColor, ref dest );
	}

	private bool PaintCell( SysaVo.WinForms.Internal.IGraphicsEx gx,
		int indexPoint, int indexSeries, Rectangle rc,
		ref Font font, ref Color textColor )
	{
		Pen border = null;
		Brush back = null;
		CellAttributes attrs = new CellAttributes();
			// will be modified by called method.
		attrs.BorderWidth = 1;
		attrs.BorderColor = HorizontalGridColor;
		if( cellAttributes == null || cellAttributes.FindData
			(
				attrs,
				indexPoint,
				indexSeries ) == false )
		{
			return false;
		}

		border = null;
		back = null;

		Color borderColor = attrs.BorderColor;
		Color backColor = Color.Empty;
		Color textColor2 = Color.Empty;
		if( borderColor.IsEmpty == false || attrs.BorderWidth != 1 )
		{
			border = new Pen( attrs.BorderColor,
				(float)attrs.BorderWidth );
		}

		backColor = attrs.BackColor;
		if( backColor.IsEmpty == false )
		{
			back = new SolidBrush( attrs.BackColor );
		}

		textColor2 = attrs.TextColor;
		if( textColor2.IsEmpty == false )
		{
			textColor = attrs.TextColor;
		}

		if( attrs.FontStyle != FontStyle.Regular )
		{
			font = new Font( font,
				attrs.FontStyle);
		}

		DrawCellBorder( gx, rc, back, border );
		if( back != null )
		{
			back.Dispose();
		}

		if( border != null )
		{
			border.Dispose();
		}

		return true;
	}

	private static void ApplyCellStyle( SysaVo.WinForms.Internal.IGraphicsEx gx,
		Rectangle rc,
		ref Font font,
		ref Color textColor,
		CellStyle style )
	{
		font = style.font;
		textColor = style.textColor;
		DrawCellBorder( gx, rc, style.backBrush, style.borderPen );
	}

	private static void DrawCellBorder( SysaVo.WinForms.Internal.IGraphicsEx gx, Rectangle rc,
		Brush back, Pen border )
	{
		Rectangle inner = rc;
		inner.X += 1;
		inner.Y += 1;
		inner.Height -= 1;
			inner.Width -= 1;
		if( back != null )
		{
			gx.PaintRectangle( back, null, inner );
		}

		if( border != null )
		{
			gx.PaintRectangle( null, border, rc );
		}
	}

	private void DrawMarker( SeriesPainter painter,
		ChartFX.WinForms.Internal.AttributesBase objAttr,
		Rectangle rcXY,
		int colorMarkerWidth, bool isColorMarker
	)
	{
		int height;
		bool antiAlias;

		height = rowHeight / 4;
			objAttr.markerSize = (short)height;
			antiAlias = ((Chart)ambient).Antialiasing;
		if( antiAlias )
		{
			painter.m_gx.Smooth |= SmoothFlags.Antialias | SmoothFlags.AlphaBlend;
		}

		painter.DrawSeriesMarker(
			rcXY.Left + colorMarkerWidth + (rowHeight + height * 4)/2,
			(rcXY.Top + rcXY.Bottom )/2,
			0/*indexPoint*/,
			isColorMarker,
			objAttr );
		if( antiAlias )
		{
			painter.m_gx.Smooth &= ~(SmoothFlags.Antialias | SmoothFlags.AlphaBlend);
		}
	}

	private double GetAxisValue( int xIndex, int yIndex, out Axis axis,
		bool renderPoint )
	{
		return ResolveAxisValue( xIndex, yIndex, out axis, out xIndex, out yIndex, renderPoint );
	}

	private double ResolveAxisValue( int xIndex, int yIndex, out Axis axis,
		out int index2Output,
		out int yIndex2Output,
		bool renderPoint )
	{
		bool isAxisX = false;
		AxisX axisXObj;
		AxisY axisYObj;

		if( renderPoint )
		{
			xIndex = GetWrappedIndex( xIndex, true );
				yIndex = GetWrappedIndex( yIndex, false );
		}

		index2Output = xIndex;
		yIndex2Output = yIndex;
		if( isHighlighted )
		{
			ChartFX.WinForms.BorderColors.Swap( ref index2Output, ref yIndex2Output );
		}

		if( isHorizontal )
		{
			isAxisX = ((index2Output & 1) == 0);
			index2Output = index2Output / 2;
		}

		ambient.GetSeriesAxes( index2Output, out axisXObj, out axisYObj );
		if( isHorizontal && isAxisX )
		{
			axis = axisXObj;
			return (double)dataSource.X[ index2Output, yIndex2Output ];
		}

		axis = axisYObj;
		return (double)dataSource.Y[ index2Output, yIndex2Output ];
	}

	private void UpdateLayout( SysaVo.WinForms.Internal.IGraphicsEx gx, ref Rectangle rc, bool setChartAreaBounds )
	{
		Rectangle chartAreaInitial = Rectangle.Empty;
		CalculateLayout( gx, ref rc, setChartAreaBounds, ref chartAreaInitial );
	}

	private void CalculateLayout( SysaVo.WinForms.Internal.IGraphicsEx gx, ref Rectangle rc,
		bool render, ref Rectangle chartAreaInitial )
	{
		if( ambient == null )
		{
			return;
		}

		ambient.UpdateScaleInfo( gx, render, chartAreaInitial );

		ChartFX.WinForms.Internal.ScaleInfoBase scale = ambient.ScaleInfo;

		dataSource = (ChartFX.WinForms.Internal.IDataEx)(this.useRawData ? scale.m_dataRaw : scale.m_data);
			isArmed = (object)dataSource == (object)scale.m_dataRaw;
		layoutDirty = false;
		Font font = Font;
		bool created = false;
		if( gx == null )
		{
			gx = CreateGraphics();
			created = true;
		}

		isHighlighted = IsVertical;
		bool showTogether = dataSource.X.HasData && !this.hideXValues;
		isHeaderVisible = this.xValuesAsHeaders && showTogether && dataSource.X.Shared;
		isHorizontal = showTogether && !isHeaderVisible;

		int seriesCount = this.showHiddenSeries ? dataSource.Series : scale.m_visibleSeriesCount;
		int count = dataSource.Points;
		columnCursor.TotalCount = seriesCount;
		if( isHorizontal )
		{
			columnCursor.TotalCount <<= 1;
		}
		bodyTarget.TotalCount = count;

		MeasureColumns( gx, font, scale, seriesCount );
		columnCursor.HeaderItems = GetHeadersGallery( true );
		columnCursor.Items = columnCursor.HeaderItems.GetItems( false, false, this.showHiddenSeries || isHighlighted );
		bodyTarget.HeaderItems = GetHeadersGallery( false );
		bodyTarget.Items = bodyTarget.HeaderItems.GetItems( false, false, this.showHiddenSeries || !isHighlighted );

		if( isHighlighted )
		{
			InvertHeaders();
		}

		MeasureRows( gx, scale, font );
		ApplyScale( scale );

		if( created )
		{
			((IDisposable)gx).Dispose();
		}

		UpdateBounds( scale, ref rc );
	}

	private void MeasureColumns( SysaVo.WinForms.Internal.IGraphicsEx gx,
		Font fontHeaders, ChartFX.WinForms.Internal.ScaleInfoBase scale, int itemCount )
	{
		Size maxSize = new Size( 0, 0 );
		int seriesIndex = 0;
		int visibleCount = 0;
		AxisX axisXObj;
		AxisY axisYObj;

		while( visibleCount < itemCount )
		{
			if( IsVisible( seriesIndex ) == false )
			{
				seriesIndex++;
				continue;
			}

			ambient.GetSeriesAxes( seriesIndex, out axisXObj, out axisYObj );
			Size newSize = axisYObj.MeasureLabels( gx, fontHeaders, true );
			ChartFX.WinForms.BorderColors.GrowSize( newSize, ref maxSize );
			if( isHorizontal )
			{
				newSize = axisXObj.MeasureLabels( gx, fontHeaders, true );
				ChartFX.WinForms.BorderColors.GrowSize( newSize, ref maxSize );
			}

			seriesIndex++;
			visibleCount++;
		}

		int colOffset = scale.LogicalToPhysical( 2 );
		int rowOffset = scale.LogicalToPhysical( 1 );
		int fontHeight = (int)gx.GetFontHeight( fontHeaders );
		cellWidth = maxSize.Width + rowOffset * 2 + 1;
		rowHeight = fontHeight + colOffset * 2 + 1;

		if( showMarkers == false )
		{
			bodyTarget.MarkerSpace = 0;
			columnCursor.MarkerSpace = 0;
			return;
		}

		bool markerOnRows = (scale.m_dwTypeProp & ChartFX.WinForms.Internal.GalleryProp.OneSeries) != 0
			|| scale.IsFlag( ChartFX.WinForms.Internal.AttributesFlags.EachBar );
		int markerSpace = rowHeight + rowOffset + rowHeight / 4 * 4;
		columnCursor.MarkerSpace = markerOnRows == false ? markerSpace : 0;
		bodyTarget.MarkerSpace = markerOnRows ? markerSpace : 0;
	}

	private void MeasureRows( SysaVo.WinForms.Internal.IGraphicsEx gx,
		ChartFX.WinForms.Internal.ScaleInfoBase scale,
		Font fontHeaders )
	{
		int rowOffset = scale.LogicalToPhysical( 1 );
		bool refine;
		Size sizeAveDecimal;

		Size sizeAveInteger = bodyTarget.HeaderItems.GetTextExtent( gx,
			fontHeaders, out refine, out sizeAveDecimal );
		hasHorizontalLabel = !sizeAveDecimal.IsEmpty;
		if( hasHorizontalLabel )
		{
			sizeAveInteger = sizeAveDecimal;
		}

		int maxWidth = sizeAveInteger.Width;
		sizeAveInteger = columnCursor.HeaderItems.GetTextExtent
			( gx, fontHeaders, out refine, out sizeAveDecimal );
		columnCursor.Size = sizeAveInteger.Width;
		maxWidth += bodyTarget.MarkerSpace + rowOffset * 4;
		columnCursor.Size += columnCursor.MarkerSpace + rowOffset * 4;

		if( showHeader )
		{
			cellWidth = System.Math.Max( maxWidth, cellWidth );
		}
	}

	private void ApplyScale( ChartFX.WinForms.Internal.ScaleInfoBase scale )
	{
		cellWidth2 = cellWidth;
		barSpacing = 0;

		if( (object)dataSource != (object)scale.m_data
			|| contentLayout != default( ContentLayout )
			|| (scale.m_dwTypeProp & ChartFX.WinForms.Internal.GalleryProp.Axis) == 0
			|| scale.m_useXData )
		{
			isSeriesTrimmed = false;
		}
		else
		{
			isSeriesTrimmed = !isHighlighted && !scale.m_horizontalChart
				&& columnCursor.Size <= scale.m_plotAreaBounds.Left - scale.m_chartAreaBounds.Left;
		}

		if( !isSeriesTrimmed )
		{
			return;
		}

		int size = scale.m_plotAreaBounds.Width / scale.m_pointsPerPage,
			remainder = scale.m_plotAreaBounds.Width % scale.m_pointsPerPage;
		if( size < cellWidth )
		{
			isSeriesTrimmed = false;
			return;
		}

		barSpacing = remainder;
		columnCursor.Size = scale.m_plotAreaBounds.Left - scale.m_chartAreaBounds.Left + 1;
		cellWidth = size;
	}
}
}
