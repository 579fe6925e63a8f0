/*
 * Paints the grid body: row and column grid lines with alternating bands, row label cells, column
 * header cells and value cells. Each method walks a visible window of a cursor, with columnCursor
 * for rows and bodyTarget for columns, from First for VisibleCount slots. Cell edges come from
 * BorderColors.GetPosition, so each edge is an offset into the body size and the last edge meets
 * the body's far side. Text cells go to GridPaintContext.ComputeHighlightState after BeginSection
 * sets that section's highlight type, colors and alignment. isHorizontal and isHighlighted decide
 * which axis gives each legend item two slots and which section gets axis-label highlighting.
 */
namespace ChartFX.WinForms
{
	using System;
	using System.Collections.Generic;
    using System.Drawing;
	using SysaVo.WinForms.Internal;
	using ChartFX.WinForms.Internal;
	using ChartFX.WinForms.Internal.Highlight;

	public sealed partial class DataGrid
	{
        /// <summary>
        /// Draws a one-pixel line at the top of each visible row, plus one at the body bottom, and
        /// fills odd rows with the alternate back color when interlacing is horizontal. Monochrome
        /// output swaps in black lines and light gray bands, and both brushes are disposed before
        /// returning.
        /// </summary>
        private void PaintRowBands(IGraphicsEx graphics, ref GridPaintContext context)
        {
            Brush lineBrush, bandBrush;
            Rectangle lineRect, cellRect;
            int row;
            bool alternate;
            lineBrush = new SolidBrush(context.monochrome ? Color.Black : this.HorizontalGridColor);
            bandBrush = null;
            if (this.interlaced == Interlaced.Horizontal)
            {
                bandBrush = new SolidBrush(context.monochrome ? Color.LightGray : this.BackColorDataAlternate);
            }
            // The line starts at the data area's left edge and reaches the body's right edge, so
            // it also crosses the row label column.
            lineRect = new Rectangle(this.dataBounds.X, 0, this.bodyBounds.Width + (this.bodyBounds.X - this.dataBounds.X), 1);
            cellRect = new Rectangle(this.dataBounds.X, this.bodyBounds.Y, this.columnCursor.Size, this.rowHeight);
            if (this.showHeader)
            {
                // With a header shown, this line separates the header row from the body.
                graphics.PaintRectangle(lineBrush, null, this.bodyBounds.X, this.dataBounds.Y, this.bodyBounds.Width, 1);
            }
            for (row = 0; row < this.columnCursor.VisibleCount; row++)
            {
                // GetPosition is used as the offset from the body top of this row's lower edge, so
                // rounding is absorbed into each row instead of piling up at the end.
                cellRect.Height = this.bodyBounds.Y + BorderColors.GetPosition(row + 1, this.bodyBounds.Height, this.columnCursor.VisibleCount) - cellRect.Y;
                lineRect.Y = cellRect.Y;
                // Parity uses the absolute row (row + First), so bands stay with the same rows
                // while scrolling.
                alternate = this.interlaced == Interlaced.Horizontal && (row + this.columnCursor.First) % 2 == 1;
                if (alternate)
                {
                    // The band starts one pixel below the line and one pixel right of its start,
                    // and its height is the nominal rowHeight rather than the computed cell
                    // height.
                    graphics.PaintRectangle(bandBrush, null, lineRect.X + 1, lineRect.Y + 1, lineRect.Width - 1, this.rowHeight);
                }
                graphics.PaintRectangle(lineBrush, null, lineRect);
                cellRect.Y = cellRect.Bottom;
            }
            // The closing line sits on the body's bottom edge, below the last row.
            lineRect.Y = this.bodyBounds.Bottom;
            graphics.PaintRectangle(lineBrush, null, lineRect);
            lineBrush.Dispose();
            if (bandBrush != null)
            {
                bandBrush.Dispose();
            }
        }

        /// <summary>
        /// Paints one label cell per visible row from the cursor's legend items, skipping items
        /// before the first visible one. It stops at the last visible row or at the first item
        /// without attributes.
        /// </summary>
        private void PaintLegendRows(SeriesPainter painter, ref GridPaintContext context)
        {
            bool doubleRows;
            int lastRow, firstItem, row;
            Rectangle cell;
            IEnumerable<ILegendItem> items;
            StringAlignment alignment;
            Color alternateColor;
            // Without highlighting in horizontal mode, each legend item covers two rows.
            doubleRows = this.isHorizontal && !this.isHighlighted;
            lastRow = this.columnCursor.First + this.columnCursor.VisibleCount;
            lastRow = Math.Min(lastRow, this.columnCursor.TotalCount);
            firstItem = this.GetWrappedIndex(this.columnCursor.First, true);
            if (doubleRows)
            {
                // Two rows per item, so the wrapped row index is halved, rounding up: wrapped
                // index 3 gives (3+1)/2 = 2, so items 0 and 1 are skipped.
                firstItem = (firstItem + 1) / 2;
            }
            items = this.columnCursor.Items;
            // Right-to-left cultures align labels to the far side.
            if (((IStringAmbient)this.ambient).Culture.TextInfo.IsRightToLeft)
            {
                alignment = StringAlignment.Far;
            }
            else
            {
                alignment = StringAlignment.Near;
            }
            if (this.interlaced == Interlaced.Horizontal)
            {
                alternateColor = this.TextColorDataAlternate;
            }
            else
            {
                alternateColor = Color.Empty;
            }
            // Row labels take axis-label highlighting only when the grid is highlighted, the
            // reverse of the column headers.
            context.BeginSection(this.isHighlighted ? HighlightType.AxisLabel : HighlightType.None, this.TextColorData, alternateColor, alignment);
            row = this.columnCursor.First;
            cell = new Rectangle(this.dataBounds.X, this.bodyBounds.Y, this.columnCursor.Size, this.rowHeight);
            foreach (ILegendItem item in items)
            {
                if (row >= lastRow)
                {
                    break;
                }
                if (item.Index < firstItem)
                {
                    continue;
                }
                // The cell height runs to the edge GetPosition gives for this row's place in the
                // visible window.
                cell.Height = this.bodyBounds.Y + BorderColors.GetPosition(row - this.columnCursor.First + 1, this.bodyBounds.Height, this.columnCursor.VisibleCount) - cell.Y;
                AttributesBase attributes = item.GetAttributes(painter);
                if (attributes == null)
                {
                    break;
                }
                // Border style and width are reset on the attributes before they are passed on for
                // this cell.
                attributes.ResetAttribute(AttributeCode.Border_Style);
                attributes.ResetAttribute(AttributeCode.Border_Width);
                // KeyText is used only when a horizontal label exists and the grid is highlighted;
                // otherwise the legend text.
                string text = (this.hasHorizontalLabel && this.isHighlighted) ? item.KeyText : item.LegendText;
                bool alternate = this.interlaced == Interlaced.Horizontal && row % 2 == 1;
                context.ComputeHighlightState(true, item.Index, item.Index, row, -1, ref cell, text, ref this.columnCursor, alternate, item.ShouldDrawLine(attributes), attributes);
                // For two-row items the counter and cell skip the second row, so the next item
                // starts two rows down.
                if (doubleRows)
                {
                    row++;
                    cell.Y = cell.Bottom;
                    cell.Height = this.bodyBounds.Y + BorderColors.GetPosition(row - this.columnCursor.First + 1, this.bodyBounds.Height, this.columnCursor.VisibleCount) - cell.Y;
                }
                row++;
                cell.Y = cell.Bottom;
            }
        }

        /// <summary>
        /// Draws vertical grid lines at the data area's left edge, at each visible column's left
        /// edge and at the body's right edge. It fills odd columns with the alternate back color
        /// when interlacing is vertical, and disposes both brushes.
        /// </summary>
        private void PaintColumnBands(IGraphicsEx graphics, ref GridPaintContext context)
        {
            Brush lineBrush, bandBrush;
            Rectangle lineRect, cellRect;
            int column;
            lineBrush = new SolidBrush(context.monochrome ? Color.Black : this.VerticalGridColor);
            bandBrush = null;
            if (this.interlaced == Interlaced.Vertical)
            {
                bandBrush = new SolidBrush(context.monochrome ? Color.LightGray : this.BackColorDataAlternate);
            }
            // The first line is the left border of the label column and spans the body height plus
            // one pixel.
            lineRect = new Rectangle(this.dataBounds.X, this.bodyBounds.Y, 1, this.bodyBounds.Height + 1);
            graphics.PaintRectangle(lineBrush, null, lineRect);
            lineRect.Y = this.dataBounds.Y;
            // Column lines reach from the data area's top down to the body bottom, so they also
            // cross the header row.
            lineRect.Height = this.bodyBounds.Height + (this.bodyBounds.Y - this.dataBounds.Y);
            cellRect = new Rectangle(this.bodyBounds.X, this.dataBounds.Y, this.cellWidth, this.rowHeight);
            for (column = 0; column < this.bodyTarget.VisibleCount; column++)
            {
                cellRect.Width = this.bodyBounds.X + BorderColors.GetPosition(column + 1, this.bodyBounds.Width, this.bodyTarget.VisibleCount) - cellRect.X;
                lineRect.X = cellRect.X;
                // Bands are chosen by absolute column parity and span the full body height below
                // the top line.
                if (this.interlaced == Interlaced.Vertical && (column + this.bodyTarget.First) % 2 == 1)
                {
                    graphics.PaintRectangle(bandBrush, null,
                        lineRect.X + 1, this.bodyBounds.Y + 1, this.cellWidth, this.bodyBounds.Height - 1);
                }
                graphics.PaintRectangle(lineBrush, null, lineRect);
                cellRect.X = cellRect.Right;
            }
            // When the visible window reaches past the total column count, a line also closes the
            // slot reached after the last visible column.
            if (this.bodyTarget.First + this.bodyTarget.VisibleCount > this.bodyTarget.TotalCount)
            {
                lineRect.X = cellRect.X;
                graphics.PaintRectangle(lineBrush, null, lineRect);
            }
            // The right border is one pixel taller than the column lines.
            lineRect.X = this.bodyBounds.Right;
            lineRect.Height += 1;
            graphics.PaintRectangle(lineBrush, null, lineRect);
            lineBrush.Dispose();
            if (bandBrush != null)
            {
                bandBrush.Dispose();
            }
        }

        /// <summary>
        /// Paints one header cell per visible column along the top row from the bodyTarget items.
        /// It returns at the last visible column or at the first item without attributes.
        /// </summary>
        private void PaintHeaderCells(SeriesPainter painter, ref GridPaintContext context)
        {
            bool doubleColumns;
            int lastColumn, firstItem, column;
            Rectangle cell;
            IEnumerable<ILegendItem> items;

            // Columns are doubled in the opposite case from rows: horizontal and highlighted.
            doubleColumns = this.isHorizontal && this.isHighlighted;
            lastColumn = this.bodyTarget.First + this.bodyTarget.VisibleCount;
            lastColumn = Math.Min(lastColumn, this.bodyTarget.TotalCount);
            firstItem = this.GetWrappedIndex(this.bodyTarget.First, false);
            if (doubleColumns)
            {
                firstItem = (firstItem + 1) / 2;
            }
            items = this.bodyTarget.Items;
            column = this.bodyTarget.First;
            // Headers are centered with no alternate text color, and take axis-label highlighting
            // only when the grid is not highlighted.
            context.BeginSection(this.isHighlighted ? HighlightType.None : HighlightType.AxisLabel, this.TextColorHeader, Color.Empty, StringAlignment.Center);
            cell = new Rectangle(this.bodyBounds.X, this.dataBounds.Y, this.cellWidth, this.rowHeight);
            foreach (ILegendItem item in items)
            {
                if (column >= lastColumn)
                {
                    return;
                }
                if (item.Index < firstItem)
                {
                    continue;
                }
                cell.Width = this.bodyBounds.X + BorderColors.GetPosition(column - this.bodyTarget.First + 1, this.bodyBounds.Width, this.bodyTarget.VisibleCount) - cell.X;
                AttributesBase attributes = item.GetAttributes(painter);
                if (attributes == null)
                {
                    return;
                }
                // KeyText is chosen when a horizontal label exists and the grid is not
                // highlighted, mirroring the row label rule.
                string text = (this.hasHorizontalLabel && !this.isHighlighted) ? item.KeyText : item.LegendText;
                // Header cells never use the alternate color.
                context.ComputeHighlightState(true, item.Index, item.Index, -1, column, ref cell, text, ref this.bodyTarget, false, item.ShouldDrawLine(attributes), attributes);
                if (doubleColumns)
                {
                    column++;
                    cell.X = cell.Right;
                    cell.Width = this.bodyBounds.X + BorderColors.GetPosition(column - this.bodyTarget.First + 1, this.bodyBounds.Width, this.bodyTarget.VisibleCount) - cell.X;
                }
                column++;
                cell.X = cell.Right;
            }
        }

        /// <summary>
        /// Paints the value cell at each visible row and column. Row and column indexes start at
        /// the wrapped first indexes and advance by one per slot; these indexes pick the value to
        /// show.
        /// </summary>
        private void PaintDataCells(ref GridPaintContext context)
        {
            int width, height, lastColumn, firstColumnIndex, lastRow, firstRowIndex;
            int row, rowIndex;
            Rectangle cell;
            Color alternateColor;
            width = this.bodyBounds.Width;
            height = this.bodyBounds.Height;
            lastColumn = this.bodyTarget.First + this.bodyTarget.VisibleCount;
            lastColumn = Math.Min(lastColumn, this.bodyTarget.TotalCount);
            firstColumnIndex = this.GetWrappedIndex(this.bodyTarget.First, false);
            lastRow = this.columnCursor.First + this.columnCursor.VisibleCount;
            lastRow = Math.Min(lastRow, this.columnCursor.TotalCount);
            firstRowIndex = this.GetWrappedIndex(this.columnCursor.First, true);
            // Any interlacing gives value cells an alternate text color.
            if (this.interlaced != Interlaced.None)
            {
                alternateColor = this.TextColorDataAlternate;
            }
            else
            {
                alternateColor = Color.Empty;
            }
            // Values are right aligned and highlighted as series points.
            context.BeginSection(HighlightType.SeriesPoint, this.TextColorData, alternateColor, StringAlignment.Far);
            rowIndex = firstRowIndex;
            cell = this.bodyBounds;
            row = this.columnCursor.First;
            while (row < lastRow)
            {
                cell.Height = this.bodyBounds.Y + BorderColors.GetPosition(row - this.columnCursor.First + 1, height, this.columnCursor.VisibleCount) - cell.Y;
                // Rows wholly above the data area are skipped but still advance the indexes; the
                // first row starting below the data area ends painting.
                if (cell.Bottom >= this.dataBounds.Y)
                {
                    if (cell.Y > this.dataBounds.Bottom)
                    {
                        return;
                    }
                    // Without highlighting, rows map to series, so rows of hidden series are
                    // skipped. In horizontal mode two indexes share one series: index 2 is series
                    // 1, and if it is hidden the index moves to 4, series 2.
                    if (!this.isHighlighted && this.HasHiddenSeries)
                    {
                        int rowStep = this.isHorizontal ? 2 : 1;
                        while (!this.IsVisible(rowIndex / rowStep))
                        {
                            rowIndex += rowStep;
                        }
                    }
                    int columnIndex = firstColumnIndex;
                    cell.X = this.bodyBounds.X;
                    for (int column = this.bodyTarget.First; column < lastColumn; column++)
                    {
                        cell.Width = this.bodyBounds.X + BorderColors.GetPosition(column - this.bodyTarget.First + 1, width, this.bodyTarget.VisibleCount) - cell.X;
                        // Columns left of the data area are skipped but still advance columnIndex;
                        // the first column starting past its right edge ends the row.
                        if (cell.Right >= this.dataBounds.X)
                        {
                            if (cell.X > this.dataBounds.Right)
                            {
                                break;
                            }
                            // With highlighting, columns map to series instead, and hidden ones
                            // are skipped in the same way.
                            if (this.isHighlighted && this.HasHiddenSeries)
                            {
                                int columnStep = this.isHorizontal ? 2 : 1;
                                while (!this.IsVisible(columnIndex / columnStep))
                                {
                                    columnIndex += columnStep;
                                }
                            }
                            Axis axis;
                            int seriesIndex, pointIndex;
                            double value = this.ResolveAxisValue(rowIndex, columnIndex, out axis, out seriesIndex, out pointIndex, false);
                            string text;
                            if (!DataUnit.IsValueHidden(value))
                            {
                                // The value is divided by the unit of the scale found for it
                                // before formatting: 2500 on a scale with unit 1000 is formatted
                                // as 2.5.
                                text = axis.GetEffectiveFormat().FormatNumber(value / axis.FindScaleByValue(value).ScaleUnit);
                            }
                            else
                            {
                                // Hidden values get no text.
                                text = null;
                            }
                            // Horizontal interlacing alternates by row parity, vertical by column
                            // parity, both using absolute positions.
                            bool alternate = (this.interlaced == Interlaced.Horizontal && row % 2 != 0)
                                || (this.interlaced == Interlaced.Vertical && column % 2 != 0);
                            context.ComputeHighlightState(false, seriesIndex, pointIndex, row, column, ref cell, text, ref this.bodyTarget, alternate, false, null);
                        }
                        columnIndex++;
                        cell.X = cell.Right;
                    }
                }
                row++;
                rowIndex++;
                cell.Y = cell.Bottom;
            }
        }

        /// <summary>
        /// True only when hidden series are not shown and the series count differs from the visible
        /// series count.
        /// </summary>
        private bool HasHiddenSeries
        {
            get
            {
                if (!this.showHiddenSeries)
                {
                    return this.ambient.ScaleInfo.m_seriesCount != this.ambient.ScaleInfo.m_visibleSeriesCount;
                }
                return false;
            }
        }
    }
}
