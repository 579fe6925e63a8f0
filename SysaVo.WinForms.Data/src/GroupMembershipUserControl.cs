/*
 * Base editor for a grouping definition: a title label and a macro-aware editor bound to the
 * grouping's Title, with derived controls adding their fields below. Assigning GroupMembership
 * loads the title and the available macros. Each title edit calls StartTimer, which restarts a
 * one-second Windows Forms timer. When the timer ticks, ApplyGroupMembership writes the text back,
 * so fast typing yields a single title update one second after the last change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;


namespace SysaVo.WinForms.Data
    {
    /// <summary>
    /// Standard user interface to view and edit a <see cref="DataField.IGroupMembership"/> data.
    /// </summary>
    public class GroupMembershipUserControl : UserControl
        {
        /// <exclude/>
        public GroupMembershipUserControl()
            {
            // Runs before any derived constructor body, so the title controls already exist when a
            // derived InitializeComponent adds its own.
            InitializeComponent();

            AutoSize = true;
            Dock = DockStyle.Fill;

            m_timer = new Timer();
            m_timer.Interval = TimerInterval;
            // A Windows Forms timer, so Tick and the title write both run on the UI thread.
            m_timer.Tick += ApplyGroupMembership;
            }

        /// <summary>
        /// Access to current group definition interface of the user control.
        /// </summary>
        public virtual DataField.IGroupMembership GroupMembership
            {
            get { return m_groupMembership; }
            set
                {
                // A null value throws NullReferenceException below, when Title is read.
                m_groupMembership = value;

                // set values in user interface
                m_labelTitle.Text = Resources.UIGroupingTitle;
                // Detaching around the programmatic Text assignment stops loading from starting
                // the timer. Removing an absent handler does nothing, so repeated assignments
                // leave one subscription.
                m_macroEditUserControlTitle.TextChanged -= StartTimer;
                m_macroEditUserControlTitle.Text = m_groupMembership.Title;
                m_macroEditUserControlTitle.TextChanged += StartTimer;
                m_macroEditUserControlTitle.Macros = m_groupMembership.GetAvailableMacros();
                }
            }
        /// <summary>
        /// Accesst to static text (title) macro edit control interface.
        /// </summary>
        public MacroEditUserControl MacroEdit { get { return m_macroEditUserControlTitle; } }

        /// <exclude/>
        protected void StartTimer(object sender, EventArgs args)
            {
            // start timer to delay apply grouping, to give a time to type
            if (m_timer.Enabled)
                    m_timer.Stop();

            // Stopping before this return cancels a pending apply. For a title 'Sales', typing '2'
            // and deleting it within a second leaves the timer stopped, so nothing is written.
            // Other senders always restart the timer.
            if (sender == m_macroEditUserControlTitle && m_groupMembership.Title == m_macroEditUserControlTitle.Text)
                    return; // no need to apply because value in the UI is the same as in the data

            m_timer.Start();
            }

        /// <exclude/>
        protected virtual void ApplyGroupMembership(object sender, EventArgs args)
            {
            // Stopping makes each Tick a one-shot apply; StartTimer must run again to schedule
            // another.
            m_timer.Stop();

            // update column title and items grouping only
            if (m_groupMembership.Title != m_macroEditUserControlTitle.Text)
                    m_groupMembership.Title = m_macroEditUserControlTitle.Text;
            }

        /// <exclude/>
        protected override void Dispose(bool disposing)
            {
            if (disposing && (components != null))
                    components.Dispose();

            base.Dispose(disposing);
            }

        private void InitializeComponent()
            {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupMembershipUserControl));
            this.m_labelTitle = new System.Windows.Forms.Label();
            this.m_macroEditUserControlTitle = new MacroEditUserControl();
            this.SuspendLayout();
            // 
            // m_labelTitle
            // 
            this.m_labelTitle.AutoSize = true;
            this.m_labelTitle.Location = new System.Drawing.Point(4, 6);
            this.m_labelTitle.Name = "m_labelTitle";
            this.m_labelTitle.Size = new System.Drawing.Size(29, 13);
            this.m_labelTitle.TabIndex = 0;
            this.m_labelTitle.Text = "label";
            // 
            // m_macroEditUserControlTitle
            // 
            this.m_macroEditUserControlTitle.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_macroEditUserControlTitle.KeyFont = null;
            this.m_macroEditUserControlTitle.Location = new System.Drawing.Point(106, 4);
            this.m_macroEditUserControlTitle.Macros = ((System.Collections.Generic.ICollection<string>)(resources.GetObject("m_macroEditUserControlTitle.Macros")));
            this.m_macroEditUserControlTitle.Name = "m_macroEditUserControlTitle";
            this.m_macroEditUserControlTitle.Size = new System.Drawing.Size(160, 20);
            this.m_macroEditUserControlTitle.TabIndex = 2;
            // 
            // GroupMembershipUserControl
            // 
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.m_macroEditUserControlTitle);
            this.Controls.Add(this.m_labelTitle);
            this.Name = "GroupMembershipUserControl";
            this.Size = new System.Drawing.Size(269, 27);
            this.ResumeLayout(false);
            this.PerformLayout();

            }

        #region data processing
        /// <summary>
        /// Null until GroupMembership is assigned. StartTimer is attached to the title editor only
        /// by that setter.
        /// </summary>
        private DataField.IGroupMembership m_groupMembership;
        /// <summary>
        /// Delay in milliseconds between the last title change and its apply.
        /// </summary>
        private const int TimerInterval = 1000;
        private Timer m_timer;
        #endregion
        #region designer variables
        private IContainer components;
        private Label m_labelTitle;
        private SysaVo.WinForms.Data.MacroEditUserControl m_macroEditUserControlTitle;
        #endregion
        }
    }
