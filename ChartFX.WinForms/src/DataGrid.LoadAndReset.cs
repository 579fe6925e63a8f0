/*
 * Restores the data grid's persisted settings from a persist reader and supplies should-serialize
 * and reset helpers for several of them. Load hands the reader to the base bar and the property
 * manager first. It then visits property slots 0 to 22 in a fixed order. In each slot the manager
 * decides whether the reader is consulted, a value that is found is stored through
 * propertyManager.Set into a cached field, and a missing value is reset to its default when the
 * reader's style has bit 1 clear. The Reset methods clear a slot, put its default back in the
 * field and repaint the grid; LoadState runs last.
 */
namespace ChartFX.WinForms {
    public sealed partial class DataGrid : DockableBar, SysaVo.WinForms.Internal.IPropertyManagerContainer, ChartFX.WinForms.Internal.IRequiresAmbient, ChartFX.WinForms.Internal.IHitTestElement, ChartFX.WinForms.Internal.IScrollBarContainer, ChartFX.WinForms.IChartCommandContext, ChartFX.WinForms.Internal.Highlight.IHighlightSource, ChartFX.WinForms.IHighlightListener, ChartFX.WinForms.Internal.IDockableBarMouse, ChartFX.WinForms.Internal.IHitTest {
        /// <summary>
        /// Each block below follows one pattern keyed by a slot index, with the slot's value read
        /// under a fixed name. A slot the property manager declines to serialize is treated exactly
        /// like a missing entry, so with resetMissing it is reset even if the reader holds a value
        /// for it.
        /// </summary>
        [System.CLSCompliant(false)]
        protected override void Load(SysaVo.WinForms.Internal.IPersistReader reader) {
            base.Load(reader);
            // The property manager loads from the same reader before any ShouldSerialize(reader,
            // index) query below.
            propertyManager.Load(reader);
            // Only the lowest style bit is tested: a style of 0 or 2 gives resetMissing true, so
            // every absent property returns to its default; a style of 1 or 3 gives false, so
            // absent entries leave the current values as they are.
            bool resetMissing = ((int)((SysaVo.WinForms.Internal.IPersistBase)reader).Style & 1) == 0;
            bool found = false;

            if (propertyManager.ShouldSerialize(reader, 0)) {
                System.Drawing.Font font = null;
                found = reader.Read("Font", ref font);
                if (found) {
                    // The value returned by Set is what lands in the cached field; later reads of
                    // the font use dataFont, not the reader's local.
                    dataFont = propertyManager.Set<System.Drawing.Font>(font, 0);
                }
            }
            if (resetMissing && !found) {
                // ResetFont restores the default and also asks the grid to repaint, so each reset
                // during a load triggers its own RepaintGrid call.
                ResetFont();
            }

            // found must be cleared before every slot, because when ShouldSerialize returns false
            // no read runs; a true left over from the previous property would then skip this
            // property's reset.
            found = false;
            if (propertyManager.ShouldSerialize(reader, 1)) {
                // ReadEnum reports whether the entry was present through its out parameter, which
                // replaces found directly, and its result is cast through int to the enum type.
                ChartFX.WinForms.ContentLayout layout = (ChartFX.WinForms.ContentLayout)(int)reader.ReadEnum("ContentLayout", typeof(ChartFX.WinForms.ContentLayout), out found);
                if (found) {
                    this.contentLayout = propertyManager.Set<ChartFX.WinForms.ContentLayout>(layout, 1);
                }
            }
            if (resetMissing && !found) {
                ResetContentLayout();
            }

            found = false;
            if (propertyManager.ShouldSerialize(reader, 2)) {
                ChartFX.WinForms.Interlaced interlacedValue = (ChartFX.WinForms.Interlaced)(int)reader.ReadEnum("Interlaced", typeof(ChartFX.WinForms.Interlaced), out found);
                if (found) {
                    this.interlaced = propertyManager.Set<ChartFX.WinForms.Interlaced>(interlacedValue, 2);
                }
            }
            if (resetMissing && !found) {
                ResetInterlaced();
            }

            found = false;
            if (propertyManager.ShouldSerialize(reader, 3)) {
                System.Drawing.Color color = default(System.Drawing.Color);
                found = reader.Read("BackColorData", ref color);
                if (found) {
                    // Slot 3 writes backColorDataCache, the same field that ResetBackColorData
                    // restores at slot 3.
                    backColorDataCache = propertyManager.Set<System.Drawing.Color>(color, 3);
                }
            }
            if (resetMissing && !found) {
                ResetBackColorData();
            }

            found = false;
            if (propertyManager.ShouldSerialize(reader, 4)) {
                System.Drawing.Color color = default(System.Drawing.Color);
                found = reader.Read("TextColorData", ref color);
                if (found) {
                    this.textColorData = propertyManager.Set<System.Drawing.Color>(color, 4);
                }
            }
            if (resetMissing && !found) {
                ResetTextColorData();
            }

            found = false;
            if (propertyManager.ShouldSerialize(reader, 5)) {
                System.Drawing.Color color = default(System.Drawing.Color);
                found = reader.Read("BackColorDataAlternate", ref color);
                if (found) {
                    this.backColorDataAlternate = propertyManager.Set<System.Drawing.Color>(color, 5);
                }
            }
            if (resetMissing && !found) {
                ResetBackColorDataAlternate();
            }

            found = false;
            if (propertyManager.ShouldSerialize(reader, 6)) {
                System.Drawing.Color color = default(System.Drawing.Color);
                found = reader.Read("TextColorDataAlternate", ref color);
                if (found) {
                    this.textColorDataAlternate = propertyManager.Set<System.Drawing.Color>(color, 6);
                }
            }
            if (resetMissing && !found) {
                ResetTextColorDataAlternate();
            }

            found = false;
            if (propertyManager.ShouldSerialize(reader, 7)) {
                System.Drawing.Color color = default(System.Drawing.Color);
                found = reader.Read("VerticalGridColor", ref color);
                if (found) {
                    this.verticalGridColor = propertyManager.Set<System.Drawing.Color>(color, 7);
                }
            }
            if (resetMissing && !found) {
                ResetVerticalGridColor();
            }

            found = false;
            if (propertyManager.ShouldSerialize(reader, 8)) {
                System.Drawing.Color color = default(System.Drawing.Color);
                found = reader.Read("HorizontalGridColor", ref color);
                if (found) {
                    this.horizontalGridColor = propertyManager.Set<System.Drawing.Color>(color, 8);
                }
            }
            if (resetMissing && !found) {
                ResetHorizontalGridColor();
            }

            found = false;
            if (propertyManager.ShouldSerialize(reader, 9)) {
                System.Drawing.Color color = default(System.Drawing.Color);
                found = reader.Read("BackColorHeader", ref color);
                if (found) {
                    this.backColorHeader = propertyManager.Set<System.Drawing.Color>(color, 9);
                }
            }
            if (resetMissing && !found) {
                ResetBackColorHeader();
            }

            found = false;
            if (propertyManager.ShouldSerialize(reader, 10)) {
                System.Drawing.Color color = default(System.Drawing.Color);
                found = reader.Read("TextColorHeader", ref color);
                if (found) {
                    this.textColorHeader = propertyManager.Set<System.Drawing.Color>(color, 10);
                }
            }
            if (resetMissing && !found) {
                ResetTextColorHeader();
            }

            found = false;
            if (propertyManager.ShouldSerialize(reader, 11)) {
                bool value = false;
                found = reader.Read("ShowMarkers", ref value);
                if (found) {
                    this.showMarkers = propertyManager.Set<bool>(value, 11);
                }
            }
            if (resetMissing && !found) {
                ResetShowMarkers();
            }

            found = false;
            if (propertyManager.ShouldSerialize(reader, 12)) {
                bool value = false;
                found = reader.Read("ShowHeader", ref value);
                if (found) {
                    this.showHeader = propertyManager.Set<bool>(value, 12);
                }
            }
            if (resetMissing && !found) {
                ResetShowHeader();
            }

            found = false;
            if (propertyManager.ShouldSerialize(reader, 13)) {
                bool value = false;
                found = reader.Read("ShowHiddenSeries", ref value);
                if (found) {
                    this.showHiddenSeries = propertyManager.Set<bool>(value, 13);
                }
            }
            if (resetMissing && !found) {
                ResetShowHiddenSeries();
            }

            found = false;
            if (propertyManager.ShouldSerialize(reader, 14)) {
                short percent = 0;
                // The percentage is read as a 16-bit value and stored as read; no range check is
                // made here.
                found = reader.Read("MaxSizePercentage", ref percent);
                if (found) {
                    this.maxSizePercent = propertyManager.Set<short>(percent, 14);
                }
            }
            if (resetMissing && !found) {
                ResetMaxSizePercentage();
            }

            found = false;
            if (propertyManager.ShouldSerialize(reader, 15)) {
                bool value = false;
                found = reader.Read("ReadOnly", ref value);
                if (found) {
                    this.readOnly = propertyManager.Set<bool>(value, 15);
                }
            }
            if (resetMissing && !found) {
                ResetReadOnly();
            }

            found = false;
            if (propertyManager.ShouldSerialize(reader, 16)) {
                bool value = false;
                found = reader.Read("UseRawData", ref value);
                if (found) {
                    this.useRawData = propertyManager.Set<bool>(value, 16);
                }
            }
            if (resetMissing && !found) {
                ResetUseRawData();
            }

            found = false;
            if (propertyManager.ShouldSerialize(reader, 17)) {
                bool value = false;
                found = reader.Read("XValuesAsHeaders", ref value);
                if (found) {
                    this.xValuesAsHeaders = propertyManager.Set<bool>(value, 17);
                }
            }
            if (resetMissing && !found) {
                ResetXValuesAsHeaders();
            }

            found = false;
            if (propertyManager.ShouldSerialize(reader, 18)) {
                // The current collection and the collection and item types go to the reader; the
                // object it returns is what gets stored in slot 18 and in cellAttributes.
                ChartFX.WinForms.CellAttributesCollection cells = (ChartFX.WinForms.CellAttributesCollection)reader.ReadCollection("Cells", this.cellAttributes, typeof(ChartFX.WinForms.CellAttributesCollection), typeof(ChartFX.WinForms.CellAttributes), out found);
                if (found) {
                    this.cellAttributes = propertyManager.Set<ChartFX.WinForms.CellAttributesCollection>(cells, 18);
                }
            }
            // Unlike the other properties, Cells and Highlight are reset through the property
            // manager directly, Cells with a null default and Highlight keeping its object, which
            // the mouse handlers use. No Reset method runs, so no repaint is requested here.
            if (resetMissing && !found) {
                this.cellAttributes = propertyManager.Reset<ChartFX.WinForms.CellAttributesCollection>(18, null);
            }

            found = false;
            if (propertyManager.ShouldSerialize(reader, 19)) {
                // As with Cells, the existing highlight object goes to the reader and the returned
                // object is stored in slot 19.
                ChartFX.WinForms.HighlightDataGridAttributes highlight = (ChartFX.WinForms.HighlightDataGridAttributes)reader.ReadObject("Highlight", this.highlightAttributes, typeof(ChartFX.WinForms.HighlightDataGridAttributes), out found);
                if (found) {
                    this.highlightAttributes = propertyManager.Set<ChartFX.WinForms.HighlightDataGridAttributes>(highlight, 19);
                }
            }
            if (resetMissing && !found) {
                this.highlightAttributes = propertyManager.Reset<ChartFX.WinForms.HighlightDataGridAttributes>(19, this.highlightAttributes);
            }

            found = false;
            if (propertyManager.ShouldSerialize(reader, 20)) {
                int firstColumn = 0;
                found = reader.Read("FirstColumn", ref firstColumn);
                if (found) {
                    // The first visible column goes straight to bodyTarget.First and is never
                    // stored in the property manager, so slot 20 only decides whether the reader
                    // is asked.
                    bodyTarget.First = firstColumn;
                }
            }
            if (resetMissing && !found) {
                // A missing first column scrolls back to 0 directly; no Reset method or repaint
                // request is involved.
                bodyTarget.First = 0;
            }

            found = false;
            if (propertyManager.ShouldSerialize(reader, 21)) {
                int firstRow = 0;
                found = reader.Read("FirstRow", ref firstRow);
                if (found) {
                    // The first visible row goes to columnCursor.First; like slot 20, slot 21
                    // gates the read only, and a missing entry resets the row to 0.
                    columnCursor.First = firstRow;
                }
            }
            if (resetMissing && !found) {
                columnCursor.First = 0;
            }

            found = false;
            if (propertyManager.ShouldSerialize(reader, 22)) {
                bool value = false;
                found = reader.Read("HideXValues", ref value);
                if (found) {
                    this.hideXValues = propertyManager.Set<bool>(value, 22);
                }
            }
            if (resetMissing && !found) {
                ResetHideXValues();
            }

            // LoadState runs after every property and scroll position has been applied, so it sees
            // the loaded values rather than the earlier ones.
            this.LoadState(reader);
        }
        /// <summary>
        /// Reports whether slot 0 holds an explicitly set value; the ShouldSerialize and Reset
        /// method pairs follow the naming pattern that component-model reflection looks up.
        /// </summary>
        bool ShouldSerializeFont() {
            return propertyManager.IsSet(0);
        }
        [SysaVo.WinForms.Internal.HiddenAPIAttribute]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void ResetFont() {
            // Slot 0 resets with a null default, so dataFont becomes whatever Reset returns for an
            // unset font; the repaint then shows the change.
            dataFont = propertyManager.Reset<System.Drawing.Font>(0, null);
            this.RepaintGrid();
        }
        bool ShouldSerializeContentLayout() {
            // True only while slot 1 is marked set in the property manager.
            return propertyManager.IsSet(1);
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [SysaVo.WinForms.Internal.HiddenAPIAttribute]
        public void ResetContentLayout() {
            // Spread is the content layout default; the reset value is stored in the field before
            // the grid repaints.
            this.contentLayout = propertyManager.Reset<ChartFX.WinForms.ContentLayout>(1, ChartFX.WinForms.ContentLayout.Spread);
            this.RepaintGrid();
        }
        bool ShouldSerializeInterlaced() {
            // True only while slot 2 is marked set in the property manager.
            return propertyManager.IsSet(2);
        }
        [SysaVo.WinForms.Internal.HiddenAPIAttribute]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void ResetInterlaced() {
            // None is the interlacing default; the field is updated first so the repaint uses the
            // restored value.
            this.interlaced = propertyManager.Reset<ChartFX.WinForms.Interlaced>(2, ChartFX.WinForms.Interlaced.None);
            this.RepaintGrid();
        }
        bool ShouldSerializeBackColorData() {
            // True only while slot 3 is marked set in the property manager.
            return propertyManager.IsSet(3);
        }
        [SysaVo.WinForms.Internal.HiddenAPIAttribute]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void ResetBackColorData() {
            // Color.Empty is the default placed in backColorDataCache, the field Load fills for
            // slot 3.
            backColorDataCache = propertyManager.Reset<System.Drawing.Color>(3, System.Drawing.Color.Empty);
            this.RepaintGrid();
        }
        bool ShouldSerializeTextColorData() {
            // True only while slot 4 is marked set in the property manager.
            return propertyManager.IsSet(4);
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [SysaVo.WinForms.Internal.HiddenAPIAttribute]
        public void ResetTextColorData() {
            // Color.Empty is also the text color default for data cells; the field is updated
            // before RepaintGrid runs.
            this.textColorData = propertyManager.Reset<System.Drawing.Color>(4, System.Drawing.Color.Empty);
            this.RepaintGrid();
        }
    }
}
