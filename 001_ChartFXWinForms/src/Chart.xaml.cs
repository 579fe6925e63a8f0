using System;

namespace ChartFX.WinForms
{
    public partial class Chart : System.Windows.Forms.Control, SysaVo.WinForms.Internal.IPropertyManagerContainer, ChartFX.WinForms.Internal.IFrameClient, ChartFX.WinForms.Adornments.Internal.IAdornmentHost, ChartFX.WinForms.Internal.IContainerX, ChartFX.WinForms.Internal.IDualData, ChartFX.WinForms.Internal.IDataAmbient, SysaVo.WinForms.Internal.IPaintDCHost, SysaVo.WinForms.Internal.IPersistable, SysaVo.WinForms.Internal.IItemSelectionProvider, SysaVo.WinForms.Internal.IToolTipSelectionProvider, System.ComponentModel.IListSource, SysaVo.WinForms.Data.Internal.IDataFieldContainer, SysaVo.WinForms.Internal.IReversibleOperationProvider, System.Runtime.Serialization.ISerializable, System.ComponentModel.ISupportInitialize, IHitTestHandler
    {
        [CLSCompliant(false)]
        protected virtual void Save(SysaVo.WinForms.Internal.IPersistWriter writer) {
            // OnSaving can set handled to take over the whole save. Returning early then also
            // skips agh.Save and SaveEx.
            bool handled = false;
            OnSaving(writer, ref handled);
            if (handled)
                return;

            // The property manager sees the writer before any ShouldSerialize call below.
            agh.Save(writer);
            // Bit 2 of the writer style marks a template save. Template saves add the interaction
            // settings below and drop the string table, data and commands.
            bool isTemplate = ((int)writer.Style & 2) != 0;
            // Each group below is tested as a bit flag. With no flags set, only the ungrouped
            // settings can be written, and only if the property manager allows them.
            FileContents contents = (FileContents)writer.FileContents;

            // The number passed to ShouldSerialize identifies the setting being asked about, so
            // each number must stay paired with its own property.
            if (agh.ShouldSerialize(writer, 0)) writer.Write("Antialiasing", Antialiasing);
            if (agh.ShouldSerialize(writer, 1)) writer.WriteEnum("TemplateContents", (ulong)ahb, typeof(FileContents));
            if (agh.ShouldSerialize(writer, 2)) writer.WriteObject("PlotAreaMargin", agm, typeof(Margins));
            if (agh.ShouldSerialize(writer, 3)) writer.WriteObject("View3D", ahd, typeof(Attributes3D));
            if (agh.ShouldSerialize(writer, 4)) writer.WriteEnum("AxesStyle", (ulong)agx, typeof(AxesStyle));
            if (agh.ShouldSerialize(writer, 5)) writer.WriteEnum("AllowChanges", (ulong)ago, typeof(AllowChanges));
            if (agh.ShouldSerialize(writer, 6)) writer.WriteEnum("ExtraStyle", (ulong)agn, typeof(ChartStyles));

            if (isTemplate)
            {
                if (agh.ShouldSerialize(writer, 7)) writer.Write("AllowDrag", AllowDrag);
                if (agh.ShouldSerialize(writer, 8)) writer.Write("ContextMenus", ContextMenus);
                if (agh.ShouldSerialize(writer, 9)) writer.Write("Crosshairs", Crosshairs);
                if (agh.ShouldSerialize(writer, 10)) writer.Write("ToolTips", ToolTips);
                if (agh.ShouldSerialize(writer, 11)) writer.Write("Monochrome", Monochrome);
            }

            if (agh.ShouldSerialize(writer, 12)) writer.Write("ToolTipFormat", agz);

            if ((contents & FileContents.Personalization) != 0)
            {
                if (agh.ShouldSerialize(writer, 13)) writer.WriteObject("Personalize", ahv, typeof(PersonalizeAttributes));
            }

            if ((contents & FileContents.Text) != 0 && !isTemplate)
                WriteStringTable(writer);

            if (agh.ShouldSerialize(writer, 15)) writer.Write("Culture", ahc);
            if (agh.ShouldSerialize(writer, 16)) writer.WriteObject("Highlight", aht, typeof(HighlightAttributes));
            if (agh.ShouldSerialize(writer, 17)) writer.WriteObject("Selection", ahf, typeof(SelectionAttributes));

            if ((contents & FileContents.ColorsAndStyles) != 0)
            {
                if (agh.ShouldSerialize(writer, 18)) writer.Write("BackColor", agr);
                if (agh.ShouldSerialize(writer, 19)) writer.Write("PlotAreaColor", agt);
                if (agh.ShouldSerialize(writer, 20)) writer.Write("ForeColor", agu);
                if (agh.ShouldSerialize(writer, 21)) writer.Write("PageColor", agv);
            }

            if ((contents & FileContents.Fonts) != 0)
            {
                if (agh.ShouldSerialize(writer, 22)) writer.Write("Font", ahy);
            }

            if ((contents & FileContents.Data) != 0)
            {
                // Data is written for every non-template save that includes the Data flag, without
                // asking the property manager.
                if (!isTemplate) writer.WriteObject("Data", agi, typeof(DataValues));
                if (agh.ShouldSerialize(writer, 24)) writer.WriteObject("RandomData", ahu, typeof(RandomData));
            }

            if ((contents & FileContents.DataBind) != 0)
            {
                if (agh.ShouldSerialize(writer, 25)) writer.WriteObject("DataSourceSettings", agk, typeof(DataSourceSettings));
            }

            if ((contents & FileContents.ScrollZoomInfo) != 0)
            {
                if (agh.ShouldSerialize(writer, 26)) writer.Write("Zoom", agq);
            }

            if (agh.ShouldSerialize(writer, 27)) writer.WriteCollection("Panes", this.PaneCollection, typeof(PaneCollection), typeof(Pane));
            if (agh.ShouldSerialize(writer, 28)) writer.WriteCollection("AxesX", this.AxisXCollection, typeof(AxisXCollection), typeof(AxisX));

            // Extensions are written whenever their flag is set, with no ShouldSerialize check.
            if ((contents & FileContents.Extensions) != 0)
                writer.WriteObject("Extensions", ahw, typeof(ExtensionCollection));

            if (agh.ShouldSerialize(writer, 30)) writer.WriteObject("AllSeries", ahe, typeof(GlobalAttributes));

            if ((contents & FileContents.SeriesAttributes) != 0)
            {
                if (agh.ShouldSerialize(writer, 31)) writer.WriteCollection("Series", this.SeriesAttributes, typeof(SeriesAttributesCollection), null);
            }

            if (agh.ShouldSerialize(writer, 32)) writer.WriteCollection("ConditionalAttributes", this.ConditionalAttributesCollection, typeof(ConditionalAttributesCollection), typeof(ConditionalAttributes));

            if ((contents & FileContents.PerPointAttributes) != 0)
            {
                // Points are written only when the property manager agrees and no
                // conditional-attributes collection exists, or when that collection exists but is
                // empty. In the empty case the property manager is not consulted. When conditional
                // attributes hold any items, points are never written.
                if ((agh.ShouldSerialize(writer, 33) && this.ConditionalAttributesCollection == null)
                    || (this.ConditionalAttributesCollection != null && this.ConditionalAttributesCollection.Count == 0))
                    writer.WriteCollection("Points", this.PointAttributes, typeof(PointAttributesCollection), typeof(PointAttributes));
            }

            if ((contents & FileContents.Titles) != 0)
            {
                if (agh.ShouldSerialize(writer, 34)) writer.WriteCollection("Titles", this.TitleCollection, typeof(TitleCollection), typeof(TitleDockable));
            }

            // Palette belongs to the colors group but is written here, after Titles, apart from
            // the other colors. Moving it changes where it appears in the written order.
            if ((contents & FileContents.ColorsAndStyles) != 0)
            {
                if (agh.ShouldSerialize(writer, 35)) writer.WriteObject("Palette", agw, typeof(ChartFX.WinForms.Internal.Palette));
            }

            if ((contents & FileContents.PrinterInfo) != 0)
            {
                if (agh.ShouldSerialize(writer, 36)) writer.WriteObject("Printer", ahx, typeof(Printer));
            }

            // Commands, like the string table and data, are left out of templates even when the
            // flag is set.
            if ((contents & FileContents.Commands) != 0 && !isTemplate)
                writer.WriteObject("Commands", aic, typeof(SysaVo.WinForms.CommandCollection));

            if ((contents & FileContents.DockableBars) != 0)
            {
                if (agh.ShouldSerialize(writer, 38)) writer.WriteObject("ToolBar", aid, typeof(DockableToolBar));
                if (agh.ShouldSerialize(writer, 39)) writer.WriteObject("MenuBar", aie, typeof(DockableToolBar));
                if (agh.ShouldSerialize(writer, 40)) writer.WriteObject("LegendBox", ahz, typeof(LegendBox));
                if (agh.ShouldSerialize(writer, 41)) writer.WriteObject("DataGrid", aia, typeof(DataGrid));
                if (agh.ShouldSerialize(writer, 42)) writer.WriteObject("Border", aib.Border, null);
                if (agh.ShouldSerialize(writer, 43)) writer.WriteObject("Background", aib.Background, null);
            }

            if ((contents & FileContents.DataAnalysisViews) != 0)
            {
                if (agh.ShouldSerialize(writer, 44)) writer.WriteCollection("DataAnalysisViews", agl, typeof(DataAnalysisViewCollection), typeof(DataAnalysisView));
                if (agh.ShouldSerialize(writer, 45)) writer.WriteEnum("DrillDownType", (ulong)ahg, typeof(DrillDownType));
            }

            if ((contents & FileContents.UndoStack) != 0)
            {
                if (agh.ShouldSerialize(writer, 46)) writer.WriteObject("UndoRedo", aih, typeof(UndoRedo));
            }

            if ((contents & FileContents.Internet) != 0)
            {
                if (agh.ShouldSerialize(writer, 47)) SysaVo.WinForms.Internal.SerializationExtenders.Write(writer, "ExportImageSize", ajq);
            }

            if (agh.ShouldSerialize(writer, 48)) writer.WriteObject("ActionBar", aig, typeof(CollectionState));

            // SaveEx runs after every built-in setting has been written, and only when OnSaving
            // did not handle the save.
            SaveEx(writer);
        }
        /// <summary>
        /// The explicit interface member forwards to Load, so callers through IPersistable reach
        /// the same loading path.
        /// </summary>
        void SysaVo.WinForms.Internal.IPersistable.Load(SysaVo.WinForms.Internal.IPersistReader reader) {
            Load(reader);
        }
    }
}
