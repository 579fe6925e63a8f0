using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SysaVo.WinForms.Internal;
using ContextMenu = SysaVo.WinForms.Internal.ContextMenu;

namespace ChartFX.WinForms.Internal.UI
{
    /// <summary>
    /// The control a chart menu shows beside its items for the item's ControlTypeName: it creates
    /// its DropDownMenuForm pages on first use, stacks them and hands them the menu context.
    /// </summary>
    [ToolboxItem(false)]
    internal abstract class MenuContainer : UserControl, IMenuControl
    {
        private readonly List<DropDownMenuForm> subControls = new List<DropDownMenuForm>();
        private object owner;
        private ContextMenu contextMenu;
        private IContextMenuItem menuItem;
        private int commandId;

        protected MenuContainer()
        {
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);
        }

        public List<DropDownMenuForm> SubControls
        {
            get { return subControls; }
        }

        /// <summary>
        /// Adds the pages to SubControls.
        /// </summary>
        public abstract void CreateSubControls();

        /// <summary>
        /// Puts the pages back before the menu shows the container again.
        /// </summary>
        public abstract void Reset();

        /// <summary>
        /// Gives each page the object the menu was opened on.
        /// </summary>
        public virtual void LoadContext(object context)
        {
            foreach (DropDownMenuForm form in subControls)
                form.LoadState(context);
        }

        protected virtual bool ShouldShow(object context)
        {
            return true;
        }

        #region IMenuControl members

        public object Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        public ContextMenu ContextMenu
        {
            get { return contextMenu; }
            set { contextMenu = value; }
        }

        public IContextMenuItem MenuItem
        {
            get { return menuItem; }
            set { menuItem = value; }
        }

        public int CommandId
        {
            get { return commandId; }
            set { commandId = value; }
        }

        /// <summary>
        /// The pages stacked from top to bottom.
        /// </summary>
        public Size RequiredSize
        {
            get
            {
                InitializeSubControls();

                Size size = Size.Empty;

                foreach (DropDownMenuForm form in subControls)
                {
                    Size page = form.DefaultSize;
                    size.Width = Math.Max(size.Width, page.Width);
                    size.Height += page.Height;
                }

                return size;
            }
        }

        private bool applyStandardControlStyles = true;

        /// <summary>
        /// Gets or sets whether the pages get the standard control styles (colours, fonts) when
        /// they are created; pages that style themselves turn it off.
        /// </summary>
        protected bool ApplyStandardControlStyles
        {
            get { return applyStandardControlStyles; }
            set { applyStandardControlStyles = value; }
        }

        public bool HasDependantWindows
        {
            get
            {
                foreach (DropDownMenuForm form in subControls)
                {
                    if (form.HasDependantWindows)
                        return true;
                }

                return false;
            }
        }

        bool IMenuControl.ShouldShow(object context)
        {
            return ShouldShow(context);
        }

        /// <summary>
        /// Creates and lays out the pages once.
        /// </summary>
        public void InitializeSubControls()
        {
            if (subControls.Count > 0)
                return;

            CreateSubControls();

            SuspendLayout();

            int y = 0;

            foreach (DropDownMenuForm form in subControls)
            {
                form.ItemContainer = this;
                form.InitializeForm();
                if (applyStandardControlStyles)
                    SysaVo.WinForms.Internal.UI.ControlStyleUtils.ApplyStandardControlStyles(form, true);
                form.Size = form.DefaultSize;
                form.Location = new Point(0, y);
                y += form.Height;
                Controls.Add(form);
            }

            Size = RequiredSize;
            ResumeLayout(true);
        }

        void IMenuControl.SetLocation(Point location)
        {
        }

        void IMenuControl.OnClosed(EventArgs e)
        {
            foreach (DropDownMenuForm form in subControls)
                form.OnClosed(e);
        }

        #endregion
    }

    /// <summary>
    /// A MenuContainer with the single page T.
    /// </summary>
    internal class MenuContainer<T> : MenuContainer
    {
        public override void CreateSubControls()
        {
            SubControls.Add((DropDownMenuForm)(object)Activator.CreateInstance<T>());
        }

        public override void Reset()
        {
        }
    }
}
