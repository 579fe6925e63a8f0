/*
 * Supplies the axis's context-menu commands and the IChartCommandContext members that chart
 * commands call, passing data-field and collection work on to the axis's internal helpers. It also
 * handles persistence. BuildPropertyContainers pairs each nested sub-object with an index in the
 * axis's property manager. The nested-property, restore and dirty-flag overrides each handle the
 * axis's own manager first, then the base class, then those containers. Save writes the base state
 * and the manager, then writes the axis properties, most of them gated both by ShouldSerialize
 * with a property index and by the writer's FileContents flags.
 */
using SysaVo.WinForms.Internal;
using System;
using System.Collections;
using System.Drawing;

namespace ChartFX.WinForms
{
    // Summary:
    //     Axis common properties and methods
    public abstract partial class Axis : AxisSectionBase, IChartCommandContext
    {
        /// <summary>
        /// Returns a list of commands for the context menu
        /// </summary>
        protected virtual int[] GetCommandsInternal()
        {
            // The cast assumes the ambient object is a Chart; any other type makes this line
            // throw.
            var chart = (Chart)Ambient;

            // Both conditions must hold for the two extra commands: the transformer UI must be on
            // and 3D view must be off. If either fails, only the first command id is offered.
            if (chart.DataSourceSettings.ShowDataAnalysisTransformerUI && !chart.View3D.Enabled)
            {
                return new int[] { 29570, 29601, 29595 };
            }
            else
            {
                return new int[] { 29570 };
            }
        }


        #region Interface IChartCommandContext

        int[] IChartCommandContext.CommandIds
        {
            // A new array is built on every access, so a caller that changes it does not affect
            // later calls.
            get { return this.GetCommandsInternal(); }
        }


        #endregion

        #region Data Source Methods

        #region Interface IChartCommandContext

        void IChartCommandContext.ApplyItems(ICollection coll, CollectionState pos)
        {
            // Collection edits from a command go straight to the axis's own collection-state
            // logic.
            this.ApplyCollectionState(coll, pos);
        }

        SysaVo.WinForms.Data.DataField IChartCommandContext.GetDataField()
        {
            return this.GetDataFieldInternal();
        }

        /// <summary>
        /// Setting a transformer and reading the data field both go through the internal pair
        /// GetDataFieldInternal and SetDataFieldInternal.
        /// </summary>
        void IChartCommandContext.ApplyTransformer(SysaVo.WinForms.Data.DataField df, SysaVo.WinForms.Data.IDataAnalysisTransformer transformer)
        {
            this.SetDataFieldInternal(df, transformer);
        }

        #endregion


        #endregion

        #region Interface IChartCommandContext

        /// <summary>
        /// The stored bounds field is returned; Rectangle is a struct, so the caller gets a copy.
        /// </summary>
        Rectangle IChartCommandContext.GetBounds()
        { return this.bounds; }
        #endregion


        /// <devdoc>
        ///    Make the first scale to reset to the min value of the axis dimension
        /// </devdoc>
        public void ResetMin()
        {
            // Only the first scale is reset here and only the last scale in ResetMax; with a
            // single scale, both methods act on the same scale.
            this.FirstScale.ResetFrom();
        }

        /// <devdoc>
        ///    Make the last scale reset to the max value the axis dimension
        /// </devdoc>
        public void ResetMax()
        {
            this.LastScale.ResetTo();
        }

        bool IChartCommandContext.IsEnabled
        {
            // The axis always reports itself as not enabled as a command context.
            get { return false; }
        }

        TrackMode IChartCommandContext.GetItemState()
        {
        	{
                // Any horizontal axis gets Both. A vertical axis gets Both only at
                // AxisPosition.Near; at any other position it gets Vertical.
                if (this.Horizontal)
                    return TrackMode.Both;
                if (this.Position != AxisPosition.Near)
                    return TrackMode.Vertical;
                return TrackMode.Both;
            }
        }

        ICommandContext IChartCommandContext.ContextAt(Point point)
        {
            // The point is ignored; the axis answers as its own context everywhere.
            return this;
        }

        #region Change Aggregation & Persistence



        /// <include file='Help/Persist.xml' path='Help/Method[@name="PropertyManager.Container"]/*' />
        PropertyManager.ContainerCollection BuildPropertyContainers()
        {
            // Capacity 9 matches the nine containers added. Each number is the same
            // property-manager index that Save passes to ShouldSerialize for that object, for
            // example 7 for scales and 26 for custom grid lines, so the two must change together.
            var containers = new PropertyManager.ContainerCollection(9);
            containers.Add(this.scales, 7);
            containers.Add(this.valueFormat, 8);
            containers.Add(this.dataFormat, 9);
            containers.Add(this.axisLine, 11);
            containers.Add(this.labels, 17);
            containers.Add(this.keyLabels, 18);
            containers.Add(this.title, 24);
            containers.Add(this.sections, 25);
            containers.Add(this.customGridLines, 26);

            return containers;
        }

        /// <include file='Help/Persist.xml' path='Help/ResolveNestedProperties/Overridable/*' />
        [System.CLSCompliant(false)]
        protected override void ResolveNestedProperties(System.IO.BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
        {
            // The layout is the axis's own state at (level, index), the base class at level + 1
            // slot 0 and the containers at level + 1 slot 1. RestorePropertyManagers reads the
            // same layout and must stay in step.
            this.propertyManager.SaveState(savedPropertyManagers, level, index);
            // The base call must come first because it assigns the out flags, which the container
            // call then takes by ref and updates.
            base.ResolveNestedProperties(savedPropertyManagers, level + 1, 0, reverseOperations, out isAnyPropertySet, out isAnyPropertyDirty);
            this.BuildPropertyContainers().ResolveNestedProperties(ref this.propertyManager, savedPropertyManagers, level + 1, 1, reverseOperations, ref isAnyPropertySet, ref isAnyPropertyDirty);
        }

        /// <include file='Help/Persist.xml' path='Help/RestorePropertyManagers/Overridable/*' />
        [System.CLSCompliant(false)]
        protected override void RestorePropertyManagers(System.IO.BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
        {
            // Restores in exactly the order ResolveNestedProperties saved: own state, then base,
            // then containers.
            this.propertyManager.RestoreFromState(savedPropertyManagers, level, index);
            base.RestorePropertyManagers(savedPropertyManagers, level + 1, 0, reverseOperations);
            this.BuildPropertyContainers().RestorePropertyManagers(ref this.propertyManager, savedPropertyManagers, level + 1, 1, reverseOperations);
        }

        /// <include file='Help/Persist.xml' path='Help/ResetDirty/Overridable/*' />
        protected override void ResetDirty()
        {
            base.ResetDirty();
            // Containers are built fresh on each call, so they always reflect the current
            // sub-object fields.
            this.BuildPropertyContainers().ResetDirty(ref this.propertyManager);
        }

        /// <include file='Help/Persist.xml' path='Help/MakeSetDirty/Overridable/*' />
        protected override void MakeSetDirty()
        {
            base.MakeSetDirty();
            // Same order as ResetDirty: base first, then every nested container through the axis's
            // property manager.
            this.BuildPropertyContainers().MakeSetDirty(ref this.propertyManager);
        }

        /// <include file='Help/Persist.xml' path='Help/Save/Overridable/*' />
        [System.CLSCompliant(false)]
        protected override void Save(SysaVo.WinForms.Internal.IPersistWriter writer)
        {
            base.Save(writer);
            this.propertyManager.Save(writer);

            // Bit value 2 of writer.Style selects the complySL layout. In it Index is left out,
            // and Notify, Visible, ForceZero, Staggered and Inverted are written one by one at
            // indexes 2 to 6.
            bool complySL = ((int)writer.Style & 2) != 0;
            FileContents fileContents = (FileContents)writer.FileContents;

            // Index is written without a ShouldSerialize check whenever complySL is off.
            if (!complySL)
                writer.Write("Index", this.index);

            if (this.propertyManager.ShouldSerialize(writer, 1))
                writer.WriteEnum("Style", (ulong)(long)this.styles, typeof(AxisStyles));

            if (complySL)
            {
                if (this.propertyManager.ShouldSerialize(writer, 2))
                    writer.Write("Notify", this.Notify);
                if (this.propertyManager.ShouldSerialize(writer, 3))
                    writer.Write("Visible", Visible);
                if (this.propertyManager.ShouldSerialize(writer, 4))
                    writer.Write("ForceZero", this.ForceZero);
                if (this.propertyManager.ShouldSerialize(writer, 5))
                    writer.Write("Staggered", this.Staggered);
                if (this.propertyManager.ShouldSerialize(writer, 6))
                    writer.Write("Inverted", this.Inverted);
            }

            // Scales are written only when the FileContents flags include Scale and index 7 is set
            // for serialization.
            if ((fileContents & FileContents.Scale) != 0)
            {
                // Scales
                if (this.propertyManager.ShouldSerialize(writer, 7))
                    writer.WriteCollection("Scales", this.scales, typeof(AxisScaleCollection), null);
            }

            if (this.propertyManager.ShouldSerialize(writer, 8))
                writer.WriteObject("LabelsFormat", this.valueFormat, typeof(ValueFormat));
            if (this.propertyManager.ShouldSerialize(writer, 9))
                writer.WriteObject("DataFormat", this.dataFormat, typeof(ValueFormat));
            // Plain values such as LabelAngle (10) and Position through LabelTrimming (12 to 16)
            // have no container and are checked here one by one.
            if (this.propertyManager.ShouldSerialize(writer, 10))
                writer.Write("LabelAngle", this.labelAngle);

            // AxisLine
            if (this.propertyManager.ShouldSerialize(writer, 11))
                writer.WriteObject("Line", this.axisLine, typeof(Line));

            if (this.propertyManager.ShouldSerialize(writer, 12))
                writer.WriteEnum("Position", (ulong)this.position, typeof(AxisPosition));
            if (this.propertyManager.ShouldSerialize(writer, 13))
                writer.Write("Separation", this.separation);
            if (this.propertyManager.ShouldSerialize(writer, 14))
                writer.Write("LineSpacing", this.lineSpacing);
            if (this.propertyManager.ShouldSerialize(writer, 15))
                writer.Write("MaxSizePercentage", this.maxSizePercentage);
            if (this.propertyManager.ShouldSerialize(writer, 16))
                writer.WriteEnum("LabelTrimming", (ulong)this.labelTrimming, typeof(System.Drawing.StringTrimming));

            // Labels
            if ((fileContents & FileContents.Data) != 0)
            {
                // Labels and KeyLabels are written only when Data is included, each as a
                // LabelCollection of strings.
                if (this.propertyManager.ShouldSerialize(writer, 17))
                    writer.WriteCollection("Labels", this.labels, typeof(LabelCollection), typeof(string));
                if (this.propertyManager.ShouldSerialize(writer, 18))
                    writer.WriteCollection("KeyLabels", this.keyLabels, typeof(LabelCollection), typeof(string));
            }

            if ((fileContents & FileContents.Fonts) != 0)
            {
                if (this.propertyManager.ShouldSerialize(writer, 19))
                    writer.Write("Font", this.customFont);
            }

            if ((fileContents & FileContents.ScrollZoomInfo) != 0)
            {
                // Zoom and scroll pixel state (indexes 20 to 23) is written only when
                // ScrollZoomInfo is requested.
                if (this.propertyManager.ShouldSerialize(writer, 20))
                    writer.Write("Zoomed", this.zoomed);
                if (this.propertyManager.ShouldSerialize(writer, 21))
                    writer.Write("ScrollPositionPixel", this.marginOffset);
                if (this.propertyManager.ShouldSerialize(writer, 22))
                    writer.Write("PixelsPerUnit", this.pixelsPerUnit);
                if (this.propertyManager.ShouldSerialize(writer, 23))
                    writer.Write("TotalSizeInPixels", this.totalSizeInPixels);
            }

            if ((fileContents & FileContents.Titles) != 0)
            {
                if (this.propertyManager.ShouldSerialize(writer, 24))
                    writer.WriteObject("Title", this.title, typeof(Title));
            }

            if ((fileContents & FileContents.AxisSections) != 0)
            {
                // Sections and custom grid lines use their own FileContents flags, so either can
                // be left out by itself.
                if (this.propertyManager.ShouldSerialize(writer, 25))
                    writer.WriteCollection("Sections", this.sections, typeof(AxisSectionCollection), typeof(AxisSection));
            }

            if ((fileContents & FileContents.CustomGridlines) != 0)
            {
                if (this.propertyManager.ShouldSerialize(writer, 26))
                    writer.WriteCollection("CustomGridLines", this.customGridLines, typeof(CustomGridLineCollection), typeof(CustomGridLine));
            }

            // The margins are written whatever the FileContents flags are, subject only to
            // ShouldSerialize.
            if (this.propertyManager.ShouldSerialize(writer, 27))
                writer.Write("MarginFromMin", this.marginFromMin);
            if (this.propertyManager.ShouldSerialize(writer, 28))
                writer.Write("MarginFromMax", this.marginFromMax);

            if ((fileContents & FileContents.Data) != 0)
            {
                // DataMin and DataMax skip the ShouldSerialize check and are written whenever Data
                // is included.
                writer.Write("DataMin", this.dataMin);
                writer.Write("DataMax", this.dataMax);
            }

            // Baseline uses index 31 and, like the margins, does not depend on FileContents.
            if (this.propertyManager.ShouldSerialize(writer, 31))
                writer.Write("Baseline", this.baselineValue);
        }

        #endregion
    }
}
