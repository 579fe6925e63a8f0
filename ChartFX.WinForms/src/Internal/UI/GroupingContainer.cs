/*
 * Menu container typed to grouping forms, adding no behavior beyond its base class.
 */
using System.Windows.Forms;

namespace ChartFX.WinForms.Internal.UI
{
    using ToolForm = GroupingForm;
    using ToolFormContainer = GroupingContainer;

    internal sealed class GroupingContainer : MenuContainer<ToolForm>
    {
        public GroupingContainer()
        {
        }
    }
}
