/*
 * Connects a chart's command collection to the chart's behaviour. InitCommands loads the command
 * table from a resource set and installs delegates that build the filter, sort, pivot, grouping,
 * field and view submenus each time they are asked for. Attach subscribes DispatchCommand to the
 * collection's CommandEvent. Each event passes through TryHandleCommand, which may begin a
 * restorable operation and sends ids below the internal range to OnUserCommand. It then goes to an
 * optional context and to RouteCommand, which toggles chart state or falls back to
 * HandleGeneralCommand for file, export and print work, and DispatchCommand ends or cancels the
 * operation. RefreshCommands works the other way, copying chart state into the commands' checked,
 * enabled and visible flags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using ChartFX.WinForms.Internal;
using ChartFX.WinForms.Internal.UI;
using SysaVo.WinForms;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
    /// <summary>
    /// Instance members work on the chart given to Attach, which must be called before them. The
    /// static Init and Build members take the chart as a parameter and need no instance.
    /// </summary>
    internal class ChartCommands
    {
        internal const CommandId CommandRangeStart = (CommandId)29951;
        /// <summary>
        /// CommandRangeEnd is the last argument InitCommands passes to the collection's Init.
        /// </summary>
        internal const CommandId CommandRangeEnd = (CommandId)29952;
        /// <summary>
        /// Name of the resource set that InitCommands loads and hands to the command collection's
        /// Init.
        /// </summary>
        internal const string ToolsCommandsResource = "Tools.Commands";
        /// <summary>
        /// Group count passed to the command collection's Init.
        /// </summary>
        internal const int InitGroupCount = 16;

        /// <summary>
        /// Internal command ids run from FirstCommandId to LastCommandId inclusive. A command's
        /// position in the collection is its id minus FirstCommandId, so id 29543 sits at index
        /// 103. TryHandleCommand sends ids below this range to OnUserCommand and stops early for
        /// ids above it.
        /// </summary>
        private const int FirstCommandId = 29440;
        private const int LastCommandId = 30207;
        /// <summary>
        /// Raw ids looked up through the Commands indexer by the Setup methods and
        /// BuildAvailableViewsItems, not through CommandId values.
        /// </summary>
        private const int PivotingCommandId = 29543;
        private const int GroupingCommandId = 29544;
        private const int AvailableViewsCommandId = 29547;
        private const int ViewListCommandId = 29568;
        private const int SortingCommandId = 29585;
        private const int ValueFieldCommandId = 29601;
        private const int AxisFieldCommandId = 29602;
        private const int CurrentViewCommandId = 29604;

        /// <summary>
        /// After Attach, chart and ambient refer to the same object. The IAmbient view supplies
        /// global attributes, palette colours, string-table lookups and pending repaint flags.
        /// </summary>
        private Chart chart;
        private IAmbient ambient;
        /// <summary>
        /// When set, the next command reaching TryHandleCommand first calls SetUpdatePending(false)
        /// and then clears this flag.
        /// </summary>
        internal bool CommandPending;

        /// <summary>
        /// Compaction thresholds indexed by the compact command's sub-id. Index 0 means no
        /// compaction, and RefreshCommands checks the entry at 96 plus the chosen index. For
        /// example, CompactedBy 20 selects index 3 (value 30), so index 99 is checked.
        /// </summary>
        private double[] compactSteps = new double[] { 0, 1, 7, 30, 90, 365 };

        internal ChartCommands()
        {
        }

        /// <summary>
        /// Keeps the chart and subscribes DispatchCommand to its command events. Each call adds
        /// another handler to CommandEvent, so calling Attach twice would dispatch every command
        /// twice.
        /// </summary>
        internal void Attach(Chart chart)
        {
            this.chart = chart;
            ambient = chart;
            ICommandCollection commands = this.chart.Commands;
            commands.CommandEvent += new CommandEventHandler(this.DispatchCommand);
        }

        /// <summary>
        /// Creates the shared, static CommandUI the first time it is needed and reuses it after
        /// that.
        /// </summary>
        internal static void InitCommandUI()
        {
            if (CommandCollection.CmdUI == null)
            {
                CommandCollection.CmdUI = new CommandUI();
            }
        }

        /// <summary>
        /// Loads the command resources, forwards suppressPaint to the chart, initialises the
        /// collection with the group count and the id range, and requests a CommandsAll repaint.
        /// The Setup calls run after Init so they act on the commands Init prepared. Each Setup
        /// call installs a delegate only when none is present, so repeated InitCommands calls still
        /// leave one filler per command.
        /// </summary>
        internal static void InitCommands(Chart chart, bool suppressPaint, bool flag)
        {
            InitCommandUI();
            ResourceSet resources = chart.LoadResourceSet(ToolsCommandsResource, null);
            chart.SuppressPaint(suppressPaint);
            CommandCollection commands = chart.Commands;
            ((ICommandCollection)commands).Init(resources, InitGroupCount, FirstCommandId, LastCommandId, (int)CommandRangeEnd);
            chart.Repaint(RepaintFlags.CommandsAll);
            SetupSortingCommand(chart);
            SetupFilterCommand(chart, CommandId.ItemFiltering, false);
            SetupFilterCommand(chart, CommandId.GroupFiltering, true);
            SetupValueFieldCommand(chart);
            SetupAxisFieldCommand(chart);
            SetupPivotingCommands(chart);
            SetupAvailableViewsCommand(chart);
        }

        /// <summary>
        /// Converts a CommandId into a collection position by subtracting FirstCommandId; ids below
        /// the range would give a negative index.
        /// </summary>
        private ICommand GetCommand(CommandId id)
        {
            return ((ICommandCollection)chart.Commands).GetCommandFromIndex((int)id - FirstCommandId);
        }

        /// <summary>
        /// Installs the submenu filler for an item filter or a group filter command. An existing
        /// delegate is left in place, so whichever filler was assigned first stays.
        /// </summary>
        private static void SetupFilterCommand(Chart chart, CommandId id, bool isGroupFilter)
        {
            Command command = chart.Commands[(int)id];

            if (command.FillMenuSubItemsDelegate != null)
            {
                return;
            }

            // The closure captures chart and isGroupFilter, so each request rebuilds the submenu
            // from the current filter state.
            command.FillMenuSubItemsDelegate = delegate(FillCommandMenuSubItemsArgs args) { BuildFilterMenuItems(chart, isGroupFilter, args); };
        }

        private static void SetupAvailableViewsCommand(Chart chart)
        {
            Command command = chart.Commands[AvailableViewsCommandId];

            if (command.FillMenuSubItemsDelegate != null)
            {
                return;
            }

            // The closure also captures the command itself, so the builder can read its
            // SelectedItemIndex and reset it.
            command.FillMenuSubItemsDelegate = delegate(FillCommandMenuSubItemsArgs args) { BuildAvailableViewsItems(chart, command, args); };
        }

        private static void SetupValueFieldCommand(Chart chart)
        {
            Command command = chart.Commands[ValueFieldCommandId];

            if (command.FillMenuSubItemsDelegate != null)
            {
                return;
            }

            command.FillMenuSubItemsDelegate = delegate(FillCommandMenuSubItemsArgs args) { BuildValueFieldItems(chart, command, args); };
        }

        private static void SetupAxisFieldCommand(Chart chart)
        {
            Command command = chart.Commands[AxisFieldCommandId];

            if (command.FillMenuSubItemsDelegate != null)
            {
                return;
            }

            command.FillMenuSubItemsDelegate = delegate(FillCommandMenuSubItemsArgs args) { BuildAxisFieldItems(chart, command, args); };
        }

        private static void SetupSortingCommand(Chart chart)
        {
            Command command = chart.Commands[SortingCommandId];

            if (command.FillMenuSubItemsDelegate != null)
            {
                return;
            }

            command.FillMenuSubItemsDelegate = delegate(FillCommandMenuSubItemsArgs args) { BuildSortFieldItems(chart, command, args); };
        }

        /// <summary>
        /// The pivoting and grouping commands are checked independently, so either one may already
        /// have a filler while the other receives one here.
        /// </summary>
        private static void SetupPivotingCommands(Chart chart)
        {
            Command pivotingCommand = chart.Commands[PivotingCommandId];

            if (pivotingCommand.FillMenuSubItemsDelegate == null)
            {
                pivotingCommand.FillMenuSubItemsDelegate = delegate(FillCommandMenuSubItemsArgs args) { BuildPivotItems(chart, pivotingCommand, args); };
            }

            Command groupingCommand = chart.Commands[GroupingCommandId];

            if (groupingCommand.FillMenuSubItemsDelegate == null)
            {
                groupingCommand.FillMenuSubItemsDelegate = delegate(FillCommandMenuSubItemsArgs args) { BuildGroupingItems(chart, groupingCommand, args); };
            }
        }

        /// <summary>
        /// Updates the six axis toggles for the Y axis (starting at AxisGrid) or the X axis
        /// (starting at AxisXGrid). The code steps id forward by one for each toggle, so both
        /// blocks must hold six consecutive ids in the same order: major grid, interlaced, visible,
        /// show labels, angled labels and two levels.
        /// </summary>
        internal void UpdateAxisCommands(ICommandCollection commands, bool isAxisY)
        {
            Axis axis;
            CommandId id;
            ICommand command;

            if (isAxisY)
            {
                axis = chart.AxisY;
                id = CommandId.AxisGrid;
            }
            else
            {
                axis = chart.AxisX;
                id = CommandId.AxisXGrid;
            }

            // All six toggles are enabled only when the current gallery reports the Axis property.
            bool enabled = (ambient.GlobalAttributes.typeProp & GalleryProp.Axis) != 0;

            command = commands.GetCommandFromIndex((int)id - FirstCommandId);
            command.Checked = axis.Grids.Major.Visible;
            command.Enabled = enabled;
            id++;

            command = commands.GetCommandFromIndex((int)id - FirstCommandId);
            command.Checked = axis.Grids.Interlaced;
            command.Enabled = enabled;
            id++;

            command = commands.GetCommandFromIndex((int)id - FirstCommandId);
            command.Checked = axis.Visible;
            command.Enabled = enabled;
            id++;

            command = commands.GetCommandFromIndex((int)id - FirstCommandId);
            // Show labels is checked when the HideText style bit is clear.
            command.Checked = (axis.Style & AxisStyles.HideText) == 0;
            command.Enabled = enabled;
            id++;

            command = commands.GetCommandFromIndex((int)id - FirstCommandId);
            // Any non-zero label angle counts as checked.
            command.Checked = axis.LabelAngle != 0;
            command.Enabled = enabled;
            id++;

            command = commands.GetCommandFromIndex((int)id - FirstCommandId);
            command.Checked = (axis.Style & AxisStyles.Show2Levels) != 0;
            command.Enabled = enabled;

            // Shown only when both AxisStep and LogarithmicScale changes are allowed. Because both
            // axis calls set it, the second call simply repeats the same value.
            command = commands.GetCommandFromIndex(132);
            command.Visible = chart.IsChangeAllowed(AllowChanges.AxisStep) && chart.IsChangeAllowed(AllowChanges.LogarithmicScale);
        }

        /// <summary>
        /// Sets the command's Checked flag to the bar's visibility and returns that same value.
        /// </summary>
        internal static bool UpdateDockableCommand(ICommandCollection commands, IDockableBar bar, CommandId id)
        {
            ICommand command = commands.GetCommandFromIndex((int)id - FirstCommandId);
            bool visible = ToolBarHelper.IsBarVisible(bar);
            command.Checked = visible;
            return visible;
        }

        /// <summary>
        /// Copies chart state into command flags, one section for each repaint flag group. The
        /// drill, filter, sort, pivot, field, gallery, 3D options and views commands after the flag
        /// sections are refreshed on every call. Nothing is done while the chart reports it should
        /// not serialize its commands.
        /// </summary>
        internal void RefreshCommands(RepaintFlags flags)
        {
            ICommandCollection commands;
            ICommand command;
            bool axisEnabled;
            bool allowed;

            if (!chart.ShouldSerializeCommands())
            {
                return;
            }

            commands = chart.Commands;
            // Computed once and shared by the Other and axis-dependent checks below, including the
            // zoom check.
            axisEnabled = (ambient.GlobalAttributes.typeProp & GalleryProp.Axis) != 0;

            if ((flags & RepaintFlags.CommandsOther) != 0)
            {
                command = commands.GetCommandFromIndex(25);
                command.Enabled = chart.IsChangeAllowed(AllowChanges.Fonts);

                // One Clipboard allowance drives index 17. One Print allowance drives the four
                // print-related indices after it.
                allowed = chart.IsChangeAllowed(AllowChanges.Clipboard);

                command = commands.GetCommandFromIndex(17);
                command.Enabled = allowed;

                allowed = chart.IsChangeAllowed(AllowChanges.Print);

                command = commands.GetCommandFromIndex(2);
                command.Enabled = allowed;

                command = commands.GetCommandFromIndex(3);
                command.Enabled = allowed;

                command = commands.GetCommandFromIndex(81);
                command.Enabled = allowed;

                command = commands.GetCommandFromIndex(4);
                command.Enabled = allowed;

                // RouteCommand's AxesNone case sets AxesStyle from the command's sub-id, so the
                // checked entry is 41 plus the current style. Fill mode follows the same pattern
                // at 45.
                command = commands.GetCommandFromIndex(41 + (int)chart.AxesStyle);
                command.Checked = true;

                command = commands.GetCommandFromIndex(45 + (int)ambient.GlobalAttributes.fillMode);
                command.Checked = true;

                command = commands.GetCommandFromIndex(54);
                command.Checked = chart.Antialiasing;

                command = commands.GetCommandFromIndex(59);
                command.Enabled = axisEnabled;

                command = commands.GetCommandFromIndex(72);
                command.Enabled = axisEnabled;

                command = commands.GetCommandFromIndex(26);
                command.Checked = ambient.GlobalAttributes.pointLabels.visible;

                // The Titles allowance decides whether six entries are visible. Index 10 is also
                // re-enabled further down with an extra rich-text check.
                allowed = chart.IsChangeAllowed(AllowChanges.Titles);

                command = commands.GetCommandFromIndex(158);
                command.Visible = allowed;

                command = commands.GetCommandFromIndex(75);
                command.Visible = allowed;

                command = commands.GetCommandFromIndex(74);
                command.Visible = allowed;

                command = commands.GetCommandFromIndex(135);
                command.Visible = allowed;

                command = commands.GetCommandFromIndex(36);
                command.Visible = allowed;

                command = commands.GetCommandFromIndex(10);
                command.Visible = allowed;

                // A bar that the chart does not serialize is passed as null, and the helper
                // decides its visibility from that.
                UpdateDockableCommand(commands, chart.ShouldSerializeToolBar() ? chart.ToolBar : null, CommandId.ToolBar);
                UpdateDockableCommand(commands, chart.ShouldSerializeMenuBar() ? chart.MenuBar : null, CommandId.MenuBar);
                UpdateDockableCommand(commands, chart.ShouldSerializeDataGrid() ? chart.DataGrid : null, CommandId.DataGrid);
                UpdateDockableCommand(commands, chart.ShouldSerializeLegendBox() ? chart.LegendBox : null, CommandId.LegendBox);

                // Restore needs saved personalization to restore from. Save and load need
                // personalization to be enabled.
                command = commands.GetCommandFromIndex(53);
                command.Enabled = chart.Personalize.CanRestore;

                command = commands.GetCommandFromIndex(52);
                command.Enabled = chart.Personalize.Enabled;

                command = commands.GetCommandFromIndex(51);
                command.Enabled = chart.Personalize.Enabled;

                command = commands.GetCommandFromIndex(10);
                // Enabled only when titles may change and there is either no title or the first
                // title is not rich text.
                command.Enabled = chart.IsChangeAllowed(AllowChanges.Titles) && (chart.Titles.Count == 0 || !chart.Titles[0].RichText);

                command = commands.GetCommandFromIndex(74);
                command.State = (CommandStates)6;

                command = commands.GetCommandFromIndex(75);
                command.State = (CommandStates)6;

                // Undo and redo follow the undo stack's current availability.
                command = commands.GetCommandFromIndex(141);
                command.Enabled = chart.UndoRedo.CanUndo;

                command = commands.GetCommandFromIndex(142);
                command.Enabled = chart.UndoRedo.CanRedo;

                command = commands.GetCommandFromIndex(88);
                command.Text = string.Empty;

                command = commands.GetCommandFromIndex(89);
                command.Text = string.Empty;
            }

            if ((flags & RepaintFlags.CommandsAxis) != 0)
            {
                UpdateAxisCommands(commands, true);
                UpdateAxisCommands(commands, false);

                // Compaction choices are only reflected when X labels are dates. The first
                // threshold that is at least CompactedBy is checked. A CompactedBy above 365
                // matches no threshold, so selected stays 0.
                if (chart.AxisX.LabelsFormat.IsDate)
                {
                    double compactedBy = (double)chart.Data.CompactedBy;
                    int selected = 0;

                    for (int i = 0; i < compactSteps.Length; i++)
                    {
                        if (compactSteps[i] >= compactedBy)
                        {
                            selected = i;
                            break;
                        }
                    }

                    command = commands.GetCommandFromIndex(96 + selected);
                    command.Checked = true;
                }
            }

            if ((flags & RepaintFlags.Commands3D) != 0)
            {
                // Index 5 shows whether 3D is on. It is enabled unless the gallery forbids 3D or
                // View3D changes are not allowed.
                bool view3D = chart.View3D.Enabled;
                command = commands.GetCommandFromIndex(5);
                command.Checked = view3D;

                command.Enabled = (ambient.GlobalAttributes.typeProp & GalleryProp.No3D) == 0 && chart.IsChangeAllowed(AllowChanges.View3D);

                bool rotate;

                // Rotation needs 3D to be on, the Rotate allowance, and a gallery that allows both
                // 3D and a 3D view.
                if (view3D && chart.IsChangeAllowed(AllowChanges.Rotate))
                {
                    rotate = (ambient.GlobalAttributes.typeProp & (GalleryProp.No3D | GalleryProp.No3DView)) == 0;
                }
                else
                {
                    rotate = false;
                }

                command = commands.GetCommandFromIndex(58);
                command.Enabled = rotate;
                command.Checked = chart.View3D.Rotated;

                // Indices 57 and 56 also require the chart to be rotated, so they are disabled
                // whenever index 58 is unchecked.
                rotate &= chart.View3D.Rotated;

                command = commands.GetCommandFromIndex(57);
                command.Enabled = rotate;

                command = commands.GetCommandFromIndex(56);
                command.Enabled = rotate;

                command = commands.GetCommandFromIndex(7);
                command.Checked = chart.View3D.Cluster;

                // Clustering can change only in 3D, and only for galleries that neither force nor
                // forbid clustering.
                command.Enabled = view3D && (ambient.GlobalAttributes.typeProp & (GalleryProp.MustCluster | GalleryProp.NoCluster)) == 0;
            }

            if ((flags & (RepaintFlags.CommandsOther | RepaintFlags.Commands3D)) != 0)
            {
                command = commands.GetCommandFromIndex(8);
                // Zoom is possible with axes, or with a gallery that forces zoom, but never while
                // the 3D view is rotated.
                command.Enabled = (axisEnabled || (ambient.GlobalAttributes.typeProp & GalleryProp.ForcesZoom) != 0) && !chart.View3D.Rotated;
                command.Checked = chart.Zoom;
            }

            command = GetCommand(CommandId.DrillUp);
            command.Visible = chart.DrillUpCommandVisible;
            command = GetCommand(CommandId.DrillDown);
            command.Visible = chart.DrillDownCommandVisible;

            command = GetCommand(CommandId.GroupFiltering);
            command.Visible = chart.GroupFilterCommandVisible;
            command.FixedMenuSize = 7;

            command = GetCommand(CommandId.ItemFiltering);
            command.Visible = chart.ItemFilterCommandVisible;
            command.FixedMenuSize = 7;

            command = GetCommand(CommandId.Sorting);
            command.Visible = chart.SortingCommandVisible;
            command.FixedMenuSize = 7;

            command = GetCommand(CommandId.Grouping);
            command.Visible = chart.GroupingCommandVisible;
            command.FixedMenuSize = 7;

            command = GetCommand(CommandId.Pivoting);
            command.Visible = chart.PivotingCommandVisible;
            command.FixedMenuSize = 7;

            if (chart.SeriesAttributes != null)
            {
                command = GetCommand(CommandId.Gallery);
                command.Enabled = chart.SeriesAttributes.Count > 0 && chart.IsChangeAllowed(AllowChanges.GlobalGallery);
            }

            command = GetCommand(CommandId.Options3D);
            // Options3D reads the properties of the AllSeries gallery type, not
            // GlobalAttributes.typeProp. It is enabled when that gallery allows 3D and either
            // View3D or Rotate changes are allowed.
            GalleryProp galleryProps = chart.AllSeries.GalleryType.GetProperties((int)chart.AllSeries.Gallery);
            command.Enabled = (galleryProps & GalleryProp.No3D) == 0 && (chart.IsChangeAllowed(AllowChanges.View3D) || chart.IsChangeAllowed(AllowChanges.Rotate));

            command = GetCommand(CommandId.YAxisFields);
            command.Visible = chart.YAxisFieldsCommandVisible;
            command.FixedMenuSize = 7;

            command = GetCommand(CommandId.XAxisFields);
            command.Visible = chart.XAxisFieldsCommandVisible;
            command.FixedMenuSize = 7;

            command = GetCommand(CommandId.DataAnalysisViews);
            // The views menu appears once there is a data source or at least one saved view.
            command.Visible = chart.DataSourceSettings.HasDataSource || chart.DataAnalysisViews.Count > 0;
            command.FixedMenuSize = 7;

            chart.ActionBar.UpdateState();
        }

        /// <summary>
        /// First stage of dispatch. A true return means the command is finished and DispatchCommand
        /// stops. A false return lets routing continue, with handled carried along. Notifications
        /// (nNotify not zero) return false with handled cleared, before any operation is started.
        /// </summary>
        internal bool TryHandleCommand(CommandsEventArgs e, out bool handled)
        {
            handled = true;

            if (e.nNotify != 0)
            {
                handled = false;
                return false;
            }

            if (CommandPending)
            {
                chart.SetUpdatePending(false);
                CommandPending = false;
            }

            ICommand command = chart.Commands[e.nID];

            // When the command's style lacks this bit, a restore operation is begun. This happens
            // before the range checks, so ids above LastCommandId also begin one. A true return
            // skips the end or cancel step in DispatchCommand.
            if (((int)command.Style & 16384) == 0)
            {
                chart.BeginRestoreOperation();
            }

            // Ids above the internal range skip both chart events and go on to routing with
            // handled still true.
            if (e.nID > LastCommandId)
            {
                return false;
            }

            CommandUIEventArgs args = new CommandUIEventArgs(e.nID, e.nID2, e.context as IHitTestElement);

            // User ids below the range raise OnUserCommand and are always treated as finished.
            if (e.nID < FirstCommandId)
            {
                chart.OnUserCommand(args);
                return true;
            }

            // Internal ids are offered to the chart's event first; routing continues only if no
            // handler set Handled.
            chart.OnInternalCommand(args);
            return args.Handled;
        }

        /// <summary>
        /// Handler for CommandEvent. A context other than the chart area gets the first chance at
        /// the command, and the chart routes it only if that context sets bContinue. Afterwards the
        /// operation begun in TryHandleCommand is ended with the command text if the command stayed
        /// handled and an Invalidate repaint is pending; otherwise it is cancelled.
        /// </summary>
        internal void DispatchCommand(object sender, CommandsEventArgs e)
        {
            bool handled;
            ICommandContext context = e.context;

            if (TryHandleCommand(e, out handled))
            {
                return;
            }

            if (context == null || (object)context == (object)chart.ChartArea)
            {
                RouteCommand(sender, e, ref handled);
            }
            else
            {
                // bContinue is reset before the context runs, so a context that ignores it stops
                // the chart's own routing.
                e.bContinue = false;
                context.OnCommandEvent(sender, e, ref handled);

                if (e.bContinue)
                {
                    RouteCommand(sender, e, ref handled);
                }
            }

            IReversibleOperationProvider operations = chart;

            // Commands that set handled to false, such as undo, redo, personalization, drill up
            // and every general command, always reach CancelOperation.
            if (handled && (ambient.ScaleInfo.m_pendingUpdates & RepaintFlags.Invalidate) != 0)
            {
                operations.EndOperation(chart.Commands[e.nID].Text);
            }
            else
            {
                operations.CancelOperation();
            }
        }

        /// <summary>
        /// Applies one command to the chart. Most cases toggle a boolean property. Cases for a
        /// group of choices read the chosen value from nID2. Unknown ids fall to
        /// HandleGeneralCommand with handled cleared.
        /// </summary>
        internal void RouteCommand(object sender, CommandsEventArgs e, ref bool handled)
        {
            CommandId command = (CommandId)e.nID;
            int value = e.nID2;
            int angle;

            switch (command)
            {
                case CommandId.Show3D:
                    chart.View3D.Enabled = !chart.View3D.Enabled;
                    break;

                case CommandId.View3D:
                    chart.View3D.Rotated = !chart.View3D.Rotated;
                    break;

                case CommandId.Cluster:
                    chart.View3D.Cluster = !chart.View3D.Cluster;
                    break;

                case CommandId.Zoom:
                    chart.Zoom = !chart.Zoom;
                    break;

                case CommandId.DataGrid:
                    chart.DataGrid.Visible = !chart.DataGrid.Visible;
                    break;

                case CommandId.ToolBar:
                    chart.ToolBar.Visible = !chart.ToolBar.Visible;
                    // Besides toggling the toolbar, this cancels the undo operation in progress.
                    chart.UndoRedo.CancelOperation();
                    break;

                case CommandId.MenuBar:
                    chart.MenuBar.Visible = !chart.MenuBar.Visible;
                    break;

                case CommandId.LegendBox:
                    chart.LegendBox.Visible = !chart.LegendBox.Visible;
                    break;

                case CommandId.PointLabels:
                    chart.AllSeries.PointLabels.Visible = !chart.AllSeries.PointLabels.Visible;
                    break;

                case CommandId.Color:
                    // Notifications can reach routing, because TryHandleCommand lets them through;
                    // only a real command changes the back colour.
                    if (e.nNotify == 0)
                    {
                        chart.BackColor = ambient.GetPaletteColor(value);
                    }
                    break;

                case CommandId.AddTitle:
                    ((Chart)ambient).Titles.Add(new TitleDockable(Chart.GetResourceString("NewTitle")));
                    break;

                // nID2 holds the chosen axes style, matching the index offset RefreshCommands
                // checks.
                case CommandId.AxesNone:
                    chart.AxesStyle = (AxesStyle)value;
                    break;

                case CommandId.FillModeSolid:
                    chart.AllSeries.FillMode = (FillMode)value;
                    break;

                // The personalization commands clear handled, so DispatchCommand cancels the
                // operation rather than ending it.
                case CommandId.RestoreDefaults:
                    chart.Personalize.RestoreDefault();
                    chart.ApplyPersonalization();
                    handled = false;
                    break;

                case CommandId.LoadPersonalized:
                    chart.Personalize.SetLoading(true);
                    chart.Personalize.Load();
                    chart.ApplyPersonalization();
                    handled = false;
                    break;

                case CommandId.SavePersonalized:
                    chart.Personalize.Save();
                    handled = false;
                    break;

                case CommandId.Antialiasing:
                    chart.Antialiasing = !chart.Antialiasing;
                    break;

                // Each press turns the Y angle by 15 degrees, and holding Shift reverses the
                // direction.
                case CommandId.RotateY:
                    angle = chart.View3D.AngleY;

                    if (IsShiftPressed)
                    {
                        angle -= 15;
                    }
                    else
                    {
                        angle += 15;
                    }

                    chart.View3D.AngleY = angle;
                    break;

                // Steps the X angle by 15 degrees but skips the band between 90 and 270. Forward:
                // 75 becomes 90, then 90 jumps to 270, then 285. With Shift: 285 becomes 270, then
                // 270 jumps back to 90, then 75.
                case CommandId.RotateX:
                    angle = chart.View3D.AngleX;

                    if (IsShiftPressed)
                    {
                        if (angle == 270)
                        {
                            angle = 90;
                        }
                        else
                        {
                            angle -= 15;
                        }
                    }
                    else
                    {
                        if (angle == 90)
                        {
                            angle = 270;
                        }
                        else
                        {
                            angle += 15;
                        }
                    }

                    chart.View3D.AngleX = angle;
                    break;

                // Y-axis toggles go to the AxisY context with their ids unchanged.
                case CommandId.AxisGrid:
                case CommandId.AxisInterlaced:
                case CommandId.AxisVisible:
                case CommandId.AxisShowLabels:
                case CommandId.AxisVertical:
                case CommandId.Axis2Levels:
                    ((ICommandContext)chart.AxisY).OnCommandEvent(sender, e, ref handled);
                    break;

                case CommandId.AxisXGrid:
                case CommandId.AxisXInterlaced:
                case CommandId.AxisXVisible:
                case CommandId.AxisXShowLabels:
                case CommandId.AxisXVertical:
                case CommandId.AxisX2Levels:
                    // X-axis toggle ids are shifted down by six before the AxisX context sees
                    // them; e.nID stays changed for the rest of dispatch, including the text
                    // lookup in DispatchCommand.
                    e.nID = (int)command - 29506 + 29500;
                    ((ICommandContext)chart.AxisX).OnCommandEvent(sender, e, ref handled);
                    break;

                case CommandId.Zoom100:
                    chart.Zoom = false;
                    break;

                case CommandId.Zoom150:
                    chart.ZoomToPercentage(150);
                    break;

                case CommandId.Zoom200:
                    chart.ZoomToPercentage(200);
                    break;

                case CommandId.Zoom400:
                    chart.ZoomToPercentage(400);
                    break;

                // Sub-id 0 undoes compaction. Any other sub-id picks a threshold from
                // compactSteps; for example, 2 compacts by 7.
                case CommandId.CompactNone:
                    if (value == 0)
                    {
                        chart.Data.UndoCompact();
                    }
                    else
                    {
                        chart.Data.Compact((DataUnit)compactSteps[value]);
                    }
                    break;

                // Drill down is forwarded to the event's context when there is one. A non-area
                // context has already seen the command once in DispatchCommand.
                case CommandId.DrillDown:
                    if (e.context != null)
                    {
                        e.context.OnCommandEvent(sender, e, ref handled);
                    }
                    break;

                case CommandId.DrillUp:
                    handled = false;
                    chart.PerformDrillUp();
                    break;

                case CommandId.Undo:
                    chart.UndoRedo.Undo();
                    handled = false;
                    break;

                case CommandId.Redo:
                    chart.UndoRedo.Redo();
                    handled = false;
                    break;

                // Sorting does nothing here and leaves handled unchanged.
                case CommandId.Sorting:
                    break;

                // handled is cleared before the general handler runs, so every command sent this
                // way ends with the operation cancelled.
                default:
                    handled = false;
                    HandleGeneralCommand(e, ref handled);
                    break;
            }
        }

        /// <summary>
        /// Moves a field into the pivoting list, removing previousField from it first when given. A
        /// field that was grouped leaves the grouping list, and the X axis bound to it is removed.
        /// The series-wide default and any series still using that axis are pointed back at the
        /// main X axis, so no series keeps the removed axis.
        /// </summary>
        internal void MoveFieldToPivoting(DataField previousField, DataField field)
        {
            IDataAnalysisTransformer transformer = chart.DataSourceSettings.DataAnalysisTransformer;

            if (previousField != null)
            {
                transformer.Pivoting.Remove(previousField);
            }

            if (transformer.Grouping.Contains(field))
            {
                transformer.Grouping.Remove(field);

                AxisX removedAxis = null;

                // Only the first X axis whose label binding is the field is removed.
                foreach (AxisX axis in chart.AxesX)
                {
                    if (axis.Bindings.Label == field)
                    {
                        removedAxis = axis;
                        break;
                    }
                }

                chart.AxesX.Remove(removedAxis);
                AxisX mainAxis = chart.AxisX;

                if (removedAxis == chart.AllSeries.Attributes.axisX)
                {
                    chart.AllSeries.Attributes.axisX = mainAxis;
                }

                foreach (SeriesAttributes series in chart.SeriesAttributes)
                {
                    if (removedAxis == series.AxisX)
                    {
                        series.AxisX = mainAxis;
                    }
                }
            }

            transformer.Pivoting.Add(field);
        }

        /// <summary>
        /// Puts a field into grouping, or makes it the only pivoted field, and always creates a new
        /// X axis bound to the field. Returns false at once if the field is already grouped.
        /// Returns true only when no previousField was replaced and the field did not go into
        /// grouping.
        /// </summary>
        internal bool MoveFieldToGrouping(DataField previousField, DataField field)
        {
            IDataAnalysisTransformer transformer = chart.DataSourceSettings.DataAnalysisTransformer;

            if (transformer.Grouping.Contains(field))
            {
                return false;
            }

            bool result = true;
            // A replaced field leaves its slot to the new one. Without a replacement, the new
            // field is appended at the end.
            int index = transformer.Grouping.IndexOf(previousField);

            if (previousField != null && index != -1)
            {
                transformer.Grouping.Remove(previousField);
                result = false;
            }
            else
            {
                index = transformer.Grouping.Count;
            }

            // The axis is created and bound before the grouping decision, so it exists whichever
            // branch runs.
            AxisX axis = (AxisX)chart.ActionBar.CreateAxis();
            axis.Bindings.Label = field;

            // Grouping is checked after any replacement is removed. For example, with [A,B],
            // previous A and field C, A is removed and C is inserted at 0, giving [C,B]. A first
            // grouped field joins only if its X-axis preference is Grouping.
            if (field.CanGroupBy && (transformer.Grouping.Count > 0 || DataFieldChartExtensions.GetChartExtendedSettings(field).XAxisPreference == XAxisPreference.Grouping))
            {
                transformer.Pivoting.Remove(field);
                transformer.Grouping.Insert(index, field);
                result = false;
            }
            else
            {
                // When the field does not go into grouping, every pivoted field is dropped and
                // grouping is left as it is.
                transformer.Pivoting.Clear();
            }

            return result;
        }

        /// <summary>
        /// Reads the keyboard state at the moment of the command; it reverses the rotation
        /// direction.
        /// </summary>
        private bool IsShiftPressed
        {
            get
            {
                return (Control.ModifierKeys & Keys.Shift) != 0;
            }
        }

        /// <summary>
        /// Handles file, export, print and title-editing commands. A SecurityException is shown as
        /// the permission message, and an InvalidPrinterException is shown with its own message, so
        /// neither leaves this method. handled is already false when called from RouteCommand.
        /// </summary>
        private void HandleGeneralCommand(CommandsEventArgs e, ref bool handled)
        {
            switch ((CommandId)e.nID)
            {
                case CommandId.FirstPredefined:
                    ImportFile();
                    break;

                case CommandId.ExportFile:
                    handled = false;
                    ExportFile();
                    break;

                case CommandId.ExportBitmap:
                    handled = false;

                    try
                    {
                        chart.Export(FileFormat.Bitmap);
                    }
                    catch (System.Security.SecurityException exception)
                    {
                        ShowPermissionError(exception);
                    }

                    break;

                // If exporting a metafile is refused for security reasons, a bitmap export is
                // tried; only a second refusal shows the permission message.
                case CommandId.ExportMetafile:
                    handled = false;

                    try
                    {
                        chart.Export(FileFormat.Metafile);
                    }
                    catch (System.Security.SecurityException)
                    {
                        try
                        {
                            chart.Export(FileFormat.Bitmap);
                        }
                        catch (System.Security.SecurityException exception)
                        {
                            ShowPermissionError(exception);
                        }
                    }

                    break;

                case CommandId.ExportData:
                    handled = false;

                    try
                    {
                        chart.Export(FileFormat.Text);
                    }
                    catch (System.Security.SecurityException exception)
                    {
                        ShowPermissionError(exception);
                    }

                    break;

                case CommandId.Print:
                    handled = false;

                    try
                    {
                        chart.Printer.Print();
                    }
                    catch (System.Security.SecurityException exception)
                    {
                        ShowPermissionError(exception);
                    }
                    catch (System.Drawing.Printing.InvalidPrinterException exception)
                    {
                        chart.ShowMessage(exception.Message, null);
                    }

                    break;

                case CommandId.PrintPreview:
                    handled = false;

                    try
                    {
                        chart.Printer.PrintPreview();
                    }
                    catch (System.Drawing.Printing.InvalidPrinterException exception)
                    {
                        chart.ShowMessage(exception.Message, null);
                    }

                    break;

                case CommandId.PrintDialog:
                    handled = false;

                    try
                    {
                        chart.Printer.PrintDialog();
                    }
                    catch (System.Security.SecurityException exception)
                    {
                        ShowPermissionError(exception);
                    }

                    break;

                case CommandId.PageSetup:
                    try
                    {
                        chart.Printer.PageSetup();
                    }
                    catch (System.Drawing.Printing.InvalidPrinterException exception)
                    {
                        chart.ShowMessage(exception.Message, null);
                    }

                    break;

                // Adds an empty title when there is none, so the first title always exists before
                // editing starts.
                case CommandId.EditTitle:
                    handled = false;

                    if (chart.Titles.Count == 0)
                    {
                        chart.Titles.Add(new TitleDockable());
                    }

                    chart.Titles[0].BeginEdit();
                    break;
            }
        }

        /// <summary>
        /// Shows the string-table message for missing permission; the exception's own text is not
        /// displayed.
        /// </summary>
        internal void ShowPermissionError(Exception exception)
        {
            chart.ShowMessage(((IStringAmbient)ambient).GetStringFromTable("NoPermission"), null);
        }

        /// <summary>
        /// Lets the user pick a file and imports it in the format matching the chosen filter. Read
        /// errors are shown with the exception message, and the stream is closed afterwards.
        /// Cancelling the dialog does nothing.
        /// </summary>
        internal void ImportFile()
        {
            FileFormat[] formats;
            Stream stream;

            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = ((IStringAmbient)ambient).GetStringFromTable("ImportFilter");

            if (dialog.ShowDialog(chart) != DialogResult.OK)
            {
                return;
            }

            // FilterIndex is 1-based. Filter 1 maps to the array's default first element, filter 2
            // to Text and filter 3 to Xml. The ImportFilter entries must follow this order, and
            // there must be no more than three.
            formats = new FileFormat[3];
            formats[1] = FileFormat.Text;
            formats[2] = FileFormat.Xml;

            stream = dialog.OpenFile();

            try
            {
                chart.Import(formats[dialog.FilterIndex - 1], stream);
            }
            catch (Exception exception)
            {
                chart.ShowMessage(((IStringAmbient)ambient).GetStringFromTable("ErrRead"), exception.Message);
            }

            stream.Close();
        }

        /// <summary>
        /// Same flow as ImportFile, for saving. The ExportFilter string's entries must follow this
        /// array's order.
        /// </summary>
        internal void ExportFile()
        {
            FileFormat[] formats;
            Stream stream;

            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = ((IStringAmbient)ambient).GetStringFromTable("ExportFilter");

            if (dialog.ShowDialog(chart) != DialogResult.OK)
            {
                return;
            }

            // For example, FilterIndex 4 selects formats[3], Bitmap.
            formats = new FileFormat[5];
            formats[1] = FileFormat.Text;
            formats[2] = FileFormat.Xml;
            formats[3] = FileFormat.Bitmap;
            formats[4] = FileFormat.Metafile;

            stream = dialog.OpenFile();

            try
            {
                chart.Export(formats[dialog.FilterIndex - 1], stream);
            }
            catch (Exception exception)
            {
                chart.ShowMessage(((IStringAmbient)ambient).GetStringFromTable("ErrWrite"), exception.Message);
            }

            stream.Close();
        }

        /// <summary>
        /// Builds the item or group filter submenu. Fields already carrying active conditions come
        /// first under a heading, and the other filterable visible fields come after a second
        /// heading. When nothing is active, a single heading is followed by every listed field.
        /// Count fields are offered only for group filtering.
        /// </summary>
        private static void BuildFilterMenuItems(Chart chart, bool isGroupFilter, FillCommandMenuSubItemsArgs args)
        {
            DataFieldCollection fields = chart.DataSourceSettings.DataFields;
            IDataAnalysisTransformer transformer = chart.DataSourceSettings.DataAnalysisTransformer;
            // Create builds the conditions from the transformer's current filter and the field
            // list.
            FilterConditionCollection conditions = FilterConditionCollection.Create(isGroupFilter ? transformer.GroupsFilter : transformer.ItemsFilter, fields);

            // When Create returned a new collection rather than the transformer's own, it is
            // written back to the transformer only once its conditions change. A rebind repaint
            // follows.
            if ((object)conditions != (object)(isGroupFilter ? transformer.GroupsFilter : transformer.ItemsFilter))
            {
                conditions.ConditionsChanged += delegate(object sender, EventArgs e)
                {
                    if (isGroupFilter)
                    {
                        transformer.GroupsFilter = conditions;
                    }
                    else
                    {
                        transformer.ItemsFilter = conditions;
                    }

                    chart.Repaint(RepaintFlags.Invalidate | RepaintFlags.DataBind | RepaintFlags.ApplyToAll);
                };
            }

            FilteringMenuItem.FilteringContext context = new FilteringMenuItem.FilteringContext(chart, conditions, isGroupFilter);
            List<FilteringMenuItem> activeItems = new List<FilteringMenuItem>();
            List<FilteringMenuItem> otherItems = new List<FilteringMenuItem>();

            for (int i = 0; i < fields.Count; i++)
            {
                DataField field = fields[i];

                if (!field.CanFilterBy || !field.Visible)
                {
                    continue;
                }

                if (!isGroupFilter && field is CountDataField)
                {
                    continue;
                }

                // Each item records the field's index in DataFields, not its position in the menu.
                FilteringMenuItem item = new FilteringMenuItem(field, i, context);
                FieldFiltering filtering = conditions[field];

                // A field counts as active when filtering is enabled or on, and it has at least
                // one condition.
                if ((filtering.Enabled || filtering.FilterOn) && filtering.Conditions.Count > 0)
                {
                    activeItems.Add(item);
                }
                else
                {
                    otherItems.Add(item);
                }
            }

            if (activeItems.Count > 0)
            {
                args.MenuItems.Add(new EmptyMenuItem(Chart.GetResourceString("FilteringBy"), false, -2, context));

                foreach (FilteringMenuItem item in activeItems)
                {
                    args.MenuItems.Add(item);
                }

                args.MenuItems.Add(new EmptyMenuItem(Chart.GetResourceString("FilterAlsoBy"), true, -3, context));
            }
            else
            {
                args.MenuItems.Add(new EmptyMenuItem(Chart.GetResourceString("FilterBy"), true, -4, context));
            }

            foreach (FilteringMenuItem item in otherItems)
            {
                args.MenuItems.Add(item);
            }
        }

        /// <summary>
        /// Fills the views submenu. The current-view and view-list commands are shown or hidden
        /// before their items are collected, so the collected items match the view state. When
        /// saved views exist, a heading is followed by one item per view.
        /// </summary>
        private static void BuildAvailableViewsItems(Chart chart, Command command, FillCommandMenuSubItemsArgs args)
        {
            chart.Commands[CurrentViewCommandId].Visible = chart.DataAnalysisViews.Current != null;
            chart.Commands[ViewListCommandId].Visible = chart.DataAnalysisViews.Count > 0;

            CommandMenuItem.GetItems(chart.Commands, command, args.MenuItems, null, false, null, null);

            // Only items collected from the command's own children are forced into list form; the
            // view items added below are not.
            foreach (IContextMenuItem item in args.MenuItems)
            {
                item.ForceList = true;
            }

            if (chart.DataAnalysisViews.Count == 0)
            {
                return;
            }

            ContextMenuItemBase.MenuItemContext context = new ContextMenuItemBase.MenuItemContext(chart);
            args.MenuItems.Add(new EmptyMenuItem(Chart.GetResourceString("AvailableViews"), true, -2, context));

            for (int i = 0; i < chart.DataAnalysisViews.Count; i++)
            {
                DataAnalysisView view = chart.DataAnalysisViews[i];
                args.MenuItems.Add(new DataAnalysisViewMenuItem(view, i, context));
            }
        }

        /// <summary>
        /// Lists measure fields for the value axis. Visible measures already bound to a series come
        /// first. Unbound visible measures follow, unless the transformer pivots them.
        /// </summary>
        private static void BuildValueFieldItems(Chart chart, Command command, FillCommandMenuSubItemsArgs args)
        {
            ContextMenuItemBase.MenuItemContext context = new ContextMenuItemBase.MenuItemContext(chart);
            DataFieldCollection fields = chart.DataSourceSettings.DataFields;

            for (int i = 0; i < fields.Count; i++)
            {
                DataField field = fields[i];

                if (chart.FindSeriesByBinding(field.ID) != null && field.IsMeasure && field.Visible)
                {
                    args.MenuItems.Add(new YAxisSeriesMenuItem(field, i, context));
                }
            }

            for (int i = 0; i < fields.Count; i++)
            {
                DataField field = fields[i];

                if (chart.FindSeriesByBinding(field.ID) != null || !field.IsMeasure || !field.Visible)
                {
                    continue;
                }

                if (chart.DataSourceSettings.HasDataAnalysisTransformer && chart.DataSourceSettings.DataAnalysisTransformer.Pivoting.Contains(field))
                {
                    continue;
                }

                args.MenuItems.Add(new YAxisSeriesMenuItem(field, i, context));
            }

            // A selection past the last field index is cleared to -1. For example, with 4 fields
            // an index of 5 becomes -1. The same rule closes every submenu builder below.
            if (command.SelectedItemIndex > fields.Count - 1)
            {
                command.SelectedItemIndex = -1;
            }
        }

        /// <summary>
        /// Lists fields for one X axis. The axis comes from the menu context, either an AxisScale's
        /// axis or the context itself cast to AxisX. Fields already bound to this axis come first.
        /// Unbound fields whose usage is Label or KeyLabel follow. Fields bound to another axis,
        /// hidden fields and image fields are left out.
        /// </summary>
        private static void BuildAxisFieldItems(Chart chart, Command command, FillCommandMenuSubItemsArgs args)
        {
            ContextMenuItemBase.MenuItemContext context = new ContextMenuItemBase.MenuItemContext(chart);
            AxisX axis;

            if (args.Context is AxisScale)
            {
                axis = (AxisX)((AxisScale)args.Context).Axis;
            }
            else
            {
                axis = (AxisX)args.Context;
            }

            DataFieldCollection fields = chart.DataSourceSettings.DataFields;

            for (int i = 0; i < fields.Count; i++)
            {
                DataField field = fields[i];

                if (field.Visible && !(field is ImageDataField) && chart.FindAxisXByBinding(field.ID) == axis)
                {
                    args.MenuItems.Add(new AxisMenuItem(field, i, context));
                }
            }

            for (int i = 0; i < fields.Count; i++)
            {
                DataField field = fields[i];
                DataFieldUsage usage = DataFieldChartExtensions.GetChartExtendedSettings(field).Usage;

                // A usage of 0 is replaced by the usage derived from the field's type with dates
                // treated as labels.
                if (usage == 0)
                {
                    usage = DataFieldMappingCollection.FieldUsageFromType(field, DataSourceStyles.DatesAsLabels);
                }

                if (!field.Visible || field is ImageDataField || chart.FindAxisXByBinding(field.ID) != null)
                {
                    continue;
                }

                if (usage == DataFieldUsage.Label || usage == DataFieldUsage.KeyLabel)
                {
                    args.MenuItems.Add(new AxisMenuItem(field, i, context));
                }
            }

            if (command.SelectedItemIndex > fields.Count - 1)
            {
                command.SelectedItemIndex = -1;
            }
        }

        /// <summary>
        /// Builds the sort submenu only when a data analysis transformer exists. Sorted fields come
        /// first in sort order, then every other visible field that can be sorted.
        /// </summary>
        private static void BuildSortFieldItems(Chart chart, Command command, FillCommandMenuSubItemsArgs args)
        {
            if (!chart.DataSourceSettings.HasDataAnalysisTransformer)
            {
                return;
            }

            ContextMenuItemBase.MenuItemContext context = new ContextMenuItemBase.MenuItemContext(chart);
            DataFieldCollection fields = chart.DataSourceSettings.DataFields;
            DataFieldCollection sorting = chart.DataSourceSettings.DataAnalysisTransformer.Sorting;

            if (sorting.Count > 0)
            {
                args.MenuItems.Add(new EmptyMenuItem(Chart.GetResourceString("SortingBy"), false, -2, context));

                for (int i = 0; i < sorting.Count; i++)
                {
                    DataField field = sorting[i];

                    if (!field.Visible)
                    {
                        continue;
                    }

                    // Sort entries keep their order in the sort list, but each item carries the
                    // field's index in DataFields.
                    int index = fields.IndexOf(field);
                    args.MenuItems.Add(new SortingMenuItem(field, index, context));
                }

                args.MenuItems.Add(new EmptyMenuItem(Chart.GetResourceString("SortAlsoBy"), true, -3, context));
            }
            else
            {
                args.MenuItems.Add(new EmptyMenuItem(Chart.GetResourceString("SortBy"), true, -4, context));
            }

            for (int i = 0; i < fields.Count; i++)
            {
                DataField field = fields[i];

                if (field.CanSortBy && field.Visible && !sorting.Contains(field))
                {
                    args.MenuItems.Add(new SortingMenuItem(field, i, context));
                }
            }

            if (command.SelectedItemIndex > fields.Count - 1)
            {
                command.SelectedItemIndex = -1;
            }
        }

        /// <summary>
        /// Builds the pivot submenu when a transformer exists. Visible pivoted fields that are
        /// neither grouped nor bound to a series come first, then the other fields that can be
        /// pivoted.
        /// </summary>
        private static void BuildPivotItems(Chart chart, Command command, FillCommandMenuSubItemsArgs args)
        {
            if (!chart.DataSourceSettings.HasDataAnalysisTransformer)
            {
                return;
            }

            DataFieldCollection fields = chart.DataSourceSettings.DataFields;
            DataFieldCollection pivoting = chart.DataSourceSettings.DataAnalysisTransformer.Pivoting;
            DataFieldCollection grouping = chart.DataSourceSettings.DataAnalysisTransformer.Grouping;
            ContextMenuItemBase.MenuItemContext context = new ContextMenuItemBase.MenuItemContext(chart);

            for (int i = 0; i < pivoting.Count; i++)
            {
                DataField field = pivoting[i];

                if (!field.Visible || grouping.Contains(field) || chart.FindSeriesByBinding(field.ID) != null)
                {
                    continue;
                }

                // Menu count doubles as a flag for whether any pivoted field was listed. The
                // heading therefore appears only if the list was empty when the builder started.
                if (args.MenuItems.Count == 0)
                {
                    args.MenuItems.Add(new EmptyMenuItem(Chart.GetResourceString("PivotingBy"), false, -2, context));
                }

                int index = fields.IndexOf(field);
                args.MenuItems.Add(new PivotingMenuItem(field, index, context, true));
            }

            if (args.MenuItems.Count != 0)
            {
                args.MenuItems.Add(new EmptyMenuItem(Chart.GetResourceString("PivotAlsoBy"), true, -4, context));
            }
            else
            {
                args.MenuItems.Add(new EmptyMenuItem(Chart.GetResourceString("PivotBy"), true, -3, context));
            }

            for (int i = 0; i < fields.Count; i++)
            {
                DataField field = fields[i];

                // Grouped fields, fields bound to a series and fields already pivoted are
                // excluded, so no field shows twice.
                if (!field.CanPivotBy || !field.Visible || pivoting.Contains(field) || grouping.Contains(field) || chart.FindSeriesByBinding(field.ID) != null)
                {
                    continue;
                }

                args.MenuItems.Add(new PivotingMenuItem(field, i, context, true));
            }

            if (command.SelectedItemIndex > fields.Count - 1)
            {
                command.SelectedItemIndex = -1;
            }
        }

        /// <summary>
        /// Builds the grouping submenu the same way, passing false to PivotingMenuItem. Grouped
        /// fields that are also pivoted are skipped, and fields in either list are left out of the
        /// candidates.
        /// </summary>
        private static void BuildGroupingItems(Chart chart, Command command, FillCommandMenuSubItemsArgs args)
        {
            if (!chart.DataSourceSettings.HasDataAnalysisTransformer)
            {
                return;
            }

            DataFieldCollection fields = chart.DataSourceSettings.DataFields;
            DataFieldCollection pivoting = chart.DataSourceSettings.DataAnalysisTransformer.Pivoting;
            DataFieldCollection grouping = chart.DataSourceSettings.DataAnalysisTransformer.Grouping;
            ContextMenuItemBase.MenuItemContext context = new ContextMenuItemBase.MenuItemContext(chart);

            for (int i = 0; i < grouping.Count; i++)
            {
                DataField field = grouping[i];

                if (!field.Visible || pivoting.Contains(field))
                {
                    continue;
                }

                // As in the pivot builder, the heading is added only before the first listed
                // grouped field.
                if (args.MenuItems.Count == 0)
                {
                    args.MenuItems.Add(new EmptyMenuItem(Chart.GetResourceString("GroupingBy"), false, -2, context));
                }

                int index = fields.IndexOf(field);
                args.MenuItems.Add(new PivotingMenuItem(field, index, context, false));
            }

            if (args.MenuItems.Count != 0)
            {
                args.MenuItems.Add(new EmptyMenuItem(Chart.GetResourceString("GroupAlsoBy"), true, -4, context));
            }
            else
            {
                args.MenuItems.Add(new EmptyMenuItem(Chart.GetResourceString("GroupBy"), true, -3, context));
            }

            for (int i = 0; i < fields.Count; i++)
            {
                DataField field = fields[i];

                if (!field.CanGroupBy || !field.Visible || grouping.Contains(field) || pivoting.Contains(field))
                {
                    continue;
                }

                args.MenuItems.Add(new PivotingMenuItem(field, i, context, false));
            }

            if (command.SelectedItemIndex > fields.Count - 1)
            {
                command.SelectedItemIndex = -1;
            }
        }
    }
}
