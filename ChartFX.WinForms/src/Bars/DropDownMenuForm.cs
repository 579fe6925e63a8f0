using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ChartFX.WinForms.Internal.UI
{
    /// <summary>
    /// A settings page shown inside a MenuContainer beside the items of a chart menu. The container
    /// creates it, calls InitializeForm once, then LoadState with the object the menu was opened
    /// on; LoadState loads the page's strings from the chart.
    /// </summary>
    [ToolboxItem(false)]
    internal class DropDownMenuForm : UserControl
    {
        private MenuContainer itemContainer;
        private object objectState;
        private bool hasDependantWindows;

        public DropDownMenuForm()
        {
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);
        }

        /// <summary>
        /// The container that hosts the page; its ContextMenu, MenuItem and CommandId describe the
        /// menu it is shown in.
        /// </summary>
        public MenuContainer ItemContainer
        {
            get { return itemContainer; }
            set { itemContainer = value; }
        }

        /// <summary>
        /// The chart the menu belongs to (the menu's owner).
        /// </summary>
        public Chart Chart
        {
            get { return (itemContainer != null) ? itemContainer.Owner as Chart : null; }
        }

        public IAmbient Ambient
        {
            get { return Chart; }
        }

        /// <summary>
        /// The object the menu was opened on, as given to LoadState.
        /// </summary>
        protected object ObjectState
        {
            get { return objectState; }
        }

        /// <summary>
        /// The size the page asks its container for.
        /// </summary>
        public new virtual Size DefaultSize
        {
            get { return Size; }
        }

        public virtual bool HasDependantWindows
        {
            get { return hasDependantWindows; }
            set { hasDependantWindows = value; }
        }

        /// <summary>
        /// Builds the page's controls; called once, before the first LoadState.
        /// </summary>
        public virtual void InitializeForm()
        {
        }

        public virtual void LoadState(object state)
        {
            objectState = state;

            if (Ambient != null)
                LoadStrings(Ambient);
        }

        protected virtual void LoadStrings(IAmbient ambient)
        {
        }

        /// <summary>
        /// Called when the menu that shows the page closes.
        /// </summary>
        public virtual void OnClosed(EventArgs e)
        {
        }
    }
}
