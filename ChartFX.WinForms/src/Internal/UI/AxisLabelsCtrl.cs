/*
 * Wraps one AxisLabelsForm as this menu container's only sub-control; Reset does nothing.
 */
namespace ChartFX.WinForms.Internal.UI
{
    internal class AxisLabelsCtrl : MenuContainer
    {
        public override void CreateSubControls()
        {
            this.SubControls.Add(new AxisLabelsForm());
        }

        public override void Reset() { }
    }
}
