/*
 * Builds the command lists for chart toolbars and menu bars and attaches them to a toolbar.
 * SetupToolBar is the entry point: it fills only a toolbar that has no items yet, through
 * InitToolBarCommands, and makes sure the toolbar ends up with a command collection.
 */
namespace ChartFX.WinForms.Internal
{
    static class ToolBarHelper
    {
        /// <summary>
        /// A null bar counts as hidden, so callers need no separate null check.
        /// </summary>
        internal static bool IsBarVisible(IDockableBar bar)
        {
            return null == bar ? false : bar.Visible;
        }

        internal static void InitToolBarCommands(SysaVo.WinForms.Internal.ICommandCollection commands, SysaVo.WinForms.Internal.IToolBar toolBar, bool menuBar, bool secondary)
        {
            // The standard toolbar layout; each -1 sits between two groups of command ids.
            int[] commandIds = new int[] { (int)CommandId.PersonalizedOptions, (int)CommandId.ExportClipboard, (int)CommandId.PrintDialog, -1, (int)CommandId.Gallery, (int)CommandId.PaletteSelector, -1, (int)CommandId.Options3D, -1, (int)CommandId.PointLabels, (int)CommandId.DataGrid, (int)CommandId.LegendBox, (int)CommandId.Zoom, -1, (int)CommandId.Sorting, (int)CommandId.ItemFiltering, (int)CommandId.GroupFiltering, (int)CommandId.DrillUp, (int)CommandId.DataAnalysisViews, -1, (int)CommandId.Undo, (int)CommandId.Redo };
            // menuBar is checked first, so it wins when both flags are true; secondary gets the
            // same ids as the default layout.
            if (menuBar)
                commandIds = new int[] { (int)CommandId.File, (int)CommandId.ExportClipboard, (int)CommandId.View, (int)CommandId.Tools, (int)CommandId.Help };
            else if (secondary)
                commandIds = new int[] { (int)CommandId.PersonalizedOptions, (int)CommandId.ExportClipboard, (int)CommandId.PrintDialog, -1, (int)CommandId.Gallery, (int)CommandId.PaletteSelector, -1, (int)CommandId.Options3D, -1, (int)CommandId.PointLabels, (int)CommandId.DataGrid, (int)CommandId.LegendBox, (int)CommandId.Zoom, -1, (int)CommandId.Sorting, (int)CommandId.ItemFiltering, (int)CommandId.GroupFiltering, (int)CommandId.DrillUp, (int)CommandId.DataAnalysisViews, -1, (int)CommandId.Undo, (int)CommandId.Redo };
            // The command collection is attached before Init receives the ids.
            toolBar.Commands = commands;
            toolBar.Init(commandIds);
        }

        internal static void SetupToolBar(SysaVo.WinForms.Internal.ICommandCollection commands, SysaVo.WinForms.Internal.IToolBar toolBar, bool menuBar, bool secondary)
        {
            if (toolBar == null)
                return;
            // Item lists already built are kept as they are, so repeated calls do not rebuild the
            // toolbar.
            if (!toolBar.HasItems)
                ToolBarHelper.InitToolBarCommands(commands, toolBar, menuBar, secondary);
            // A toolbar that already had items but an empty command collection still receives the
            // given commands.
            if (toolBar.Commands.Count == 0)
                toolBar.Commands = commands;
        }
    }
}
