using System;
using ChartFX.WinForms.Internal;

namespace ChartFX.WinForms
{
    /// <summary>
    /// Arguments of the chart's InternalCommand and UserCommand events: the command chosen on a
    /// toolbar or menu and the chart element it was chosen for.
    /// </summary>
    public class CommandUIEventArgs : EventArgs
    {
        private readonly int id;
        private readonly int subCommand;
        private readonly IHitTestElement context;
        private bool handled;

        internal CommandUIEventArgs(int id, int subCommand, IHitTestElement context)
        {
            this.id = id;
            this.subCommand = subCommand;
            this.context = context;
        }

        /// <summary>The command identifier.</summary>
        public int ID
        {
            get { return id; }
        }

        /// <summary>The chosen entry of the command's list or radio group, -1 for none.</summary>
        public int SubCommand
        {
            get { return subCommand; }
        }

        /// <summary>The chart element the command acts on, or null.</summary>
        public IHitTestElement Context
        {
            get { return context; }
        }

        /// <summary>Set by a handler to stop the chart's own handling.</summary>
        public bool Handled
        {
            get { return handled; }
            set { handled = value; }
        }
    }
}
