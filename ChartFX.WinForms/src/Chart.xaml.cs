/*
 * Writes the chart's settings to an IPersistWriter and sends the IPersistable Load call on to the
 * class's own Load. Save first lets WriteHeader take over the whole save. Otherwise
 * propertyManager saves its own state, and then each named setting is written in a fixed order.
 * Most writes are guarded by propertyManager.ShouldSerialize with a setting index, and many also
 * depend on a template bit in writer.Style or on FileContents flags taken from
 * writer.FileContents. WriteFooter closes a normal save.
 */
using System;

namespace ChartFX.WinForms
{
    public partial class Chart : System.Windows.Forms.Control, SysaVo.WinForms.Internal.IPropertyManagerContainer, ChartFX.WinForms.Internal.IFrameClient, ChartFX.WinForms.Adornments.Internal.IAdornmentHost, ChartFX.WinForms.Internal.IContainerX, ChartFX.WinForms.Internal.IDualData, ChartFX.WinForms.Internal.IDataAmbient, SysaVo.WinForms.Internal.IPaintDCHost, SysaVo.WinForms.Internal.IPersistable, SysaVo.WinForms.Internal.IItemSelectionProvider, SysaVo.WinForms.Internal.IToolTipSelectionProvider, System.ComponentModel.IListSource, SysaVo.WinForms.Data.Internal.IDataFieldContainer, SysaVo.WinForms.Internal.IReversibleOperationProvider, System.Runtime.Serialization.ISerializable, System.ComponentModel.ISupportInitialize, IHitTestHandler
    {
        /// <summary>
        /// Each setting has its own index in ShouldSerialize, and that check comes on top of any
        /// flag test around it, so a setting is written only when every enclosing condition holds.
        /// </summary>
        [CLSCompliant(false)]
        protected virtual void Save(SysaVo.WinForms.Internal.IPersistWriter writer) {
            // WriteHeader can set handled to take over the whole save. Returning early then also
            // skips propertyManager.Save and WriteFooter.
            bool handled = false;
            WriteHeader(writer, ref handled);
            if (handled)
                return;

            // propertyManager.Save is called before any of the ShouldSerialize checks below.
            propertyManager.Save(writer);
            // The bit with value 2 in writer.Style marks a template save. A Style of 3 gives 3 & 2
            // = 2, so it is a template. A Style of 1 gives 0, so it is not.
            bool isTemplate = ((int)writer.Style & 2) != 0;
            // Each flag test below reads this value, so a group of settings is written only when
            // its FileContents bit is set.
            FileContents contents = (FileContents)writer.FileContents;

            // Settings 0 to 6 depend only on ShouldSerialize. They are written for templates and
            // full saves alike, whatever the content flags are.
            if (propertyManager.ShouldSerialize(writer, 0)) writer.Write("Antialiasing", Antialiasing);
            if (propertyManager.ShouldSerialize(writer, 1)) writer.WriteEnum("TemplateContents", (ulong)templateContents, typeof(FileContents));
            if (propertyManager.ShouldSerialize(writer, 2)) writer.WriteObject("PlotAreaMargin", chartMargins, typeof(Margins));
            if (propertyManager.ShouldSerialize(writer, 3)) writer.WriteObject("View3D", attributes3D, typeof(Attributes3D));
            if (propertyManager.ShouldSerialize(writer, 4)) writer.WriteEnum("AxesStyle", (ulong)axesStyle, typeof(AxesStyle));
            if (propertyManager.ShouldSerialize(writer, 5)) writer.WriteEnum("AllowChanges", (ulong)allowChanges, typeof(AllowChanges));
            if (propertyManager.ShouldSerialize(writer, 6)) writer.WriteEnum("ExtraStyle", (ulong)chartStyles, typeof(ChartStyles));

            // AllowDrag, ContextMenus, Crosshairs, ToolTips and Monochrome (indices 7 to 11) are
            // considered only when the save is a template.
            if (isTemplate)
            {
                if (propertyManager.ShouldSerialize(writer, 7)) writer.Write("AllowDrag", AllowDrag);
                if (propertyManager.ShouldSerialize(writer, 8)) writer.Write("ContextMenus", ContextMenus);
                if (propertyManager.ShouldSerialize(writer, 9)) writer.Write("Crosshairs", Crosshairs);
                if (propertyManager.ShouldSerialize(writer, 10)) writer.Write("ToolTips", ToolTips);
                if (propertyManager.ShouldSerialize(writer, 11)) writer.Write("Monochrome", Monochrome);
            }

            if (propertyManager.ShouldSerialize(writer, 12)) writer.Write("ToolTipFormat", toolTipFormat);

            if ((contents & FileContents.Personalization) != 0)
            {
                if (propertyManager.ShouldSerialize(writer, 13)) writer.WriteObject("Personalize", personalizeAttributes, typeof(PersonalizeAttributes));
            }

            // The string table needs the Text flag and a non-template save. It is not checked with
            // ShouldSerialize.
            if ((contents & FileContents.Text) != 0 && !isTemplate)
                WriteStringTable(writer);

            if (propertyManager.ShouldSerialize(writer, 15)) writer.Write("Culture", culture);
            if (propertyManager.ShouldSerialize(writer, 16)) writer.WriteObject("Highlight", highlightAttributes, typeof(HighlightAttributes));
            if (propertyManager.ShouldSerialize(writer, 17)) writer.WriteObject("Selection", selection, typeof(SelectionAttributes));

            if ((contents & FileContents.ColorsAndStyles) != 0)
            {
                if (propertyManager.ShouldSerialize(writer, 18)) writer.Write("BackColor", backColor);
                if (propertyManager.ShouldSerialize(writer, 19)) writer.Write("PlotAreaColor", plotAreaColor);
                if (propertyManager.ShouldSerialize(writer, 20)) writer.Write("ForeColor", foreColor);
                if (propertyManager.ShouldSerialize(writer, 21)) writer.Write("PageColor", pageColor);
            }

            if ((contents & FileContents.Fonts) != 0)
            {
                if (propertyManager.ShouldSerialize(writer, 22)) writer.Write("Font", chartFont);
            }

            if ((contents & FileContents.Data) != 0)
            {
                // Data values skip the ShouldSerialize check. With the Data flag set, they are
                // written on every non-template save. RandomData is still filtered by index 24 and
                // is written for templates too.
                if (!isTemplate) writer.WriteObject("Data", dataValues, typeof(DataValues));
                if (propertyManager.ShouldSerialize(writer, 24)) writer.WriteObject("RandomData", randomData, typeof(RandomData));
            }

            if ((contents & FileContents.DataBind) != 0)
            {
                if (propertyManager.ShouldSerialize(writer, 25)) writer.WriteObject("DataSourceSettings", dataSourceSettings, typeof(DataSourceSettings));
            }

            if ((contents & FileContents.ScrollZoomInfo) != 0)
            {
                if (propertyManager.ShouldSerialize(writer, 26)) writer.Write("Zoom", zoomEnabled);
            }

            // Panes and AxesX have no FileContents test, so only their ShouldSerialize indices
            // control them.
            if (propertyManager.ShouldSerialize(writer, 27)) writer.WriteCollection("Panes", this.PaneCollection, typeof(PaneCollection), typeof(Pane));
            if (propertyManager.ShouldSerialize(writer, 28)) writer.WriteCollection("AxesX", this.AxisXCollection, typeof(AxisXCollection), typeof(AxisX));

            if ((contents & FileContents.Extensions) != 0)
                writer.WriteObject("Extensions", extensions, typeof(ExtensionCollection));

            if (propertyManager.ShouldSerialize(writer, 30)) writer.WriteObject("AllSeries", globalAttributes, typeof(GlobalAttributes));

            if ((contents & FileContents.SeriesAttributes) != 0)
            {
                // Series passes null as the item type, unlike the other collections, which name
                // their item type.
                if (propertyManager.ShouldSerialize(writer, 31)) writer.WriteCollection("Series", this.SeriesAttributes, typeof(SeriesAttributesCollection), null);
            }

            if (propertyManager.ShouldSerialize(writer, 32)) writer.WriteCollection("ConditionalAttributes", this.ConditionalAttributesCollection, typeof(ConditionalAttributesCollection), typeof(ConditionalAttributes));

            if ((contents & FileContents.PerPointAttributes) != 0)
            {
                // Points are written in two cases: ShouldSerialize(33) is true and there is no
                // conditional-attributes collection, or that collection exists but has Count 0,
                // whatever index 33 returns. A collection with 2 entries means Points are never
                // written.
                if ((propertyManager.ShouldSerialize(writer, 33) && this.ConditionalAttributesCollection == null)
                    || (this.ConditionalAttributesCollection != null && this.ConditionalAttributesCollection.Count == 0))
                    writer.WriteCollection("Points", this.PointAttributes, typeof(PointAttributesCollection), typeof(PointAttributes));
            }

            if ((contents & FileContents.Titles) != 0)
            {
                if (propertyManager.ShouldSerialize(writer, 34)) writer.WriteCollection("Titles", this.TitleCollection, typeof(TitleCollection), typeof(TitleDockable));
            }

            // ColorsAndStyles is tested a second time here, so Palette comes after Titles rather
            // than next to the colours written earlier. A reader that expects this order depends
            // on it.
            if ((contents & FileContents.ColorsAndStyles) != 0)
            {
                if (propertyManager.ShouldSerialize(writer, 35)) writer.WriteObject("Palette", palette, typeof(ChartFX.WinForms.Internal.Palette));
            }

            if ((contents & FileContents.PrinterInfo) != 0)
            {
                if (propertyManager.ShouldSerialize(writer, 36)) writer.WriteObject("Printer", printer, typeof(Printer));
            }

            // Commands, like the string table, need a non-template save and their flag, and they
            // bypass ShouldSerialize.
            if ((contents & FileContents.Commands) != 0 && !isTemplate)
                writer.WriteObject("Commands", commands, typeof(SysaVo.WinForms.CommandCollection));

            if ((contents & FileContents.DockableBars) != 0)
            {
                if (propertyManager.ShouldSerialize(writer, 38)) writer.WriteObject("ToolBar", toolBar, typeof(DockableToolBar));
                if (propertyManager.ShouldSerialize(writer, 39)) writer.WriteObject("MenuBar", bottomToolBar, typeof(DockableToolBar));
                if (propertyManager.ShouldSerialize(writer, 40)) writer.WriteObject("LegendBox", legendBox, typeof(LegendBox));
                if (propertyManager.ShouldSerialize(writer, 41)) writer.WriteObject("DataGrid", dataGrid, typeof(DataGrid));
                // Border and Background come from the frame and are passed with a null type.
                if (propertyManager.ShouldSerialize(writer, 42)) writer.WriteObject("Border", frame.Border, null);
                if (propertyManager.ShouldSerialize(writer, 43)) writer.WriteObject("Background", frame.Background, null);
            }

            if ((contents & FileContents.DataAnalysisViews) != 0)
            {
                if (propertyManager.ShouldSerialize(writer, 44)) writer.WriteCollection("DataAnalysisViews", analysisViews, typeof(DataAnalysisViewCollection), typeof(DataAnalysisView));
                if (propertyManager.ShouldSerialize(writer, 45)) writer.WriteEnum("DrillDownType", (ulong)drillDownType, typeof(DrillDownType));
            }

            if ((contents & FileContents.UndoStack) != 0)
            {
                if (propertyManager.ShouldSerialize(writer, 46)) writer.WriteObject("UndoRedo", undoHistory, typeof(UndoRedo));
            }

            if ((contents & FileContents.Internet) != 0)
            {
                // ExportImageSize is written through SerializationExtenders.Write with the writer,
                // not through a writer method.
                if (propertyManager.ShouldSerialize(writer, 47)) SysaVo.WinForms.Internal.SerializationExtenders.Write(writer, "ExportImageSize", exportImageSize);
            }

            // ActionBar has no FileContents test and depends only on ShouldSerialize index 48.
            if (propertyManager.ShouldSerialize(writer, 48)) writer.WriteObject("ActionBar", actionBar, typeof(CollectionState));

            // WriteFooter runs after every built-in setting has been written, and only when WriteHeader
            // did not handle the save.
            WriteFooter(writer);
        }
        /// <summary>
        /// Explicit interface implementation: a call through IPersistable is forwarded to the
        /// class's Load(reader), so changes to loading belong there.
        /// </summary>
        void SysaVo.WinForms.Internal.IPersistable.Load(SysaVo.WinForms.Internal.IPersistReader reader) {
            Load(reader);
        }
    }
}
