using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using ChartFX.WinForms.Adornments.Internal;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// The data grid's settings (colours, font, what it shows), the scroll state of its rows and
	/// columns (GridIndex), the placement of the cells in the bar, and its command context.
	/// </summary>
	public sealed partial class DataGrid
	{
		/// <summary>
		/// The scroll state of the rows (columnCursor) or the columns (bodyTarget): the first
		/// visible index, how many show, how many there are, the width of the fixed label column
		/// (Size), the header items, the cursor (i), the marker space (g) and the scroll bar (h).
		/// </summary>
		internal sealed class GridIndex
		{
			/// <summary>The cell under the keyboard cursor, -1 for none.</summary>
			internal int CursorIndex = -1;
			internal int First;
			internal int VisibleCount;
			internal int TotalCount;
			/// <summary>Width of the fixed label column.</summary>
			internal int Size;
			/// <summary>The items heading the rows or columns.</summary>
			internal ILegendItemCollection HeaderItems;
			internal IEnumerable<ILegendItem> Items;
			/// <summary>Space kept for the series marker before the text.</summary>
			internal int MarkerSpace;
			/// <summary>The scroll bar while not everything fits.</summary>
			internal EmbeddedScrollBar ScrollBar;

			/// <summary>The scroll bar position one index scrolls.</summary>
			internal double ScrollStep()
			{
				int hidden = TotalCount - VisibleCount;
				return hidden > 0 ? 1.0 / hidden : 1.0;
			}

			/// <summary>Keeps First within range and the scroll bar in step with it.</summary>
			internal void ClampFirst()
			{
				First = Math.Min(First, TotalCount - VisibleCount);
				First = Math.Max(First, 0);
				if (ScrollBar != null)
					ScrollBar.Position = First * ScrollStep();
			}

			internal void EnsureScrollBar(IScrollBarContainer owner, bool horizontal)
			{
				if (ScrollBar == null)
					ScrollBar = new EmbeddedScrollBar(owner);
				int hidden = Math.Max(1, TotalCount - VisibleCount);
				ScrollBar.Initialize(TotalCount, (double)VisibleCount / hidden, 1.0 / hidden, horizontal ? EmbeddedScrollBar.Flags.Horz : 0);
				ScrollBar.Position = First * ScrollStep();
			}
		}

		/// <summary>The grid lays out again before its next paint.</summary>
		private void InvalidateLayout()
		{
			layoutDirty = true;
		}

		/// <summary>True when docked at the left or right: the grid is then transposed.</summary>
		private bool IsVertical
		{
			get { return AdornmentUtils.IsVertical(Dock); }
		}

		private string GetId()
		{
			return "DataGrid";
		}

		/// <summary>True when the series shows in the grid.</summary>
		private bool IsVisible(int series)
		{
			if (showHiddenSeries || ambient == null)
				return true;
			return ambient.IsSeriesVisible(series);
		}

		/// <summary>The items heading the rows (series) or the columns (points).</summary>
		private ILegendItemCollection GetHeadersGallery(bool rows)
		{
			Chart chart = ambient as Chart;
			if (chart == null)
				return null;
			if (rows)
				return chart.Series as ILegendItemCollection;
			return chart.AxisX as ILegendItemCollection;
		}

		/// <summary>Transposes the grid: points become rows and series columns.</summary>
		private void InvertHeaders()
		{
			ILegendItemCollection headers = columnCursor.HeaderItems;
			columnCursor.HeaderItems = bodyTarget.HeaderItems;
			bodyTarget.HeaderItems = headers;
			IEnumerable<ILegendItem> items = columnCursor.Items;
			columnCursor.Items = bodyTarget.Items;
			bodyTarget.Items = items;
			int total = columnCursor.TotalCount;
			columnCursor.TotalCount = bodyTarget.TotalCount;
			bodyTarget.TotalCount = total;
		}

		/// <summary>
		/// Fits the cells into rc: how many rows and columns show (leaving room for scroll bars
		/// where not all fit), and the grid (dataBounds) and data (bodyBounds) rectangles.
		/// </summary>
		private void UpdateBounds(ScaleInfoBase scale, ref Rectangle rc)
		{
			int width = Math.Max(cellWidth, 1);
			int height = Math.Max(rowHeight, 1);
			int headerHeight = showHeader ? height : 0;
			int availWidth = rc.Width - columnCursor.Size - 1;
			int availHeight = rc.Height - headerHeight - 1;

			int columns = Math.Max(0, availWidth / width);
			if (columns < bodyTarget.TotalCount)
				availHeight -= 8;
			int rows = Math.Max(0, availHeight / height);
			if (rows < columnCursor.TotalCount)
			{
				availWidth -= 8;
				columns = Math.Max(0, availWidth / width);
			}
			if (isSeriesTrimmed && scale != null)
				columns = scale.m_pointsPerPage;

			bodyTarget.VisibleCount = Math.Min(columns, bodyTarget.TotalCount);
			columnCursor.VisibleCount = Math.Min(rows, columnCursor.TotalCount);
			if (isSeriesTrimmed && scale != null)
				bodyTarget.First = scale.m_scrollPosition;
			bodyTarget.ClampFirst();
			columnCursor.ClampFirst();

			int bodyWidth = bodyTarget.VisibleCount * width + barSpacing;
			int bodyHeight = columnCursor.VisibleCount * height;
			dataBounds = new Rectangle(rc.X, rc.Y, columnCursor.Size + bodyWidth, headerHeight + bodyHeight);
			bodyBounds = new Rectangle(rc.X + columnCursor.Size, rc.Y + headerHeight, bodyWidth, bodyHeight);
		}

		/// <summary>Places the cells in r before painting.</summary>
		private void EnsureLayout(Rectangle r)
		{
			if (ambient != null && (dataBounds.Location != r.Location || layoutDirty))
				UpdateBounds(ambient.ScaleInfo, ref r);
		}

		#region Settings

		[Category("Appearance"), XmlDescription("DataGrid.Font")]
		public Font Font
		{
			get { return AmbientUtils.GetFont(propertyManager, ambient, dataFont, 0); }
			set
			{
				dataFont = propertyManager.Set(value, 0);
				RecalcFrameLayout(true);
			}
		}

		[Category("Appearance"), XmlDescription("DataGrid.ContentLayout"), DefaultValue(ContentLayout.Near)]
		public ContentLayout ContentLayout
		{
			get { return contentLayout; }
			set
			{
				contentLayout = propertyManager.Set(value, 1);
				RecalcFrameLayout(true);
			}
		}

		[Category("Appearance"), XmlDescription("DataGrid.Interlaced"), DefaultValue(Interlaced.None)]
		public Interlaced Interlaced
		{
			get { return interlaced; }
			set
			{
				interlaced = propertyManager.Set(value, 2);
				RepaintGrid();
			}
		}

		[Category("Appearance"), XmlDescription("DataGrid.BackColorData")]
		public Color BackColorData
		{
			get { return AmbientUtils.GetColor(propertyManager, ambient, backColorDataCache, 3, ElementColor.DataBack); }
			set { backColorDataCache = propertyManager.Set(value, 3); RepaintGrid(); }
		}

		[Category("Appearance"), XmlDescription("DataGrid.TextColorData")]
		public Color TextColorData
		{
			get { return AmbientUtils.GetColor(propertyManager, ambient, textColorData, 4, ElementColor.DataFore); }
			set { textColorData = propertyManager.Set(value, 4); RepaintGrid(); }
		}

		[Category("Appearance"), XmlDescription("DataGrid.BackColorDataAlternate")]
		public Color BackColorDataAlternate
		{
			get { return AmbientUtils.GetColor(propertyManager, ambient, backColorDataAlternate, 5, ElementColor.DataBackAlternate); }
			set { backColorDataAlternate = propertyManager.Set(value, 5); RepaintGrid(); }
		}

		[Category("Appearance"), XmlDescription("DataGrid.TextColorDataAlternate")]
		public Color TextColorDataAlternate
		{
			get { return AmbientUtils.GetColor(propertyManager, ambient, textColorDataAlternate, 6, ElementColor.DataForeAlternate); }
			set { textColorDataAlternate = propertyManager.Set(value, 6); RepaintGrid(); }
		}

		[Category("Appearance"), XmlDescription("DataGrid.VerticalGridColor")]
		public Color VerticalGridColor
		{
			get { return AmbientUtils.GetColor(propertyManager, ambient, verticalGridColor, 7, ElementColor.DataGridlines); }
			set { verticalGridColor = propertyManager.Set(value, 7); RepaintGrid(); }
		}

		[Category("Appearance"), XmlDescription("DataGrid.HorizontalGridColor")]
		public Color HorizontalGridColor
		{
			get { return AmbientUtils.GetColor(propertyManager, ambient, horizontalGridColor, 8, ElementColor.DataGridlines); }
			set { horizontalGridColor = propertyManager.Set(value, 8); RepaintGrid(); }
		}

		[Category("Appearance"), XmlDescription("DataGrid.BackColorHeader")]
		public Color BackColorHeader
		{
			get { return AmbientUtils.GetColor(propertyManager, ambient, backColorHeader, 9, ElementColor.DataTitlesBack); }
			set { backColorHeader = propertyManager.Set(value, 9); RepaintGrid(); }
		}

		[Category("Appearance"), XmlDescription("DataGrid.TextColorHeader")]
		public Color TextColorHeader
		{
			get { return AmbientUtils.GetColor(propertyManager, ambient, textColorHeader, 10, ElementColor.DataTitlesFore); }
			set { textColorHeader = propertyManager.Set(value, 10); RepaintGrid(); }
		}

		[Category("Appearance"), XmlDescription("DataGrid.ShowMarkers"), DefaultValue(false)]
		public bool ShowMarkers
		{
			get { return showMarkers; }
			set { showMarkers = propertyManager.Set(value, 11); RecalcFrameLayout(true); }
		}

		[Category("Appearance"), XmlDescription("DataGrid.ShowHeader"), DefaultValue(false)]
		public bool ShowHeader
		{
			get { return showHeader; }
			set { showHeader = propertyManager.Set(value, 12); RecalcFrameLayout(true); }
		}

		[Category("Appearance"), XmlDescription("DataGrid.ShowHiddenSeries"), DefaultValue(false)]
		public bool ShowHiddenSeries
		{
			get { return showHiddenSeries; }
			set { showHiddenSeries = propertyManager.Set(value, 13); RecalcFrameLayout(true); }
		}

		[Category("Appearance"), XmlDescription("DataGrid.MaxSizePercentage"), DefaultValue((short)0)]
		public short MaxSizePercentage
		{
			get { return maxSizePercent; }
			set { maxSizePercent = propertyManager.Set(value, 14); RecalcFrameLayout(true); }
		}

		[Category("Behavior"), XmlDescription("DataGrid.ReadOnly"), DefaultValue(false)]
		public bool ReadOnly
		{
			get { return readOnly; }
			set { readOnly = propertyManager.Set(value, 15); }
		}

		[Category("Data"), XmlDescription("DataGrid.UseRawData"), DefaultValue(false)]
		public bool UseRawData
		{
			get { return useRawData; }
			set { useRawData = propertyManager.Set(value, 16); RecalcFrameLayout(true); }
		}

		[Category("Appearance"), XmlDescription("DataGrid.XValuesAsHeaders"), DefaultValue(false)]
		public bool XValuesAsHeaders
		{
			get { return xValuesAsHeaders; }
			set { xValuesAsHeaders = propertyManager.Set(value, 17); RecalcFrameLayout(true); }
		}

		[Category("Appearance"), XmlDescription("DataGrid.HideXValues"), DefaultValue(false)]
		public bool HideXValues
		{
			get { return hideXValues; }
			set { hideXValues = propertyManager.Set(value, 22); RecalcFrameLayout(true); }
		}

		/// <summary>Gets the attributes of individual cells, rows or columns.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CellAttributesCollection Cells
		{
			get
			{
				if (cellAttributes == null)
				{
					cellAttributes = propertyManager.Set(new CellAttributesCollection(), 18);
					if (ambient != null)
						AmbientUtils.SetAmbient(cellAttributes, ambient);
				}
				return cellAttributes;
			}
		}

		/// <summary>Gets the highlighting settings of the grid.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public HighlightDataGridAttributes Highlight
		{
			get
			{
				if (highlightAttributes == null)
					EnsureHighlightAttributes();
				return highlightAttributes;
			}
		}

		/// <summary>
		/// True when the grid's columns line up with the chart's points (the grid follows the
		/// chart's scrolling).
		/// </summary>
		internal bool UseChartSize
		{
			get { return isSeriesTrimmed; }
		}

		/// <summary>Gets or sets the first column shown.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ScrollPosition
		{
			get { return bodyTarget.First; }
			set
			{
				bodyTarget.First = value;
				bodyTarget.ClampFirst();
				RepaintGrid();
			}
		}

		#endregion

		#region IChartCommandContext

		int[] IChartCommandContext.CommandIds
		{
			get { return new int[] { (int)CommandId.LegendBoxEdit }; }
		}

		DataField IChartCommandContext.GetDataField()
		{
			return null;
		}

		Rectangle IChartCommandContext.GetBounds()
		{
			return dataBounds;
		}

		bool IChartCommandContext.IsEnabled
		{
			get { return !readOnly; }
		}

		TrackMode IChartCommandContext.GetItemState()
		{
			return IsVertical ? TrackMode.Vertical : TrackMode.Horizontal;
		}

		void IChartCommandContext.ApplyTransformer(DataField field, IDataAnalysisTransformer transformer)
		{
		}

		void IChartCommandContext.ApplyItems(ICollection items, CollectionState state)
		{
		}

		ICommandContext IChartCommandContext.ContextAt(Point point)
		{
			((IHitTest)this).HitTest(point);
			return this;
		}

		#endregion
	}
}
