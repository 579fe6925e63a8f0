/*
 * Holds the state DataGrid uses while painting its cells: the graphics target, the current font
 * and dim colour, an optional highlight style, and two text drawers for normal and alternate
 * cells. The constructor reads the grid's font, monochrome style and highlight manager.
 * BeginSection then prepares the drawers and item type for each group of cells.
 * ComputeHighlightState paints one cell at a time, and Dispose2 releases the drawers and the style
 * at the end. Per-cell font and colour changes come back through ref parameters and are undone
 * before the next cell.
 */
namespace ChartFX.WinForms
{
	using System.ComponentModel;
	using System.Drawing;

    using SysaVo.WinForms;
    using SysaVo.WinForms.Internal;

    using ChartFX.WinForms.Adornments;

  	using ChartFX.WinForms.Internal;
    using ChartFX.WinForms.Internal.Highlight;
    
    [ToolboxItem(false)]
    [
    TypeConverter(typeof(ExpandableObjectConverter)),
    ]
    public sealed partial class DataGrid : DockableBar, IPropertyManagerContainer, IRequiresAmbient, IHitTestElement, IScrollBarContainer, IChartCommandContext, IHighlightSource, IHighlightListener, IDockableBarMouse, IHitTest
    {
        #region Struct GridPaintContext
        /// <summary>
        /// This is a mutable struct whose methods change its own fields, so they must be called on
        /// one stored variable; calls on a copy leave the original's drawers, font and colour as
        /// they were.
        /// </summary>
        private struct GridPaintContext
        {
            #region Fields
            private SeriesPainter chartRef;
            private IGraphicsEx graphics;
            /// <summary>
            /// Font for the cell being drawn; ApplyCellStyle and PaintCell may replace it through
            /// ref, and it goes back to baseFont after such a cell.
            /// </summary>
            private Font currentFont;
            private Font baseFont;
            /// <summary>
            /// Colour handed to DrawString for the current cell; it is reset to Color.Empty after
            /// each restored cell.
            /// </summary>
            private Color dimColor;
            private DataGrid owner;
            internal bool monochrome;
            /// <summary>
            /// Physical sizes of 2 and 1 logical units, used to inset text inside a cell.
            /// </summary>
            private int logicalOffsetX;
            private int logicalOffsetY;
            /// <summary>
            /// Stays null unless the manager's Mode has the On bit; it carries the manager and the
            /// style for highlighted cells.
            /// </summary>
            private CellStyle highlightObject;
            private SeriesPointInfo seriesPointInfo;
            private DrawText primaryDrawText;
            private DrawText secondaryDrawText;
            private HighlightType highlightType;
            #endregion Fields

            public GridPaintContext(DataGrid dataGrid, SeriesPainter txtAttr, IGraphicsEx gxd)
            {
                chartRef = txtAttr;
                graphics = gxd;

                currentFont = dataGrid.Font;
                baseFont = currentFont;
                dimColor = Color.Empty;

                owner = dataGrid;
                monochrome = txtAttr.IsStyle(ChartStyles.Monochrome);
                logicalOffsetX = txtAttr.m_scaleInfo.LogicalToPhysical(2);
                logicalOffsetY = txtAttr.m_scaleInfo.LogicalToPhysical(1);

                HighlightModes highlightMode = HighlightModes.None;
                if (dataGrid.highlightAttributes != null && dataGrid.highlightAttributes.HighlightManager != null)
                    highlightMode = dataGrid.highlightAttributes.HighlightManager.Mode;
                highlightObject = null;
                if ((highlightMode & HighlightModes.On) != 0)
                {
                    highlightObject = new CellStyle(dataGrid.highlightAttributes.HighlightManager);
                    highlightObject.font = currentFont;
                    dataGrid.highlightAttributes.FillCellStyle(highlightObject);
                }

                seriesPointInfo = new SeriesPointInfo();
                seriesPointInfo.ForcePoint = true;
                secondaryDrawText = null;
                primaryDrawText = null;
                highlightType = HighlightType.SeriesPoint;
            }

            #region Methods:public
            private void DeactivateTextObjects()
            {
                if (primaryDrawText != null)
                {
                    primaryDrawText.Dispose();
                    primaryDrawText = null;
                }
                if (secondaryDrawText != null)
                {
                    if (secondaryDrawText != primaryDrawText)
                        secondaryDrawText.Dispose();
                    secondaryDrawText = null;
                }
            }

            /// <summary>
            /// Starts a group of cells (row headers, column headers or data): what their highlight
            /// state is asked for, and the text colour of normal and alternate (banded) cells.
            /// </summary>
            internal void BeginSection(HighlightType type, Color textColor, Color alternateColor, StringAlignment alignment)
            {
                DeactivateTextObjects();
                highlightType = type;
                if (monochrome)
                    textColor = alternateColor = Color.Black;
                primaryDrawText = new DrawText(textColor, alignment, StringAlignment.Center, DrawTextStyles.SingleLine);
                // An empty alternate colour falls back to textColor, so both drawers use one
                // colour.
                secondaryDrawText = new DrawText(alternateColor.IsEmpty ? textColor : alternateColor, alignment, StringAlignment.Center, DrawTextStyles.SingleLine);
            }

            /// <summary>
            /// Call after the last cell; both drawers are null afterwards, so BeginSection must run
            /// before more text is drawn.
            /// </summary>
            public void Dispose2()
            {
                if (highlightObject != null)
                    highlightObject.Dispose();
                DeactivateTextObjects();
            }

            /// <summary>
            /// Paints one cell and returns its highlight state: highlight reserves room for a
            /// marker and draws it, seriesBkgn picks the alternate drawer, and rect comes back
            /// unchanged.
            /// </summary>
            internal HighlightState ComputeHighlightState(
                bool highlight,
                int series, int point,
                int x, int y,
                ref Rectangle rect,
                string text,
                ref GridIndex ci,
				bool seriesBkgn,
				bool backPlane,
                AttributesBase pa)
            {
                bool restore = false;
                bool dimmed = false;
                HighlightState highlightState = HighlightState.Normal;

                if (highlightObject != null)
                {
                    seriesPointInfo.Series = series;
                    seriesPointInfo.Point = point;
                    highlightState = highlightObject.manager.GetState(highlightType, seriesPointInfo);

                    // A highlighted cell is painted wholly by the highlight style, which may also
                    // swap the font and colour.
                    if (highlightState == HighlightState.Highlighted)
                    {
                        restore = true;
                        DataGrid.ApplyCellStyle(graphics, rect, ref currentFont, ref dimColor, highlightObject);
                    }
                    else if (highlightState == HighlightState.Dimmed && highlightObject.dimOthers)
                    {
                        restore = true;
                        dimmed = true;
                    }
                }

                // Runs for every cell that is not highlighted; its result also asks for the font
                // and colour reset.
                if (highlightState != HighlightState.Highlighted)
                    restore |= owner.PaintCell(graphics, x, y, rect, ref currentFont, ref dimColor);

                if (text != null)
                {
                    // In a series section the drawn text is tagged with a hit element for this
                    // series; the tag is cleared further down only when highlight is true.
                    if (highlightType == HighlightType.Series)
                        chartRef.m_gx.CurrentObject = new DockableBarHitElement((IAmbient)owner.Ambient, owner, series);

                    // Kept so the full cell can be put back after DrawString, which receives rect
                    // by ref.
                    Rectangle saved = rect;
                    // Inflate takes width first, so the sides move in by logicalOffsetY and the
                    // top and bottom by logicalOffsetX: with 1 and 2 pixels, a (0,0,100,20) cell
                    // becomes (1,2,98,16).
                    rect.Inflate(-logicalOffsetY, -logicalOffsetX);
                    if (highlight)
                    {
                        // With MarkerSpace 12, the rect from the example moves to X 12 and shrinks
                        // to width 86.
                        rect.X += ci.MarkerSpace - 1;
                        rect.Width -= ci.MarkerSpace;
                    }

                    if (seriesBkgn)
                    {
                        if (dimmed)
                            dimColor = DimColorEffect.DimTextColor(secondaryDrawText.Color);
                        secondaryDrawText.DrawString(graphics, currentFont, text, ref rect, dimColor);
                    }
                    else
                    {
                        if (dimmed)
                            dimColor = DimColorEffect.DimTextColor(primaryDrawText.Color);
                        primaryDrawText.DrawString(graphics, currentFont, text, ref rect, dimColor);
                    }

                    rect = saved;
                    if (highlight)
                    {
                        if (ci.MarkerSpace != 0)
                            owner.DrawMarker(chartRef, pa, rect, logicalOffsetY, backPlane);
                        chartRef.m_gx.CurrentObject = null;
                    }
                }

                // Highlighted, dimmed or PaintCell-altered cells are reset, so the next cell
                // starts from the grid's own font.
                if (restore)
                {
                    dimColor = Color.Empty;
                    currentFont = baseFont;
                }

                return highlightState;
            }
            #endregion Methods:public
        }
        #endregion
    }
}
