/*
 * In-place cell editing for the grid. BeginEdit lays a borderless TextBox over the cell at the two
 * cursors (columnCursor and bodyTarget) and fills it from GetCellLabel. While the box is open, key
 * handlers move between cells and commit each cell as they go. Losing focus commits the last cell,
 * resets both cursors to -1 and detaches the box. CommitEdit writes either a label or a scaled X/Y
 * value back to dataSource, after the chart's user-change event has had a chance to cancel the
 * change or rewrite the text.
 */
using System;
using System.Drawing;
using System.Security;
using System.Windows.Forms;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.Highlight;

namespace ChartFX.WinForms
{
	/// <summary>
	/// A dockable data view with a rectangular grid of series and label values.
	/// </summary>
	public sealed partial class DataGrid : DockableBar, IPropertyManagerContainer, IRequiresAmbient, IHitTestElement, IScrollBarContainer, IChartCommandContext, IHighlightSource, IHighlightListener, IDockableBarMouse, IHitTest
	{
		/// <summary>
		/// Counts grid cells: hidden series are dropped, and horizontal mode gives each series two
		/// columns. When isHighlighted is set, the two axes are swapped. One extra row and, with
		/// showHeader, one extra column hold the labels.
		/// </summary>
		private void GetVisibleRange(int seriesCount, int pointCount, out int columnCount, out int rowCount)
		{
			if (HasHiddenSeries)
			{
				int total = seriesCount;
				for (int index = 0; index < total; index++)
				{
					if (!this.IsVisible(index))
					{
						seriesCount--;
					}
				}
			}
			if (isHorizontal)
			{
				seriesCount *= 2;
			}
			if (isHighlighted)
			{
				BorderColors.Swap(ref pointCount, ref seriesCount);
			}
			rowCount = pointCount + 1;
			columnCount = showHeader ? seriesCount + 1 : seriesCount;
		}

		/// <summary>
		/// Maps a grid cell to data indices. A header row or header column comes out as -1, which
		/// CommitEdit relies on.
		/// </summary>
		private void ComputeLabelBounds(int column, int row, out int seriesIndex, out int pointIndex)
		{
			int index = showHeader ? column - 1 : column;
			seriesIndex = GetWrappedIndex(index, true);
			pointIndex = GetWrappedIndex(row - 1, false);
			if (isHighlighted)
			{
				BorderColors.Swap(ref pointIndex, ref seriesIndex);
			}
			// The seriesIndex > 0 test keeps -1 intact, because -1 / 2 would become 0.
			if (isHorizontal && seriesIndex > 0)
			{
				seriesIndex = seriesIndex / 2;
			}
		}

		private string GetCellLabel(out Axis axis)
		{
			axis = null;
			string text;
			// Cursor row 0 is the label row, and column 0 with showHeader is the label column.
			// Every other cell shows a value divided by its axis scale unit, so a value of 2500 on
			// a scale unit of 1000 displays as 2.5.
			if (bodyTarget.CursorIndex == 0)
			{
				// In horizontal mode two columns share one label, so the index is halved.
				int divisor = (isHorizontal && !isHighlighted) ? 2 : 1;
				ChartFX.WinForms.Internal.ILabelCollection labels = GetLabelCollection(!isHighlighted);
				text = labels[GetWrappedIndex(showHeader ? columnCursor.CursorIndex - 1 : columnCursor.CursorIndex, true) / divisor];
			}
			else if (columnCursor.CursorIndex == 0 && showHeader)
			{
				int divisor = (isHorizontal && isHighlighted) ? 2 : 1;
				ChartFX.WinForms.Internal.ILabelCollection labels = GetLabelCollection(isHighlighted);
				text = labels[GetWrappedIndex(bodyTarget.CursorIndex - 1, false) / divisor];
			}
			else
			{
				double value = GetAxisValue(showHeader ? columnCursor.CursorIndex - 1 : columnCursor.CursorIndex, bodyTarget.CursorIndex - 1, out axis, true);
				if (DataUnit.IsValueHidden(value))
				{
					text = null;
				}
				else
				{
					text = axis.GetEffectiveFormat().FormatNumber(value / axis.FindScaleByValue(value).ScaleUnit);
				}
			}
			if (text == null)
			{
				return string.Empty;
			}
			return text;
		}

		/// <summary>
		/// Picks the header items of the cursor whose useRows flag matches isHighlighted. When
		/// those items are an AxisX, the method returns either a label wrapper built with
		/// dataSource (when isHeaderVisible is set) or the axis's own labels.
		/// </summary>
		private ChartFX.WinForms.Internal.ILabelCollection GetLabelCollection(bool useRows)
		{
			ChartFX.WinForms.Internal.ILegendItemCollection items;
			if (useRows == isHighlighted)
			{
				items = bodyTarget.HeaderItems;
			}
			else
			{
				items = columnCursor.HeaderItems;
			}
			AxisX axis = items as AxisX;
			if (axis == null)
			{
				return (ChartFX.WinForms.Internal.ILabelCollection)items;
			}
			if (isHeaderVisible)
			{
				return new AxisLabelCollection(axis, dataSource);
			}
			return axis.GetLabels();
		}

		private void OnEditorKeyDown(object sender, KeyEventArgs e)
		{
			TextBox editor = (TextBox)sender;
			Keys key = e.KeyCode;
			switch (key)
			{
				// Moving focus away fires OnEditorLostFocus, which commits the text.
				case Keys.Return:
					e.Handled = true;
					ambient.SetFocus();
					break;
				case Keys.Escape:
					e.Handled = true;
					if (columnCursor.CursorIndex != -1)
					{
						highlightAttributes.Lock(-1);
					}
					// The cursors are cleared before focus moves, so the CommitEdit call in
					// OnEditorLostFocus returns at once and the typed text is discarded.
					bodyTarget.CursorIndex = columnCursor.CursorIndex = -1;
					ambient.SetFocus();
					break;
				case Keys.Tab:
				case Keys.Left:
				case Keys.Up:
				case Keys.Right:
				case Keys.Down:
					e.Handled = HandleNavigationKey(editor, e.KeyCode, e.Modifiers);
					break;
			}
		}

		/// <summary>
		/// On Tab key-up, the box is reset to the current cell's caption. After Tab navigation,
		/// that caption is the new cell's text, whatever the key put into the box.
		/// </summary>
		private void OnEditorTabKey(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Tab)
			{
				TextBox textBox = (TextBox)sender;
				textBox.Text = this.caption;
				textBox.SelectAll();
				e.Handled = true;
				return;
			}
			e.Handled = false;
		}

		/// <summary>
		/// Returns true when the key is consumed. That includes a move blocked at the grid edge,
		/// where nothing changes. Up/Down step the columnCursor index and Left/Right step the
		/// bodyTarget index.
		/// </summary>
		private bool HandleNavigationKey(TextBox editor, Keys keyCode, Keys modifiers)
		{
			int column = columnCursor.CursorIndex;
			int row = bodyTarget.CursorIndex;
			// Without a header, the index is shifted so positions count from 1 in both layouts.
			if (!showHeader)
			{
				column++;
			}
			int startColumn = column;
			int startRow = row;
			int rowStep = 0;
			int columnStep = 0;
			Keys key = keyCode;
			if (key == Keys.Tab)
			{
				// Tab acts as Ctrl+Right, and Shift+Tab acts as Ctrl+Left.
				modifiers |= Keys.Control;
				key = (modifiers & Keys.Shift) != 0 ? Keys.Left : Keys.Right;
			}
			switch (key)
			{
				case Keys.Left:
					// A plain arrow returns false so the TextBox moves its caret instead.
					if ((modifiers & Keys.Control) == 0)
					{
						return false;
					}
					rowStep = -1;
					// Ctrl+Left from row 1 wraps to the last row of the previous column. With
					// TotalCount 5, rowStep 4 takes row 1 to row 5.
					if (row == 1)
					{
						rowStep = bodyTarget.TotalCount - 1;
						columnStep = -1;
					}
					break;
				case Keys.Right:
					if ((modifiers & Keys.Control) == 0)
					{
						return false;
					}
					if (bodyTarget.CursorIndex > 0)
					{
						rowStep = 1;
						// At the last row, the move wraps to row 1 of the next column. With
						// TotalCount 5, row 5 plus -4 gives row 1.
						if (row == bodyTarget.TotalCount)
						{
							rowStep = -(bodyTarget.TotalCount - 1);
							columnStep = 1;
						}
					}
					break;
				case Keys.Up:
					columnStep = -1;
					break;
				case Keys.Down:
					if (columnCursor.CursorIndex > 0 || !showHeader)
					{
						columnStep = 1;
					}
					break;
				default:
					return false;
			}
			column += columnStep;
			row += rowStep;
			// Position 0 is allowed only when it is where the move started, which is the header.
			if (column < 1 && column != startColumn)
			{
				return true;
			}
			if (column > columnCursor.TotalCount)
			{
				return true;
			}
			if (row < 1 && row != startRow)
			{
				return true;
			}
			if (row > bodyTarget.TotalCount)
			{
				return true;
			}
			// The current cell is committed before the cursors move, because CommitEdit works on
			// the cursor position.
			this.CommitEdit(editor.Text);
			columnCursor.CursorIndex = columnCursor.CursorIndex + columnStep;
			bodyTarget.CursorIndex = bodyTarget.CursorIndex + rowStep;
			// When the new cell lies outside the visible window, First shifts by the same step and
			// is clamped to the range 0 to TotalCount - VisibleCount.
			if (columnStep != 0 && (column <= columnCursor.First || column > columnCursor.First + columnCursor.VisibleCount))
			{
				columnCursor.First = columnCursor.First + columnStep;
				columnCursor.First = Math.Max(columnCursor.First, 0);
				columnCursor.First = Math.Min(columnCursor.First, columnCursor.TotalCount - columnCursor.VisibleCount);
				columnCursor.ClampFirst();
				this.RepaintGrid();
			}
			if (rowStep != 0 && (row <= bodyTarget.First || row > bodyTarget.First + bodyTarget.VisibleCount))
			{
				bodyTarget.First = bodyTarget.First + rowStep;
				bodyTarget.First = Math.Max(bodyTarget.First, 0);
				bodyTarget.First = Math.Min(bodyTarget.First, bodyTarget.TotalCount - bodyTarget.VisibleCount);
				bodyTarget.ClampFirst();
				this.RepaintGrid();
			}
			Axis axis;
			// caption holds the cell's original text, so CommitEdit can tell whether it was
			// edited.
			caption = GetCellLabel(out axis);
			editor.Text = caption;
			PositionEditor(editor);
			editor.SelectAll();
			UpdateHighlight(true);
			return true;
		}

		private void PositionEditor(TextBox editor)
		{
			// Cursors outside the grid leave the editor where it is.
			if (columnCursor.CursorIndex < 0 || columnCursor.CursorIndex > columnCursor.TotalCount)
			{
				return;
			}
			if (bodyTarget.CursorIndex < 0 || bodyTarget.CursorIndex > bodyTarget.TotalCount)
			{
				return;
			}
			Rectangle rectangle = GetCellRectangle(columnCursor.CursorIndex, bodyTarget.CursorIndex);
			editor.Location = rectangle.Location;
			editor.Size = rectangle.Size;
		}

		private void OnEditorLostFocus(object sender, EventArgs e)
		{
			// With no dataSource the editor is left open and nothing is committed.
			if (dataSource == null)
			{
				return;
			}
			TextBox editor = (TextBox)sender;
			CommitEdit(editor.Text);
			UpdateHighlight(false);
			// The grid is excluded from the highlight manager before the highlight lock is
			// released.
			highlightAttributes.HighlightManager.Ignore(this);
			if (columnCursor.CursorIndex != -1)
			{
				highlightAttributes.Lock(-1);
			}
			bodyTarget.CursorIndex = columnCursor.CursorIndex = -1;
			try
			{
				// The same delegate instances stored in BeginEdit are needed here for the handlers
				// to detach.
				editor.LostFocus -= this.lostFocusHandler;
				editor.KeyDown -= this.keyDownHandler;
				editor.KeyUp -= this.keyUpHandler;
			}
			catch (SecurityException)
			{
			}
			ambient.SetFocus();
			try
			{
				editor.Hide();
				editor.Parent.Controls.Remove(editor);
			}
			catch (SecurityException)
			{
			}
		}

		private void UpdateHighlight(bool enabled)
		{
			if (!ambient.HighlightManager.Enabled)
			{
				return;
			}
			if (enabled)
			{
				int seriesIndex;
				int pointIndex;
				ComputeLabelBounds(columnCursor.CursorIndex, bodyTarget.CursorIndex, out seriesIndex, out pointIndex);
				highlightAttributes.HighlightCell(ambient as Chart, seriesIndex, pointIndex);
				return;
			}
			highlightAttributes.ClearCellHighlight();
		}

		/// <summary>
		/// Needs both cursors at 0 or above. It locks the highlight, builds the editor and takes
		/// focus. Returns false when a SecurityException stops the editor's setup.
		/// </summary>
		private bool BeginEdit()
		{
			if (columnCursor.CursorIndex < 0)
			{
				return false;
			}
			if (bodyTarget.CursorIndex < 0)
			{
				return false;
			}
			highlightAttributes.Lock(1);
			TextBox editor = new TextBox();
			Axis axis;
			caption = GetCellLabel(out axis);
			editor.Text = caption;
			editor.BorderStyle = System.Windows.Forms.BorderStyle.None;
			Color backColor;
			Color textColor;
			// The header column gets header colors, and every other cell gets data colors.
			if (columnCursor.CursorIndex == 0 && this.showHeader)
			{
				backColor = BackColorHeader;
				textColor = TextColorHeader;
			}
			else
			{
				textColor = TextColorData;
				backColor = BackColorData;
			}
			Color lightColor;
			Color darkColor;
			BorderColors.GetLightAndDark(backColor, out lightColor, out darkColor);
			editor.CausesValidation = false;
			editor.ForeColor = textColor;
			// The lighter border shade is used as the background only when it is fully opaque.
			if (lightColor.A == byte.MaxValue)
			{
				editor.BackColor = lightColor;
			}
			editor.Multiline = true;
			editor.WordWrap = false;
			editor.Font = Font;
			PositionEditor(editor);
			editor.Parent = ClientControl;
			editor.Show();
			lostFocusHandler = OnEditorLostFocus;
			keyDownHandler = OnEditorKeyDown;
			keyUpHandler = OnEditorTabKey;
			try
			{
				editor.LostFocus += this.lostFocusHandler;
				editor.KeyDown += this.keyDownHandler;
				editor.KeyUp += this.keyUpHandler;
				editor.AcceptsTab = true;
				editor.Focus();
				editor.SelectAll();
			}
			catch (SecurityException)
			{
				editor.Dispose();
				return false;
			}
			UpdateHighlight(true);
			return true;
		}

		/// <summary>
		/// Skips the write when a cursor is negative or the text still equals caption.
		/// </summary>
		private void CommitEdit(string text)
		{
			if (columnCursor.CursorIndex < 0)
			{
				return;
			}
			if (bodyTarget.CursorIndex < 0)
			{
				return;
			}
			if (caption.Equals(text))
			{
				return;
			}
			int seriesIndex;
			int pointIndex;
			ComputeLabelBounds(columnCursor.CursorIndex, bodyTarget.CursorIndex, out seriesIndex, out pointIndex);
			// A -1 index marks a label cell. The other index selects the label, so seriesIndex -1
			// with pointIndex 3 writes label 3.
			if (seriesIndex == -1 || pointIndex == -1)
			{
				if (RaiseDataChanged(ref text, seriesIndex, pointIndex, null))
				{
					return;
				}
				ChartFX.WinForms.Internal.ILabelCollection labels = GetLabelCollection(pointIndex == -1);
				int labelIndex = Math.Max(seriesIndex, pointIndex);
				labels[labelIndex] = text;
				// Changed labels can alter the layout, so it is flagged for recomputation before
				// the repaint.
				layoutDirty = true;
				RepaintGrid();
				return;
			}
			Axis axis;
			// ResolveAxisValue overwrites seriesIndex and pointIndex with the indices of the value
			// being edited.
			double oldValue = ResolveAxisValue(showHeader ? columnCursor.CursorIndex - 1 : columnCursor.CursorIndex, bodyTarget.CursorIndex - 1, out axis, out seriesIndex, out pointIndex, true);
			if (RaiseDataChanged(ref text, seriesIndex, pointIndex, axis))
			{
				return;
			}
			double newValue;
			// Empty text stores NaN.
			if (text.Length == 0)
			{
				newValue = double.NaN;
			}
			else
			{
				try
				{
					// Multiplies by the scale unit of the old value, reversing the division in
					// GetCellLabel. With a unit of 1000, typing 2.5 stores 2500. Unparsable text
					// is silently dropped.
					newValue = axis.GetEffectiveFormat().Parse(text) * axis.FindScaleByValue(oldValue).ScaleUnit;
					if (newValue == oldValue)
					{
						return;
					}
				}
				catch (FormatException)
				{
					return;
				}
			}
			if (axis.IsY)
			{
				dataSource.Y[seriesIndex, pointIndex] = newValue;
			}
			else
			{
				dataSource.X[seriesIndex, pointIndex] = newValue;
			}
			dataSource.CommitChanges();
		}

		/// <summary>
		/// Returns true when a Chart handler marked the change Handled, in which case the caller
		/// makes no write. A handler can also replace the text through the ref parameter. Without a
		/// Chart ambient, the edit proceeds unchanged.
		/// </summary>
		private bool RaiseDataChanged(ref string text, int seriesIndex, int pointIndex, Axis axis)
		{
			Chart chart = ambient as Chart;
			if (chart == null)
			{
				return false;
			}
			PointLabelEventArgs args = new PointLabelEventArgs(text, seriesIndex, pointIndex, axis);
			chart.OnDataChangedByUser(args);
			if (args.Handled)
			{
				return true;
			}
			if (args.TextChanged)
			{
				text = args.Text;
			}
			return false;
		}
	}
}
