/*
 * String keys naming binding views; three constants differ from their values, e.g. SelectedItem
 * maps to "Current".
 */
namespace SysaVo.WinForms.Data
{
    public static class BindingViews
    {
        public const string All = "All";
        public const string SelectedItem = "Current";
        public const string SelectedItemDetail = "CurrentDetail";
        public const string ToolTipSelectedItem = "ToolTipCurrent";
        public const string ToolTipSelectedItemDetail = "ToolTipCurrentDetail";
    }
}
