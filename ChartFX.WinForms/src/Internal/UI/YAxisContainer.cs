/*
 * Menu containers for axis settings. YAxisContainer is generic over IBarHost and adds no members;
 * the gridlines control hosts one AxisGridlinesForm. The title control hosts one AxisTitleForm and
 * reduces any context it is given to a Title before passing it to that form.
 */
namespace ChartFX.WinForms.Internal.UI
{
    internal class YAxisContainer : MenuContainer<IBarHost>
    {
        public YAxisContainer()
            : base() {}
    }

    internal class AxisGridlinesCtrl : MenuContainer
    {
        public override void CreateSubControls()
        {
            this.SubControls.Add(new AxisGridlinesForm());
        }

        public override void Reset()
        {

        }
    }

    internal class AxisTitleCtrl : MenuContainer
    {
        public override void CreateSubControls()
        {
            this.SubControls.Add(new AxisTitleForm());
        }

        /// <summary>
        /// Accepts an Axis, a Title or an AxisScale and resolves each one to its Title; null or any
        /// other object gives null, and that null is still passed to the form.
        /// </summary>
        public override void LoadContext(object context)
        {
            Title loadContext;

            if (context is Axis)
            {
                loadContext = ((Axis)context).Title;
            }
            else if (context is Title)
            {
                loadContext = (Title)context;
            }
            else if (context is AxisScale)
            {
                loadContext = ((AxisScale)context).Axis.Title;
            }
            else
            {
                loadContext = null;
            }

            // Relies on CreateSubControls having already added the AxisTitleForm at index 0.
            this.SubControls[0].LoadState(loadContext);
        }

        public override void Reset()
        {

        }
    }
}
