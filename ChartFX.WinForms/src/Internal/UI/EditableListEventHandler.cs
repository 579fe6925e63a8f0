/*
 * Delegate that receives an EditableListEventArgs and no sender.
 */
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms.Internal.UI
{
    public delegate void EditableListEventHandler(EditableListEventArgs args);
}
