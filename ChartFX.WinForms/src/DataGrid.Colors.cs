/*
 * Holds the DataGrid's designer reset and serialization pairs, its construction and ambient
 * wiring, and its highlight handling. Each ShouldSerializeX/ResetX pair shares one propertyManager
 * index. ShouldSerialize reports whether that index is marked set, and Reset stores the default in
 * the backing field and repaints the grid. Highlighting runs in two steps: IsHighlight turns a
 * mouse point into a cell and then into a series/point resolver, and OnHighlight scrolls the grid
 * so the highlighted item comes into view. bodyTarget tracks data columns (horizontal scrolling),
 * and columnCursor tracks rows (vertical scrolling) and the label-column width.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;

using SysaVo.WinForms;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;

namespace ChartFX.WinForms {
	/// <summary>Represents the data grid.</summary>
	public sealed partial class DataGrid : DockableBar, IPropertyManagerContainer, IRequiresAmbient, IHitTestElement, IScrollBarContainer, IChartCommandContext, IHighlightSource, IHighlightListener, IDockableBarMouse, IHitTest {
		/// <summary>
		/// Records which numbered properties have been set explicitly, so only those are persisted
		/// by the ShouldSerialize methods below.
		/// </summary>
		private PropertyManager propertyManager = new PropertyManager(columnLabels, new int[] { 20, 21 });

		/// <summary>
		/// Index 5 here must match the index used by ResetBackColorDataAlternate; the pairs below
		/// follow the same rule with their own indices.
		/// </summary>
		private bool ShouldSerializeBackColorDataAlternate() => propertyManager.IsSet(5);
		/// <summary>Resets <see cref="BackColorDataAlternate" /> to its default value.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetBackColorDataAlternate() {
			backColorDataAlternate = propertyManager.Reset<Color>(5, Color.Empty);
			RepaintGrid();
		}

		private bool ShouldSerializeTextColorDataAlternate() => propertyManager.IsSet(6);
		/// <summary>Resets <see cref="TextColorDataAlternate" /> to its default value.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetTextColorDataAlternate() {
			textColorDataAlternate = propertyManager.Reset<Color>(6, Color.Empty);
			RepaintGrid();
		}

		private bool ShouldSerializeVerticalGridColor() => propertyManager.IsSet(7);
		/// <summary>Resets <see cref="VerticalGridColor" /> to its default value.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetVerticalGridColor() {
			verticalGridColor = propertyManager.Reset<Color>(7, Color.Empty);
			RepaintGrid();
		}

		private bool ShouldSerializeHorizontalGridColor() => propertyManager.IsSet(8);
		/// <summary>Resets <see cref="HorizontalGridColor" /> to its default value.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetHorizontalGridColor() {
			horizontalGridColor = propertyManager.Reset<Color>(8, Color.Empty);
			RepaintGrid();
		}

		private bool ShouldSerializeBackColorHeader() => propertyManager.IsSet(9);
		/// <summary>Resets <see cref="BackColorHeader" /> to its default value.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetBackColorHeader() {
			backColorHeader = propertyManager.Reset<Color>(9, Color.Empty);
			RepaintGrid();
		}

		private bool ShouldSerializeTextColorHeader() => propertyManager.IsSet(10);
		/// <summary>Resets <see cref="TextColorHeader" /> to its default value.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetTextColorHeader() {
			textColorHeader = propertyManager.Reset<Color>(10, Color.Empty);
			RepaintGrid();
		}

		private bool ShouldSerializeShowMarkers() => propertyManager.IsSet(11);
		/// <summary>Resets <see cref="ShowMarkers" /> to its default value.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetShowMarkers() {
			showMarkers = propertyManager.Reset<bool>(11, true);
			RepaintGrid();
		}

		private bool ShouldSerializeShowHeader() => propertyManager.IsSet(12);
		/// <summary>Resets <see cref="ShowHeader" /> to its default value.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetShowHeader() {
			showHeader = propertyManager.Reset<bool>(12, true);
			RepaintGrid();
		}

		private bool ShouldSerializeShowHiddenSeries() => propertyManager.IsSet(13);
		/// <summary>Resets <see cref="ShowHiddenSeries" /> to its default value.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetShowHiddenSeries() {
			showHiddenSeries = propertyManager.Reset<bool>(13, false);
			RepaintGrid();
		}

		private bool ShouldSerializeMaxSizePercentage() => propertyManager.IsSet(14);
		/// <summary>Resets <see cref="MaxSizePercentage" /> to its default value.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetMaxSizePercentage() {
			// The default of 25 matches the value the constructor assigns, so a reset grid behaves
			// like a newly built one.
			maxSizePercent = propertyManager.Reset<short>(14, (short)25);
			RepaintGrid();
		}

		private bool ShouldSerializeReadOnly() => propertyManager.IsSet(15);
		/// <summary>Resets <see cref="ReadOnly" /> to its default value.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetReadOnly() {
			// As with MaxSizePercentage, this default mirrors the constructor's initial readOnly
			// value.
			readOnly = propertyManager.Reset<bool>(15, true);
			RepaintGrid();
		}

		private bool ShouldSerializeUseRawData() => propertyManager.IsSet(16);
		/// <summary>Resets <see cref="UseRawData" /> to its default value.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetUseRawData() {
			useRawData = propertyManager.Reset<bool>(16, false);
			RepaintGrid();
		}

		private bool ShouldSerializeXValuesAsHeaders() => propertyManager.IsSet(17);
		/// <summary>Resets <see cref="XValuesAsHeaders" /> to its default value.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetXValuesAsHeaders() {
			xValuesAsHeaders = propertyManager.Reset<bool>(17, true);
			RepaintGrid();
		}

		private bool ShouldSerializeHideXValues() => propertyManager.IsSet(22);
		/// <summary>Resets <see cref="HideXValues" /> to its default value.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[HiddenAPI]
		public void ResetHideXValues() {
			hideXValues = propertyManager.Reset<bool>(22, false);
			RepaintGrid();
		}

		public DataGrid() : this(null) {

		}

		/// <summary>
		/// Sets defaults directly on the fields rather than through the properties, so none of them
		/// is marked as set.
		/// </summary>
		internal DataGrid(IAmbient ambient) : base(ElementColor.DataBackground) {
			this.ambient = ambient;
			showMarkers = true;
			showHeader = true;
			interlaced = Interlaced.None;
			// Both the column tracker (bodyTarget) and the row tracker (columnCursor) start with
			// -1 counts until a layout computes real values.
			bodyTarget.VisibleCount = columnCursor.VisibleCount = -1;
			xValuesAsHeaders = true;
			bodyTarget.CursorIndex = columnCursor.CursorIndex = -1;
			maxSizePercent = 25;
			readOnly = true;
			contentLayout = ContentLayout.Spread;
			layoutDirty = true;
			Flags |= BarFlags.PaintBackground;
			ExternalGap = 5;
			// Without an ambient the highlight attributes are not created here; SetAmbient creates
			// them later.
			if (this.ambient != null) EnsureHighlightAttributes();
		}

		private void ApplyLayout() {
			InvalidateLayout();
		}

		/// <summary>
		/// The base class is disposed first, then the grid's own font is released and the data
		/// source reference is dropped.
		/// </summary>
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			BorderColors.DisposeFont(ref dataFont, true);
			dataSource = null;
		}

		/// <summary>
		/// Pushes the new ambient to the cell and highlight attributes and marks the layout dirty,
		/// so the next layout pass rebuilds sizes for the new context.
		/// </summary>
		void IRequiresAmbient.SetAmbient(IAmbient newAmbient) {
			ambient = newAmbient;
			AmbientUtils.SetAmbient(cellAttributes, newAmbient);
			EnsureHighlightAttributes();
			layoutDirty = true;
		}

		/// <summary>
		/// Reads nothing from the reader; it copies IsVertical into isHighlighted and schedules a
		/// new layout.
		/// </summary>
		private void LoadState(IPersistReader reader) {
			isHighlighted = IsVertical;
			InvalidateLayout();
		}

		/// <summary>
		/// Without an ambient there is nothing to repaint through, so the call does nothing.
		/// </summary>
		private void Repaint2(RepaintFlags flags) {
			if (ambient != null)
				ambient.Repaint(flags);
		}

		private void RepaintGrid() => Repaint2(RepaintFlags.DataGrid);

		/// <summary>
		/// Reuses existing attributes by retargeting them at this grid; the ambient and control are
		/// refreshed on every call.
		/// </summary>
		private void EnsureHighlightAttributes() {
			IHighlightListener listener = this;
			if (highlightAttributes == null)
				highlightAttributes = new HighlightDataGridAttributes(listener);
			else
				highlightAttributes.Target = listener;
			AmbientUtils.SetAmbient(highlightAttributes, ambient);
			highlightAttributes.Control = ClientControl;
		}

		/// <summary>
		/// Converts the bar's pixel position into a first visible index, rounding to the nearest
		/// step: position 150 with step 40 gives floor(3.75 + 0.5) = 4.
		/// </summary>
		void IScrollBarContainer.UpdateScrollPosition(EmbeddedScrollBar bar) {
			if (bar.Horizontal)
				bodyTarget.First = (int)Math.Floor(bar.Position / bodyTarget.ScrollStep() + 0.5);
			else
				columnCursor.First = (int)Math.Floor(bar.Position / columnCursor.ScrollStep() + 0.5);
			RepaintGrid();
		}

		/// <summary>
		/// Decides whether the point over the grid starts a highlight and, if so, supplies a
		/// resolver for the series and/or point under it.
		/// </summary>
		bool IHighlightSource.IsHighlight(Chart chart, Point point, HighlightEventArgs e) {
			if (scrollBar != null)
				return false;

			int row, column;
			if (!HitTestCell(point, out row, out column))
				return false;

			int series, pointIndex;
			// A data cell yields both a series and a point; label or header cells leave one of
			// them at -1.
			ComputeLabelBounds(row, column, out series, out pointIndex);

			if (series != -1 && pointIndex != -1) {
				if ((e.Mode & HighlightModes.Immediate) != 0)
					return false;

				// Chooses the granularity: None blocks the highlight, Series widens it to the
				// whole series, and Auto does so unless the gallery type is flagged OneSeries.
				switch (highlightAttributes.DataCells) {
					case DataGridHighlightStyle.None:
						return false;

					case DataGridHighlightStyle.Auto:
						if ((ambient.ScaleInfo.m_dwTypeProp & GalleryProp.OneSeries) == 0)
							pointIndex = -1;
						break;

					case DataGridHighlightStyle.Series:
						pointIndex = -1;
						break;
				}
			}

			if (highlightAttributes.Immediate)
				e.Mode |= HighlightModes.Immediate;

			// Header-only hits have no series, so the global gallery properties decide whether the
			// resolver treats points as connected.
			GalleryProp typeProp = series >= 0 ? chart.Series[series].TypeProp : ambient.GlobalAttributes.typeProp;
			bool connected = (typeProp & GalleryProp.Connected) != 0;
			e.Resolver = new SeriesPointResolver(chart, series, pointIndex, null, false, connected);
			return true;
		}

		/// <summary>
		/// Repaints the grid for a highlight change and scrolls it first when the highlighted item
		/// lies outside the visible cells.
		/// </summary>
		void IHighlightListener.OnHighlight(object sender, HighlightEventArgs e) {
			HighlightModes mode = e.Mode;
			if ((mode & HighlightModes.GlobalChange) != 0) {
				highlightAttributes.InvalidateHighlight(mode);
				return;
			}

			IHighlightResolver resolver = highlightAttributes.HighlightManager.Resolver;
			// During a transition the event's resolver is used, because the manager may still hold
			// the previous one.
			if ((e.Mode & HighlightModes.Transition) != 0)
				resolver = e.Resolver;

			SeriesPointInfo info = new SeriesPointInfo();
			info.Series = -1;
			info.Point = -1;
			info.ForcePoint = true;
			// info starts as -1/-1 with ForcePoint set; afterwards it carries the series and point
			// that GetVisibleRange maps to a grid cell.
			Highlightable highlightable = resolver.CanHighlight(HighlightType.SeriesPoint, info);

			bool visible;
			// If a combined series-point highlight is refused, the item still counts as visible
			// when either the series query or the point query is free of the Unknown flag.
			if (highlightable == Highlightable.No) {
				visible = (resolver.CanHighlight(HighlightType.Series, info) & Highlightable.Unknown) == 0;
				if ((resolver.CanHighlight(HighlightType.Point, info) & Highlightable.Unknown) == 0)
					visible = true;
			}
			else
				visible = (highlightable & Highlightable.Unknown) == 0;

			if (visible) {
				int row, column;
				GetVisibleRange(info.Series, info.Point, out row, out column);
				if (info.Series != -1 || info.Point != -1) {
					int columnOffset = 0;
					// Column 0 is the label column, which never scrolls horizontally.
					if (column != 0)
						columnOffset = ComputeCellOffset(bodyTarget.First, bodyTarget.VisibleCount, bodyTarget.TotalCount, column);

					int rowOffset = 0;
					// Row 0 is the fixed header only while the header is shown; otherwise it is an
					// ordinary scrollable row.
					if (row != 0 || !showHeader)
						rowOffset = ComputeCellOffset(columnCursor.First, columnCursor.VisibleCount, columnCursor.TotalCount, row);

					// Both scroll positions are clamped to their valid ranges before repainting.
					if (columnOffset != 0 || rowOffset != 0) {
						bodyTarget.First += columnOffset;
						bodyTarget.ClampFirst();
						columnCursor.First += rowOffset;
						columnCursor.ClampFirst();
						RepaintGrid();
						return;
					}
				}
			}

			RepaintGrid();
		}

		/// <summary>
		/// Returns how far to move first so that index lands roughly mid-window, or 0 when it is
		/// already inside. Example: first 10, count 6, total 30, index 22 gives last 16, then
		/// offset 6 + 3 = 9, and 19 + 6 ≤ 30 keeps 9. With index 2, offset 2 - 10 - 1 - 3 = -12 is
		/// clamped to -10.
		/// </summary>
		private static int ComputeCellOffset(int first, int count, int total, int index) {
			int last = first + count;
			// When first is 0 nothing lies before the window, so any index up to last counts as
			// visible.
			bool before = index <= first && first > 0;
			if (!before && index <= last)
				return 0;

			int offset = index <= first ? index - first - 1 : index - last;
			if (index <= last) {
				offset -= count / 2;
				if (offset + first < 0)
					offset = -first;
			}
			else {
				offset += count / 2;
				if (offset + first + count > total)
					offset = total - first - count;
			}
			return offset;
		}

		/// <summary>
		/// Maps an absolute row and column to pixels inside dataBounds. Example: label width 60,
		/// cellWidth 40, First 2 and column 5 give X offset 60 + 2·40 + 1 = 141.
		/// </summary>
		private Rectangle GetCellRectangle(int row, int column) {
			Rectangle rectangle = dataBounds;
			if (column == 0) {
				rectangle.Width = columnCursor.Size - 1;
			}
			else {
				rectangle.X += columnCursor.Size + (column - 1 - bodyTarget.First) * cellWidth + 1;
				// One pixel is taken off the width and height so that a grid line stays between
				// cells.
				rectangle.Width = cellWidth - 1;
			}

			if (row != 0)
				rectangle.Y += (row - columnCursor.First) * rowHeight + 1;

			rectangle.Height = rowHeight - 1;
			// Spreads barSpacing proportionally across the visible columns, shifting later columns
			// further right.
			rectangle.Offset(barSpacing * (column - bodyTarget.First) / bodyTarget.VisibleCount, 0);
			return rectangle;
		}

		private bool HitTestCell(Point point, out int row, out int column) {
			point.X -= dataBounds.X;
			point.Y -= dataBounds.Y;
			// Column 0 is the label column of width columnCursor.Size. Data columns are 1-based from
			// there, so cellWidth must be non-zero.
			column = point.X < columnCursor.Size ? 0 : (point.X - columnCursor.Size) / cellWidth + 1;
			// The row is counted from the top of dataBounds, so row 0 is the header line when it
			// is shown.
			row = point.Y / rowHeight;

			if (columnCursor.TotalCount == 0 || bodyTarget.TotalCount == 0)
				return false;

			int rowCount = showHeader ? columnCursor.VisibleCount + 1 : columnCursor.VisibleCount;
			// A hit beyond the visible columns or rows fails, except at the top-left cell while
			// the header is shown.
			if (column > bodyTarget.VisibleCount || row >= rowCount) {
				if (column + row > 0 || !showHeader) {
					row = column = -1;
					return false;
				}
			}

			// Converts visible positions to absolute indices; the header row and the label column
			// keep index 0.
			if (!showHeader || row > 0)
				row += columnCursor.First;
			if (column > 0)
				column += bodyTarget.First;

			// The top-left corner above the labels is not a hit when the header is shown.
			return row != 0 || column != 0 || !showHeader;
		}
	}
}
