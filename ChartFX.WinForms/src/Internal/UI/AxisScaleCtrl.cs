/*
 * Wraps one AxisScaleMenuForm as this menu container's only sub-control; Reset is empty.
 */
namespace ChartFX.WinForms.Internal.UI
{
    internal class AxisScaleCtrl : MenuContainer
    {
        public override void CreateSubControls()
        {
            this.SubControls.Add(new AxisScaleMenuForm());
        }

        public override void Reset()
        { }
    }
}
